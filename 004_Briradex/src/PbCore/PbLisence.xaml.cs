// The licence window opened from the About box. It shows License.txt from the program folder;
// when that file is missing or unreadable it says so and names the path.
using System;
using System.IO;
using System.Windows;

namespace PbCore
{
    public partial class PbLisence : Window
    {
        public const string LICENSE_FILE_NAME = "License.txt";

        public PbLisence()
        {
            InitializeComponent();
            licenseText.Text = ReadLicense(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LICENSE_FILE_NAME));
        }

        private static string ReadLicense(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (IOException e)
            {
                return string.Format("The license text could not be read from {0}: {1}", path, e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                return string.Format("The license text could not be read from {0}: {1}", path, e.Message);
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
