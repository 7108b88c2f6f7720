// The program's log: one text line per entry (time, thread, level, text) appended to
// %APPDATA%\Briradex\Briradex.log. Past 1 MB the file is moved to Briradex.log.old and a new one begins.
// A log that cannot be written never stops the program.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace PbCore
{
    public static class SimpleLog
    {
        private const long MAX_LOG_SIZE = 1024 * 1024;
        private static readonly object s_lock = new object();
        private static string s_logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Briradex", "Briradex.log");

        /// <summary>
        /// The log file; settable so that another location can be used.
        /// </summary>
        public static string LogFilePath
        {
            get { return s_logFilePath; }
            set { s_logFilePath = value; }
        }

        public static void LogNormal(string message)
        {
            Write("INFO", message);
        }

        public static void LogError(string message)
        {
            Write("ERROR", message);
        }

        private static void Write(string level, string message)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}{4}",
                DateTime.Now, Thread.CurrentThread.ManagedThreadId, level, message, Environment.NewLine);
            lock (s_lock)
            {
                try
                {
                    string path = s_logFilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    FileInfo info = new FileInfo(path);
                    if (info.Exists && info.Length + line.Length > MAX_LOG_SIZE)
                    {
                        File.Copy(path, path + ".old", true);
                        File.Delete(path);
                    }
                    File.AppendAllText(path, line);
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
}
