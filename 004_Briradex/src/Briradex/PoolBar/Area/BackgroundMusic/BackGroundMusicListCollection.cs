/*
 * Holds shared static state for the background music area of the pool bar. It keeps three item
 * collections, which are created once and only handed out by read-only properties, and two flags.
 * The template view sets IsTemplateChaged when the user leaves the template page. Because every
 * member is static, all code in the process sees the same collections and flags.
 */
using PbControls;
using Briradex.PoolBar.Area.TemplateView;
using PbCore;

namespace Briradex.PoolBar.Area.BackgroundMusic
{
    public class BackGroundMusicListCollection
    {
        /// <summary>
        /// One collection is created when the type loads and is never replaced, so callers can keep
        /// a reference to it.
        /// </summary>
        private static BgmListItemCollection m_bgmListItemColl = new BgmListItemCollection();
        private static BgmLastPalyItemCollection m_lastUseBgmListItemColl = new BgmLastPalyItemCollection();
        private static BgmListItemCollection m_templateUseBgmListItemColl = new BgmListItemCollection();
        private static bool m_bIsTemplateChanged = false;
        /// <summary>
        /// This flag starts true and stays that way until some caller sets it through
        /// IsFirstBGMView.
        /// </summary>
        private static bool m_bIsFirstBGMView = true;

        public static BgmListItemCollection BGMListItemContainer
        {
            get
            {
                return m_bgmListItemColl;
            }
        }

        public static BgmLastPalyItemCollection LastUseBGMListItemContainer
        {
            get
            {
                return m_lastUseBgmListItemColl;
            }
        }

        public static BgmListItemCollection TemplateBGMListItemContainer
        {
            get
            {
                return m_templateUseBgmListItemColl;
            }
        }

        /// <summary>
        /// TemplateView sets this to true when the chosen template or the detail settings differ
        /// from the current ones. It sets it to false when neither has changed or the user declines
        /// to discard the timeline.
        /// </summary>
        public static bool IsTemplateChaged
        {
            get
            {
                return m_bIsTemplateChanged;
            }
            set
            {
                m_bIsTemplateChanged = value;
            }
        }
        /// <summary>
        /// Is Need to Load Background music view
        /// </summary>
        public static bool IsFirstBGMView
        {
            get
            {
                return m_bIsFirstBGMView;
            }
            set
            {
                m_bIsFirstBGMView = value;
            }
        }
    }
}
