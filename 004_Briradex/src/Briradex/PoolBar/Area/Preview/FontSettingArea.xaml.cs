/*
 * A WPF user control for editing text font settings: bold, italic, size, family, and font, border
 * and shadow colours. It keeps them in step with an IFontSetData object supplied through SetData.
 * Refresh and InitializeFontData push the data object's values into the controls through
 * RefreshCore. The control handlers write user edits back into that object and usually raise
 * FontInfomationChange. Each edit adds a CommonUseEnum bit to m_EditFlag through CheckFlag; the
 * link button passes those bits to CommonUseDlg and, when the dialog applies them, raises
 * CommonFontUseChanged and clears the bits.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using PbCore;
using PbControls;
using PbResource;
using Briradex.PoolBar.Area.Edit;

namespace Briradex.PoolBar.Area.Preview
{
    /// <summary>
    /// Interaction logic for FontSettingArea.xaml
    /// </summary>
    public partial class FontSettingArea : UserControl
    {
        #region Constant
        private const double SEPARATORWIDTH_DEFAULT = 405.0;

        /// <summary>
        /// Slider position and font size are tied by size = FONTSIZE_MIN + position *
        /// FONTSIZE_INTERVAL. Position 5 gives 2 + 5 * 2 = 12, the UserFontSize default, and
        /// position SLIDER_MAXIMUM (10) gives 22.
        /// </summary>
        private const double FONTSIZE_MIN = 2.0;
        private const double FONTSIZE_INTERVAL = 2.0;

        /// <summary>
        /// Enabled parts are drawn at full opacity. When disabled, the check images, combo box and
        /// slider get OPACITY_HALF, and the labels get OPACITY_HALF - 0.1, which is 0.4.
        /// </summary>
        private const int OPACITY_ONE = 1;
        private const double OPACITY_HALF = 0.5;

        /// <summary>
        /// Upper bound used by the large "A" label click. The small "A" label uses 0 as its lower
        /// bound.
        /// </summary>
        private const int SLIDER_MAXIMUM = 10;

        /// <summary>
        /// Language codes returned by GetHelpFileName; the constructor compares only LANG_RUS.
        /// </summary>
        private const string LANG_JPN = @"JPN";
        private const string LANG_ENU = @"ENU";
        private const string LANG_FRA = @"FRA";
        private const string LANG_DEU = @"DEU";
        private const string LANG_ITA = @"ITA";
        private const string LANG_CHS = @"CHS";
        private const string LANG_CHT = @"CHT";
        private const string LANG_KOR = @"KOR";
        private const string LANG_ESP = @"ESP";
        private const string LANG_RUS = @"RUS";
        private const string LANG_NLD = @"NLD";
        private const string LANG_PLK = @"PLK";
        private const string LANG_PTB = @"PTB";
        #endregion
        #region Definition of LanguageSupport

        /// <summary>
        /// Values are compared against the integer from LanguageLoader.GetLanguageID. SP_ENG is 1
        /// and the rest follow in order (SP_CHN is 2, up to SP_PTB at 13). NONE and any id not
        /// listed fall to the ENU default.
        /// </summary>
        public enum LANG_SUPPORT
        {
            NONE = 0,
            SP_ENG = 1,
            SP_CHN,
            SP_CHW,
            SP_DEU,
            SP_KOR,
            SP_ESP,
            SP_RUS,
            SP_ITA,
            SP_JPN,
            SP_FRA,
            SP_NLD,
            SP_POL,
            SP_PTB,
        }
        #endregion


        #region Routed Event Infomation
        /// <summary>
        /// Direct routing: only handlers attached to this control through AllReseted receive it. It
        /// is raised by OnResetClick.
        /// </summary>
        public static RoutedEvent AllResetedEvent =
            EventManager.RegisterRoutedEvent("AllReseted", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(FontSettingArea));

        /// <summary>
        /// Raised through OnCommonFontUseChanged after CommonUseDlg returns a non-NONE setting.
        /// </summary>
        public static RoutedEvent CommonFontUseChangedEvent =
            EventManager.RegisterRoutedEvent("CommonFontUseChanged", RoutingStrategy.Direct, typeof(CommonFontUseChangedEventHandler), typeof(FontSettingArea));
        #endregion

        public FontSettingArea()
        {
            InitializeComponent();
            // The Alt access key of lblFont moves focus to FontComboBox instead of to the label.
            AccessKeyManager.AddAccessKeyPressedHandler(this.lblFont, new AccessKeyPressedEventHandler(OnlblFontAccessKeyPressed));


            #region 言語を判定し、対応したFontSettingを作る
            // m_HelpName has already been set to empty by its field initializer before this body
            // runs, so this first call resolves the code from the language id and caches it.
            string language = this.GetHelpFileName();
            // Russian moves lbText and lblSize further up (-4 and -3) than every other language
            // (-1.5 and -0.95). The left margin of 40 is the same in both branches.
            if (LANG_RUS == language)//繰り返しチェンジ行っても画面レイアウトが崩れる状態の対応を行う。
            {
                lbText.Margin = new Thickness(40, -4, 0, 0);
                lblSize.Margin = new Thickness(40, -3, 0, 0);
            }
            else
            {
                lbText.Margin = new Thickness(40, -1.5, 0, 0);
                lblSize.Margin = new Thickness(40, -0.95, 0, 0);
            }
            #endregion 
        }
        #region DependencyProperty of FontWeight
        /// <summary>
        /// These properties hold the values the control displays. Defaults are Normal style, Normal
        /// weight, size 12.0, a black brush and an empty family name.
        /// </summary>
        public static readonly DependencyProperty UserFontStyleProperty =
            DependencyProperty.Register("UserFontStyle",
            typeof(FontStyle), typeof(FontSettingArea),
            new UIPropertyMetadata(FontStyles.Normal));

        public static readonly DependencyProperty UserFontWeightProperty =
            DependencyProperty.Register("UserFontWeight",
            typeof(FontWeight), typeof(FontSettingArea),
            new UIPropertyMetadata(FontWeights.Normal));

        public static readonly DependencyProperty UserFontSizeProperty =
            DependencyProperty.Register("UserFontSize",
            typeof(double), typeof(FontSettingArea), new UIPropertyMetadata(12.0));

        public static readonly DependencyProperty UserFontColorProperty =
            DependencyProperty.Register("UserFontColor",
            typeof(Brush), typeof(FontSettingArea), new UIPropertyMetadata(Brushes.Black));

        /// <summary>
        /// OnUserFontFamilyPropertyChanged runs only when the stored value actually changes.
        /// </summary>
        public static readonly DependencyProperty UserFontFamilyProperty =
            DependencyProperty.Register("UserFontFamily",
            typeof(string), typeof(FontSettingArea),
            new UIPropertyMetadata(String.Empty, OnUserFontFamilyPropertyChanged));

        public static readonly DependencyProperty CommonUseDlgOwnerProperty =
            DependencyProperty.Register("CommonUseDlgOwner",
            typeof(Window), typeof(FontSettingArea),
            new UIPropertyMetadata(null));

        /// <summary>
        /// The change callback copies the new value back and calls OnCommonUseDlgTypeChanged.
        /// </summary>
        public static readonly DependencyProperty CommonUseDlgTypeProperty =
            DependencyProperty.Register("CommonUseDlgType",
            typeof(CommonUseDlgType), typeof(FontSettingArea),
            new UIPropertyMetadata(CommonUseDlgType.MGTextPreview, OnCommonUseDlgTypePropertyChanged));


        public FontStyle UserFontStyle
        {
            get { return (FontStyle)GetValue(UserFontStyleProperty); }
            set { SetValue(UserFontStyleProperty, value); }
        }


        public FontWeight UserFontWeight
        {
            get { return (FontWeight)GetValue(UserFontWeightProperty); }
            set { SetValue(UserFontWeightProperty, value); }
        }


        public double UserFontSize
        {
            get { return (double)GetValue(UserFontSizeProperty); }
            set { SetValue(UserFontSizeProperty, value); }
        }


        public Brush UserFontColor
        {
            get { return (Brush)GetValue(UserFontColorProperty); }
            set { SetValue(UserFontColorProperty, value); }
        }

        /// <summary>
        /// Only code that assigns this CLR property raises FontInfomationChange(FONTFAMILY).
        /// Bindings and XAML call SetValue directly and skip it. The event fires on every
        /// assignment, even an unchanged one, and whether or not m_data is set.
        /// </summary>
        public string UserFontFamily
        {
            get { return (string)GetValue(UserFontFamilyProperty); }
            set 
            {
                SetValue(UserFontFamilyProperty, value);
                if (FontInfomationChange != null)
                {
                    FontInfomationChange(null, new FontInfoChangedEventArgs(FontInfoType.FONTFAMILY));
                }
            }
        }

        /// <summary>
        /// Writes a changed family into m_data only when data is attached and the old value is a
        /// non-empty name that FontComboBox.CheckFont accepts, so the first change away from the
        /// empty default is not treated as an edit. For example, old "" and new "Arial" is skipped.
        /// Old "Arial" and new "Meiryo", with m_data.Font "Arial", stores "Meiryo" and flags
        /// FONTNAME.
        /// </summary>
        static void OnUserFontFamilyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FontSettingArea FontSetting = d as FontSettingArea;

            if (FontSetting.m_data != null)
            {
                if (!String.IsNullOrEmpty(e.OldValue as string) && true == FontComboBox.CheckFont(e.OldValue as string))
                {
                    if (0 != StringComparer.Ordinal.Compare(FontSetting.m_data.Font, e.NewValue as string))
                    {
                        FontSetting.m_data.Font = e.NewValue as string;
                        // Assigning the equal value does not re-enter this callback, but it does
                        // raise FontInfomationChange through the setter.
                        FontSetting.UserFontFamily = FontSetting.m_data.Font;
                        FontSetting.CheckFlag(CommonUseEnum.FONTNAME);
                    }
                }
            }
        }

        public Window CommonUseDlgOwner
        {
            get { return (Window)GetValue(CommonUseDlgOwnerProperty); }
            set { SetValue(CommonUseDlgOwnerProperty, value); }
        }

        [TypeConverter(typeof(CommonUseDlgTypeConverter))]
        [DefaultValue(CommonUseDlgType.MGTextPreview)]
        public CommonUseDlgType CommonUseDlgType
        {
            get { return (CommonUseDlgType)GetValue(CommonUseDlgTypeProperty); }
            set { SetValue(CommonUseDlgTypeProperty, value); }
        }

        static void OnCommonUseDlgTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FontSettingArea FontSetting = d as FontSettingArea;
            // The value is already e.NewValue, so this SetValue does not raise the callback again.
            FontSetting.CommonUseDlgType = (CommonUseDlgType)e.NewValue;
            FontSetting.OnCommonUseDlgTypeChanged();
        }
        #endregion

        #region Definition of Event
        /// <summary>
        /// Raised by Onexpander_LostFocus only when keyboard focus has left the whole control.
        /// </summary>
        public event RoutedEventHandler FontAreaLostFocus;
        /// <summary>
        /// Forwarded unchanged from OnPMBInputterClick.
        /// </summary>
        public event EventHandler PMBInputter;

        public event RoutedEventHandler AllReseted
        {
            add { this.AddHandler(AllResetedEvent, value); }
            remove { this.RemoveHandler(AllResetedEvent, value); }
        }

        public event CommonFontUseChangedEventHandler CommonFontUseChanged
        {
            add { this.AddHandler(CommonFontUseChangedEvent, value); }
            remove { this.RemoveHandler(CommonFontUseChangedEvent, value); }
        }
        /// <summary>
        /// Raised with a null sender and a FontInfoType naming the changed property. The handlers
        /// raise it only when m_data is set; the UserFontFamily setter raises it regardless.
        /// </summary>
        public event FontInfoChangedEventHandler FontInfomationChange;
        
        #endregion
        /// <summary>
        /// Set only by SetData and never reset to null. Every handler checks it, so before SetData
        /// the edits change only the displayed properties and the flags.
        /// </summary>
        private IFontSetData m_data;
        /// <summary>
        /// Bit set of CommonUseEnum values edited since the last ClearFlag. It is passed to
        /// CommonUseDlg as the properties the user has changed.
        /// </summary>
        private CommonUseEnum m_EditFlag;
        private EditStoryBoradArea m_StoryBoardArea;
        /// <summary>
        /// Set true by CheckFlag. Nothing in this class sets it back to false; only callers can
        /// reset it through IsFontSetChanged.
        /// </summary>
        private bool m_IsFontSetChanged;

        #region Public Property
        public bool IsFontSetChanged
        {
            get { return m_IsFontSetChanged; }
            set { m_IsFontSetChanged = value; }
        }
        /// <summary>
        /// Handed to CommonUseDlg.SetSourceType each time the dialog opens.
        /// </summary>
        private SourceType m_SetSourceType = SourceType.NonSource;
        public SourceType SetSourceType
        {
            get { return m_SetSourceType; }
            set { m_SetSourceType = value; }
        }
        /// <summary>
        /// Cache for GetHelpFileName; empty means not yet resolved.
        /// </summary>
        private string  m_HelpName  = string.Empty;

        /// <summary>
        /// FontSettingAreaの先頭にフォーカスがあるかを返す
        /// </summary>
        public bool IsFirstFocus
        {
            get { return FontComboBox.IsFocused; }
        }

        /// <summary>
        /// FontSettingAreaの最後にフォーカスがあるかを返す
        /// </summary>
        public bool IsLastFocus
        {
            get { return btnCommon.IsFocused; }
        }
        #endregion

        #region Event routine
        /// <summary>
        /// Does nothing when the state already matches, so repeated calls do not reapply opacities.
        /// Disabling also dims each listed child, because IsEnabled alone does not change their
        /// opacity.
        /// </summary>
        public void SetEnableEdit(bool enableEdit)
        {
            if (this.IsEnabled != enableEdit)//明示的に指定された時だけ
            {
                this.IsEnabled = enableEdit;
                if (enableEdit)
                {
                    this.imgBlod.Opacity = OPACITY_ONE;
                    this.imgItalic.Opacity = OPACITY_ONE;
                    this.lblSmallA.Opacity = OPACITY_ONE;
                    this.lblLargeA.Opacity = OPACITY_ONE;
                    this.FontComboBox.Opacity = OPACITY_ONE;
                    this.fontSizeSlider.Opacity = OPACITY_ONE;
                    this.lblFont.Opacity = OPACITY_ONE;
                    this.lbText.Opacity = OPACITY_ONE;
                    this.lblSize.Opacity = OPACITY_ONE;
                    this.lblColor.Opacity = OPACITY_ONE;
                    this.lblfontColor.Opacity = OPACITY_ONE;
                    this.lblshadowColor.Opacity = OPACITY_ONE;

                }
                else
                {
                    this.imgBlod.Opacity = OPACITY_HALF;
                    this.imgItalic.Opacity = OPACITY_HALF;
                    this.lblSmallA.Opacity = OPACITY_HALF - 0.1;
                    this.lblLargeA.Opacity = OPACITY_HALF - 0.1;
                    this.FontComboBox.Opacity = OPACITY_HALF;
                    this.fontSizeSlider.Opacity = OPACITY_HALF;
                    this.lblFont.Opacity = OPACITY_HALF - 0.1;
                    this.lbText.Opacity = OPACITY_HALF - 0.1;
                    this.lblSize.Opacity = OPACITY_HALF - 0.1;
                    this.lblColor.Opacity = OPACITY_HALF - 0.1;
                    this.lblfontColor.Opacity = OPACITY_HALF - 0.1;
                    this.lblshadowColor.Opacity = OPACITY_HALF - 0.1;
                }
            }
        }

        /// <summary>
        /// A null argument is ignored, so the previously attached data stays in place.
        /// </summary>
        public void SetData(IFontSetData data)
        {
            if (data != null)
            {
                m_data = data;
            }
        }

        public void Refresh()
        {
            //初期化情報が登録されていない場合は、
            //内部処理は何も実施しない
            if (m_data != null)
            {
                // IsClearFlag false: values that differ from what is displayed are recorded as
                // user edits in m_EditFlag.
                RefreshCore(m_data, false);
            }
        }

        /// <summary>
        /// 描画エリア上の個別設定を初期状態に戻す際のみ、使用される
        /// </summary>
        public void InitializeFontData()
        {
            //初期化情報が登録されていない場合は、
            //内部処理は何も実施しない
            if (m_data != null)
            {
                // IsClearFlag true: differences are not flagged, and m_EditFlag is emptied at the
                // end.
                RefreshCore(m_data, true);
            }
        }


        /// <summary>
        /// Pushes each value from data into the check boxes, the slider, the font family and the
        /// colour buttons, and mirrors it into the User* properties.
        /// </summary>
        protected virtual void RefreshCore(IFontSetData data, bool IsClearFlag)
        {
            //太字チェック状態
            if (true == data.IsBlod)
            {
                //チェック状態更新
                blodCheck.IsChecked = true; 
                //指定フォント更新
                UserFontWeight = FontWeights.Bold;
            }
            else
            {
                //チェック状態更新
                blodCheck.IsChecked = false;
                //指定フォント更新
                UserFontWeight = FontWeights.Normal;
            }

            //斜体チェック状態
            if (true == data.IsItalic)
            {
                //指定フォント更新
                UserFontStyle = FontStyles.Italic;
                //チェック状態更新
                italicCheck.IsChecked = true;
            }
            else
            {
                //指定フォント更新
                UserFontStyle = FontStyles.Normal;
                //チェック状態更新
                italicCheck.IsChecked = false;
            }

            // Inverse of the slider formula. Size 12 gives (12 - 2) / 2 = 5, and size 13 gives the
            // fractional position 5.5.
            UserFontSize = data.UserFontSize;
            //フォントサイズスライダー状態
            fontSizeSlider.Value = (data.UserFontSize - FONTSIZE_MIN) / FONTSIZE_INTERVAL;

            //フォント名
            if (UserFontFamily != data.Font && false == IsClearFlag)
            {
                // FONTNAME is flagged only on a real difference outside clear mode.
                CheckFlag(CommonUseEnum.FONTNAME);
            }
            // The setter raises FONTFAMILY. If the property callback also runs, it finds
            // m_data.Font already equal to the new value and flags nothing more.
            UserFontFamily = data.Font;

            #region フォント色欄_色ボタン
            //フォントカラー 
            string strfont = PbCore.ColorEntry.ulongToColorStr(data.FontColor);
            //ボーダーカラー
            string strborder = PbCore.ColorEntry.ulongToColorStr(data.BorderColor);
            //シャドウカラー
            string strshadow = PbCore.ColorEntry.ulongToColorStr(data.ShadowColor);

            //フォントカラー 設定
            BrushConverter bc = new BrushConverter();
            // The colours stored as numbers are turned into strings by ColorEntry.ulongToColorStr
            // and then parsed into brushes by BrushConverter.
            Brush brushfont = (Brush)bc.ConvertFromString(strfont);
            #region Colour change check
            // FONTCOLOR is flagged only when the brush really changes, outside clear mode, and
            // only while the font colour button is enabled.
            if (false == PbCore.ColorEntry.Equal(btnFontColor.SelectedBrush, brushfont))
            #endregion
            {
                if ((false == IsClearFlag) && (true == btnFontColor.IsEnabled))
                {
                    CheckFlag(CommonUseEnum.FONTCOLOR);
                }
            }
            // The brush is assigned whether or not it changed. UserFontColor is then read back
            // from the button.
            btnFontColor.SelectedBrush = brushfont;
            UserFontColor = btnFontColor.SelectedBrush;

            //ボーダーカラー 設定
            Brush brushborder = (Brush)bc.ConvertFromString(strborder);

            //シャドウカラー 設定
            Brush brushshadow = (Brush)bc.ConvertFromString(strshadow);
            #region Colour change check
            // Same rule as the font colour: SHADOWCOLOR is flagged only on a real change, outside
            // clear mode, with the button enabled.
            if (false == PbCore.ColorEntry.Equal(btnShadowColor.SelectedBrush, brushshadow))
            #endregion
            {
                if ((false == IsClearFlag) && (true == btnShadowColor.IsEnabled))
                {
                    CheckFlag(CommonUseEnum.SHADOWCOLOR);
                }
            }
            btnShadowColor.SelectedBrush = brushshadow;
            #endregion

            // Clearing last also discards any bits set by side effects of the assignments above.
            if (true == IsClearFlag)
            {
                //Clear
                ClearFlag();
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Toggles bold from an access key and moves focus to the check box, but only while the
        /// control is enabled.
        /// </summary>
        public void OnAccessKeyBlodCheck(object sender, RoutedEventArgs e)
        {
            if (IsEnabled)
            {
                if (blodCheck.IsChecked.Value)
                {
                    blodCheck.IsChecked = false;
                }
                else
                {
                    blodCheck.IsChecked = true;
                }

                blodCheck.Focus();
            }
        }

        /// <summary>
        /// Same toggle as for bold, applied to italic.
        /// </summary>
        public void OnAccessKeyItalicCheck(object sender, RoutedEventArgs e)
        {
            if (IsEnabled)
            {
                if (italicCheck.IsChecked.Value)
                {
                    italicCheck.IsChecked = false;
                }
                else
                {
                    italicCheck.IsChecked = true;
                }

                italicCheck.Focus();
            }
        }

        /// <summary>
        /// The display weight and the BLOD flag are updated even without data. The data object and
        /// listeners are updated only when m_data is set.
        /// </summary>
        void OnBlodCheck(object sender, RoutedEventArgs e)
        {
            UserFontWeight = FontWeights.Bold;
            CheckFlag(CommonUseEnum.BLOD);

            //プレビュー画面の「テロップ」エリアにある「太字」と「斜体」チェックが機能していない
            if (m_data != null)
            {
                m_data.IsBlod = true;
                if (this.FontInfomationChange != null)
                {
                    this.FontInfomationChange(null, new FontInfoChangedEventArgs(FontInfoType.BLOD));
                }
            }
        }

        /// <summary>
        /// Mirror of OnBlodCheck, setting the weight and data back to normal.
        /// </summary>
        void OnBlodUnCheck(object sender, RoutedEventArgs e)
        {
            UserFontWeight = FontWeights.Normal;
            CheckFlag(CommonUseEnum.BLOD);

            //プレビュー画面の「テロップ」エリアにある「太字」と「斜体」チェックが機能していない

            if (m_data != null)
            {
                m_data.IsBlod = false;
                if (this.FontInfomationChange != null)
                {
                    this.FontInfomationChange(null, new FontInfoChangedEventArgs(FontInfoType.BLOD));
                }
            }
        }

        /// <summary>
        /// Same pattern as OnBlodCheck, applied to italic and the ITALIC flag.
        /// </summary>
        void OnItalicCheck(object sender, RoutedEventArgs e)
        {
            UserFontStyle = FontStyles.Italic;
            CheckFlag(CommonUseEnum.ITALIC);

            //プレビュー画面の「テロップ」エリアにある「太字」と「斜体」チェックが機能していない
            if (m_data != null)
            {
                m_data.IsItalic = true;
                if (this.FontInfomationChange != null)
                {
                    this.FontInfomationChange(null, new FontInfoChangedEventArgs(FontInfoType.ITALIC));
                }
            }
        }

        void OnItalicUnCheck(object sender, RoutedEventArgs e)
        {
            UserFontStyle = FontStyles.Normal;
            CheckFlag(CommonUseEnum.ITALIC);

            //プレビュー画面の「テロップ」エリアにある「太字」と「斜体」チェックが機能していない
            if (m_data != null)
            {
                m_data.IsItalic = false;
                if (this.FontInfomationChange != null)
                {
                    this.FontInfomationChange(null, new FontInfoChangedEventArgs(FontInfoType.ITALIC));
                }
            }
        }

        /// <summary>
        /// Records AUTOSIZE and stores the setting, but raises no FontInfomationChange, unlike the
        /// other handlers.
        /// </summary>
        void OnisOverFontCheck(object sender, RoutedEventArgs e)
        {
            CheckFlag(CommonUseEnum.AUTOSIZE);
            if (m_data != null)
            {
                m_data.IsOverFontSize = true;
            }
        }

        void OnisOverFontUnCheck(object sender, RoutedEventArgs e)
        {
            CheckFlag(CommonUseEnum.AUTOSIZE);
            if (m_data != null)
            {
                m_data.IsOverFontSize = false;
            }
        }

        /// <summary>
        /// Builds a mask of the colour buttons that are disabled, so that CommonUseDlg knows which
        /// settings cannot be offered.
        /// </summary>
        private void OnLinkButtonClick(object seder, RoutedEventArgs e)
        {
            CommonUseEnum IsBtnDisable = CommonUseEnum.NONE;
            #region WngBtnDisable_FontSetttingProp
            if(true != this.btnFontColor.IsEnabled )
            {
                IsBtnDisable |= CommonUseEnum.FONTCOLOR ;
            }
            if(true != this.btnShadowColor.IsEnabled)
            {
                IsBtnDisable |= CommonUseEnum.SHADOWCOLOR ;
            }
            #endregion
            CommonUseDlg dlg = null;

            if (this.m_data != null)
            {
                dlg = new CommonUseDlg(this.m_EditFlag, CommonUseDlgType,IsBtnDisable);
            }
            else
            {
                // Without attached data the dialog type is forced to MGTextPreview instead of
                // CommonUseDlgType.
                dlg = new CommonUseDlg(this.m_EditFlag, CommonUseDlgType.MGTextPreview , IsBtnDisable);
            }
            if (CommonUseDlgOwner != null)
            {
                dlg.Owner = CommonUseDlgOwner;
            }
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dlg.SetSourceType = this.m_SetSourceType;

            // Modal; the code below runs after the dialog closes.
            dlg.ShowDialog();

            //適用が押されていたら、イベントを上げる
            if (CommonUseEnum.NONE != dlg.CurrentUserSetting)
            {
                CommonFontUseChangedEventArgs e2 = new CommonFontUseChangedEventArgs(
                    CommonFontUseChangedEvent,this,
                    dlg.CurrentUserSetting, 
                    dlg.ApplyFontType
                );

                // Listeners get the dialog's chosen setting and apply type. The edit flags are
                // then cleared; IsFontSetChanged is not reset.
                OnCommonFontUseChanged(e2);
                ClearFlag();
            }
            // Focus returns to btnCommon after the dialog closes, whether or not a setting was
            // applied.
            if (false == this.btnCommon.IsFocused)
            {
                this.btnCommon.Focus();
            }
            // The helper facade entry is submitted on every dialog close, applied or not.
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(39u);
        }

        /// <summary>
        /// Maps the slider position to a size. Position 3 gives 2 + 3 * 2 = 8; a fractional
        /// position such as 5.5 gives 13.
        /// </summary>
        private void OnFontSizeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double pos = e.NewValue * FONTSIZE_INTERVAL;
            UserFontSize = FONTSIZE_MIN + pos;
            CheckFlag(CommonUseEnum.FONTSIZE);

            if (m_data != null)
            {
                m_data.UserFontSize = UserFontSize;
                if (this.FontInfomationChange != null)
                {
                    this.FontInfomationChange(null, new FontInfoChangedEventArgs(FontInfoType.FONTSIZE));
                }
            }
        }

        /// <summary>
        /// The data object gets the numeric BrushCode while the display gets NewBrush. The
        /// FONTCOLOR flag is recorded even without data.
        /// </summary>
        private void OnFontColorChanged(object sender, SelectedBrushChangedEventArgs e)
        {
            //変数のnullチェックがされていない
            if (m_data != null)
            {
                m_data.FontColor = e.BrushCode;
                if (this.FontInfomationChange != null)
                {
                    this.FontInfomationChange(null, new FontInfoChangedEventArgs(FontInfoType.FONTCOLOR));
                }
            }
                
            UserFontColor = e.NewBrush;
            CheckFlag(CommonUseEnum.FONTCOLOR);
        }

        /// <summary>
        /// The border colour is stored and flagged, but no FontInfomationChange is raised for it.
        /// </summary>
        private void OnBorderColorChanged(object sender, SelectedBrushChangedEventArgs e)
        {
            if (m_data != null)
            {
                m_data.BorderColor = e.BrushCode;
            }
            CheckFlag(CommonUseEnum.BORDERCOLOR);
        }

        /// <summary>
        /// Same pattern as the font colour handler, but without updating any User* property.
        /// </summary>
        private void OnShadowColorChanged(object sender, SelectedBrushChangedEventArgs e)
        {
            if (m_data != null)
            {
                m_data.ShadowColor = e.BrushCode;
                if (this.FontInfomationChange != null)
                {
                    this.FontInfomationChange(null, new FontInfoChangedEventArgs(FontInfoType.SHADOWCOLOR));
                }
            }
            CheckFlag(CommonUseEnum.SHADOWCOLOR);
        }

        private void OnCommonUseDlgTypeChanged()
        {
        }

        void rootGrid_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch position relative to rootGrid. The TouchMove handler is added for any touch
            // not at Y = 0.
            TouchPoint point = e.GetTouchPoint(this.rootGrid);
            double yStart = point.Position.Y;

            if (0 != yStart)
            {
                rootGrid.TouchMove += new EventHandler<TouchEventArgs>(rootGrid_TouchMove);
            }

            // Marks the touch as handled so it does not route further up the tree.
            e.Handled = true;
        }

        void rootGrid_TouchMove(object sender, TouchEventArgs e)
        {
        }
        #endregion

        #region Focus Control
        /// <summary>
        /// 内部要素に次のフォーカスを与え、可能ならtrueを返す
        /// フォーカスなしの場合falseを返す
        /// </summary>
        /// <returns>できればtrue。不可できなければfalse</returns>
        public bool FocusNext()
        {
            // Focuses the first element in this area; returns whatever Focus() reports.
            return FontComboBox.Focus();
        }

        /// <summary>
        /// 内部要素に先のフォーカスを与え、可能ならtrueを返す
        /// フォーカスなしの場合falseを返す
        /// </summary>
        /// <returns>できればtrue。不可できなければfalse</returns>
        public bool FocusPrevious()
        {
            // Focuses the last element in this area, used when tabbing backwards into it.
            return btnCommon.Focus();
        }

        #endregion

        #region Common Use molding

        /// <summary>
        /// True when every bit of part is present in all. For example, all = BLOD|FONTCOLOR with
        /// part = BLOD gives true; part = BLOD|ITALIC gives false.
        /// </summary>
        public bool HasInEnum(CommonUseEnum all, CommonUseEnum part)
        {
            if (part == (all & part))//共通色設定が機能していなかった
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns early when the bit is already set. So if a caller resets IsFontSetChanged while
        /// the bit remains, a repeat edit of that property leaves it false until ClearFlag runs.
        /// </summary>
        private void CheckFlag(CommonUseEnum editflag)
        {
            if (HasInEnum(this.m_EditFlag, editflag))
            {
                return;
            }
            this.m_EditFlag = (m_EditFlag | editflag);
            if (false == this.m_IsFontSetChanged)
            {
                this.m_IsFontSetChanged = true;
            }
        }

        /// <summary>
        /// Resets only the bit set; IsFontSetChanged keeps its value.
        /// </summary>
        private void ClearFlag()
        {
            this.m_EditFlag = CommonUseEnum.NONE;
        }
        #endregion

        #region WndWaitHook and FocusSetting

        /// <summary>
        /// FontSetting はWndWaitHook を利用するため、
        /// FontComboBoxのSetWndWaitHook　を利用し、セットを行う
        /// </summary>
        /// <param name="wndWaitHook"></param>
        public void SetWndWaitHook(IWndWaitHook wndWaitHook)
        {
            // A null hook is ignored and the combo box keeps any earlier hook.
            if (wndWaitHook != null)
            {
                FontComboBox.SetWndWaitHook(wndWaitHook);
            }
        }

        /// <summary>
        /// FontSetting はWndWaitHook を利用するため、
        /// FontComboBoxのSetFocusAfterWaitElement　を利用し、セットを行う
        /// </summary>
        /// <param name="element"></param>
        public void SetFocusAfterWaitElement(IInputElement element)
        {
            // A null element is ignored, like a null hook in SetWndWaitHook.
            if (element != null)
            {
                FontComboBox.SetFocusAfterWaitElement(element);
            }
        }
        #endregion

        public void SetRelatingStoryBorad(EditStoryBoradArea storyBoard)
        {
            // Stores the given area in m_StoryBoardArea, replacing any earlier one; null is
            // accepted.
            this.m_StoryBoardArea = storyBoard;
        }

        private void OnResetClick(object sender, RoutedEventArgs e)
        {
            // Raises the direct AllReseted event on this control, then keeps focus on the reset
            // button.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(FontSettingArea.AllResetedEvent, this);
            this.RaiseEvent(newEventArgs);

            if (false == this.btnReset.IsFocused)
            {
                this.btnReset.Focus();
            }
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(38u);
        }

        //イベントの引き上げ処理
        protected virtual void OnCommonFontUseChanged(CommonFontUseChangedEventArgs e)
        {
            // Raises the prepared CommonFontUseChanged args on this control; the method is
            // virtual, so subclasses can intercept it.
            base.RaiseEvent(e);
        }

        /// <summary>
        /// SubtitleAreaからFONTSettingにフォーカスが行った。
        /// このため、外部枠からフォーカス取得しないように、対策。
        /// </summary>
        private void Onexpander_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 外部枠にフォーカスが離れたことを通知する
        /// </summary>
        private void Onexpander_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus also fires when focus moves between children inside the control. Checking
            // IsKeyboardFocusWithin means listeners hear only when focus leaves the whole area.
            if (false == this.IsKeyboardFocusWithin)
            {
                if (FontAreaLostFocus != null)
                {
                    FontAreaLostFocus(sender, e);
                }
            }
        }

        public void JudgeFontSetAreaEnable()
        {

        }

        private void Onexpander_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// アクセスキー(Alt + F)押下後、FontComboboxが選択状態になることの実装。
        /// </summary>
        /// <param name="e"></param>
        private void OnlblFontAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            // Alt+F puts focus on FontComboBox instead of leaving it on the label.
            this.FontComboBox.Focus();
        }

        private void lblSmallA_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Casting to int truncates a fractional position before stepping: 5.5 becomes 5 and
            // then 4. The result is clamped at 0.
            int nPos = (int)(this.fontSizeSlider.Value);
            nPos--;
            if (nPos < 0)
            {
                nPos = 0;
            }
            this.fontSizeSlider.Value = nPos;
        }

        private void lblLargeA_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same truncation before stepping up: 5.5 becomes 5 and then 6. The result is clamped
            // at SLIDER_MAXIMUM (10).
            int nPos = (int)(this.fontSizeSlider.Value);
            nPos++;
            if (nPos > SLIDER_MAXIMUM)
            {
                nPos = SLIDER_MAXIMUM;
            }
            this.fontSizeSlider.Value = nPos;
        }

        /// <summary>
        /// 新規PMBを表示する。
        /// </summary>
        private void OnPMBInputterClick(object sender, EventArgs e)
        {
            // Forwards the click with the original sender and args when a listener is attached.
            if (this.PMBInputter != null)
            {
                this.PMBInputter(sender, e);
            }
        }

        #region  LanguageMethod
        /// <summary>
        /// Maps the language id to a three-letter code and caches it in m_HelpName. Later calls
        /// return the cache without asking LanguageLoader again. For example, SP_POL gives "PLK",
        /// SP_CHN gives "CHS", and an unknown id gives "ENU".
        /// </summary>
        private string GetHelpFileName()
        {
            if (!String.IsNullOrEmpty(m_HelpName))
            {
                return m_HelpName;
            }

            //言語ＩＤを取得して、HelpFileの拡張子を取得する
            int languageid = LanguageLoader.GetLanguageID();

            switch (languageid)
            {
                case (int)LANG_SUPPORT.SP_CHN:
                    m_HelpName = LANG_CHS;
                    break;
                case (int)LANG_SUPPORT.SP_CHW:
                    m_HelpName = LANG_CHT;
                    break;
                case (int)LANG_SUPPORT.SP_DEU:
                    m_HelpName = LANG_DEU;
                    break;
                case (int)LANG_SUPPORT.SP_ENG:
                    m_HelpName = LANG_ENU;
                    break;
                case (int)LANG_SUPPORT.SP_ESP:
                    m_HelpName = LANG_ESP;
                    break;
                case (int)LANG_SUPPORT.SP_FRA:
                    m_HelpName = LANG_FRA;
                    break;
                case (int)LANG_SUPPORT.SP_ITA:
                    m_HelpName = LANG_ITA;
                    break;
                case (int)LANG_SUPPORT.SP_JPN:
                    m_HelpName = LANG_JPN;
                    break;
                case (int)LANG_SUPPORT.SP_KOR:
                    m_HelpName = LANG_KOR;
                    break;
                case (int)LANG_SUPPORT.SP_NLD:
                    m_HelpName = LANG_NLD;
                    break;
                case (int)LANG_SUPPORT.SP_POL:
                    m_HelpName = LANG_PLK;
                    break;
                case (int)LANG_SUPPORT.SP_PTB:
                    m_HelpName = LANG_PTB;
                    break;
                case (int)LANG_SUPPORT.SP_RUS:
                    m_HelpName = LANG_RUS;
                    break;
                default:
                    m_HelpName = LANG_ENU;
                    break;
            }
            return m_HelpName;
        }
        #endregion
    }
}
