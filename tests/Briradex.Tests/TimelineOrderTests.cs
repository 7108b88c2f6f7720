/*
 * Checks how the static project, material and template managers build a movie timeline from the
 * tray's materials. The constructor and Dispose both reset that shared state (new project, cleared
 * materials) and each test gets its own temporary folder. The first two tests call
 * SaveAllPriority, then SetTemplate, then MakeTimeline, with music and movie length set on the
 * current project beforehand. The last test builds a MovieTimeline directly and checks that Layout
 * reassigns title types by position after the scene list is reordered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PbCore;
using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.TemplateData;
using Poolbar.EngineFacade;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// Making the timeline (job 16) as the preview stage does it: the tray's materials in the
    /// order fixed by SaveAllPriority, a split video as its steps (job 10), on the chosen template
    /// with the chosen music.
    /// </summary>
    public class TimelineOrderTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance through the GUID, so material and music files of different
        /// tests never share a path.
        /// </summary>
        private readonly string m_dir;

        public TimelineOrderTests()
        {
            m_dir = Path.Combine(Path.GetTempPath(), "TimelineOrderTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
            // The managers are static, so the project and material list are reset before each test
            // rather than rebuilt with the class.
            PbProjectMgr.CreateProject();
            PbMaterialMgr.RemoveClearMaterial();
        }

        public void Dispose()
        {
            // Leaves the static managers empty for the next test, then removes every file the test
            // wrote.
            PbProjectMgr.DestroyTimeline();
            PbProjectMgr.CreateProject();
            PbMaterialMgr.RemoveClearMaterial();
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Returns the full path so assertions can compare it with a material's Filename.
        /// </summary>
        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(m_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void TimelineTakesMaterialsByShootingDateOnChosenTemplateAndMusic()
        {
            FacadeException error;
            StillPicture late = (StillPicture)PbMaterialMgr.AddMaterial(WriteFile("late.jpg", "x"), out error);
            // A photo library date, written as the culture writes dates.
            late.DateTime = new DateTime(2022, 1, 5).ToString(CultureInfo.CurrentCulture);
            // A 7000 ms video; its date below is in the sortable "s" format while the photo's
            // follows the current culture, so the shooting-date order must read both.
            Animation video = new Animation(WriteFile("video.mp4", "x"), false, 7000);
            video.DateTime = new DateTime(2020, 6, 1).ToString("s", CultureInfo.InvariantCulture);
            PbMaterialMgr.GetMaterialCollection().Add(late);
            PbMaterialMgr.GetMaterialCollection().Add(video);
            // Splitting in 3000 ms steps gives three scenes starting at 0, 3000 and 6000, the last
            // lasting 7000 - 6000 = 1000.
            PbMaterialMgr.ExtendOneAnimation(video, 3000);

            PbTemplateMgr.SetCurrentTemplate(0, 0);
            Template template = PbTemplateMgr.GetCurrentTemplate();
            // The WAV is moved into m_dir so Dispose deletes it with the folder.
            string music = TemplateTests.WriteWav(12);
            File.Move(music, Path.Combine(m_dir, "music.wav"));
            music = Path.Combine(m_dir, "music.wav");
            PbProjectMgr.CurrentProject.AudioFile = music;
            PbProjectMgr.CurrentProject.TacticOrder = TacticOrderOfMaterials.ShootingDate;

            PbMaterialMgr.SaveAllPriority();
            Assert.True(PbProjectMgr.SetTemplate());
            PbProjectMgr.AddAudio(false);
            Assert.True(PbProjectMgr.MakeTimeline());

            MovieTimeline timeline = (MovieTimeline)PbProjectMgr.CurrentProject.TimelineObject;
            // The 2020 video steps come before the 2022 photo, as ShootingDate ordering requires.
            Assert.Equal(new[] { video.Filename, video.Filename, video.Filename, late.Filename }, timeline.Scenes.Select(s => s.MaterialFile));
            // ActiveRange.TimeBegin is the offset into the source file; the photo starts at 0.
            Assert.Equal(new ulong[] { 0, 3000, 6000, 0 }, timeline.Scenes.Select(s => s.ActiveRange.TimeBegin));
            Assert.Equal(new ulong[] { 3000, 3000, 1000, MovieTimeline.PHOTO_SCENE_LENGTH }, timeline.Scenes.Select(s => s.TimelineRange.TimeDuration));
            Assert.Equal(template.Uuid, timeline.TemplateUuid);
            Assert.Equal(music, timeline.AudioFile);
        }

        [Fact]
        public void AMovieLengthThatIsSetGivesThePhotosWhatTheVideosLeave()
        {
            FacadeException error;
            PbMaterialMgr.GetMaterialCollection().Add(new Animation(WriteFile("video.mp4", "x"), false, 7000));
            PbMaterialMgr.GetMaterialCollection().Add(PbMaterialMgr.AddMaterial(WriteFile("a.jpg", "x"), out error));
            PbMaterialMgr.GetMaterialCollection().Add(PbMaterialMgr.AddMaterial(WriteFile("b.jpg", "x"), out error));
            PbTemplateMgr.SetCurrentTemplate(0, 0);
            // With 20000 ms set and 7000 taken by the video, the two photos share 13000, so 6500
            // each.
            PbProjectMgr.CurrentProject.MovieLength = 20000;
            PbMaterialMgr.SaveAllPriority();
            Assert.True(PbProjectMgr.SetTemplate());

            Assert.True(PbProjectMgr.MakeTimeline());
            MovieTimeline timeline = (MovieTimeline)PbProjectMgr.CurrentProject.TimelineObject;
            Assert.Equal(20000UL, timeline.Length);
            Assert.Equal(new ulong[] { 6500, 6500 }, timeline.Scenes.Where(s => SourceType.Image == s.Type).Select(s => s.TimelineRange.TimeDuration));

            // The video takes more than the length: the photos get their shortest.
            PbProjectMgr.CurrentProject.MovieLength = 5000;
            Assert.True(PbProjectMgr.MakeTimeline());
            Assert.Equal(7000 + 2 * MovieTimeline.PHOTO_SCENE_MIN_LENGTH, ((MovieTimeline)PbProjectMgr.CurrentProject.TimelineObject).Length);
        }

        [Fact]
        public void AfterAReorderTheFirstSceneHoldsTheMainTitleAndTheLastTheEnding()
        {
            PbTemplateMgr.SetCurrentTemplate(0, 0);
            Source[] scenes = new Source[4];
            for (int i = 0; i < scenes.Length; i++)
            {
                // Four 4000 ms photos; Build gives them titles by position.
                scenes[i] = new Source(SourceType.Image, "s" + i + ".jpg", 0, 4000, null);
            }
            MovieTimeline timeline = MovieTimeline.Build(scenes, PbTemplateMgr.GetCurrentTemplate());
            // Descriptions mark scenes so the last check can show that text stays with its scene
            // when its title type changes.
            scenes[1].Title.Description = "one";
            scenes[2].Title.Description = "two";
            // The timeline's own list: edits here reorder the timeline itself.
            IList<Source> order = timeline.Scenes;

            // As PbSourceMgr.MoveSource: the first and last scenes exchanged, then the third moved first.
            order[0] = scenes[3];
            order[3] = scenes[0];
            timeline.Layout();
            Assert.Equal(new[] { Title.TYPE_MAINTITLE, Title.TYPE_COMMENT, Title.TYPE_COMMENT, Title.TYPE_ENDING }, order.Select(s => s.Title.TitleType));
            order.RemoveAt(2);
            order.Insert(0, scenes[2]);
            // Trace: after the swap the list is [3,1,2,0]; removing index 2 gives [3,1,0];
            // inserting scenes[2] first gives [2,3,1,0].
            timeline.Layout();

            Assert.Equal(new[] { scenes[2], scenes[3], scenes[1], scenes[0] }, order);
            Assert.Equal(new[] { Title.TYPE_MAINTITLE, Title.TYPE_COMMENT, Title.TYPE_COMMENT, Title.TYPE_ENDING }, order.Select(s => s.Title.TitleType));
            Assert.Equal("one", scenes[1].Title.Description);
        }
    }
}
