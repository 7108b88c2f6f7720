using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PbCore;
using PbResource;

namespace PbApplication
{
    /// <summary>
    /// PbAbout.xaml について
    /// </summary>
    public partial class PbAbout : Window
    {
        /// <summary>
        /// リソースからデータを取得するクラス
        /// </summary>
        private StringLoader m_stringLoader;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PbAbout()
        {
            // The loader must be assigned before AddVersionToListBox runs, because every
            // formatting helper reads its templates through this field.
            m_stringLoader = StringLoader.GlobalStringLoader;
            PositonItemContainer.Register(this, ItemLifetime.Temporary);
            // InitializeComponent creates tbxApplicationsInfo from the XAML, so the application
            // text can only be appended after this call.
            InitializeComponent();
            AddVersionToListBox();
        }

        /// <summary>
        /// Click to DiscのApplicationID
        /// </summary>
        public static String ClicktoDiskAppName
        {
            get
            {
                // Each access performs a fresh registry read and nothing is cached, so
                // AddVersionToListBox reads this value once for its presence check and again when
                // formatting.
                String CtdApplicationId = RegisterManager.RegEntry.GetKey(RegisterEntry.LocalMachineKey, "SOFTWARE\\Sony Corporation\\Click to Disc Editor\\1.0", "ApplicationName");
                return CtdApplicationId;
            }
        }

        /// <summary>
        /// Click to DiscのVersion
        /// </summary>
        public static String ClicktoDiskVersion
        {
            get
            {
                String CtdAppVersion = RegisterManager.RegEntry.GetKey(RegisterEntry.LocalMachineKey, "SOFTWARE\\Sony Corporation\\Click to Disc Editor\\1.0", "Version");
                return CtdAppVersion;
            }
        }

        /// <summary>
        /// Click to Discの使用権表記年
        /// </summary>
        public static String ClicktoDiskCopyrightYear
        {
            get
            {
                String CtdAppCopyrightYear = RegisterManager.RegEntry.GetKey(RegisterEntry.LocalMachineKey, "SOFTWARE\\Sony Corporation\\Click to Disc Editor\\1.0", "CopyrightYear");
                return CtdAppCopyrightYear;
            }
        }

        /// <summary>
        /// VMSのApplicationID
        /// </summary>
        public static String VMSAppName
        {
            get
            {
                String VmsApplicationId = RegisterManager.RegEntry.GetKey(RegisterEntry.LocalMachineKey, "SOFTWARE\\Sony Corporation\\PELVOVAN Movie Creator\\1.0\\App", "ApplicationName");
                return VmsApplicationId;
            }
        }

        /// <summary>
        /// VMSのVersion
        /// </summary>
        public static String VMSVersion
        {
            get
            {
                // Unlike the other two groups, this version value is named CurrentVersion, and the
                // key path for this group ends in an App subkey.
                String VmsAppVersion = RegisterManager.RegEntry.GetKey(RegisterEntry.LocalMachineKey, "SOFTWARE\\Sony Corporation\\PELVOVAN Movie Creator\\1.0\\App", "CurrentVersion");
                return VmsAppVersion;
            }
        }

        /// <summary>
        /// VMSの使用権表記年
        /// </summary>
        public static String VMSCopyrightYear
        {
            get
            {
                String VmsAppCopyrightYear = RegisterManager.RegEntry.GetKey(RegisterEntry.LocalMachineKey, "SOFTWARE\\Sony Corporation\\PELVOVAN Movie Creator\\1.0\\App", "CopyrightYear");
                return VmsAppCopyrightYear;
            }
        }

        /// <summary>
        /// VIOのApplicationID
        /// </summary>
        public static String VIOAppName
        {
            get
            {
                // These VIO properties supply the values that the InfoType.Ksl cases format.
                String vioAppName = RegisterManager.RegEntry.GetKey(RegisterEntry.LocalMachineKey, "SOFTWARE\\Sony Corporation\\PELVOVAN Image Optimizer\\1.0", "ApplicationName");
                return vioAppName;
            }
        }

