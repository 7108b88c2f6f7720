using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.TemplateData;

namespace PbCore
{
    /// <summary>
    /// Making the project's timeline: the template and music it is made with, the audio files the
    /// project reads, and the timeline itself (a MovieTimeline in CurrentProject.TimelineObject).
    /// </summary>
    public partial class PbProjectMgr
    {
        private static readonly List<IMaterial> s_AudioMaterials = new List<IMaterial>();
        private static IMaterial s_ProjectAudio;

        /// <summary>
        /// Length of the movie in milliseconds; the preview sets it as it plays.
        /// </summary>
        public static long CurrentMovieLength { get; set; }

        /// <summary>
        /// Whether the last timeline making succeeded (set by the state change that made it).
        /// </summary>
        public static bool IsMakeTimelineOK { get; set; }

        public static bool IsTimelineMaked
        {
            get { return null != CurrentProject && CurrentProject.TimelineObject is MovieTimeline; }
        }

        public static bool IsCurrent3DTemplate
        {
            get { return PbTemplateMgr.IsCurrent3DTemplate; }
        }

        /// <summary>
        /// Gives the project the current template. A timeline made on the same template takes
        /// the template's titles again. False without a project or a template.
        /// </summary>
        public static bool SetTemplate()
        {
            Template template = PbTemplateMgr.GetCurrentTemplate();
            if (null == CurrentProject || null == template)
            {
                return false;
            }
            CurrentProject.TemplateObject = template;
            MovieTimeline timeline = CurrentProject.TimelineObject as MovieTimeline;
            if (null != timeline && string.Equals(timeline.TemplateUuid, template.Uuid, StringComparison.OrdinalIgnoreCase))
            {
                timeline.BindTitles(template);
            }
            return true;
        }

        /// <summary>
        /// Makes the project's music the music of the movie: its audio file, or the template's
        /// when asked or when the project has none. Null when that file is no readable audio.
        /// </summary>
        public static IMaterial AddAudio(bool useTemplateAudio)
        {
            string file = null == CurrentProject ? null : CurrentProject.AudioFile;
            ITemplate template = null == CurrentProject ? null : CurrentProject.TemplateObject;
            if ((useTemplateAudio || string.IsNullOrEmpty(file)) && null != template)
            {
                file = template.AudioFile;
            }
            if (null != s_ProjectAudio)
            {
                RemoveAudio(s_ProjectAudio);
                s_ProjectAudio = null;
            }
            IMaterial audio = AddAudio(file);
            s_ProjectAudio = audio;
            MovieTimeline timeline = null == CurrentProject ? null : CurrentProject.TimelineObject as MovieTimeline;
            if (null != timeline && null != audio)
            {
                timeline.AudioFile = audio.Filename;
                timeline.AudioLength = audio.Timelength;
            }
            return audio;
        }

        /// <summary>
        /// Reads an audio file into the project; null when it is no readable audio.
        /// </summary>
        public static IMaterial AddAudio(string filePath)
        {
            ulong length = ReadAudioLength(filePath);
            if (0 == length)
            {
                return null;
            }
            IMaterial audio = new AudioMaterial(filePath, length);
            lock (s_AudioMaterials)
            {
                s_AudioMaterials.Add(audio);
            }
            return audio;
        }

        public static void RemoveAudio(IMaterial audio)
        {
            lock (s_AudioMaterials)
            {
                s_AudioMaterials.Remove(audio);
            }
        }

        /// <summary>
        /// Makes the timeline: the materials in their saved priority as scenes on the project's
        /// template, with its titles and the project's music, as long as the project's movie length
        /// when one is set. False when there is no material.
        /// </summary>
        public static bool MakeTimeline()
        {
            if (null == CurrentProject)
            {
                return false;
            }
            Template template = CurrentProject.TemplateObject as Template;
            if (null == template)
            {
                if (!SetTemplate())
                {
                    return false;
                }
                template = (Template)CurrentProject.TemplateObject;
            }
            List<Source> scenes = new List<Source>();
            foreach (IMaterialAdvanceBase material in PbMaterialMgr.GetPriorityMaterials())
            {
                scenes.Add(MovieTimeline.SceneOf(material));
            }
            MovieTimeline.ShareLength(scenes, CurrentProject.MovieLength);
            MovieTimeline timeline = MovieTimeline.Build(scenes, template);
            if (null == timeline)
            {
                return false;
            }
            if (null == s_ProjectAudio)
            {
                AddAudio(false);
            }
            if (null != s_ProjectAudio)
            {
                timeline.AudioFile = s_ProjectAudio.Filename;
                timeline.AudioLength = s_ProjectAudio.Timelength;
            }
            CurrentProject.TimelineObject = timeline;
            CurrentMovieLength = (long)timeline.Length;
            return true;
        }

        public static void DestroyTimeline()
        {
            if (null != CurrentProject)
            {
                CurrentProject.TimelineObject = null;
            }
            CurrentMovieLength = 0;
        }

        /// <summary>
        /// Whether the project file holds a timeline with scenes.
        /// </summary>
        public static bool CheckHasTimeline(string projectFile)
        {
            if (string.IsNullOrEmpty(projectFile) || !File.Exists(projectFile))
            {
                return false;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(projectFile);
                return null != doc.SelectSingleNode("//" + MovieTimeline.ELEMENT_NAME + "/Scene");
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Length of the audio in milliseconds as the engine reads it, 0 when it can't.
        /// </summary>
        private static ulong ReadAudioLength(string filePath)
        {
            long length = PbFacadeManager.CreateFacade().GetMediaLength(filePath);
            return 0 < length ? (ulong)length : 0;
        }

        /// <summary>
        /// An audio file the project has read.
        /// </summary>
        private class AudioMaterial : IMaterial
        {
            public AudioMaterial(string filename, ulong timelength)
            {
                Filename = filename;
                Timelength = timelength;
                DateTime = File.GetLastWriteTime(filename);
            }

            public object DateTime { get; set; }
            public string Filename { get; private set; }
            public bool IsOriginal3D { get { return false; } }
            public ulong Timelength { get; private set; }
        }
    }
}
