/*
 * Holds one photo-library entry as it was read, with its path, date text and 3D flag, all fixed at
 * construction. PMBDataManager.FindItem picks an entry by comparing its FilePath with
 * PhotoLibrary.SamePath.
 */
namespace Poolbar.DataSource.PMBData
{
    /// <summary>
    /// A file registered in the photo library.
    /// </summary>
    public class PMBDataItem : IPMBInfo
    {
        private readonly string m_FilePath;
        private readonly string m_DateTime;
        private readonly bool m_Is3D;

        public PMBDataItem(string filePath, string dateTime, bool is3D)
        {
            m_FilePath = filePath;
            m_DateTime = dateTime;
            m_Is3D = is3D;
        }

        public string FilePath
        {
            get { return m_FilePath; }
        }

        public string DateTime
        {
            get { return m_DateTime; }
        }

        public bool Is3D
        {
            get { return m_Is3D; }
        }
    }
}
