// The "apply to all" dialog of the caption font settings. It offers the settings the user edited
// (pre-checked); settings whose buttons are disabled cannot be chosen. OK gives the chosen settings
// in CurrentUserSetting and the captions to change in ApplyFontType; Cancel leaves
// CurrentUserSetting at NONE. MGTextPreview, the only dialog type, is the caption preview.
using System.Windows;
using System.Windows.Controls;
using PbControls;

namespace PbCore
{
    public partial class CommonUseDlg : Window
    {
        /// <summary>
        /// Stays NONE unless OK is clicked, because OnOkClick is its only writer; a cancelled or
        /// closed dialog therefore reports no setting.
        /// </summary>
        private CommonUseEnum m_CurrentUserSetting = CommonUseEnum.NONE;
        /// <summary>
        /// Only OnOkClick changes this, so it reads ApplyAll until OK is clicked.
        /// </summary>
        private FontApplyType m_ApplyFontType = FontApplyType.ApplyAll;
        /// <summary>
        /// Stays NonSource until a caller assigns SetSourceType.
        /// </summary>
        private SourceType m_SetSourceType = SourceType.NonSource;

        public CommonUseDlg(CommonUseEnum editedSettings, CommonUseDlgType dlgType, CommonUseEnum disabledSettings)
        {
            // InitializeComponent must run before the Setup calls, which use the check boxes it
            // creates.
            InitializeComponent();
            // Each Setup call stores the box's setting flag in its Tag, and OnOkClick reads the
            // flag back from there.
            Setup(fontCheck, CommonUseEnum.FONTNAME, editedSettings, disabledSettings);
            Setup(boldCheck, CommonUseEnum.BLOD, editedSettings, disabledSettings);
            Setup(italicCheck, CommonUseEnum.ITALIC, editedSettings, disabledSettings);
            Setup(sizeCheck, CommonUseEnum.FONTSIZE, editedSettings, disabledSettings);
            Setup(bigFontCheck, CommonUseEnum.AUTOSIZE, editedSettings, disabledSettings);
            Setup(colorCheck, CommonUseEnum.FONTCOLOR, editedSettings, disabledSettings);
            Setup(edgeCheck, CommonUseEnum.BORDERCOLOR, editedSettings, disabledSettings);
            Setup(shadowCheck, CommonUseEnum.SHADOWCOLOR, editedSettings, disabledSettings);
            // This is only the starting choice: assigning SetSourceType after construction moves
            // the selection to the matching radio button.
            applyAllRadio.IsChecked = true;
        }

        public CommonUseEnum CurrentUserSetting
        {
            get { return m_CurrentUserSetting; }
        }

        public FontApplyType ApplyFontType
        {
            get { return m_ApplyFontType; }
        }

        /// <summary>
        /// The type of the caption being edited; it chooses which captions are offered first.
        /// </summary>
        public SourceType SetSourceType
        {
            get { return m_SetSourceType; }
            set
            {
                m_SetSourceType = value;
                // Image and PhotoData select the still-picture button, Video and VideoData select
                // the video button, and any other value, NonSource included, selects all captions.
                if (SourceType.Image == value || SourceType.PhotoData == value)
                {
                    applyStillRadio.IsChecked = true;
                }
                else if (SourceType.Video == value || SourceType.VideoData == value)
                {
                    applyVideoRadio.IsChecked = true;
                }
                else
                {
                    applyAllRadio.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// A box is enabled only when disabled lacks the setting's bits. It is checked only when it
        /// is also enabled and edited holds those bits. For example, with setting BLOD, edited
        /// holding BLOD and disabled NONE, the box is enabled and checked; if disabled also holds
        /// BLOD, it is disabled and unchecked.
        /// </summary>
        private static void Setup(CheckBox check, CommonUseEnum setting, CommonUseEnum edited, CommonUseEnum disabled)
        {
            check.Tag = setting;
            check.IsEnabled = setting != (disabled & setting);
            check.IsChecked = check.IsEnabled && setting == (edited & setting);
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // The chosen value ORs together the Tags of enabled, checked boxes; for example, bold
            // and size checked give BLOD | FONTSIZE. IsChecked is a nullable bool, so a null state
            // counts as unchecked.
            CommonUseEnum chosen = CommonUseEnum.NONE;
            foreach (CheckBox check in new CheckBox[] { fontCheck, boldCheck, italicCheck, sizeCheck, bigFontCheck, colorCheck, edgeCheck, shadowCheck })
            {
                if (check.IsEnabled && true == check.IsChecked)
                {
                    chosen |= (CommonUseEnum)check.Tag;
                }
            }
            m_CurrentUserSetting = chosen;
            // The still-picture button wins, then the video button, and ApplyAll covers everything
            // else.
            if (true == applyStillRadio.IsChecked)
            {
                m_ApplyFontType = FontApplyType.ApplyStillPicture;
            }
            else if (true == applyVideoRadio.IsChecked)
            {
                m_ApplyFontType = FontApplyType.ApplyVideo;
            }
            else
            {
                m_ApplyFontType = FontApplyType.ApplyAll;
            }
            // Setting DialogResult closes the dialog and makes ShowDialog return true, so callers
            // can then read both properties.
            DialogResult = true;
        }
    }
}
