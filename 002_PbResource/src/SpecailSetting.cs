/*
 * Provides file-dialog filters and descriptions for music files, plus an attached property that
 * shows or hides an element. All of them depend on InstallAtrac, which reads a machine-wide
 * registry value on every access.
 */
using System.Windows;
using Microsoft.Win32;

namespace PbResource
{
	public class SpecailSetting : DependencyObject
    {
        /// <summary>
        /// When InstallAtrac is true, the *.oma and *.aa3 patterns are added to the common list.
        /// </summary>
        public static string GetMusicFilter
        {
            get
            {
                if (InstallAtrac)
                {
                    return "*.wav;*.mp3;*.wma;*.m4a;*.mp4;*.ac3;*.oma;*.aa3";
                }
                else
                {
                    return "*.wav;*.mp3;*.wma;*.m4a;*.mp4;*.ac3";
                }
            }
        }

        public static string GetMusicFilterDescription
        {
            get
            {
                if (InstallAtrac)
                {
                    // The description text comes from the shared string table, with one key per
                    // filter variant.
                    return StringLoader.GlobalStringLoader.GetString("D_FILE_STR_O_2_FILES_1");
                }
                else
                {
                    return StringLoader.GlobalStringLoader.GetString("D_FILE_STR_O_2_FILES_2");
                }
            }
        }

        public static bool InstallAtrac
        {
            get
            {
                RegistryKey existPath = Registry.LocalMachine.OpenSubKey(@"Software\Sony Corporation\PELVOVAN Movie Creator\1.0\App");
                // If the key is missing, OpenSubKey returns null and the value is treated as missing.
                object m_nOptionValue = existPath == null ? null : existPath.GetValue("InstalledATRAC");

                // A missing key or value counts as installed, as does the string "1"; any other
                // stored value, for example 0, means not installed.
                if(m_nOptionValue == null)
                {
                    return true;
                }

                else if(m_nOptionValue.ToString() == "1")
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Visibility is decided only when this property's value changes, so a later registry
        /// change is not reflected until the property is set again.
        /// </summary>
        public static readonly DependencyProperty IsAtracLogoProperty = DependencyProperty.RegisterAttached("IsAtracLogo", typeof(bool), typeof(SpecailSetting), new UIPropertyMetadata(false, new PropertyChangedCallback(IsAtracLogoPropertyChanged)));

        public static bool GetIsAtracLogo(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAtracLogoProperty);
        }

        public static void SetIsAtracLogo(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAtracLogoProperty, value);
        }

        private static void IsAtracLogoPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on UIElements with a locally set value; setting it to false leaves
            // Visibility as it was rather than restoring it.
            if (d is UIElement && DependencyProperty.UnsetValue != d.ReadLocalValue(IsAtracLogoProperty))
            {
                bool nFlag = (bool)d.ReadLocalValue(IsAtracLogoProperty);

                if (nFlag == true)
                {
                    UIElement m_Logo = d as UIElement;
                    if (InstallAtrac)
                    {
                        m_Logo.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_Logo.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

    }
}