        /// <summary>
        /// VIOのApplication version
        /// </summary>
        public static String VIOVersion
        {
            get
            {
                String vioAppVersion = RegisterManager.RegEntry.GetKey(RegisterEntry.LocalMachineKey, "SOFTWARE\\Sony Corporation\\PELVOVAN Image Optimizer\\1.0", "Version");
                return vioAppVersion;
            }
        }

        /// <summary>
        /// VIOの使用権表記年
        /// </summary>
        public static String VIOCopyrightYear
        {
            get
            {
                String vioAppCopyrightYear = RegisterManager.RegEntry.GetKey(RegisterEntry.LocalMachineKey, "SOFTWARE\\Sony Corporation\\PELVOVAN Image Optimizer\\1.0", "CopyrightYear");
                return vioAppCopyrightYear;
            }
        }

        /// <summary>
        /// Gets バージョン取得
        /// </summary>
        public String Version
        {
            get
            {
                // Delegates to VersonGetter on each access; this window does not read or store the
                // value itself.
                return VersonGetter.GetVerson();
            }
        }

        /// <summary>
        /// OKボタンの押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBtnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Escキー押下時に閉じる
        /// </summary>
        /// <param name="e">KeyEventArgs</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only Escape is handled here; any other key leaves the window open.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
        /// <summary>
        /// 使用権ボタンクリック
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnBtnLisenceClick(object sender, RoutedEventArgs e)
        {
            // A new license window is created on each click, so nothing carries over between
            // openings.
            PbLisence lisence = new PbLisence();
            lisence.Owner = this;
            lisence.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until the license window closes, and setting the owner first lets
            // CenterOwner place it over this window.
            lisence.ShowDialog();
        }

        /// <summary>
        /// アプリケーション情報をテキストボックスに追加
        /// </summary>
        private void AddVersionToListBox()
        {
            string _CRLF = "\n";
            // The Ctd group is skipped when any of its three values is null or empty, so a partly
            // present entry shows nothing rather than a line with a blank field.
            if (!String.IsNullOrEmpty(ClicktoDiskAppName)
                && !String.IsNullOrEmpty(ClicktoDiskVersion)
                && !String.IsNullOrEmpty(ClicktoDiskCopyrightYear))
            {
                tbxApplicationsInfo.AppendText(this.GetInfoFromRegistry(InfoType.Ctd));
                tbxApplicationsInfo.AppendText(_CRLF);
                tbxApplicationsInfo.AppendText(this.GetVersionString(InfoType.Ctd));
                tbxApplicationsInfo.AppendText(_CRLF);
                tbxApplicationsInfo.AppendText(this.GetCopyRightInfo(InfoType.Ctd));
                tbxApplicationsInfo.AppendText(_CRLF);
                tbxApplicationsInfo.AppendText(String.Empty);
                tbxApplicationsInfo.AppendText(_CRLF);
            }

            // The Vms group has no presence check. If its values are missing, String.Format
            // inserts an empty string for a null argument, and the template text still appears.
            tbxApplicationsInfo.AppendText(this.GetInfoFromRegistry(InfoType.Vms));
            tbxApplicationsInfo.AppendText(_CRLF);
            tbxApplicationsInfo.AppendText(this.GetVersionString(InfoType.Vms));
            tbxApplicationsInfo.AppendText(_CRLF);            
            tbxApplicationsInfo.AppendText(this.GetCopyRightInfo(InfoType.Vms));
            tbxApplicationsInfo.AppendText(_CRLF);
            // Without the Ksl group, the text ends with the line feed after the Vms year. With
            // that group, the Ksl block's leading line feed produces the blank separator line.
            tbxApplicationsInfo.AppendText(String.Empty);

            // Uses the same all-or-nothing check as the Ctd group, here over the VIO values that
            // the Ksl cases format.
            if (!String.IsNullOrEmpty(VIOAppName)
                && !String.IsNullOrEmpty(VIOVersion)
                && !String.IsNullOrEmpty(VIOCopyrightYear))
            {
                tbxApplicationsInfo.AppendText(_CRLF);
                tbxApplicationsInfo.AppendText(this.GetInfoFromRegistry(InfoType.Ksl));
                tbxApplicationsInfo.AppendText(_CRLF);
                tbxApplicationsInfo.AppendText(this.GetVersionString(InfoType.Ksl));
                tbxApplicationsInfo.AppendText(_CRLF);
                tbxApplicationsInfo.AppendText(this.GetCopyRightInfo(InfoType.Ksl));
                tbxApplicationsInfo.AppendText(String.Empty);
            }
        }

