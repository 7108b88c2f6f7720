using System.Reflection;
using Sony.PELVOVAN.VMC.FrameUI;

namespace PbCore
{
    /// <summary>
    /// The program's version: the first line of Version.txt beside the program, else the assembly
    /// version.
    /// </summary>
    public static class VersonGetter
    {
        public static string GetVerson()
        {
            string version = VersionInfo.LoadVersionTxt();
            if (string.IsNullOrEmpty(version))
            {
                version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            return version;
        }
    }
}
