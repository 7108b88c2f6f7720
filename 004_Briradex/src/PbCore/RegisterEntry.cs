using System;
using Microsoft.Win32;

namespace PbCore
{
    /// <summary>
    /// Reads and writes values of the Windows registry. The two root keys are the predefined
    /// ones, so closing them (as callers do) has no effect.
    /// </summary>
    public class RegisterEntry
    {
        public static RegistryKey CurrentUserKey
        {
            get { return Registry.CurrentUser; }
        }

        public static RegistryKey LocalMachineKey
        {
            get { return Registry.LocalMachine; }
        }

        /// <summary>
        /// The value as text, or null when the key or the value is missing.
        /// </summary>
        public string GetKey(RegistryKey rootKey, string subKey, string valueName)
        {
            using (RegistryKey key = rootKey.OpenSubKey(subKey))
            {
                object value = (key == null) ? null : key.GetValue(valueName);
                return (value == null) ? null : value.ToString();
            }
        }

        /// <summary>
        /// The value as a number, or 0 when it is missing or not a number.
        /// </summary>
        public int GetDWordKey(RegistryKey rootKey, string subKey, string valueName)
        {
            int result;
            return int.TryParse(GetKey(rootKey, subKey, valueName), out result) ? result : 0;
        }

        /// <summary>
        /// Stores an int as a DWORD and anything else as a string, creating the key if needed.
        /// </summary>
        public void SetKey(RegistryKey rootKey, string subKey, object value, string valueName)
        {
            using (RegistryKey key = rootKey.CreateSubKey(subKey))
            {
                if (value is int)
                {
                    key.SetValue(valueName, value, RegistryValueKind.DWord);
                }
                else
                {
                    key.SetValue(valueName, value == null ? string.Empty : value.ToString(), RegistryValueKind.String);
                }
            }
        }
    }
}