        /// <summary>
        /// アプリケーション名の表示文字列を取得
        /// </summary>
        /// <param name="infoType">情報の種類</param>
        private string GetInfoFromRegistry(InfoType infoType)
        {
            string retStr;
            string mKey;
            String displayString = String.Empty;
            // The infoType picks both the template resource and the registry value substituted
            // into it. For example, Ctd pairs D_VER_STR_9 with the application name, so a template
            // with a {0} placeholder receives that name. Any value outside the three enum members
            // falls to the default and yields an empty string.
            switch (infoType)
            {
                case (InfoType.Ctd):
                    displayString = m_stringLoader.GetString("D_VER_STR_9");
                    mKey = PbAbout.ClicktoDiskAppName;
                    retStr= String.Format(displayString, mKey);
                    break;

                case (InfoType.Vms):
                    displayString = m_stringLoader.GetString("D_VER_STR_12");
                    mKey = PbAbout.VMSAppName;
                    retStr = String.Format(displayString, mKey);
                    break;
                
                case (InfoType.Ksl):
                    displayString = m_stringLoader.GetString("D_VER_STR_15");
                    mKey = PbAbout.VIOAppName;
                    retStr = String.Format(displayString, mKey);
                    break;

                default:
                    retStr = String.Empty;
                    break;
            }
            return retStr;
        }

        /// <summary>
        /// バージョンの表示文字列を取得
        /// </summary>
        /// <param name="infoType">情報の種類</param>
        private String GetVersionString(InfoType infoType)
        {
            string retStr;
            string mKey;
            String displayString = String.Empty;
            // Follows the same pattern with the version templates D_VER_STR_10, 13 and 16, and
            // each call reads the registry again.
            switch (infoType)
            {
                case (InfoType.Ctd):
                    displayString = m_stringLoader.GetString("D_VER_STR_10");
                    mKey = PbAbout.ClicktoDiskVersion;
                    retStr = String.Format(displayString, mKey);
                    break;

                case (InfoType.Vms):
                    displayString = m_stringLoader.GetString("D_VER_STR_13");
                    mKey = PbAbout.VMSVersion;
                    retStr = String.Format(displayString, mKey);
                    break;

                case (InfoType.Ksl):
                    displayString = m_stringLoader.GetString("D_VER_STR_16");
                    mKey = PbAbout.VIOVersion;
                    retStr = String.Format(displayString, mKey);
                    break;

                default:
                    retStr = String.Empty;
                    break;
            }
            return retStr;
        }
        /// <summary>
        /// 使用権表記の表示文字列を取得
        /// </summary>
        /// <param name="infoType">情報の種類</param>
        private String GetCopyRightInfo(InfoType infoType)
        {
            string retStr;
            string mKey;
            String displayString = String.Empty;
            switch (infoType)
            {
                case (InfoType.Ctd):
                    displayString = m_stringLoader.GetString("D_VER_STR_11");
                    mKey = PbAbout.ClicktoDiskCopyrightYear;
                    retStr = String.Format(displayString, mKey);
                    break;

                case (InfoType.Vms):
                    displayString = m_stringLoader.GetString("D_VER_STR_14");
                    mKey = PbAbout.VMSCopyrightYear;
                    retStr = String.Format(displayString, mKey);
                    break;

                case (InfoType.Ksl):
                    displayString = m_stringLoader.GetString("D_VER_STR_17");
                    mKey = PbAbout.VIOCopyrightYear;
                    retStr = String.Format(displayString, mKey);
                    break;

                default:
                    retStr = String.Empty;
                    break;
            }
            return retStr;
        }
        /// <summary>
        /// Selects which of the three applications the formatting helpers describe; the explicit
        /// values 0 to 2 are the only ones the switches handle.
        /// </summary>
        internal enum InfoType
        {
            Ctd =0,
            Vms =1,
            Ksl= 2
        }
    }
}
