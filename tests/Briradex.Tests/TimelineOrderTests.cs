using System;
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
        private readonly string m_dir;

        public TimelineOrderTests()
        {
            m_dir = Path.Combine(Path.GetTempPath(), "TimelineOrderTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
            PbProjectMgr.CreateProject();
            PbMaterialMgr.RemoveClearMaterial();
        }

        public void Dispose()
        {
            PbProjectMgr.DestroyTimeline();
            PbProjectMgr.CreateProject();
            PbMaterialMgr.RemoveClearMaterial();
            Directory.Delete(m_dir, true);
        }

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
            Animation video = new Animation(WriteFile("video.mp4", "x"), false, 7000);
            video.DateTime = new DateTime(2020, 6, 1).ToString("s", CultureInfo.InvariantCulture);
            PbMaterialMgr.GetMaterialCollection().Add(late);
            PbMaterialMgr.GetMaterialCollection().Add(video);
            PbMaterialMgr.ExtendOneAnimation(video, 3000);

            PbTemplateMgr.SetCurrentTemplate(0, 0);
            Template template = PbTemplateMgr.GetCurrentTemplate();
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
            Assert.Equal(new[] { video.Filename, video.Filename, video.Filename, late.Filename }, timeline.Scenes.Select(s => s.MaterialFile));
            Assert.Equal(new ulong[] { 0, 3000, 6000, 0 }, timeline.Scenes.Select(s => s.ActiveRange.TimeBegin));
            Assert.Equal(new ulong[] { 3000, 3000, 1000, MovieTimeline.PHOTO_SCENE_LENGTH }, timeline.Scenes.Select(s => s.TimelineRange.TimeDuration));
            Assert.Equal(template.Uuid, timeline.TemplateUuid);
            Assert.Equal(music, timeline.AudioFile);
        }
    }
}
