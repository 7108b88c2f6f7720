using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.TemplateData;
using Poolbar.Timeline.UIMgr;

namespace PbCore
{
    /// <summary>
    /// The movie the project makes: the scenes built from the materials in their priority order,
    /// the template's titles on them and the music. A photo stays PHOTO_SCENE_LENGTH on screen (or
    /// its share of a movie length that is set), a video plays whole. The first scene carries the
    /// template's main title, the last its ending, every other scene a caption in the template's
    /// caption style. Frames are the engine's (GlobalVideoStandardMgr). Saved with the project as a
    /// "Timeline" element.
    /// </summary>
    public class MovieTimeline : Poolbar.Timeline.IEngineTimeline
    {
        public const ulong PHOTO_SCENE_LENGTH = 4000;
        // The shortest a photo gets when the videos leave it less: the tray's shortest video step.
        public const ulong PHOTO_SCENE_MIN_LENGTH = 1000;
        public const string ELEMENT_NAME = "Timeline";

        private readonly List<Source> m_Scenes = new List<Source>();

        public string TemplateUuid { get; internal set; }
        public string AudioFile { get; internal set; }
        public ulong AudioLength { get; internal set; }

        public IList<Source> Scenes
        {
            get { return m_Scenes; }
        }

        IEnumerable<Poolbar.Timeline.IEngineScene> Poolbar.Timeline.IEngineTimeline.Scenes
        {
            get { return m_Scenes; }
        }

        /// <summary>
        /// Length of the movie in milliseconds.
        /// </summary>
        public ulong Length
        {
            get
            {
                ulong length = 0;
                foreach (Source scene in m_Scenes)
                {
                    length += scene.TimelineRange.TimeDuration;
                }
                return length;
            }
        }

        public static ulong MsecToFrame(ulong msec)
        {
            return GlobalVideoStandardMgr.MsToFrames((long)msec);
        }

        public static ulong FrameToMsec(ulong frame)
        {
            return (ulong)GlobalVideoStandardMgr.FramesToMs(frame);
        }

        /// <summary>
        /// The scene of a material: a photo for PHOTO_SCENE_LENGTH, a video whole (a step of an
        /// expanded video from where the step begins).
        /// </summary>
        public static Source SceneOf(IMaterialAdvanceBase material)
        {
            bool isVideo = MaterialType.StillPicture != material.Type && MaterialType.Still != material.Type;
            ulong length = PHOTO_SCENE_LENGTH;
            IMaterial facts = material as IMaterial;
            if (isVideo && null != facts && 0 < facts.Timelength)
            {
                length = facts.Timelength;
            }
            IAnimation step = material as IAnimation;
            ulong inPoint = isVideo && null != step ? step.StartPoint : 0;
            return new Source(isVideo ? SourceType.Video : SourceType.Image, material.Filename, inPoint, length, null);
        }

        /// <summary>
        /// Gives the photos among the scenes equal shares of what the videos leave of the movie
        /// length (at least PHOTO_SCENE_MIN_LENGTH each); a length of 0 leaves them as they are.
        /// </summary>
        public static void ShareLength(IList<Source> scenes, long movieLength)
        {
            if (movieLength <= 0)
            {
                return;
            }
            ulong rest = (ulong)movieLength;
            int photos = 0;
            foreach (Source scene in scenes)
            {
                if (SourceType.Image == scene.Type)
                {
                    photos++;
                }
                else
                {
                    rest -= Math.Min(rest, scene.TimelineRange.TimeDuration);
                }
            }
            foreach (Source scene in scenes)
            {
                if (SourceType.Image == scene.Type)
                {
                    ulong share = Math.Max(PHOTO_SCENE_MIN_LENGTH, rest / (ulong)photos--);
                    rest -= Math.Min(rest, share);
                    scene.ActiveRange = new SourceRange(0, share);
                    scene.TimelineRange = new SourceRange(0, share);
                }
            }
        }

        /// <summary>
        /// The timeline of the scenes, in their order, on the template. Null without a scene.
        /// </summary>
        public static MovieTimeline Build(IEnumerable<Source> scenes, Template template)
        {
            MovieTimeline timeline = new MovieTimeline();
            timeline.TemplateUuid = template.Uuid;
            timeline.m_Scenes.AddRange(scenes);
            if (0 == timeline.m_Scenes.Count)
            {
                return null;
            }
            timeline.Layout();
            ITitle caption = template.FindTitle(Title.TYPE_COMMENT);
            for (int i = 0; i < timeline.m_Scenes.Count; i++)
            {
                ITitle title = null;
                if (0 == i)
                {
                    title = template.FindTitle(Title.TYPE_MAINTITLE);
                }
                else if (timeline.m_Scenes.Count - 1 == i)
                {
                    title = template.FindTitle(Title.TYPE_ENDING);
                }
                if (null == title && null != caption)
                {
                    title = ((Title)caption).Clone();
                    title.Description = string.Empty;
                }
                timeline.m_Scenes[i].Title = title;
            }
            return timeline;
        }

