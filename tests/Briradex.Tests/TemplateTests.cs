/*
 * Checks the template catalogue and the timelines built on a template. It also covers choosing the
 * current template (with a fallback to the IDs saved in PBEnvironment), captions shared between
 * scenes of one video, font and colour copying, and the music length check. PbTemplateMgr and
 * PbProjectMgr hold static state, so tests that change it reset the template to (0, 0) and create
 * a fresh project in finally. WriteWav makes silent WAV files of a given length for the music
 * checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using PbCore;
using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.TemplateData;
using Poolbar.EngineFacade;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// The template library shipped in Templates/Templates.xml, the timeline made on a template
    /// (scene order, titles, save and load), captions shared by the scenes of one video, and the
    /// music length check.
    /// </summary>
    public class TemplateTests
    {
        private static Template CurrentBasicTemplate()
        {
            // Category 0, template 0, which the catalogue test shows is "Simple".
            PbTemplateMgr.SetCurrentTemplate(0, 0);
            return PbTemplateMgr.GetCurrentTemplate();
        }

        /// <summary>
        /// Writes a RIFF/WAVE file: 8000 samples per second, mono, 8-bit PCM. Its length in seconds
        /// is exactly the argument, for example 12 s gives 96000 data bytes.
        /// </summary>
        internal static string WriteWav(int seconds)
        {
            const int rate = 8000;
            int count = seconds * rate;
            string path = Path.Combine(Path.GetTempPath(), "tpl-" + Guid.NewGuid().ToString("N") + ".wav");
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size excludes its first 8 bytes: 36 header bytes after it plus the
                // data.
                writer.Write(36 + count);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(rate);
                // Byte rate equals sample rate here because each sample is one byte on one
                // channel; block align is 1 below.
                writer.Write(rate);
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(count);
                // 0x80 is the midpoint of unsigned 8-bit PCM, so every sample is silence.
                writer.Write(Enumerable.Repeat((byte)0x80, count).ToArray());
            }
            return path;
        }

        [Fact]
        public void TemplatesLoadFromTheShippedCatalogueAsEightCategoriesOfSix()
        {
            IList<TemplateCategory> categories = PbTemplateMgr.GetCategoryCollection();
            TemplateAdvanceCollection templates = PbTemplateMgr.GetTemplateCollection();

            // The template stage pages the list by eight categories (TemplateListArea.MoveItems) and
            // takes list item i as template i % 6 of category i / 6.
            Assert.Equal(8, categories.Count);
            // Eight categories of six templates each give 48 templates.
            Assert.Equal(48, templates.Count);
            Assert.Equal(new[] { false, true, false, false, false, false, false, false }, categories.Select(c => c.Is3D));
            Assert.Equal(new[] { "Simple", "Bright", "Calm", "Classic", "Travel", "Party" }, templates.Where(t => 0 == t.CategoryIndex).Select(t => t.Name));
            for (int i = 0; i < templates.Count; i++)
            {
                TemplateAdvance template = templates[i];
                // Template i belongs to category i / 6 at position i % 6; for example, i = 8 is
                // category 1, template 2.
                Assert.Equal(i / 6, template.CategoryIndex);
                Assert.Equal(i % 6, template.TemplateIndex);
                Assert.Equal(categories[i / 6].Is3D, template.Is3D);
                // Each template's movie, picture and audio files must exist on disk.
                Assert.True(File.Exists(template.MovieFile) && File.Exists(template.PictureFile) && File.Exists(template.AudioFile));
            }
        }

        [Fact]
        public void BeforeAnyChoiceTheTemplateLastSetOnTheTemplateStageIsCurrent()
        {
            string categoryId = PBEnvironment.CategoryID;
            string templateId = PBEnvironment.TemplateID;
            // Reflection reaches the private static cache so it can be emptied, which makes
            // GetCurrentTemplate fall back on the saved IDs.
            FieldInfo current = typeof(PbTemplateMgr).GetField("s_CurrentTemplate", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                // Index 8 lies in category 1, the only 3D category, so the 3D check below must
                // hold.
                TemplateAdvance saved = PbTemplateMgr.GetTemplateCollection()[8];
                PBEnvironment.CategoryID = saved.CategoryId;
                PBEnvironment.TemplateID = saved.Id;
                current.SetValue(null, null);
                Assert.Equal(saved.Uuid, PbTemplateMgr.GetCurrentTemplate().Uuid);
                Assert.True(PbTemplateMgr.IsCurrent3DTemplate);

                PBEnvironment.TemplateID = "no-such-template";
                current.SetValue(null, null);
                // An ID that matches nothing falls back to the first template, "Simple".
                Assert.Equal("Simple", PbTemplateMgr.GetCurrentTemplate().Name);
            }
            finally
            {
                PBEnvironment.CategoryID = categoryId;
                PBEnvironment.TemplateID = templateId;
                // Setting (0, 0) also refills the emptied cache for later tests.
                PbTemplateMgr.SetCurrentTemplate(0, 0);
            }
        }

        [Fact]
        public void SettingATemplateGivesFreshTitlesFoundByUuid()
        {
            Template first = CurrentBasicTemplate();
            first.FindTitle(Title.TYPE_MAINTITLE).Description = "Edited";

            PbTemplateMgr.SetCurrentTemplate(1, 0);
            Assert.True(PbTemplateMgr.IsCurrent3DTemplate);
            Template again = PbTemplateMgr.FindTemplate(first.Uuid);

            Assert.Equal("Stereo", PbTemplateMgr.GetCurrentTemplate().Name);
            // Choosing a template gives it fresh titles, so the "Edited" text is gone: the main
            // title is back to "My Movie" at text size 40.
            Assert.Equal("My Movie", again.FindTitle(Title.TYPE_MAINTITLE).Description);
            Assert.Equal(40UL, again.FindTitle(Title.TYPE_MAINTITLE).TitleEx.DefaultTextSize);
            Assert.Null(PbTemplateMgr.FindTemplate("no-such-uuid"));
        }

        [Fact]
        public void TimelineOfThreeMaterialsInPriorityOrderSurvivesSaveAndLoad()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tpl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string music = WriteWav(12);
            try
            {
                PbProjectMgr.CreateProject();
                PbMaterialMgr.RemoveClearMaterial();
                string[] files = { Path.Combine(dir, "c.jpg"), Path.Combine(dir, "a.mp4"), Path.Combine(dir, "b.jpg") };
                string[] dates = { "2021-03-01T00:00:00", "2019-01-01T00:00:00", "2020-01-01T00:00:00" };
                for (int i = 0; i < files.Length; i++)
                {
                    File.WriteAllText(files[i], "x");
                    FacadeException error;
                    // Index 1 is built as an Animation 6000 long instead of going through
                    // AddMaterial, so the timeline gets one video-like scene.
                    MaterialAdvanceBase material = 1 == i ? new Animation(files[i], false, 6000) : PbMaterialMgr.AddMaterial(files[i], out error);
                    material.DateTime = dates[i];
                    PbMaterialMgr.GetMaterialCollection().Add(material);
                }
                // Sorting by shooting date puts a.mp4 (2019) first, then b.jpg (2020), then c.jpg
                // (2021), which is the reverse of the order they were added in.
                PbProjectMgr.CurrentProject.TacticOrder = TacticOrderOfMaterials.ShootingDate;
                PbProjectMgr.CurrentProject.AudioFile = music;
                // Category 0, template 1, which is "Bright"; the test then switches to (0, 0)
                // before loading.
                PbTemplateMgr.SetCurrentTemplate(0, 1);
                // Job 16: priority, template, music, timeline.
                PbProjectMgr.DestroyTimeline();
                PbMaterialMgr.SaveAllPriority();
                Assert.True(PbProjectMgr.SetTemplate());
                PbProjectMgr.AddAudio(false);
                Assert.True(PbProjectMgr.MakeTimeline());
                ((MovieTimeline)PbProjectMgr.CurrentProject.TimelineObject).Scenes[1].Title.Description = "At the sea";
                string file = Path.Combine(dir, "p.vmp");
                Assert.True(PbProjectMgr.SaveProject(file, false, IntPtr.Zero));

                // Clearing the project, materials and template before the load proves that the
                // loaded state comes from the file.
                PbProjectMgr.CreateProject();
                PbMaterialMgr.RemoveClearMaterial();
                PbTemplateMgr.SetCurrentTemplate(0, 0);
                Assert.True(PbProjectMgr.CheckHasTimeline(file));
                Assert.True(PbProjectMgr.LoadProject(file));
                // As the load goes on to the preview (CommandInterpreter.ChangeToStateWithTimeline).
                PbMaterialMgr.SaveAllPriority();
                PbProjectMgr.SetTemplate();
                PbProjectMgr.AddAudio(false);
                // Puts back the template recorded in the loaded project, so "Bright" is current
                // again instead of (0, 0).
                PbTemplateMgr.SetOldProjectTemplateIndex();

                MovieTimeline loaded = (MovieTimeline)PbProjectMgr.CurrentProject.TimelineObject;
                Template template = PbTemplateMgr.GetCurrentTemplate();
                Assert.Equal("Bright", template.Name);
                Assert.Same(template, PbProjectMgr.CurrentProject.TemplateObject);
                Assert.Equal(new[] { files[1], files[2], files[0] }, loaded.Scenes.Select(s => s.MaterialFile));
                // Scenes follow one another: the 6000-long video starts at 0, the first photo at
                // 6000, and the second photo one PHOTO_SCENE_LENGTH later.
                Assert.Equal(new ulong[] { 0, 6000, 6000 + MovieTimeline.PHOTO_SCENE_LENGTH }, loaded.Scenes.Select(s => s.TimelineRange.TimeBegin));
                // The first scene uses the template's own main title object, not a copy.
                Assert.Same(template.FindTitle(Title.TYPE_MAINTITLE), loaded.Scenes[0].Title);
                Assert.Equal("At the sea", loaded.Scenes[1].Title.Description);
                Assert.Equal(Title.TYPE_ENDING, loaded.Scenes[2].Title.TitleType);
                Assert.Equal(music, loaded.AudioFile);
            }
            finally
            {
                PbProjectMgr.DestroyTimeline();
                PbProjectMgr.CreateProject();
                PbMaterialMgr.RemoveClearMaterial();
                // The finally block cleans up even when an assertion fails, since the project and
                // template state is static.
                Directory.Delete(dir, true);
                File.Delete(music);
            }
        }

        [Fact]
        public void FontChangeOnACaptionGoesToTheOtherScenesOfTheSameVideoOnly()
        {
            Source[] scenes =
            {
                new Source(SourceType.Image, @"C:\m\a.jpg", 0, 4000, null),
                new Source(SourceType.Video, @"C:\m\v.mp4", 0, 5000, null),
                new Source(SourceType.Video, @"C:\m\v.mp4", 5000, 5000, null),
                new Source(SourceType.Image, @"C:\m\c.jpg", 0, 4000, null),
            };
            // Scenes 1 and 2 are two parts of the same v.mp4 (0–5000 and 5000–10000), and the
            // other two scenes are pictures.
            MovieTimeline timeline = MovieTimeline.Build(scenes, CurrentBasicTemplate());
            ITitle changed = timeline.Scenes[1].Title;
            changed.Font = "Georgia";
            changed.TitleEx.IsBold = true;
            // Colours are stored in ABGR order, so the ARGB value is converted before it is
            // stored.
            changed.TitleEx.TextColor = ColorEntry.ARGBtoABGR(0xFF112233);

            timeline.UpdateSameComment(timeline.Scenes[1], FontInfoType.All);

            ITitle sibling = timeline.Scenes[2].Title;
            // The sibling keeps a title object of its own; only the font settings are copied into
            // it.
            Assert.NotSame(changed, sibling);
            Assert.Equal("Georgia", sibling.Font);
            Assert.True(sibling.TitleEx.IsBold);
            Assert.Equal(0xFF112233UL, ColorEntry.ABGRtoARGB(sibling.TitleEx.TextColor));
            Assert.Equal("Arial", timeline.Scenes[0].Title.Font);
            // The picture scenes keep the template font, so only scenes of the same video share
            // the change.
            Assert.Equal("Arial", timeline.Scenes[3].Title.Font);
        }

        [Fact]
        public void OneFontSettingCopiesAloneAndColoursKeepTheirChannels()
        {
            Title from = new Title(Title.TYPE_COMMENT, "x", "Arial");
            Title to = new Title(Title.TYPE_COMMENT, "y", "Arial");
            from.Font = "Georgia";
            from.TitleEx.TextSize = 30;

            to.CopyFont(from, FontInfoType.FONTSIZE);

            // Only the size is copied: the Georgia font stays behind and "Arial" remains.
            Assert.Equal(30UL, to.TitleEx.TextSize);
            Assert.Equal("Arial", to.Font);
            // Converting swaps the red and blue bytes and keeps alpha and green: 0xFF112233
            // becomes 0xFF332211.
            Assert.Equal(0xFF332211UL, ColorEntry.ARGBtoABGR(0xFF112233));
            Assert.False(ColorEntry.Empty.IsEnable);
            // The text form is #AARRGGBB with alpha first.
            Assert.Equal("#80FF0000", ColorEntry.ulongToColorStr(0x80FF0000));
        }

        [Fact]
        public void AudioShorterThanTenSecondsIsRefused()
        {
            string shortWav = WriteWav(5);
            string longWav = WriteWav(11);
            try
            {
                Assert.False(PbChannelMgr.CheckAudio(shortWav));
                Assert.True(PbChannelMgr.CheckAudio(longWav));
                // A file that does not exist is refused, as a 5-second file is; the 11-second file
                // passes.
                Assert.False(PbChannelMgr.CheckAudio(shortWav + ".missing"));
            }
            finally
            {
                File.Delete(shortWav);
                File.Delete(longWav);
            }
        }
    }
}
