/*
 * Decides whether to set the MVC-compatible licence flag in PbCore.PbProjectMgr from two
 * local-machine registry sources. Check first looks for the version file and, if it exists, for
 * the first registry key. Only if the flag is still false afterwards does it read the second key's
 * Minor value. Exceptions from each step are swallowed, and Check returns true in every case, so
 * the checker's only effect is setting the flag.
 */
using System;

namespace PbApplication
{
    /// <summary>
    /// MVC兼容ライセンスのチェクルール
    /// </summary>
    internal class MVCLisenceChecker : IAppChecker
    {
        private const string FILE_PATH = @"C:\Program Files (x86)\Sony\PELVOVAN 3D Portal\Version.txt";
        private const string KEY_PATH_3DP = @"Software\Wow6432Node\Sony Corporation\PELVOVAN 3D Portal";
        private const string KEY_PATH_PMB = @"Software\Wow6432Node\Sony Corporation\PMB PELVOVAN Edition Settings";

        private const string PMB_KEY_VALUE = "Minor";

        public bool Check()
        {
            try
            {
                if ( System.IO.File.Exists(FILE_PATH) )
                {
                    Check3DPRegistryKey();
                }
            }
            catch (Exception)
            {
            }

            try
            {
                if ( !PbCore.PbProjectMgr.IsHaveMVCLisence )
                {
                    CheckPMBRegistryKey();
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        private void Check3DPRegistryKey()
        {
            Microsoft.Win32.RegistryKey loalMachineKey = PbCore.RegisterEntry.LocalMachineKey;
            Microsoft.Win32.RegistryKey key = loalMachineKey.OpenSubKey(KEY_PATH_3DP);
            
            // The key's presence alone sets the flag; none of its values are read.
            if ( key != null )
            {
                PbCore.PbProjectMgr.IsHaveMVCLisence = true;
                key.Close();
                loalMachineKey.Close();
            }
        }

        private void CheckPMBRegistryKey()
        {
            Microsoft.Win32.RegistryKey loalMachineKey = PbCore.RegisterEntry.LocalMachineKey;
            Microsoft.Win32.RegistryKey key = loalMachineKey.OpenSubKey(KEY_PATH_PMB);

            if ( key != null )
            {
                object objectValue = key.GetValue(PMB_KEY_VALUE);
                if ( objectValue != null )
                {
                    int value = 0;
                    // Calling ToString handles both string and integer registry values. A stored
                    // "1" or 1 sets the flag, while "2" or non-numeric text leaves it unchanged.
                    if ( int.TryParse(objectValue.ToString(), out value) && 1 == value )
                    {
                        PbCore.PbProjectMgr.IsHaveMVCLisence = true;
                    }
                }

                key.Close();
                loalMachineKey.Close();
            }
        }

        public CheckerType CheckerType
        {
            get { return PbApplication.CheckerType.MVCLisenceChecker; }
        }

    }
}
