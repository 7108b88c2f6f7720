/*
 * Reads the first line of Version.txt in the executing assembly's folder. It returns the line only
 * when it is exactly four dot-separated groups of digits, with surrounding spaces or tabs
 * stripped. A missing file, an empty first line, text that does not match or any exception gives
 * null. UFBWrapper uses this value before falling back to the assembly version.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    public class VersionInfo
    { 
        public static string LoadVersionTxt()
        {
            string release_ver = null;
            try
            {
                using (FileStream fs = new FileStream(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "Version.txt",
                    FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        string ver = sr.ReadLine();

                        if (!string.IsNullOrEmpty(ver) && Regex.IsMatch(ver, @"^[ \t]*([0-9]+\.[0-9]+\.[0-9]+\.[0-9]+)[ \t]*$"))
                        {
                            release_ver = Regex.Replace(ver, @"^[ \t]*([0-9]+\.[0-9]+\.[0-9]+\.[0-9]+)[ \t]*$", "$1");
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return release_ver;
        }
    }
}
