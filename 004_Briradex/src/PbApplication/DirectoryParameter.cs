using System.Collections;

namespace PbApplication
{
    /// <summary>
    /// Command Detail
    /// </summary>
    public class DirectoryParameter : ICommandLineParameter
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy, so later changes to that list show through
        /// CommandValue.
        /// </summary>
        private ArrayList m_MaterialList;

        /// <summary>
        /// Command Detail
        /// </summary>
        /// <param name="materialList">command detail</param>
        public DirectoryParameter(ArrayList materialList)
        {
            // No null check, so a null list is returned unchanged by CommandValue.
            this.m_MaterialList = materialList;
        }

        public object CommandValue
        {
            get { return this.m_MaterialList; }
        }
    }
}
