/*
 * Tests project and material handling through the static PbProjectMgr and PbMaterialMgr. Both the
 * constructor and Dispose create a new project and clear the tray, so each test starts empty and
 * leaves nothing behind. All files live in a fresh temporary folder that holds a small picture and
 * video. The tests cover save and load round trips, the changed flag, the project history kept by
 * ProjectMgr, dropping scenes whose files are missing, a failed load, and turning, 3D marking,
 * expanding and removing materials.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Briradex.PoolBar.FrameUI.DataModule.Project;
using PbCore;
using Poolbar.DataSource.ProjectData;
using Poolbar.EngineFacade;
using PreviewControls;
using Xunit;

namespace Briradex.Tests
{
    public class ProjectTests : IDisposable
    {
        private readonly string m_dir;
        private readonly string m_picture;
        private readonly string m_video;

        /// <summary>
        /// xUnit builds a new instance for every test and calls Dispose after it, so each test gets
        /// its own folder.
        /// </summary>
        public ProjectTests()
        {
            m_dir = Path.Combine(Path.GetTempPath(), "ProjectTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
            m_picture = Path.Combine(m_dir, "a.jpg");
            m_video = Path.Combine(m_dir, "b.mp4");
            File.WriteAllText(m_picture, "x");
            File.WriteAllText(m_video, "x");
            PbProjectMgr.CreateProject();
            PbMaterialMgr.RemoveClearMaterial();
        }

        public void Dispose()
        {
            PbProjectMgr.CreateProject();
            PbMaterialMgr.RemoveClearMaterial();
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// The Animation is built directly with a chosen media length and appended to the tray, so
        /// no real video content is needed.
        /// </summary>
        private Animation AddVideo(ulong length)
        {
            Animation video = new Animation(m_video, false, length);
            PbMaterialMgr.GetMaterialCollection().Add(video);
            return video;
        }

        private StillPicture AddPicture()
        {
            FacadeException error;
            // AddMaterial only creates the material. The helper adds it to the tray itself, as
            // AddVideo does.
            StillPicture picture = (StillPicture)PbMaterialMgr.AddMaterial(m_picture, out error);
            PbMaterialMgr.GetMaterialCollection().Add(picture);
            return picture;
        }

        [Fact]
        public void ProjectWithTwoMaterialsIsLoadedBackEqual()
        {
            StillPicture picture = AddPicture();
            // TrunRight once from Landscape gives Right90. The video of length 12000, cut in steps
            // of 5000, becomes three pieces: the header covering 0 to 5000, then 5000 to 10000,
            // then 10000 to 12000.
            PbMaterialMgr.TrunRight(picture);
            Animation video = AddVideo(12000);
            PbMaterialMgr.SetTo3DLogic(video, true);
            PbMaterialMgr.ExtendOneAnimation(video, 5000);
            PbProject project = PbProjectMgr.CurrentProject;
            project.Aspect = AspectType.Aspect4X3;
            project.MixRate = 30;
            project.MovieLength = 60000;
            project.VoiceChoice = VoiceType.Mix;
            project.TacticOrder = TacticOrderOfMaterials.ShootingDate;
            project.AudioFile = Path.Combine(m_dir, "song.mp3");
            string path = Path.Combine(m_dir, "p.vmp");

            Assert.True(PbProjectMgr.SaveProject(path, false, IntPtr.Zero));
            PbProjectMgr.CreateProject();
            PbMaterialMgr.RemoveClearMaterial();
            // The reload happens after the project and tray were cleared, so every value asserted
            // below comes from the file.
            Assert.True(PbProjectMgr.LoadProject(path));

            project = PbProjectMgr.CurrentProject;
            Assert.Equal(path, project.Filename);
            Assert.Equal(AspectType.Aspect4X3, project.Aspect);
            Assert.Equal(30u, project.MixRate);
            Assert.Equal(60000, project.MovieLength);
            Assert.Equal(VoiceType.Mix, project.VoiceChoice);
            Assert.Equal(TacticOrderOfMaterials.ShootingDate, project.TacticOrder);
            Assert.Equal(Path.Combine(m_dir, "song.mp3"), project.AudioFile);
            // song.mp3 was never created, so the load marks the audio as missing. No timeline was
            // saved, so TimelineObject is null, and a fresh load does not count as a change.
            Assert.Equal(UserAudioType.PROJECT, project.AudioType);
            Assert.True(PbProjectMgr.IsLoadProjectMissAudio);
            Assert.Null(project.TimelineObject);

            MaterialAdvanceCollection tray = PbMaterialMgr.GetMaterialCollection();
            // GetMaterialNum counts the two materials, while the tray also holds the two extra
            // pieces: the picture, the video header, and the pieces at 5000 and 10000. The last
            // piece therefore starts at 10000 and lasts 2000.
            Assert.Equal(2, PbMaterialMgr.GetMaterialNum());
            Assert.Equal(4, tray.Count);
            Assert.Equal(StillOrientationEnum.Right90, tray[0].Orientation);
            Animation loaded = (Animation)tray[1];
            Assert.Equal(12000ul, loaded.MediaLength);
            // The same 3D call that gives a picture UnilateralCross2D gives a video
            // Stereoscopic3D.
            Assert.Equal(TreeDStructureInfoEnum.Stereoscopic3D, loaded.TreeDFrameStructure);
            Assert.True(loaded.IsExtend);
            Assert.Equal(3, loaded.ExpandedCount);
            Assert.Equal(10000ul, ((IAnimation)tray[3]).StartPoint);
            Assert.Equal(2000ul, tray[3].Timelength);
            Assert.False(PbProjectMgr.IsChanged);
        }

        [Fact]
        public void ChangedProjectReportsChangedUntilSaved()
        {
            Assert.False(PbProjectMgr.IsChanged);
            Assert.True(PbProjectMgr.IsNeverSaved);
            AddPicture();
            PbProjectMgr.SetProjectChanged(IntPtr.Zero);

            // A save into a folder that does not exist returns false and leaves both flags as they
            // were. Only the successful save clears them.
            Assert.False(PbProjectMgr.SaveProject(Path.Combine(m_dir, "missing", "p.vmp"), false, IntPtr.Zero));
            Assert.True(PbProjectMgr.IsChanged);
            Assert.True(PbProjectMgr.IsNeverSaved);

            Assert.True(PbProjectMgr.SaveProject(Path.Combine(m_dir, "p.vmp"), false, IntPtr.Zero));
            Assert.False(PbProjectMgr.IsChanged);
            Assert.False(PbProjectMgr.IsNeverSaved);
        }

        /// <summary>
        /// Every save under the project's own name reaches the history the project list shows;
        /// the entry that Save As or an export wrote keeps its movie.
        /// </summary>
        [Fact]
        public void SavedProjectIsInTheHistoryAndKeepsItsEntry()
        {
            string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Pointing XDG_CONFIG_HOME at the temporary folder moves the settings file, and with
            // it the history, under m_dir, as the StartsWith check confirms. The old value is
            // restored in finally.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_dir);
            try
            {
                string path = Path.Combine(m_dir, "p.vmp");
                ProjectMgr history = new ProjectMgr();
                Assert.StartsWith(m_dir, PBEnvironment.SettingsFilePath);

                Assert.True(PbProjectMgr.SaveProject(path, false, IntPtr.Zero));
                // The history object was made before the save and still sees the new entry, so
                // ProjectInfoList reflects saves made after the object was created.
                Assert.Equal(path, Assert.Single(history.ProjectInfoList).VmpPath);

                // After an export-style entry is written, a plain save of the same path keeps the
                // single entry and its "movie.mp4".
                history.WriteXml(path, "t.jpg", "movie.mp4");
                Assert.True(PbProjectMgr.SaveProject(path, false, IntPtr.Zero));
                Assert.Equal("movie.mp4", Assert.Single(history.ProjectInfoList).ExportFilePathOrURL);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            }
        }

        /// <summary>
        /// The saved timeline loses the scenes of files that are gone and is laid out again;
        /// with none left the project has no timeline.
        /// </summary>
        [Fact]
        public void ScenesOfMissingFilesAreLeftOutOfTheLoadedTimeline()
        {
            string path = Path.Combine(m_dir, "p.vmp");
            // The hand-written project has one scene whose file does not exist and one whose file
            // does. The missing scene is dropped and the picture scene moves to start at 0. Once
            // the picture is deleted too, no scene is left and TimelineObject is null.
            File.WriteAllText(path, "<VMCreatorProject><Timeline>"
                + "<Scene Type=\"Video\" File=\"" + Path.Combine(m_dir, "gone.mp4") + "\" In=\"0\" Duration=\"5000\"/>"
                + "<Scene Type=\"Image\" File=\"" + m_picture + "\" In=\"0\" Duration=\"4000\"/>"
                + "</Timeline></VMCreatorProject>");

            Assert.True(PbProjectMgr.LoadProject(path));
            Source scene = Assert.Single(((MovieTimeline)PbProjectMgr.CurrentProject.TimelineObject).Scenes);
            Assert.Equal(m_picture, scene.MaterialFile);
            Assert.Equal(0ul, scene.TimelineRange.TimeBegin);

            File.Delete(m_picture);
            Assert.True(PbProjectMgr.LoadProject(path));
            Assert.Null(PbProjectMgr.CurrentProject.TimelineObject);
        }

        [Fact]
        public void LoadOfNoProjectFailsAndKeepsTheCurrentProject()
        {
            string path = Path.Combine(m_dir, "other.vmp");
            // A file whose root is not a project makes LoadProject return false, leaving the
            // current project object and the one-picture tray untouched.
            File.WriteAllText(path, "<plist/>");
            PbProject before = PbProjectMgr.CurrentProject;
            AddPicture();

            Assert.False(PbProjectMgr.LoadProject(path));
            Assert.Same(before, PbProjectMgr.CurrentProject);
            Assert.Equal(1, PbMaterialMgr.GetMaterialNum());
        }

        [Fact]
        public void MaterialsAreAddedTurnedSetTo3DAndRemoved()
        {
            FacadeException error;
            // A missing file gives null with FAIL_FILE_NOT_FOUND_ERROR. A text file also gives
            // null, with some error set.
            Assert.Null(PbMaterialMgr.AddMaterial(Path.Combine(m_dir, "gone.jpg"), out error));
            Assert.Equal((int)ErrorId.FAIL_FILE_NOT_FOUND_ERROR, error.ErrorID);
            string text = Path.Combine(m_dir, "notes.txt");
            File.WriteAllText(text, "x");
            Assert.Null(PbMaterialMgr.AddMaterial(text, out error));
            Assert.NotNull(error);

            StillPicture picture = AddPicture();
            // TurnLeft then TrunRight brings the picture back to Landscape.
            PbMaterialMgr.TurnLeft(picture);
            Assert.Equal(StillOrientationEnum.Left90, picture.Orientation);
            PbMaterialMgr.TrunRight(picture);
            Assert.Equal(StillOrientationEnum.Landscape, picture.Orientation);

            PbMaterialMgr.SetTo3DLogic(picture, true);
            Assert.Equal(TreeDStructureInfoEnum.UnilateralCross2D, picture.TreeDFrameStructure);
            PbMaterialMgr.SetTo3DLogic(picture, false);
            Assert.Equal(TreeDStructureInfoEnum.Normal, picture.TreeDFrameStructure);

            Animation video = AddVideo(9000);
            // The 9000-long video in steps of 3000 becomes three pieces, so the tray holds the
            // picture, the header and two more pieces. CheckMaterialExist still finds the
            // upper-cased path.
            PbMaterialMgr.ExtendOneAnimation(video, 3000);
            MaterialAdvanceCollection tray = PbMaterialMgr.GetMaterialCollection();
            Assert.Equal(4, tray.Count);
            Assert.Equal(1, tray.ExpandAnimationCount);
            Assert.True(tray.CheckMaterialExist(m_video.ToUpperInvariant()));

            // Closing through the header with the same step removes the two extra pieces and gives
            // the video back its full length of 9000.
            PbMaterialMgr.CloseOneAnimation(((IAnimation)tray[2]).Header, 3000);
            Assert.Equal(2, tray.Count);
            Assert.Equal(9000ul, video.Timelength);

            PbMaterialMgr.ExtendOneAnimation(video, 3000);
            // Removing the last piece removes the whole video with all its pieces, leaving the
            // picture alone at index 0.
            PbMaterialMgr.RemoveMaterial(tray[3]);
            Assert.Single(tray);
            Assert.Same(picture, tray[0]);

            PbMaterialMgr.RemoveClearMaterial();
            Assert.Equal(0, PbMaterialMgr.GetMaterialNum());
        }

        [Fact]
        public void VideoNoLongerThanOneStepIsNotExpanded()
        {
            Animation video = AddVideo(3000);
            // A video no longer than one step stays a single unexpanded item.
            PbMaterialMgr.ExtendOneAnimation(video, 3000);
            Assert.False(video.IsExtend);
            Assert.Single(PbMaterialMgr.GetMaterialCollection());
        }

        [Fact]
        public void HistoryIsWrittenAppendedDeletedAndReadBack()
        {
            string history = Path.Combine(m_dir, "data", ProjectMgr.HISTORY_FILE_NAME);
            string first = Path.Combine(m_dir, "first.vmp");
            string second = Path.Combine(m_dir, "second.vmp");
            File.WriteAllText(first, "x");
            File.WriteAllText(second, "x");
            // This ProjectMgr reads and writes the given file in a data subfolder, apart from the
            // settings path.
            ProjectMgr manager = new ProjectMgr(history);
            Assert.Empty(manager.ProjectInfoList);

            manager.WriteXml(first, "t1.jpg", string.Empty);
            manager.WriteXml(second, "t2.jpg", "http://example.org/movie");
            // Writing first again does not add a third entry. The list holds second then first,
            // and first carries the values of its latest write. Title is the file name without its
            // extension.
            manager.WriteXml(first, "t3.jpg", "movie.mp4");

            IList<IProjectInfo> projects = manager.ProjectInfoList;
            Assert.Equal(new[] { second, first }, projects.Select(p => p.VmpPath));
            Assert.Equal("t3.jpg", projects[1].ThumbnailPath);
            Assert.Equal("movie.mp4", projects[1].ExportFilePathOrURL);
            Assert.Equal("second", projects[0].Title);

            // Once second.vmp is deleted, the next read drops its entry and also rewrites the
            // history file without it.
            File.Delete(second);
            Assert.Equal(new[] { first }, manager.ProjectInfoList.Select(p => p.VmpPath));
            Assert.DoesNotContain("second.vmp", File.ReadAllText(history));
        }
    }
}