        /// <summary>
        /// Puts the scenes end to end in their order. The first scene keeps the main title and the
        /// last the ending: a scene taking that place swaps its caption for it.
        /// </summary>
        public void Layout()
        {
            ulong begin = 0;
            foreach (Source scene in m_Scenes)
            {
                scene.TimelineRange = new SourceRange(begin, scene.TimelineRange.TimeDuration);
                begin += scene.TimelineRange.TimeDuration;
            }
            KeepTitleAt(Title.TYPE_MAINTITLE, 0);
            KeepTitleAt(Title.TYPE_ENDING, m_Scenes.Count - 1);
        }

        private void KeepTitleAt(long titleType, int index)
        {
            for (int i = 0; i < m_Scenes.Count; i++)
            {
                ITitle title = m_Scenes[i].Title;
                if (i != index && null != title && titleType == title.TitleType)
                {
                    m_Scenes[i].Title = m_Scenes[index].Title;
                    m_Scenes[index].Title = title;
                    return;
                }
            }
        }

        /// <summary>
        /// Lets the scenes carrying the template's main title and ending use the template's own
        /// title objects (as a built timeline does), taking the saved settings into them.
        /// </summary>
        public void BindTitles(Template template)
        {
            foreach (Source scene in m_Scenes)
            {
                Title saved = scene.Title as Title;
                if (null == saved || Title.TYPE_COMMENT == saved.TitleType)
                {
                    continue;
                }
                Title own = template.FindTitle(saved.TitleType) as Title;
                if (null != own && !ReferenceEquals(own, saved))
                {
                    own.CopyFrom(saved);
                    scene.Title = own;
                }
            }
        }

        /// <summary>
        /// The other scenes of the same video, which share the scene's caption.
        /// </summary>
        public IList<Source> SameComment(Source scene)
        {
            List<Source> others = new List<Source>();
            if (string.IsNullOrEmpty(scene.VedioFile))
            {
                return others;
            }
            foreach (Source other in m_Scenes)
            {
                if (!ReferenceEquals(other, scene) && null != other.Title
                    && string.Equals(other.VedioFile, scene.VedioFile, StringComparison.OrdinalIgnoreCase))
                {
                    others.Add(other);
                }
            }
            return others;
        }

        /// <summary>
        /// Copies a font setting (or all) of the scene's caption to the others of the same video.
        /// </summary>
        public void UpdateSameComment(Source scene, FontInfoType type)
        {
            if (null == scene.Title)
            {
                return;
            }
            foreach (Source other in SameComment(scene))
            {
                ((Title)other.Title).CopyFont(scene.Title, type);
            }
        }

        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(ELEMENT_NAME);
            element.SetAttribute("Template", TemplateUuid ?? string.Empty);
            element.SetAttribute("Audio", AudioFile ?? string.Empty);
            element.SetAttribute("AudioLength", Text(AudioLength));
            foreach (Source scene in m_Scenes)
            {
                XmlElement sceneElement = doc.CreateElement("Scene");
                sceneElement.SetAttribute("Type", scene.Type.ToString());
                sceneElement.SetAttribute("File", scene.MaterialFile);
                sceneElement.SetAttribute("Duration", Text(scene.TimelineRange.TimeDuration));
                sceneElement.SetAttribute("In", Text(scene.ActiveRange.TimeBegin));
                if (null != scene.Title)
                {
                    sceneElement.AppendChild(TitleToXml(doc, scene.Title));
                }
                element.AppendChild(sceneElement);
            }
            return element;
        }

        /// <summary>
        /// The saved timeline, without the scenes whose file is gone. Null without a scene.
        /// </summary>
        public static MovieTimeline FromXml(XmlElement element)
        {
            MovieTimeline timeline = new MovieTimeline();
            timeline.TemplateUuid = element.GetAttribute("Template");
            timeline.AudioFile = element.GetAttribute("Audio");
            timeline.AudioLength = Number(element.GetAttribute("AudioLength"));
            foreach (XmlElement sceneElement in element.SelectNodes("Scene"))
            {
                if (!File.Exists(sceneElement.GetAttribute("File")))
                {
                    continue;
                }
                XmlElement titleElement = sceneElement.SelectSingleNode("Title") as XmlElement;
                timeline.m_Scenes.Add(new Source(
                    (SourceType)Enum.Parse(typeof(SourceType), sceneElement.GetAttribute("Type")),
                    sceneElement.GetAttribute("File"),
                    Number(sceneElement.GetAttribute("In")),
                    Number(sceneElement.GetAttribute("Duration")),
                    null == titleElement ? null : TitleFromXml(titleElement)));
            }
            if (0 == timeline.m_Scenes.Count)
            {
                return null;
            }
            timeline.Layout();
            return timeline;
        }

