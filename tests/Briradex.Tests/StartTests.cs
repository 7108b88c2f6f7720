/*
 * Covers the start-up path: CommandLineMgr turns arguments into typed commands for an
 * ICommandReceiver, FileFinder collects materials from folders, the start checkers test the
 * exporter version and configuration, and PbProcessSharer passes arguments from a second start to
 * the running one. The fixture builds a folder holding a.jpg and p.vmp, plus a "sub" folder with
 * b.png and notes.txt, and deletes it in Dispose. Start is used for a first start, which also sets
 * the receiver's FirstStarstOption. Receive, through Hand, is used for arguments handed over
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using PbApplication;
using PbCore;
using Xunit;

namespace Briradex.Tests
{
    public class StartTests : IDisposable
    {
        private readonly string m_dir;
        private readonly string m_image;
        private readonly string m_project;
        private readonly string m_subFolder;

        public StartTests()
        {
            m_dir = Path.Combine(Path.GetTempPath(), "StartTests_" + Guid.NewGuid().ToString("N"));
            m_subFolder = Path.Combine(m_dir, "sub");
            Directory.CreateDirectory(m_subFolder);
            m_image = Path.Combine(m_dir, "a.jpg");
            m_project = Path.Combine(m_dir, "p.vmp");
            File.WriteAllText(m_image, "x");
            File.WriteAllText(m_project, "x");
            File.WriteAllText(Path.Combine(m_subFolder, "b.png"), "x");
            File.WriteAllText(Path.Combine(m_subFolder, "notes.txt"), "x");
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Records the current option and every command handed to it, and always reports that it
        /// can take commands.
        /// </summary>
        private class Receiver : ICommandReceiver
        {
            public List<ICommandLineCmd> Received = new List<ICommandLineCmd>();
            public CommandOption Option = CommandOption.UnKnown;

            public void ReceiveCommand(CommandLineMgr commandLineMgr, Collection<ICommandLineCmd> commandCollection)
            {
                Option = commandLineMgr.CurrentCommandOption;
                Received.AddRange(commandCollection);
                // The handed collection is emptied after its commands are copied, so the receiver
                // owns them from here on.
                commandCollection.Clear();
            }

            public bool CanReceiveCommand { get { return true; } }

            /// <summary>
            /// Set by CommandLineMgr.Start from the first argument; Receive is not shown setting
            /// it.
            /// </summary>
            public CommandOption FirstStarstOption { get; set; }
        }

        /// <summary>
        /// A command line handed over as by a second start; the receiver keeps what it got.
        /// </summary>
        private static Receiver Hand(params string[] args)
        {
            Receiver receiver = new Receiver();
            // Receive rather than Start, as for arguments arriving from another process.
            new CommandLineMgr(receiver).Receive(args);
            return receiver;
        }

        [Fact]
        public void CommandLine_GivesOneCommandPerArgument()
        {
            Receiver receiver = new Receiver();
            CommandLineMgr mgr = new CommandLineMgr(receiver);

            // Four arguments give three commands: "hello" is neither a file, a folder nor a
            // switch, so it is dropped.
            mgr.Start(new[] { m_image, m_project, m_subFolder, "hello" });

            // The first argument is a picture, so the whole start is treated as a material start.
            Assert.Equal(CommandOption.Material, receiver.FirstStarstOption);
            Assert.Equal(CommandOption.Material, receiver.Option);
            Assert.Equal(3, receiver.Received.Count);
            Assert.Equal(CommandOption.Material, receiver.Received[0].CommandOption);
            Assert.Equal(m_image, receiver.Received[0].Parameter.CommandValue);
            Assert.Equal(CommandOption.Project, receiver.Received[1].CommandOption);
            Assert.Equal(CommandOption.Directory, receiver.Received[2].CommandOption);
            ArrayList folderFiles = (ArrayList)receiver.Received[2].Parameter.CommandValue;
            // A folder's value is an ArrayList of the files found in it; notes.txt is left out and
            // only b.png remains.
            Assert.Equal(new object[] { Path.Combine(m_subFolder, "b.png") }, folderFiles.ToArray());
        }

        [Fact]
        public void CommandLine_FolderFirstMakesAMaterialBatch()
        {
            // Collect only classifies, so a null receiver is enough. The option comes from the
            // first argument: a folder gives Material and a project gives Project, even when a
            // picture follows.
            CommandLineMgr mgr = new CommandLineMgr(null);
            Assert.Equal(CommandOption.Material, mgr.Collect(new[] { m_subFolder }));
            Assert.Equal(CommandOption.Project, mgr.Collect(new[] { m_project, m_image }));
        }

        [Fact]
        public void CommandLine_FolderGivesPicturesAndVideosOnly()
        {
            File.WriteAllText(Path.Combine(m_subFolder, "c.mp3"), "x");
            ArrayList folderFiles = (ArrayList)Assert.Single(Hand(m_subFolder).Received).Parameter.CommandValue;
            // c.mp3 is added to the folder but not returned, so audio files are not taken from a
            // folder.
            Assert.Equal(new object[] { Path.Combine(m_subFolder, "b.png") }, folderFiles.ToArray());
        }

        [Fact]
        public void CommandLine_FullPathsLeaveSwitchWords()
        {
            // A folder bearing a switch's name (C:\tmp, .\quit) leaves the word a switch.
            Directory.CreateDirectory(Path.Combine(m_dir, "quit"));
            // The current directory is process-wide, so it is restored in finally even if an
            // assertion fails.
            string oldDir = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(m_dir);
                string[] args = CommandLineMgr.ToFullPaths(new[] { "quit", "a.jpg" });
                // "quit" stays as typed although a folder of that name exists in the current
                // directory, while "a.jpg" is expanded against it.
                Assert.Equal(new[] { "quit", Path.Combine(Directory.GetCurrentDirectory(), "a.jpg") }, args);
            }
            finally
            {
                Directory.SetCurrentDirectory(oldDir);
            }
        }

        [Fact]
        public void CommandLine_Quit()
        {
            // The switch is given in capitals, and it is still recognised as Quit.
            Receiver receiver = Hand("/QUIT");
            Assert.Equal(CommandOption.Quit, receiver.Option);
            Assert.IsType<QuitCommand>(Assert.Single(receiver.Received));
        }

        [Fact]
        public void CommandLine_TempProject()
        {
            Receiver receiver = Hand("/tmp", m_project);
            Assert.Equal(CommandOption.TempProject, receiver.Option);
            TempProjectParameterArgs kept = (TempProjectParameterArgs)Assert.Single(receiver.Received).Parameter.CommandValue;
            Assert.Equal(m_project, kept.FileName);
            Assert.False(kept.IsDeleteProject);

            // With an extra argument between /tmp and the project, the file name is still found
            // and IsDeleteProject becomes true.
            TempProjectParameterArgs deleted = (TempProjectParameterArgs)Assert.Single(Hand("/tmp", "x", m_project).Received).Parameter.CommandValue;
            Assert.Equal(m_project, deleted.FileName);
            Assert.True(deleted.IsDeleteProject);
        }

        [Fact]
        public void CommandLine_SwitchWithoutFileGivesNoCommand()
        {
            Assert.Empty(Hand("/tmp").Received);
            // /delete takes only a project, so a picture after it yields no command.
            Assert.Empty(Hand("/delete", m_image).Received);
        }

        [Fact]
        public void CommandLine_DeleteProject()
        {
            Receiver receiver = Hand("/delete", m_project);
            Assert.Equal(CommandOption.DeleteProject, receiver.Option);
            Assert.Equal(m_project, Assert.Single(receiver.Received).Parameter.CommandValue);
        }

        [Fact]
        public void CommandLine_UnknownWordGivesNothing()
        {
            Receiver receiver = new Receiver();
            CommandLineMgr mgr = new CommandLineMgr(receiver);
            mgr.Start(new[] { "hello" });
            Assert.Empty(receiver.Received);
            // With no usable argument, the first-start option is left at UnKnown.
            Assert.Equal(CommandOption.UnKnown, receiver.FirstStarstOption);
        }

        [Fact]
        public void CommandLine_InputTakesOnlyPlaylists()
        {
            // The receiver deletes each file named after /input, so a photo must not get there.
            string playlist = Path.Combine(m_dir, "list.mpl");
            File.WriteAllText(playlist, "x");
            Receiver receiver = Hand("/input", playlist, m_image);
            Assert.Equal(CommandOption.Input, receiver.Option);
            ArrayList files = (ArrayList)Assert.Single(receiver.Received).Parameter.CommandValue;
            // Of the two files after /input, only the .mpl playlist is kept; the picture is not
            // passed on.
            Assert.Equal(new object[] { playlist }, files.ToArray());
        }

        [Fact]
        public void FileFinder_LevelsAndHiddenFiles()
        {
            string deep = Path.Combine(m_subFolder, "deep");
            Directory.CreateDirectory(deep);
            File.WriteAllText(Path.Combine(deep, "c.mp3"), "x");
            string hidden = Path.Combine(m_dir, ".VMChidden.JPG");
            File.WriteAllText(hidden, "x");
            // The hidden file sits at the top level and is never counted there, so Single finds
            // only a.jpg.
            File.SetAttributes(hidden, FileAttributes.Hidden);

            FileFinder finder = new FileFinder();
            finder.FoundFile(new[] { m_dir }, DirectoryLevel.Single);
            // Single searches m_dir alone: p.vmp is not a material and the hidden JPG is skipped,
            // leaving only a.jpg.
            Assert.Equal(new object[] { m_image }, finder.MaterialList.ToArray());
            finder.FoundFile(new[] { m_dir }, DirectoryLevel.SecondDirecory);
            Assert.Equal(2, finder.MaterialList.Count);
            finder.FoundFile(new[] { m_dir }, DirectoryLevel.Current);
            // The counts grow with depth: one item at Single, two at SecondDirecory once sub/b.png
            // is reached, three at Current.
            Assert.Equal(3, finder.MaterialList.Count);
        }

        [Theory]
        [InlineData("1.45.99.9999", false)]
        [InlineData("1.46.00.0000", true)]
        [InlineData("1.50.00.0000", true)]
        [InlineData("1.46.0.0000", true)]
        [InlineData("2.0.0.0", true)]
        [InlineData("", false)]
        public void VCExporterVersion_MustReach146(string version, bool expected)
        {
            string oldPath = PBEnvironment.VCExporterPath;
            string oldVersion = PBEnvironment.VCExporterVersion;
            try
            {
                // The path is set to an existing folder, so only the version decides the result.
                PBEnvironment.VCExporterPath = m_dir;
                PBEnvironment.VCExporterVersion = version;
                Assert.Equal(expected, new VCExporterVersionChecker().Check());
            }
            finally
            {
                PBEnvironment.VCExporterPath = oldPath;
                PBEnvironment.VCExporterVersion = oldVersion;
            }
        }

        [Fact]
        public void MvcLicence_NoSettingGivesMvcExportWithoutIt()
        {
            int oldType = PBEnvironment.HDType;
            try
            {
                // With no licence setting present, the MVC licence is reported absent.
                Assert.False(PbProjectMgr.IsHaveMVCLisence);
                PBEnvironment.HDType = 2;
                // The value 2 is not kept as given: it reads back as HDTYPEAVCHD, while HDTYPEHDV
                // below reads back unchanged.
                Assert.Equal(VALUEMEANING.HDTYPEAVCHD, PBEnvironment.HDType);
                PBEnvironment.HDType = VALUEMEANING.HDTYPEHDV;
                Assert.Equal(VALUEMEANING.HDTYPEHDV, PBEnvironment.HDType);
            }
            finally
            {
                PBEnvironment.HDType = oldType;
            }
        }

        /// <summary>
        /// Counts its runs so the test can see whether the manager reached it.
        /// </summary>
        private class CountingChecker : IAppChecker
        {
            public int Runs;
            public bool Check() { Runs++; return true; }
            public CheckerType CheckerType { get { return CheckerType.WindowScreenChecker; } }
        }

        [Fact]
        public void Checkers_MissingExporterIsAConfigureFault()
        {
            string oldPath = PBEnvironment.VCExporterPath;
            try
            {
                PBEnvironment.VCExporterPath = string.Empty;
                CountingChecker later = new CountingChecker();
                PoolBarCheckerMgr mgr = new PoolBarCheckerMgr(new VCExporterChecker(), later);
                // An empty exporter path is a configuration failure. The manager names the failing
                // checker and stops there, so the checker after it runs 0 times.
                Assert.Equal(PELVOVANOriginalResault.ConfigureFail, mgr.Check());
                Assert.Equal(CheckerType.VCExporterChecker, mgr.FailedChecker);
                Assert.Equal(0, later.Runs);
            }
            finally
            {
                PBEnvironment.VCExporterPath = oldPath;
            }
        }

        [Fact]
        public async Task ProcessSharer_HandsArgumentsToTheListener()
        {
            PbProcessSharer running = new PbProcessSharer();
            TaskCompletionSource<ReadOnlyCollection<string>> received = new TaskCompletionSource<ReadOnlyCollection<string>>();
            // TrySetResult, not SetResult, so a second delivery does not throw on the already
            // completed task.
            running.DataReceived += (sender, e) => received.TrySetResult(e.Arguments);
            running.StartListening();
            try
            {
                Assert.True(PbProcessSharer.SendData(new[] { "/quit", "a b.jpg" }, 5000));
                // A 5000 delay races the result, so a lost message fails the test instead of
                // hanging it.
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(5000)));
                // The argument "a b.jpg", which contains a space, arrives as one entry and in
                // order.
                Assert.Equal(new[] { "/quit", "a b.jpg" }, await received.Task);
            }
            finally
            {
                running.StopListening();
            }
            // Once listening has stopped, a send finds no receiver and returns false within its
            // 300 timeout.
            Assert.False(PbProcessSharer.SendData(new string[0], 300));
        }
    }
}
