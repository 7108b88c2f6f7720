/*
 * Calls the help and update entry points the menus use, without their windows. The help object
 * reports a missing CHM file by throwing FileNotFoundException with the expected path. The update
 * manager reports a failure later through its static OccurErrored event.
 */
using System;
using System.IO;
using System.Threading;
using PbCore;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// Help (job 28) and the software update (job 31) as the main window's menus call them; the
    /// windows themselves are WPF and do not run here.
    /// </summary>
    public class HelpAndUpdateTests
    {
        [Fact]
        public void AMissingHelpFileIsReportedWithItsPath()
        {
            // The help file is looked for under HELP_FOLDER in the application base directory. The
            // exception's FileName must start there and must also appear in its message.
            ICHMHelp help = CHMHelpManager.GetVMStoryHelpCHM();
            help.ContextID = HTMLHelpContextID.SelectTemplatePage;

            FileNotFoundException missing = Assert.Throws<FileNotFoundException>(() => help.Show());

            Assert.StartsWith(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CHMHelpManager.HELP_FOLDER), missing.FileName);
            Assert.Contains(missing.FileName, missing.Message);
        }

        [Fact]
        public void TheUpdateIsOfferedAndAnUpdateThatCannotRunComesBackAsFailed()
        {
            Assert.False(string.IsNullOrEmpty(PBEnvironment.UpdateMenuCaption));
            Assert.False(string.IsNullOrEmpty(PBEnvironment.HomePageMenuCaption));

            // CancelMail is only a starting value that the handler overwrites. The event can
            // arrive after UpdateSoftWareByID returns, so the test waits up to ten seconds for it
            // and expects Update5.
            PelvovanUpdateCommand failed = PelvovanUpdateCommand.CancelMail;
            ManualResetEventSlim reported = new ManualResetEventSlim();
            EventHandler<PbCore.ErrorEventArgs> handler = (sender, e) => { failed = e.Command; reported.Set(); };
            PbPelvovanUpdateManager.OccurErrored += handler;
            try
            {
                PbPelvovanUpdateManager.UpdateSoftWareByID(IntPtr.Zero);

                Assert.True(reported.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(PelvovanUpdateCommand.Update5, failed);
            }
            finally
            {
                // The event is static, so the handler is removed to keep it from outliving this
                // test.
                PbPelvovanUpdateManager.OccurErrored -= handler;
            }
        }
    }
}
