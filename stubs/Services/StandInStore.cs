// Shared by the stand-ins for the maker's helper services (usage reports, photo library, web
// services, updater): the per-user folder where they keep what the real services would keep.
using System;
using System.IO;

namespace Briradex.Stubs
{
    public static class StandInStore
    {
        private static string m_DataFolder;

        /// <summary>
        /// %APPDATA%\Briradex (beside the settings) unless set (a test points it at a folder of its own).
        /// </summary>
        public static string DataFolder
        {
            get
            {
                if (null == m_DataFolder)
                {
                    m_DataFolder = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Briradex");
                }
                return m_DataFolder;
            }
            set { m_DataFolder = value; }
        }

        /// <summary>
        /// The path of a file or folder in the data folder; the data folder is made if missing.
        /// </summary>
        public static string PathOf(string name)
        {
            Directory.CreateDirectory(DataFolder);
            return Path.Combine(DataFolder, name);
        }

        /// <summary>
        /// Appends one tab-separated, time-stamped line to a log in the data folder. A report that
        /// cannot be written is dropped: like the real services, reporting never stops the program.
        /// </summary>
        public static void AppendLog(string logName, params object[] fields)
        {
            string line = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "\t"
                + string.Join("\t", fields).Replace('\r', ' ').Replace('\n', ' ') + Environment.NewLine;
            try
            {
                lock (typeof(StandInStore))
                {
                    File.AppendAllText(PathOf(logName), line);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
