/*
 * Exercises the PbCore helpers that keep logic of their own: the file log and its rollover, error
 * texts, the help file path, volume conversions and the shared ThreadTaskManager queue. Each test
 * instance makes its own temporary folder and remembers the process-wide SimpleLog.LogFilePath.
 * Dispose puts the path back and deletes the folder, so a test that points the log into the folder
 * leaves nothing behind for the next one. The task tests run on the real singleton queue through a
 * small TaskCommandBase subclass and wait on its TaskWorkEnded event with a timeout, so a stuck
 * queue fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PbControls;
using PbCore;
using Poolbar.EngineFacade;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// The PbCore helpers that hold logic of their own: the log, error texts, the help path, the
    /// shared volume and the background tasks.
    /// </summary>
    public class CoreHelpersTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This is captured when the instance is built, before the test changes it, so Dispose can
        /// restore the log path that all tests share.
        /// </summary>
        private readonly string m_oldLogPath = SimpleLog.LogFilePath;

        public CoreHelpersTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            SimpleLog.LogFilePath = m_oldLogPath;
            // The recursive delete also removes the "sub" folder and the ".old" log that tests
            // create.
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// This task's work is a delegate, so a test can choose what runs on the queue and at which
        /// priority.
        /// </summary>
        private sealed class RecordingTask : TaskCommandBase
        {
            private readonly Action m_work;

            public RecordingTask(Action work, TaskPriority priority)
            {
                m_work = work;
                Priority = priority;
            }

            protected override void Work()
            {
                m_work();
            }
        }

        [Fact]
        public void LogFuncHelperLogsBeginMessageAndEndUnderItsName()
        {
            // The "sub" folder does not exist yet, so the first write must create it before the
            // file can be read back below.
            SimpleLog.LogFilePath = Path.Combine(m_dir, "sub", "Briradex.log");

            // LogFuncHelper is expected to tag its lines with the name of the method that made it:
            // a "begin" line, "name: message" for LogNormal, and an "end (" line when the using
            // block disposes it.
            using (LogFuncHelper log = new LogFuncHelper())
            {
                log.LogNormal("halfway");
            }
            SimpleLog.LogError("broken");

            string[] lines = File.ReadAllLines(SimpleLog.LogFilePath);
            string name = nameof(LogFuncHelperLogsBeginMessageAndEndUnderItsName);
            // Lines are matched by their endings because each one begins with text the test does
            // not fix.
            Assert.Contains(lines, l => l.EndsWith("INFO " + name + " begin"));
            Assert.Contains(lines, l => l.EndsWith("INFO " + name + ": halfway"));
            Assert.Contains(lines, l => l.Contains("INFO " + name + " end ("));
            Assert.Contains(lines, l => l.EndsWith("ERROR broken"));
        }

        [Fact]
        public void FullLogIsMovedAsideAndANewOneBegun()
        {
            SimpleLog.LogFilePath = Path.Combine(m_dir, "Briradex.log");
            // The log starts out holding exactly 1048576 characters, so the next write finds it
            // full.
            File.WriteAllText(SimpleLog.LogFilePath, new string('x', 1024 * 1024));

            SimpleLog.LogNormal("fresh");

            // The full file is expected to be renamed with ".old" appended and kept whole, while
            // the new file holds only the one fresh line.
            Assert.Equal(1024 * 1024, new FileInfo(SimpleLog.LogFilePath + ".old").Length);
            Assert.EndsWith("INFO fresh", File.ReadAllLines(SimpleLog.LogFilePath).Single());
        }

        [Fact]
        public void BothErrorIdEnumsGiveTheSameTextAndUnknownCodesTheirNumber()
        {
            // The same error name must give the same text whether it comes from PbCore's ErrorId
            // or from the ProjectData ErrorId, and different ids must give different texts.
            Assert.Equal(ErrorCase.GetErrorMessage(ErrorId.File_NotFound),
                ErrorCase.GetErrorMessage(Qualeno.DataSource.ProjectData.ErrorId.File_NotFound));
            Assert.NotEqual(ErrorCase.GetErrorMessage(ErrorId.File_NotFound),
                ErrorCase.GetErrorMessage(ErrorId.FAILED_TO_CHANGE_2D_TO_3D));
            // A code without a text of its own falls back to a message that contains its number,
            // here -99.
            Assert.Contains("-99", ErrorCase.GetErrorMessage((ErrorId)(-99)));
        }

        [Fact]
        public void HelpFileLiesInTheLanguageFolderOfTheHelpFolder()
        {
            // The language folder in the given name becomes a folder under "Help" inside the base
            // folder.
            Assert.Equal(Path.Combine(m_dir, "Help", "JPN", "vms.chm"), CHMHelpManager.GetHelpFilePath(m_dir, "JPN\\vms.chm"));
        }

        [Fact]
        public void SlidersOfDifferentRangesShowTheSameVolume()
        {
            // Position 5 on a 0–10 slider is volume 0.5, which is position 50 on a 0–100 slider,
            // so sliders with different ranges stay in step.
            double volume = VolumeLevel.FromSliderValue(5, 0, 10);

            Assert.Equal(50.0, VolumeLevel.ToSliderValue(volume, 0, 100));
            // A position beyond the range is clamped (120 on 0–100 gives 1.0), and an empty range
            // whose minimum equals its maximum gives 0 instead of dividing by zero.
            Assert.Equal(1.0, VolumeLevel.FromSliderValue(120, 0, 100));
            Assert.Equal(0.0, VolumeLevel.FromSliderValue(3, 5, 5));
        }

        [Fact]
        public void MixerLevelIsBothChannelsAndZeroWhenMuted()
        {
            // The mixer word holds one 16-bit level in each half: full volume is 0xFFFF in both
            // halves, mute is 0 at any volume, and 0.5 gives 0x8000 in each half.
            Assert.Equal(0xFFFFFFFFu, VolumeLevel.ToWaveOutVolume(1, false));
            Assert.Equal(0u, VolumeLevel.ToWaveOutVolume(1, true));
            Assert.Equal(0x80008000u, VolumeLevel.ToWaveOutVolume(0.5, false));
            // A word whose high half alone is at full still reads back as full volume.
            Assert.Equal(1.0, VolumeLevel.FromWaveOutVolume(0xFFFF0000u));
        }

        [Fact]
        public void WaitingTasksRunHighestPriorityFirst()
        {
            List<string> order = new List<string>();
            ManualResetEventSlim release = new ManualResetEventSlim();
            // The count covers all four tasks, the blocker included, so the wait ends only after
            // every task has run.
            CountdownEvent ended = new CountdownEvent(4);

            // The test relies on the blocker holding up the queue until release is set, so the
            // three recorded tasks wait together and their run order shows the priority rule
            // alone.
            RecordingTask blocker = new RecordingTask(() => release.Wait(5000), TaskPriority.Higher);
            RecordingTask normal = new RecordingTask(() => { lock (order) order.Add("normal"); }, TaskPriority.Normal);
            RecordingTask higher = new RecordingTask(() => { lock (order) order.Add("higher"); }, TaskPriority.Higher);
            RecordingTask medium = new RecordingTask(() => { lock (order) order.Add("medium"); }, TaskPriority.Medium);
            foreach (RecordingTask task in new[] { blocker, normal, higher, medium })
            {
                task.TaskWorkEnded += (s, e) => ended.Signal();
            }

            ThreadTaskManager.Instance.AddCommand(blocker);
            // This pause gives the queue time to take the blocker before the others are added.
            Thread.Sleep(100);
            ThreadTaskManager.Instance.AddCommand(normal);
            ThreadTaskManager.Instance.AddCommand(higher);
            ThreadTaskManager.Instance.AddCommand(medium);
            release.Set();

            Assert.True(ended.Wait(5000));
            // The tasks were added as normal, higher, medium and are expected to run as higher,
            // medium, normal.
            Assert.Equal(new[] { "higher", "medium", "normal" }, order);
        }

        [Fact]
        public void FailingTaskStillEnds()
        {
            SimpleLog.LogFilePath = Path.Combine(m_dir, "Briradex.log");
            ManualResetEventSlim ended = new ManualResetEventSlim();
            // A task that throws must still raise TaskWorkEnded, and the exception's message is
            // expected in the log; without the event the wait would run out after five seconds.
            RecordingTask task = new RecordingTask(() => { throw new InvalidOperationException("boom"); }, TaskPriority.Normal);
            task.TaskWorkEnded += (s, e) => ended.Set();

            ThreadTaskManager.Instance.AddCommand(task);

            Assert.True(ended.Wait(5000));
            Assert.Contains("boom", File.ReadAllText(SimpleLog.LogFilePath));
        }

        /// <summary>
        /// Queues an add-material command and returns every TaskWorking report in the order raised,
        /// once TaskWorkEnded has arrived; the list is read only after that wait.
        /// </summary>
        private List<AddMaterailTaskWorkingEventArgs> RunAddMaterial(AddMaterialTaskCommand command)
        {
            List<AddMaterailTaskWorkingEventArgs> reports = new List<AddMaterailTaskWorkingEventArgs>();
            ManualResetEventSlim ended = new ManualResetEventSlim();
            // Each TaskWorking argument is cast to the add-material type, so an argument of
            // another type would throw inside the handler.
            command.TaskWorking += (s, e) => reports.Add((AddMaterailTaskWorkingEventArgs)e);
            command.TaskWorkEnded += (s, e) => ended.Set();
            ThreadTaskManager.Instance.AddCommand(command);
            Assert.True(ended.Wait(5000));
            return reports;
        }

        [Fact]
        public void AddMaterialReportsEachFileThenTheEnd()
        {
            string picture = Path.Combine(m_dir, "a.jpg");
            File.WriteAllText(picture, "x");
            MaterialArrayList files = new MaterialArrayList();
            files.Add(Path.Combine(m_dir, "missing.jpg"));
            files.Add(picture);

            List<AddMaterailTaskWorkingEventArgs> reports = RunAddMaterial(new AddMaterialTaskCommand(files));

            // Two files give three reports, one per file in list order and then a closing report
            // with TotalCount -1. The missing file reports no material and
            // FAIL_FILE_NOT_FOUND_ERROR. PassedCount counts handled files, failures included (1,
            // then 2), and TotalCount is the list size, 2.
            Assert.Equal(3, reports.Count);
            Assert.Null(reports[0].Material);
            Assert.Equal(ErrorId.FAIL_FILE_NOT_FOUND_ERROR, reports[0].Error.ErrorID);
            Assert.Equal(picture, reports[1].Material.Filename);
            Assert.Null(reports[1].Error);
            Assert.Equal(new[] { 1, 2 }, reports.Take(2).Select(r => r.PassedCount));
            Assert.Equal(2, reports[1].TotalCount);
            Assert.Equal(-1, reports[2].TotalCount);
        }

        [Fact]
        public void FullTrayStopsAddingAndCountsTheFilesLeftOut()
        {
            int oldMax = PBEnvironment.MaterialMax;
            // A limit of 0 makes the tray full before the first file. MaterialMax is shared by all
            // tests, so finally puts it back.
            PBEnvironment.MaterialMax = 0;
            try
            {
                MaterialArrayList files = new MaterialArrayList();
                files.Add(Path.Combine(m_dir, "a.jpg"));
                files.Add(Path.Combine(m_dir, "b.jpg"));
                AddMaterialTaskCommand command = new AddMaterialTaskCommand(files);
                // With IsAddedMaterial set on a full tray, the first report is expected to carry
                // IsNumBeyond with PassedCount 2, counting both files as left out, and to be
                // followed only by the end report.
                command.IsAddedMaterial = true;

                List<AddMaterailTaskWorkingEventArgs> reports = RunAddMaterial(command);

                Assert.True(reports[0].IsNumBeyond);
                Assert.Equal(2, reports[0].PassedCount);
                Assert.Equal(-1, reports.Last().TotalCount);
                Assert.Equal(2, reports.Count);
            }
            finally
            {
                PBEnvironment.MaterialMax = oldMax;
            }
        }
    }
}