        private static XmlElement TitleToXml(XmlDocument doc, ITitle title)
        {
            TitleEx ex = title.TitleEx;
            XmlElement element = doc.CreateElement("Title");
            element.SetAttribute("Type", title.TitleType.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("Text", title.Description ?? string.Empty);
            element.SetAttribute("Font", title.Font ?? string.Empty);
            element.SetAttribute("DefaultFont", title.DefaultFont ?? string.Empty);
            element.SetAttribute("Bold", ex.IsBold.ToString());
            element.SetAttribute("Italic", ex.IsItalic.ToString());
            element.SetAttribute("Over", ex.IsOver.ToString());
            element.SetAttribute("Size", Text(ex.TextSize));
            element.SetAttribute("Color", Text(ex.TextColor));
            element.SetAttribute("Edge", Text(ex.EdgeColor));
            element.SetAttribute("Shadow", Text(ex.ShadowColor));
            element.SetAttribute("DefaultBold", ex.DefaultIsBold.ToString());
            element.SetAttribute("DefaultItalic", ex.DefaultIsItalic.ToString());
            element.SetAttribute("DefaultOver", ex.DefaultIsOver.ToString());
            element.SetAttribute("DefaultSize", Text(ex.DefaultTextSize));
            element.SetAttribute("DefaultColor", Text(ex.DefaultTextColor));
            element.SetAttribute("DefaultShadow", Text(ex.DefaultShadowColor));
            return element;
        }

        private static Title TitleFromXml(XmlElement element)
        {
            Title title = new Title(long.Parse(element.GetAttribute("Type"), CultureInfo.InvariantCulture), element.GetAttribute("Text"), element.GetAttribute("DefaultFont"));
            TitleEx ex = title.TitleEx;
            ex.SetDefaults(bool.Parse(element.GetAttribute("DefaultBold")), bool.Parse(element.GetAttribute("DefaultItalic")),
                bool.Parse(element.GetAttribute("DefaultOver")), Number(element.GetAttribute("DefaultSize")),
                Number(element.GetAttribute("DefaultColor")), Number(element.GetAttribute("Edge")), Number(element.GetAttribute("DefaultShadow")));
            title.Font = element.GetAttribute("Font");
            ex.IsBold = bool.Parse(element.GetAttribute("Bold"));
            ex.IsItalic = bool.Parse(element.GetAttribute("Italic"));
            ex.IsOver = bool.Parse(element.GetAttribute("Over"));
            ex.TextSize = Number(element.GetAttribute("Size"));
            ex.TextColor = Number(element.GetAttribute("Color"));
            ex.ShadowColor = Number(element.GetAttribute("Shadow"));
            return title;
        }

        private static string Text(ulong value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static ulong Number(string text)
        {
            return string.IsNullOrEmpty(text) ? 0 : ulong.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// One scene: a photo or a stretch of a video (from ActiveRange.TimeBegin in the video), where
    /// it sits in the movie, and its title.
    /// </summary>
    public class Source : ISource, Poolbar.Timeline.IEngineScene
    {
        public Source(SourceType type, string materialFile, ulong inPoint, ulong duration, ITitle title)
        {
            Type = type;
            MaterialFile = materialFile;
            ActiveRange = new SourceRange(inPoint, duration);
            TimelineRange = new SourceRange(0, duration);
            Title = title;
        }

        public SourceType Type { get; internal set; }
        public string MaterialFile { get; internal set; }
        public SourceRange ActiveRange { get; internal set; }
        public SourceRange TimelineRange { get; internal set; }
        public ITitle Title { get; internal set; }

        IRange ISource.TimelineRange
        {
            get { return TimelineRange; }
        }

        string Poolbar.Timeline.IEngineScene.Filename
        {
            get { return MaterialFile; }
        }

        long Poolbar.Timeline.IEngineScene.Duration
        {
            get { return (long)TimelineRange.TimeDuration; }
        }

        public string VedioFile
        {
            get { return SourceType.Video == Type ? MaterialFile : string.Empty; }
        }
    }
}
