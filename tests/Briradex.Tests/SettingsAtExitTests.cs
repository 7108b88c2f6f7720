/*
 * Checks that values placed in the static PBEnvironment are written by Save into an XML settings
 * file and can be read back by name. XDG_CONFIG_HOME is pointed at a fresh temporary folder so
 * that SettingsFilePath resolves there. The previous environment variable and the four settings
 * are saved first and put back in finally, because PBEnvironment is process-wide and other tests
 * read it.
 */
using System;
using System.IO;
using System.Xml;
using PbCore;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// Exit (job 30) and the remembered UI choices (job 34): what the main window and the pages
    /// put into PBEnvironment is in the per-user settings file the program writes at exit.
    /// </summary>
    public class SettingsAtExitTests
    {
        [Fact]
        public void WindowLayoutAndUiChoicesAreInTheSettingsFileWrittenAtExit()
        {
            // This may be null; SetEnvironmentVariable with null removes the variable again when
            // it is restored.
            string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string dir = Path.Combine(Path.GetTempPath(), "SettingsAtExitTests_" + Guid.NewGuid().ToString("N"));
            string maximize = PBEnvironment.WindowMaximize;
            double width = PBEnvironment.Width;
            string bgmFolder = PBEnvironment.BgmHistoryFilePath;
            string[] labels = PBEnvironment.CheckedLabelsGUID;
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            try
            {
                // Only the test's own settings file is written.
                Assert.StartsWith(dir, PBEnvironment.SettingsFilePath);
                PBEnvironment.WindowMaximize = "0";
                PBEnvironment.Width = 1300.5;
                PBEnvironment.BgmHistoryFilePath = Path.Combine(dir, "Music");
                PBEnvironment.CheckedLabelsGUID = new[] { "g1", "g2" };

                PBEnvironment.Save();

                XmlDocument doc = new XmlDocument();
                doc.Load(PBEnvironment.SettingsFilePath);
                // Finds the Setting element whose Name attribute matches. A missing setting makes
                // SelectSingleNode return null, and the test fails with NullReferenceException.
                Func<string, string> setting = name => doc.SelectSingleNode("/Settings/Setting[@Name='" + name + "']").InnerText;
                Assert.Equal("0", setting("WindowMaximize"));
                // The double 1300.5 must be written with a dot and no extra digits.
                Assert.Equal("1300.5", setting("Width"));
                Assert.Equal(Path.Combine(dir, "Music"), setting("BgmHistoryFilePath"));
                // The string array is stored as one text joined with semicolons.
                Assert.Equal("g1;g2", setting("CheckedLabelsGUID"));
            }
            finally
            {
                PBEnvironment.WindowMaximize = maximize;
                PBEnvironment.Width = width;
                PBEnvironment.BgmHistoryFilePath = bgmFolder;
                PBEnvironment.CheckedLabelsGUID = labels;
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
                // Deleting the folder also removes the settings file that Save wrote there.
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
