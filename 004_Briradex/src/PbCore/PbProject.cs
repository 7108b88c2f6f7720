using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.TemplateData;

namespace PbCore
{
    /// <summary>
    /// The project being made: its file, the movie settings, the template (by its id, the
    /// template itself looked up in the library when first asked for), the music and the
    /// timeline (a MovieTimeline once made; it carries the titles). The materials are
    /// PbMaterialMgr's tray. A new project has the default settings and no file.
    /// </summary>
    public class PbProject
    {
        private ITemplate m_Template;
        private string m_TemplateUuid = string.Empty;
        private bool m_IsTemplateLookedUp;

        /// <summary>The project file; empty for a project never saved.</summary>
        public string Filename { get; internal set; } = string.Empty;

        public AspectType Aspect { get; set; }
        public long MovieLength { get; set; }
        public VoiceType VoiceChoice { get; set; }
        public TacticOrderOfMaterials TacticOrder { get; set; }
        public uint MixRate { get; set; }
        public bool BadShot { get; set; }

        /// <summary>The music file of the movie; empty for the template's own music.</summary>
        public string AudioFile { get; set; } = string.Empty;
        public UserAudioType AudioType { get; set; } = UserAudioType.UserAudio_None;

        /// <summary>The id (Uuid) of the project's template; empty when none is chosen.</summary>
        public string TemplateUuid
        {
            get { return m_TemplateUuid; }
            internal set
            {
                m_TemplateUuid = value ?? string.Empty;
                m_Template = null;
                m_IsTemplateLookedUp = false;
            }
        }

        /// <summary>
        /// The project's template; null when none is chosen or the library lacks it.
        /// </summary>
        public ITemplate TemplateObject
        {
            get
            {
                if (null == m_Template && !m_IsTemplateLookedUp && 0 < m_TemplateUuid.Length)
                {
                    m_IsTemplateLookedUp = true;
                    m_Template = PbTemplateMgr.FindTemplate(m_TemplateUuid);
                }
                return m_Template;
            }
            set
            {
                m_Template = value;
                m_TemplateUuid = null == value ? string.Empty : (value.Uuid ?? string.Empty);
                m_IsTemplateLookedUp = true;
            }
        }

        /// <summary>The movie's timeline (a MovieTimeline), null until one is made.</summary>
        public object TimelineObject { get; set; }
    }
}
