/*
 * Checks the export path: how PbExportManager names the export file and frees a taken name, and
 * the frame size it picks for a use and quality. It also covers the upload quality and cut point
 * WebUploadExporter chooses for a web service's limits, and the render ExportRender builds for a
 * file export, including its 2D or 3D mode, cancellation and the project save that follows.
 * PbExportManager, PBEnvironment, PbTemplateMgr and PbProjectMgr keep static state shared across
 * tests, so settings such as the export folder, UseFor, WebUploadHD and the 3D flag are put back
 * in finally. Each test instance creates a temporary folder, and Dispose deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Briradex.Export;
using Briradex.PoolBar.FrameUI.DataModule.Project;
using Briradex.Stubs;
using PbCore;
using Poolbar.DataSource.RenderData;
using Poolbar.DataSource.TemplateData;
using Poolbar.DataSource.WebData;
using Poolbar.Timeline;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// The export: PbExportManager's settings and file names, WebUploadExporter's choice of quality
    /// for a service, and the render ExportProgressPage starts (the page and the progress dialogs
    /// are WPF and do not run here; the render is driven as the page drives it: start, then cancel
    /// through the control the events hand over).
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// The folder is unique per test instance, so names such as movie.m2ts never collide
        /// between tests and the folder can be checked for emptiness.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "exp-" + Guid.NewGuid().ToString("N"));

        public ExportTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        private class Scene : IEngineScene
        {
            public string Filename { get; set; }
            public long Duration { get; set; }
        }

        private class Timeline : IEngineTimeline
        {
            /// <summary>
            /// Scenes is settable so that Render and the 3D test can hand over any scene list.
            /// </summary>
            public IEnumerable<IEngineScene> Scenes { get; set; }
            public string AudioFile { get; set; }
        }

        [Fact]
        public void TheExportFileIsTheMainTitleInTheExportFolder()
        {
            // The export folder and the main title's text are shared settings, so both are saved
            // here and restored in finally.
            string oldFolder = PBEnvironment.ExporteFolder;
            ITitle mainTitle = PbTemplateMgr.GetCurrentTemplate().FindTitle(0);
            string oldText = mainTitle.Description;
            try
            {
                PBEnvironment.ExporteFolder = m_Folder;
                // The title is expected to become the file name with its outer spaces trimmed and
                // ':' and '/' removed, so " Trip: 2013/10/10 " gives "Trip 20131010".
                mainTitle.Description = " Trip: 2013/10/10 ";
                PbExportManager.MovieUseFor = VALUEMEANING.RESOLUTIONTYPEWEB;

                PbExportManager.InitializeFilePath();

                Assert.Equal("Trip 20131010", PbExportManager.FileName);
                Assert.Equal(Path.Combine(m_Folder, "Trip 20131010.mp4"), PbExportManager.FilePath);

                // The extension follows MovieUseFor: web use gives .mp4 and SD gives .mpg.
                PbExportManager.MovieUseFor = VALUEMEANING.RESOLUTIONTYPESD;
                PbExportManager.InitializeFilePath();
                Assert.Equal(Path.Combine(m_Folder, "Trip 20131010.mpg"), PbExportManager.FilePath);
            }
            finally
            {
                mainTitle.Description = oldText;
                PBEnvironment.ExporteFolder = oldFolder;
            }
        }

        [Fact]
        public void ATakenNameGetsTheFirstFreeNumber()
        {
            string wanted = Path.Combine(m_Folder, "movie.m2ts");
            PbExportManager.FileName = "movie";

            // A free path is accepted and kept unchanged as FilePath.
            Assert.True(PbExportManager.IsFilePathValid(wanted));
            Assert.Equal(wanted, PbExportManager.FilePath);

            File.WriteAllText(wanted, "taken");
            // A taken path is still accepted, but FilePath moves to the first free numbered name:
            // movie(1), then movie(2) once movie(1) is taken as well. FileName follows it without
            // the extension.
            Assert.True(PbExportManager.IsFilePathValid(wanted));
            Assert.Equal(Path.Combine(m_Folder, "movie(1).m2ts"), PbExportManager.FilePath);

            File.WriteAllText(Path.Combine(m_Folder, "movie(1).m2ts"), "taken");
            Assert.True(PbExportManager.IsFilePathValid(wanted));
            Assert.Equal(Path.Combine(m_Folder, "movie(2).m2ts"), PbExportManager.FilePath);
            Assert.Equal("movie(2)", PbExportManager.FileName);
        }

        [Fact]
        public void FrameSizeFollowsTheUseAndTheQuality()
        {
            int oldUse = PBEnvironment.UseFor;
            try
            {
                // For web use the MP4 quality decides the size, and ERMP4AVCQSw720 gives 1280x720.
                PBEnvironment.UseFor = VALUEMEANING.RESOLUTIONTYPEWEB;
                PbExportManager.MP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQSw720;
                PbExportManager.InitializeWidthAndHeight();
                Assert.Equal(1280u, PbExportManager.VideoWidth);
                Assert.Equal(720u, PbExportManager.VideoHeight);

                // For HD with an AVCHD file, the size comes from AVCHDQuality, here 1440x1080. SD
                // then gives 720x480 with the same settings.
                PBEnvironment.UseFor = VALUEMEANING.RESOLUTIONTYPEHD;
                PbExportManager.ExportFileType = ExportMediaType.EmtAvchdFile;
                PbExportManager.AVCHDQuality = RenderAVCHDQuality.ERAVCQAvchd555;
                PbExportManager.InitializeWidthAndHeight();
                Assert.Equal(1440u, PbExportManager.VideoWidth);
                Assert.Equal(1080u, PbExportManager.VideoHeight);

                PBEnvironment.UseFor = VALUEMEANING.RESOLUTIONTYPESD;
                PbExportManager.InitializeWidthAndHeight();
                Assert.Equal(720u, PbExportManager.VideoWidth);
                Assert.Equal(480u, PbExportManager.VideoHeight);
            }
            finally
            {
                PBEnvironment.UseFor = oldUse;
            }
        }

        /// <summary>
        /// Runs WebUploadExporter's size calculation for a movie of the given length on a service.
        /// </summary>
        private static bool ChooseUploadQuality(IServicesInfo service, long movieLength)
        {
            WebUploadExporter exporter = new WebUploadExporter();
            // The service info is a private field and CaculateFileSize a private method, so both
            // are reached by reflection; renaming either breaks this helper only at run time.
            typeof(WebUploadExporter).GetField("m_ServicesInfo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(exporter, service);
            // Apart from the service, the method's inputs are static settings: the selected
            // service, the export mode and the movie length in ms.
            PbExportManager.SelectedServiceType = service.ServiceId;
            PbExportManager.ExportMode = true;
            PbProjectMgr.CurrentMovieLength = movieLength;
            return (bool)typeof(WebUploadExporter).GetMethod("CaculateFileSize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(exporter, null);
        }

        [Fact]
        public void UploadQualityFitsTheServiceLimits()
        {
            // WebUploadHD changes the choice for YouTube, so it is held off here and restored
            // afterwards.
            bool oldHD = PBEnvironment.WebUploadHD;
            try
            {
                PBEnvironment.WebUploadHD = false;
                // This service allows 1200 s, 2147483648 bytes and 1920x1080. A 60000 ms movie
                // fits, so it gets MP4AVC_9M_720P, and an out point of -1 means no cut.
                WebService wide = new WebService { ServiceId = "dailymotion", MaxDuration = 1200, MaxSize = 2147483648, MaxWidth = 1920, MaxHeight = 1080 };
                Assert.True(ChooseUploadQuality(wide, 60000));
                Assert.Equal(RenderMP4AVCQuality.MP4AVC_9M_720P, PbExportManager.WebMP4AVCQuality);
                Assert.Equal(-1, PbExportManager.WebExportMp4OutPoint);

                // YouTube gets 360p unless HD upload is on; a small frame limit gives 360p too.
                wide.ServiceId = "youtube";
                Assert.True(ChooseUploadQuality(wide, 60000));
                Assert.Equal(RenderMP4AVCQuality.MP4AVC_3M_360P, PbExportManager.WebMP4AVCQuality);
                // This service allows 600 s, 104857600 bytes and 640x480.
                WebService small = new WebService { ServiceId = "mixivideo", MaxDuration = 600, MaxSize = 104857600, MaxWidth = 640, MaxHeight = 480 };
                Assert.True(ChooseUploadQuality(small, 60000));
                Assert.Equal(RenderMP4AVCQuality.MP4AVC_3M_360P, PbExportManager.WebMP4AVCQuality);

                // 20 minutes on a 10-minute, 100 MB service: cut at 600 s (17982 frames at 29.97),
                // and only 768 kbit/s keeps 600 s under 100 MB.
                Assert.True(ChooseUploadQuality(small, 1200000));
                Assert.Equal(RenderMP4AVCQuality.MP4AVC_768_CIF, PbExportManager.WebMP4AVCQuality);
                Assert.Equal(17982, PbExportManager.WebExportMp4OutPoint);

                // Even 384 kbit/s overfills a 1 MB service: the movie is cut at 15 s (449 frames).
                small.MaxSize = 1000000;
                Assert.True(ChooseUploadQuality(small, 60000));
                Assert.Equal(RenderMP4AVCQuality.MP4AVC_384_CIF, PbExportManager.WebMP4AVCQuality);
                // 15 s at 29.97 frames a second is 449.55 frames, and the expected 449 shows that
                // the out point is rounded down.
                Assert.Equal(449, PbExportManager.WebExportMp4OutPoint);
            }
            finally
            {
                PBEnvironment.WebUploadHD = oldHD;
            }
        }

        /// <summary>
        /// Renders the current timeline into the file as ExportProgressPage does; cancelAtProgress
        /// cancels through the progress event's control, as the page's stop does. Returns the
        /// ending event: "end", "error" or "canceled".
        /// </summary>
        private string Render(string fileName, bool cancelAtProgress)
        {
            // Two scenes, 5000 ms in all, go on the current project. The project, file type,
            // quality, standard and size are static settings that the written movie is later
            // checked against.
            List<IEngineScene> scenes = new List<IEngineScene>();
            scenes.Add(new Scene { Filename = "a.jpg", Duration = 2000 });
            scenes.Add(new Scene { Filename = "b.mov", Duration = 3000 });
            PbProjectMgr.CurrentProject.TimelineObject = new Timeline { Scenes = scenes };
            // The test below expects the 4:3 aspect to appear in the movie as
            // RenderAspectType.ERATStandard.
            PbProjectMgr.CurrentProject.Aspect = AspectType.Aspect4X3;
            PbProjectMgr.CurrentProject.VoiceChoice = VoiceType.Mix;
            PbProjectMgr.CurrentProject.MixRate = 30;
            PbExportManager.ExportFileType = ExportMediaType.EmtAvchdFile;
            PbExportManager.AVCHDQuality = RenderAVCHDQuality.ERAVCQAvchd555;
            PbExportManager.VideoMode = ExportStandar.EsdPAL;
            PbExportManager.VideoWidth = 1440;
            PbExportManager.VideoHeight = 1080;

            // The handlers are attached before the start command so that no event is lost; ending
            // is set in a callback and read only after the wait.
            IRenderOperator render = ExportRender.CreateFileRender(fileName);
            string ending = null;
            ManualResetEventSlim ended = new ManualResetEventSlim();
            render.EventHandler.OnRenderring += (s, e) =>
            {
                if (cancelAtProgress)
                {
                    e.ProcessControl.Cancel();
                }
            };
            render.EventHandler.OnRenderEnd += (s, e) => { ending = "end"; ended.Set(); };
            render.EventHandler.OnRenderError += (s, e) => { ending = "error"; ended.Set(); };
            render.EventHandler.OnRenderCanceled += (s, e) => { ending = "canceled"; ended.Set(); };
            render.Operate.Id = RenderCommandID.RENDER_START;
            render.Operate.raise_OnCommandChange(null);
            // With a 20 s limit, a stuck render fails the test instead of hanging it.
            Assert.True(ended.Wait(TimeSpan.FromSeconds(20)));
            return ending;
        }

        [Fact]
        public void TheRenderWritesTheMovieWithTheExportSettings()
        {
            string movie = Path.Combine(m_Folder, "movie.m2ts");

            Assert.Equal("end", Render(movie, false));

            string written = File.ReadAllText(movie);
            // The movie is read as text and must show each setting that reached the render: the
            // AVCHD quality, 1440x1080, the aspect, PAL, the scene b.mov and the mix settings.
            Assert.Contains("AVCHD " + RenderAVCHDQuality.ERAVCQAvchd555, written);
            Assert.Contains("1440x1080, aspect: " + RenderAspectType.ERATStandard + ", standard: " + ExportStandar.EsdPAL, written);
            Assert.Contains("b.mov", written);
            Assert.Contains("sound: " + VoiceType.Mix + ", mix rate: 30", written);
        }

        [Fact]
        public void AFileExportRendersIn2DUnlessTheTemplateIs3DWhateverAnUploadLeft()
        {
            // The template's 3D flag is shared, so it is saved here and restored in finally.
            bool old3D = PbTemplateMgr.IsCurrent3DTemplate;
            string movie = Path.Combine(m_Folder, "movie.m2ts");
            // An empty scene list is enough, because only the render's mode is checked and nothing
            // is rendered.
            PbProjectMgr.CurrentProject.TimelineObject = new Timeline { Scenes = new List<IEngineScene>() };
            try
            {
                PbTemplateMgr.IsCurrent3DTemplate = false;
                // With ExportMode cleared, Rendermode is expected to be 1 for a 2D template and 0
                // for a 3D one.
                PbExportManager.ExportMode = false;
                Assert.Equal(1u, ExportRender.CreateFileRender(movie).Rendermode);
                PbTemplateMgr.IsCurrent3DTemplate = true;
                Assert.Equal(0u, ExportRender.CreateFileRender(movie).Rendermode);
            }
            finally
            {
                PbTemplateMgr.IsCurrent3DTemplate = old3D;
            }
        }

        /// <summary>
        /// After a successful export PbExportManager.SaveProject records the project with the
        /// movie (its window handle comes from the WPF main window, so its two steps run here
        /// with a history file of the test's own).
        /// </summary>
        [Fact]
        public void AfterTheExportTheProjectIsSavedWithTheMovieInItsHistory()
        {
            string movie = Path.Combine(m_Folder, "movie.m2ts");
            // The save runs after a finished render, just as it does after a real export.
            Assert.Equal("end", Render(movie, false));
            string vmp = Path.Combine(m_Folder, "movie.vmp");
            string thumbnail = Path.Combine(m_Folder, "VMCtmp1.JPG");
            File.WriteAllText(thumbnail, "thumbnail");
            // The history file lies in the test folder, so this test's entries stay apart from
            // every other history.
            ProjectMgr history = new ProjectMgr(Path.Combine(m_Folder, ProjectMgr.HISTORY_FILE_NAME));

            // WriteXml records the project, thumbnail and movie, and SaveProject then writes the
            // .vmp with no window handle. The history must then hold exactly one entry linking the
            // .vmp path to the movie path.
            history.WriteXml(vmp, thumbnail, movie);
            Assert.True(PbProjectMgr.SaveProject(vmp, false, IntPtr.Zero));

            Assert.True(File.Exists(vmp));
            IProjectInfo entry = Assert.Single(history.ProjectInfoList);
            Assert.Equal(vmp, entry.VmpPath);
            Assert.Equal(movie, entry.ExportFilePathOrURL);
        }

        [Fact]
        public void ACanceledRenderLeavesNoMovie()
        {
            string movie = Path.Combine(m_Folder, "movie.m2ts");

            Assert.Equal("canceled", Render(movie, true));

            // After the cancel the folder holds no file at all, so no partly written movie is
            // kept.
            Assert.Empty(Directory.GetFiles(m_Folder));
        }
    }
}
