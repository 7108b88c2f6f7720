/*
 * Drives the engine facade and the timeline preview player end to end on a three-scene timeline.
 * The tests check render events and the written file, cancellation, out points, preview seeking
 * and fast backward, frame counting, media length, slow rates and play lists. Scene and Timeline
 * are minimal IEngineScene and IEngineTimeline implementations filled by ThreeScenes. Render and
 * PreviewEvents turn the engine's callbacks into lists the tests can inspect, and they wait with a
 * timeout because the callbacks may come from other threads. Each test gets its own temporary
 * folder, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PbCore;
using Poolbar.DataSource.PreviewData;
using Poolbar.DataSource.RenderData;
using Poolbar.Timeline;
using Poolbar.Timeline.UIMgr;
using Xunit;

namespace Briradex.Tests
{
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// The cancel test expects this per-test folder to stay empty, so nothing else may be
        /// written into it.
        /// </summary>
        private readonly string m_dir;

        public EngineTests()
        {
            m_dir = Path.Combine(Path.GetTempPath(), "EngineTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        private class Scene : IEngineScene
        {
            public string Filename { get; set; }
            public long Duration { get; set; }
        }

        private class Timeline : IEngineTimeline
        {
            /// <summary>
            /// The list is public so that ThreeScenes can fill it, and Scenes hands out the same
            /// list.
            /// </summary>
            public List<Scene> SceneList = new List<Scene>();
            public IEnumerable<IEngineScene> Scenes { get { return SceneList; } }
            public string AudioFile { get; set; }
        }

        /// <summary>
        /// The scenes play back to back: a.jpg from 0 to 2000 ms, b.mp4 from 2000 to 5000 ms and
        /// c.jpg from 5000 to 6500 ms, 6500 ms in all.
        /// </summary>
        private static Timeline ThreeScenes()
        {
            Timeline timeline = new Timeline();
            timeline.SceneList.Add(new Scene { Filename = "a.jpg", Duration = 2000 });
            timeline.SceneList.Add(new Scene { Filename = "b.mp4", Duration = 3000 });
            timeline.SceneList.Add(new Scene { Filename = "c.jpg", Duration = 1500 });
            timeline.AudioFile = "song.mp3";
            return timeline;
        }

        /// <summary>
        /// Starts a render and collects its events ("start", "progress", "end", "cancel",
        /// "error") until it finishes.
        /// </summary>
        private static List<Tuple<string, long>> Render(IRenderOperator render, bool cancelOnFirstProgress)
        {
            // Each event becomes a (name, value) pair so that all kinds fit in one list:
            // TotalLength for start, Process for progress, end and cancel, ErrorCode for error.
            List<Tuple<string, long>> events = new List<Tuple<string, long>>();
            // This is set by end, cancel or error, whichever comes.
            ManualResetEvent done = new ManualResetEvent(false);
            RenderHandler handler = render.EventHandler;
            handler.OnRenderStart += (s, e) => events.Add(Tuple.Create("start", e.TotalLength));
            handler.OnRenderring += (s, e) =>
            {
                events.Add(Tuple.Create("progress", e.Process));
                if (cancelOnFirstProgress)
                {
                    // Cancelling inside the first progress callback, through the control the event
                    // hands over, stops the render partway.
                    e.ProcessControl.Cancel();
                }
            };
            handler.OnRenderEnd += (s, e) => { events.Add(Tuple.Create("end", e.Process)); done.Set(); };
            handler.OnRenderCanceled += (s, e) => { events.Add(Tuple.Create("cancel", e.Process)); done.Set(); };
            handler.OnRenderError += (s, e) => { events.Add(Tuple.Create("error", e.ErrorCode)); done.Set(); };
            // A render is started by setting the command id on Operate and raising its change
            // event; the handlers above are attached first so that no early event is missed.
            render.Operate.Id = RenderCommandID.RENDER_START;
            render.Operate.raise_OnCommandChange(null);
            // With a 10 s limit, a hung render fails the test instead of blocking the run.
            Assert.True(done.WaitOne(10000));
            return events;
        }

        [Fact]
        public void Render_ThreeScenes_WritesTheFileAndReportsStartProgressEnd()
        {
            string file = Path.Combine(m_dir, "movie.mp4");
            IRenderOperator render = new Qualeno.EngineFacade.EngineFacade().CreateRender(ThreeScenes());
            render.ExportFilename = file;
            render.Mp4AvcQuality = RenderMP4AVCQuality.MP4AVC_3M_360P;

            List<Tuple<string, long>> events = Render(render, false);

            // Start and end both report the 6500 ms total. Every event between them must be
            // progress, there must be more than one, the values may never decrease, and the last
            // must reach 6500.
            Assert.Equal(Tuple.Create("start", 6500L), events.First());
            Assert.Equal(Tuple.Create("end", 6500L), events.Last());
            List<long> progress = events.Skip(1).Take(events.Count - 2).Select(e => e.Item2).ToList();
            Assert.All(events.Skip(1).Take(events.Count - 2), e => Assert.Equal("progress", e.Item1));
            Assert.True(progress.Count > 1);
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal(6500L, progress.Last());
            // The written file is read as text, and each scene line gives times accumulated over
            // the earlier scenes, so scene 3 begins at 2000 + 3000 = 5000 ms.
            string text = File.ReadAllText(file);
            Assert.Contains("MP4 MP4AVC_3M_360P", text);
            Assert.Contains("Length: 6500 ms", text);
            Assert.Contains("Scene 2: 2000 ms to 5000 ms, b.mp4", text);
            Assert.Contains("Scene 3: 5000 ms to 6500 ms, c.jpg", text);
        }

        [Fact]
        public void Render_CancelledMidway_ReportsCancelAndLeavesNoFile()
        {
            string file = Path.Combine(m_dir, "movie.mp4");
            IRenderOperator render = new Qualeno.EngineFacade.EngineFacade().CreateRender(ThreeScenes());
            render.ExportFilename = file;

            List<Tuple<string, long>> events = Render(render, true);

            // A cancelled render ends with a cancel event, never an end event, and leaves no
            // output file in the folder.
            Assert.Equal("cancel", events.Last().Item1);
            Assert.DoesNotContain(events, e => "end" == e.Item1);
            Assert.Empty(Directory.GetFiles(m_dir));
        }

        [Fact]
        public void Render_OutPoint_EndsTheMovieThere()
        {
            string file = Path.Combine(m_dir, "movie.mp4");
            IRenderOperator render = new Qualeno.EngineFacade.EngineFacade().CreateRender(ThreeScenes());
            render.ExportFilename = file;
            // 2.5 s at 29.97 frames a second.
            render.ExportOutPoint = 75;

            // The out point is a frame number: 75 / 29.97 s ≈ 2502.5 ms, reported as 2502. The
            // movie therefore stops inside b.mp4, and c.jpg is never written.
            List<Tuple<string, long>> events = Render(render, false);

            Assert.Equal(Tuple.Create("end", 2502L), events.Last());
            string text = File.ReadAllText(file);
            Assert.Contains("Scene 2: 2000 ms to 2502 ms, b.mp4", text);
            Assert.DoesNotContain("c.jpg", text);
        }

        /// <summary>
        /// Collects the events of a preview player with the frame they report.
        /// </summary>
        private class PreviewEvents
        {
            /// <summary>
            /// The list is guarded by its own lock, and PulseAll on the same object wakes WaitFor
            /// whenever Add records an event.
            /// </summary>
            private readonly List<Tuple<string, ulong>> m_Events = new List<Tuple<string, ulong>>();

            public PreviewEvents(PreviewHandler handler)
            {
                handler.OnPreviewStart += (s, e) => Add("start", e);
                handler.OnPreviewPlay += (s, e) => Add("play", e);
                handler.OnPreviewEnd += (s, e) => Add("end", e);
            }

            private void Add(string name, IPreviewEventArgs e)
            {
                lock (m_Events)
                {
                    // The frame index is kept so that tests can check where a play or end event
                    // happened.
                    m_Events.Add(Tuple.Create(name, e.CurrentFrameIndex));
                    Monitor.PulseAll(m_Events);
                }
            }

            public int Count
            {
                get { lock (m_Events) { return m_Events.Count; } }
            }

            /// <summary>
            /// Waits for an event from index on that matches; null after 5 s.
            /// </summary>
            public Tuple<string, ulong> WaitFor(int from, Func<Tuple<string, ulong>, bool> match)
            {
                // The deadline is fixed once, so repeated wakeups never stretch the 5 s limit.
                DateTime until = DateTime.Now.AddSeconds(5);
                lock (m_Events)
                {
                    while (true)
                    {
                        // Only events at index from or later are searched, so a test that passes
                        // the Count taken before a command sees only what came after it.
                        Tuple<string, ulong> found = m_Events.Skip(from).FirstOrDefault(match);
                        if (null != found || DateTime.Now > until)
                        {
                            return found;
                        }
                        // Wait releases the lock so Add can record events, and the 100 ms timeout
                        // rechecks the deadline even when no event comes.
                        Monitor.Wait(m_Events, 100);
                    }
                }
            }
        }

        [Fact]
        public void Preview_PlayThenSeek_ReportsTheNewPosition()
        {
            PreviewCommand command;
            PreviewHandler handler;
            // The command object carries later preview commands, and the handler's events feed
            // PreviewEvents; finally releases the player even when an assertion fails.
            Assert.True(PreviewMgr.CreateTimelinePlayer(ThreeScenes(), out command, out handler));
            PreviewEvents events = new PreviewEvents(handler);
            try
            {
                // The test waits for the start event before it sends Play.
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Start, command, 0, 0);
                Assert.NotNull(events.WaitFor(0, e => "start" == e.Item1));
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Play, command, 0);

                // Count is taken before the Cue, so the waits below look only at events that
                // follow the seek.
                int before = events.Count;
                // After the Cue to frame 120, the player is expected to report a play event at
                // exactly frame 120 and then to keep playing past it.
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Cue, command, 120, 0, 0);

                Assert.NotNull(events.WaitFor(before, e => "play" == e.Item1 && 120 == e.Item2));
                Assert.NotNull(events.WaitFor(before, e => "play" == e.Item1 && e.Item2 > 120));
                // The player's length in frames must equal the 6500 ms timeline converted by the
                // same MsToFrames the timeline uses.
                Assert.Equal(GlobalVideoStandardMgr.MsToFrames(6500), PreviewMgr.GetState(command).PreviewFrames);
            }
            finally
            {
                PreviewMgr.Release(command);
            }
        }

        [Fact]
        public void Preview_FastBackwardToTheStart_ReportsTheEnd()
        {
            PreviewCommand command;
            PreviewHandler handler;
            Assert.True(PreviewMgr.CreateTimelinePlayer(ThreeScenes(), out command, out handler));
            PreviewEvents events = new PreviewEvents(handler);
            try
            {
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Start, command, 20, 0);
                // A negative speed plays backward, and it is expected to stop at frame 0 and raise
                // an end event instead of going below the start.
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.StartFWDPlay, command, -2);

                Assert.NotNull(events.WaitFor(0, e => "end" == e.Item1));
                Assert.Equal(0UL, PreviewMgr.GetState(command).CurrentFrameIndex);
            }
            finally
            {
                PreviewMgr.Release(command);
            }
        }

        [Fact]
        public void TimelineFrames_AreTheEnginesFrames()
        {
            // A scene ten minutes into the movie: the story board counts the frames the player reports.
            SourceRange range = new SourceRange(600000, 4000);
            // The end is checked against MsToFrames of the absolute end time, 604000 ms, not
            // against the 4000 ms length converted alone, so rounding the start and the length
            // separately cannot put the end one frame off.
            Assert.Equal(GlobalVideoStandardMgr.MsToFrames(600000), range.FrameBegin);
            Assert.Equal(GlobalVideoStandardMgr.MsToFrames(604000), range.FrameBegin + range.FrameDuration);
        }

        [Fact]
        public void MediaLength_OfAnEmptyFileIsUnreadable()
        {
            foreach (string name in new[] { "empty.wmv", "empty.wma", "empty.mp4" })
            {
                string path = Path.Combine(m_dir, name);
                File.WriteAllBytes(path, new byte[0]);
                // A zero-byte file gives -1 for each of the three formats, not 0 and not an
                // exception.
                Assert.Equal(-1, MediaInfo.GetLength(path));
            }
        }

        [Fact]
        public void SlowRate_StepsToSlowerSpeedsAndBack()
        {
            ITimelinePreviewRate rate = TimelinePreviewRate.GetCurrentRate();
            // Rates are compared through 1 / Rate: the current rate is half speed, the next is
            // quarter speed, and three NextRate steps return to the starting rate.
            Assert.Equal(0.5, 1 / rate.Rate);
            Assert.Equal(0.25, 1 / rate.NextRate.Rate);
            Assert.Equal(rate.Rate, rate.NextRate.NextRate.NextRate.Rate);
        }

        [Fact]
        public void PlayList_ReadsTheMaterialsItNames()
        {
            File.WriteAllText(Path.Combine(m_dir, "a.jpg"), "x");
            File.WriteAllText(Path.Combine(m_dir, "notes.txt"), "x");
            string list = Path.Combine(m_dir, "list.mpl");
            // The list names materials relative to its own folder, one per line, and the blank
            // line, the .txt file and the missing file are all expected to be skipped. That leaves
            // only a.jpg, with its full path.
            File.WriteAllLines(list, new[] { "a.jpg", "", "notes.txt", "missing.mp4" });

            IPlayList playList = new PlayListBuilder(list).Build();

            Assert.Equal(new object[] { Path.Combine(m_dir, "a.jpg") }, playList.ReadFiles().Cast<object>().ToArray());
            PlayListBuilder builder = new PlayListBuilder(list);
            // Once the builder has been reset to a single material, Build is expected to return
            // null instead of a play list.
            builder.Reset(Path.Combine(m_dir, "a.jpg"));
            Assert.Null(builder.Build());
        }
    }
}
