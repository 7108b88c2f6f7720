// One thumbnail made by an AttachImageTaskCommand: the material and its picture.
using Qualeno.DataSource.ProjectData;

namespace PbCore
{
    /// <summary>
    /// Built on the task thread for each material in turn and never changed after construction, so
    /// a handler can pass it on to the UI thread's dispatcher.
    /// </summary>
    public class AttachImageTaskWorkingEventArgs : TaskWorkingEventArgs
    {
        private readonly IMaterialAdvanceBase m_material;
        private readonly IThumbnailImage m_imageSource;

        public AttachImageTaskWorkingEventArgs(IMaterialAdvanceBase material, IThumbnailImage imageSource)
        {
            m_material = material;
            m_imageSource = imageSource;
        }

        public IMaterialAdvanceBase Material
        {
            get { return m_material; }
        }

        /// <summary>
        /// Null when the engine returned no picture for the file.
        /// </summary>
        public IThumbnailImage ImageSource
        {
            get { return m_imageSource; }
        }
    }
}
