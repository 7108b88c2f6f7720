// One report of an AddMaterialTaskCommand (see there): a material made from a file, the error of
// a file that could not be used, the tray limit reached, or (TotalCount -1) the end.
using Poolbar.EngineFacade;

namespace PbCore
{
    public class AddMaterailTaskWorkingEventArgs : TaskWorkingEventArgs
    {
        private AddMaterialError m_error;
        private MaterialAdvanceBase m_material;

        private AddMaterailTaskWorkingEventArgs()
        {
        }

        internal static AddMaterailTaskWorkingEventArgs Added(MaterialAdvanceBase material, FacadeException error, int passedCount, int totalCount)
        {
            AddMaterailTaskWorkingEventArgs args = new AddMaterailTaskWorkingEventArgs();
            args.m_material = material;
            args.m_error = (null == material && null != error) ? new AddMaterialError((ErrorId)error.ErrorID, error.Message) : null;
            args.PassedCount = passedCount;
            args.TotalCount = totalCount;
            return args;
        }

        internal static AddMaterailTaskWorkingEventArgs NumBeyond(int leftOutCount, int totalCount)
        {
            AddMaterailTaskWorkingEventArgs args = new AddMaterailTaskWorkingEventArgs();
            args.IsNumBeyond = true;
            args.PassedCount = leftOutCount;
            args.TotalCount = totalCount;
            return args;
        }

        public MaterialAdvanceBase Material
        {
            get { return m_material; }
        }

        /// <summary>
        /// Why the file gave no material; null otherwise.
        /// </summary>
        public AddMaterialError Error
        {
            get { return m_error; }
        }

        /// <summary>
        /// The material is a 3D (MVC) video.
        /// </summary>
        public bool IsMVC
        {
            get { return m_material is Animation && m_material.IsOriginal3D; }
        }

        public bool IsNumBeyond { get; private set; }

        /// <summary>
        /// Files done so far; with IsNumBeyond, the files left out.
        /// </summary>
        public int PassedCount { get; private set; }

        public int TotalCount { get; private set; }
    }

    /// <summary>
    /// The engine error of a file that could not be made a material.
    /// </summary>
    public class AddMaterialError
    {
        public AddMaterialError(ErrorId errorID, string message)
        {
            ErrorID = errorID;
            Message = message;
        }

        public ErrorId ErrorID { get; private set; }

        public string Message { get; private set; }
    }
}
