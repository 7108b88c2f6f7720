/*
 * Hosts the preview area's menu bar and turns each menu click into a public event of its own, so
 * the owning window decides what the project, export, quality, size, help and update commands do.
 * The constructor subscribes to PbProjectMgr's preview-size and preview-quality notifications and
 * checks the size item that matches the current preview size. The Loaded handler of the tools menu
 * fills in the update and homepage items from PbApplication.AppManager.CurrentApp, subscribes to
 * PbPelvovanUpdateManager errors and hooks both context menus' Closed events. Unloaded removes
 * those subscriptions. The update item is disabled after a handled update click and comes back
 * only through certain update-manager error commands or SetPelvovanUpdateMenuEnable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using PbCore;
using PbControls;

namespace Briradex.PoolBar.Area.Preview
{
    public partial class MenuArea : UserControl
    {
        private const int VAIOUPDATE_UPDATE_ID = 2000;
        private const int VAIOUPDATE_HOMEPAGE_ID = 2001;
        private const int HELPBUTTON_TABINDEX = 107;
        /// <summary>
        /// Same signature as RoutedEventHandler, so each click handler passes the menu item's
        /// sender and routed args through unchanged.
        /// </summary>
        public delegate void MenuAreaHander(object sender, System.Windows.RoutedEventArgs e);
        /// <summary>
        /// Each of these events is raised by the matching click handler below; with no subscriber
        /// the click does nothing.
        /// </summary>
        public event MenuAreaHander ProjectOpen;
        public event MenuAreaHander ProjectSave;
        public event MenuAreaHander ProjectSaveAs;
        public event MenuAreaHander TemplateChange;
        public event MenuAreaHander BGMChange;
        public event MenuAreaHander TitleContentEdit;
        public event MenuAreaHander MaterialChange;
        public event MenuAreaHander EasyExport;
        public event MenuAreaHander Setting;
        public event MenuAreaHander PELVOVANAnalysis;
        public event MenuAreaHander PELVOVANMonitor;
        public event MenuAreaHander Help;
        public event MenuAreaHander About;
        public event MenuAreaHander PELVOVANUpdate;
        public event MenuAreaHander PELVOVANUpdateHomePage;
        /// <summary>
        /// Raised when the tools menu or the help button's context menu closes, so the owner can
        /// move focus off the menu item.
        /// </summary>
        public event RoutedEventHandler ReleaseMenuItemFocuse;
        public event MenuAreaHander StopEasyExport;
        public event MenuAreaHander StandardQuality;
        public event MenuAreaHander HighQuality;
        public event MenuAreaHander ExtraHighQuality;
        public event MenuAreaHander ActualPixels;
        public event MenuAreaHander FitWindow;
        public event MenuAreaHander QulityHelp;
        public event MenuAreaHander ExportSetting;
        public event MenuAreaHander ExportFile;

        public MenuArea()
        {
            // The control's elements must exist before the size items are checked in
            // InitSizeAndQulity.
            InitializeComponent();

            // Loaded work is done in MenuTool_Loaded, and every subscription made there or in
            // InitSizeAndQulity is removed in MenuArea_Unloaded.
            this.Unloaded += new System.Windows.RoutedEventHandler(
                        MenuArea_Unloaded);

            // Quality and size setting
            this.InitSizeAndQulity();
        }

        /// <summary>
        /// Besides the three mail commands in PbPelvovanUpdateManager_OccurErrored, this is the way
        /// to re-enable the update item after a handled update click has disabled it.
        /// </summary>
        public void SetPelvovanUpdateMenuEnable(bool enable)
        {
            this.menuPELVOVANUpdate5.IsEnabled = enable;
        }

        /// <summary>
        /// Only the BGM item's enabled state changes here; the template item is not touched by this
        /// method.
        /// </summary>
        public void SetBGMandTemplateEnable(bool bFlag)
        {
            this.menuBGMChange.IsEnabled = bFlag;
        }

        /// <summary>
        /// Write-only; switches the whole quality submenu item on or off.
        /// </summary>
        public bool IsEnabledQualityItem
        {
            set
            {
                this.menuQualitySetting.IsEnabled = value;
            }
        }

        /// <summary>
        /// Write-only; lets the owner offer the stop item only while an easy export runs.
        /// </summary>
        public bool IsEnabledStopEasyExportItem
        {
            set
            {
                this.menuStopEasyExport.IsEnabled = value;
            }
        }

        /// <summary>
        /// Registers for the change notifications first, then reads the current size, so the size
        /// check marks start in line with PbProjectMgr. No quality item is checked here; quality
        /// check marks are set only in OnPreviewQualityChanged.
        /// </summary>
        private void InitSizeAndQulity()
        {
            // Register the size change and quality change
            PbProjectMgr.RegisteMoviePreviewSizeOptionChanged(
                new PreviewSizeOptionChangedEventHandler(OnPreviewSizeOptionChanged));
            PbProjectMgr.RegisteTimelinePreviewQualityChanged(
                new TimelinePreviewQualityChangedEventHandler(OnPreviewQualityChanged));

            // Set current size
            PreviewSizeOption currentSize = PbProjectMgr.GetPreviewSize();
            // Setting IsGroupChecked on one item marks it as the group's choice; any other size
            // value leaves both items as they are.
            switch (currentSize)
            {
                case PreviewSizeOption.ActualPixelsSize:
                    this.menuActualPixels.IsGroupChecked = true;
                    break;
                case PreviewSizeOption.FitWindowSize:
                    this.menuFitWindow.IsGroupChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Always true, so GetPELVOVANUpdateSetting always reaches the update branch.
        /// </summary>
        private bool IsPELVOVANUpdateAvailable()
        {
            return true;
        }

        /// <summary>
        /// Always true, so GetPELVOVANUpdateSetting always reaches the homepage branch.
        /// </summary>
        private bool IsPELVOVANUpdateHomePageAvailable()
        {
            return true;
        }

        /// <summary>
        /// Makes the update and homepage items visible, each behind its availability check. Both
        /// blocks show the same separator, so it appears when either item does.
        /// </summary>
        private void GetPELVOVANUpdateSetting()
        {
            // PELVOVAN Update
            if (this.IsPELVOVANUpdateAvailable())
            {
                bool hasContent = false;
                string content = String.Empty;
                if (hasContent)
                {
                    this.menuPELVOVANUpdate5.Header = content + "(_C)";
                }
                this.menuPELVOVANUpdate5Sep.Visibility = Visibility.Visible;
                this.menuPELVOVANUpdate5.Visibility = Visibility.Visible;
            }

            // PELVOVAN HomePage
            if (this.IsPELVOVANUpdateHomePageAvailable())
            {
                bool hasContent = false;
                string content = String.Empty;
                if (hasContent)
                {
                    this.menuPELVOVANUpdateHomePage.Header = content + "(_G)";
                }
                this.menuPELVOVANUpdate5Sep.Visibility = Visibility.Visible;
                this.menuPELVOVANUpdateHomePage.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Every click handler below follows this pattern: check for subscribers, then forward
        /// sender and args.
        /// </summary>
        private void OnMenuProjectOpenClick(object sender, RoutedEventArgs e)
        {
            if (null!=ProjectOpen) {
                ProjectOpen(sender, e);
            }
        }

        private void OnMenuProjectSaveClick(object sender, RoutedEventArgs e)
        {
            if (null!=ProjectSave) {
                ProjectSave(sender, e);
            }
        }

        private void OnMenuProjectSaveAsClick(object sender, RoutedEventArgs e)
        {
            if (null!=ProjectSaveAs) {
                ProjectSaveAs(sender, e);
            }
        }

        private void OnMenuTemplateChangeClick(object sender, RoutedEventArgs e)
        {
            if (null != TemplateChange)
            {
                TemplateChange(sender, e);
            }
        }

        private void OnMenuBGMChangeClick(object sender, RoutedEventArgs e)
        {
            if (null != BGMChange)
            {
                BGMChange(sender, e);
            }
        }

        private void OnMenuTitleContentEditClick(object sender, RoutedEventArgs e)
        {
            if (null != TitleContentEdit)
            {
                TitleContentEdit(sender, e);
            }
        }

        private void OnMenuMaterialChangeClick(object sender, RoutedEventArgs e)
        {
            if (null != MaterialChange)
            {
                MaterialChange(sender, e);
            }
        }

        private void OnMenuEasyExportClick(object sender, RoutedEventArgs e)
        {
            if (null != EasyExport)
            {
                EasyExport(sender, e);
            }
        }

        private void OnMenuOnSettingClick(object sender, RoutedEventArgs e)
        {
            if (null != Setting)
            {
                Setting(sender, e);
            }
        }

        private void OnMenuPELVOVANAnalysisClick(object sender, RoutedEventArgs e)
        {
            if (null != PELVOVANAnalysis)
            {
                PELVOVANAnalysis(sender, e);
            }
        }

        private void OnMenuPELVOVANMonitorClick(object sender, RoutedEventArgs e)
        {
            if (null != PELVOVANMonitor)
            {
                PELVOVANMonitor(sender, e);
            }
        }

        private void OnMenuHelpClick(object sender, RoutedEventArgs e)
        {
            if (null != Help)
            {
                Help(sender, e);
            }
        }

        private void OnMenuAboutClick(object sender, RoutedEventArgs e)
        {
            if (null != About)
            {
                About(sender, e);
            }
        }

        private void OnMenuPELVOVANUpdateClick(object sender, RoutedEventArgs e)
        {
            if (null != PELVOVANUpdate)
            {
                PELVOVANUpdate(sender, e);
                // The update item is disabled only when a subscriber actually handled the click.
                // It comes back through OccurErrored, for the mail commands, or through
                // SetPelvovanUpdateMenuEnable.
                this.menuPELVOVANUpdate5.IsEnabled = false;
            }
        }

        private void OnMenuPELVOVANUpdateHomePageClick(object sender, RoutedEventArgs e)
        {
            if (null != PELVOVANUpdateHomePage)
            {
                PELVOVANUpdateHomePage(sender, e);
            }
        }

        /// <summary>
        /// The help button's tab order is set in code here, to HELPBUTTON_TABINDEX. Both context
        /// menus must already exist, since their Closed events are hooked without a null check.
        /// </summary>
        private void MenuTool_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnhelp.TabIndex = HELPBUTTON_TABINDEX;
            this.SetPelvovanUpdateMenu();
            this.mbTools.ContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);
            this.btnhelp.ContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);
        }

        /// <summary>
        /// One handler serves both context menus; the sender tells which one closed.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            if (null != ReleaseMenuItemFocuse)
                ReleaseMenuItemFocuse(sender, e);
        }

        /// <summary>
        /// An item is shown only when IsMenuCheck is set, its enable flag is true and its text is
        /// non-empty. The header is that text plus a WPF access key, e.g. "Update" becomes
        /// "Update(_C)", shown as "Update(C)" with Alt+C as the shortcut.
        /// </summary>
        private void SetPelvovanUpdateMenu()
        {
            if (PbApplication.AppManager.CurrentApp.IsMenuCheck)
            {
                if (PbApplication.AppManager.CurrentApp.UpdateEnable && !String.IsNullOrEmpty(PbApplication.AppManager.CurrentApp.PelvovanUpdateContent))
                {
                    menuPELVOVANUpdate5.Header = PbApplication.AppManager.CurrentApp.PelvovanUpdateContent + "(_C)";
                    this.menuPELVOVANUpdate5Sep.Visibility = Visibility.Visible;
                    this.menuPELVOVANUpdate5.Visibility = Visibility.Visible;
                }

                if (PbApplication.AppManager.CurrentApp.HomePageEnable && !String.IsNullOrEmpty(PbApplication.AppManager.CurrentApp.HomePageContent))
                {
                    menuPELVOVANUpdateHomePage.Header = PbApplication.AppManager.CurrentApp.HomePageContent + "(_G)";
                    this.menuPELVOVANUpdate5Sep.Visibility = Visibility.Visible;
                    this.menuPELVOVANUpdateHomePage.Visibility = Visibility.Visible;
                }
            }

            // While a download is running (State_Exec), the update item starts disabled, the same
            // state a handled update click leaves it in.
            if (DownloadType.State_Exec == PbApplication.AppManager.CurrentApp.DownLoadState)
            {
                this.menuPELVOVANUpdate5.IsEnabled = false;
            }
            // Static event, so the subscription outlives this control unless MenuArea_Unloaded
            // removes it.
            PbPelvovanUpdateManager.OccurErrored += new EventHandler<PbCore.ErrorEventArgs>(PbPelvovanUpdateManager_OccurErrored);
        }

        /// <summary>
        /// The update manager may raise this off the UI thread. On another thread,
        /// Dispatcher.Invoke at Send priority re-runs this method synchronously on the UI thread,
        /// where CheckAccess is true and the switch runs.
        /// </summary>
        void PbPelvovanUpdateManager_OccurErrored(object sender, PbCore.ErrorEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // Only CancelMail, RetryMail and SendMailRetry re-enable the update item; any
                // other command leaves it as it is.
                switch (e.Command)
                {
                    case PelvovanUpdateCommand.CancelMail:
                    case PelvovanUpdateCommand.RetryMail:
                    case PelvovanUpdateCommand.SendMailRetry:
                        this.menuPELVOVANUpdate5.IsEnabled = true;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send,
                    new EventHandler<PbCore.ErrorEventArgs>(PbPelvovanUpdateManager_OccurErrored),
                    sender, e);
            }
        }

        /// <summary>
        /// The static error event and the Closed events accept removal through new delegate
        /// instances, because C# delegates with the same target and method compare equal.
        /// </summary>
        private void MenuArea_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            PbPelvovanUpdateManager.OccurErrored -= new EventHandler<PbCore.ErrorEventArgs>(PbPelvovanUpdateManager_OccurErrored);
            this.mbTools.ContextMenu.Closed -= new RoutedEventHandler(ContextMenu_Closed);
            this.btnhelp.ContextMenu.Closed -= new RoutedEventHandler(ContextMenu_Closed);

            PbProjectMgr.UnRegisteMoviePreviewSizeOptionChanged(
                new PreviewSizeOptionChangedEventHandler(OnPreviewSizeOptionChanged));
            PbProjectMgr.UnRegisteTimelinePreviewQualityChanged(
                new TimelinePreviewQualityChangedEventHandler(OnPreviewQualityChanged));
        }

        private void OnMenuStopEasyExportClick(object sender, RoutedEventArgs e)
        {
            if (null != StopEasyExport)
            {
                StopEasyExport(sender, e);
            }
        }

        /// <summary>
        /// The quality and size click handlers only raise events; their check marks change when
        /// PbProjectMgr reports the change through OnPreviewQualityChanged or
        /// OnPreviewSizeOptionChanged.
        /// </summary>
        private void OnStandardQuality_Click(object sender, RoutedEventArgs e)
        {
            if (null != this.StandardQuality)
            {
                this.StandardQuality(sender, e);
            }
        }

        private void OnHighQuality_Click(object sender, RoutedEventArgs e)
        {
            if (null != this.HighQuality)
            {
                this.HighQuality(sender, e);
            }
        }

        private void OnExtraHighQuality_Click(object sender, RoutedEventArgs e)
        {
            if (null != this.ExtraHighQuality)
            {
                this.ExtraHighQuality(sender, e);
            }
        }

        private void OnActualPixels_Click(object sender, RoutedEventArgs e)
        {
            if (null != this.ActualPixels)
            {
                this.ActualPixels(sender, e);
            }
        }

        private void OnFitWindow_Click(object sender, RoutedEventArgs e)
        {
            if (null != this.FitWindow)
            {
                this.FitWindow(sender, e);
            }
        }

        private void OnQulityHelpClick(object sender, RoutedEventArgs e)
        {
            if (null != this.QulityHelp)
            {
                this.QulityHelp(sender, e);
            }
        }

        /// <summary>
        /// Called back by PbProjectMgr after registration in InitSizeAndQulity; checks the item for
        /// the reported quality, and an unknown value changes nothing.
        /// </summary>
        private void OnPreviewQualityChanged(TimelinePreviewQualityChangedEventArgs e)
        {
            switch (e.Quality)
            {
                case TimelinePreviewQuality.Standard:
                    this.menuStandardQuality.IsGroupChecked = true;
                    break;
                case TimelinePreviewQuality.High:
                    this.menuHighQuality.IsGroupChecked = true;
                    break;
                case TimelinePreviewQuality.ExtraHigh:
                    this.menuExtraHighQuality.IsGroupChecked = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Checks the reported size's item, setting IsGroupChecked only when it isn't already
        /// checked. Any size other than the two handled ones returns with no change.
        /// </summary>
        private void OnPreviewSizeOptionChanged(PreviewSizeOptionChangedEventArgs e)
        {
            PreviewSizeOption option = e.CurrentPreviewSizeOption;
            if (option == PreviewSizeOption.FitWindowSize)
            {
                if (this.menuFitWindow.IsGroupChecked == false)
                {
                    this.menuFitWindow.IsGroupChecked = true;
                }
                return;
            }
            if (option == PreviewSizeOption.ActualPixelsSize)
            {
                if (this.menuActualPixels.IsGroupChecked == false)
                {
                    this.menuActualPixels.IsGroupChecked = true;
                }
                return;
            }
        }

        /// <summary>
        /// Opens export settings through the owner; this control keeps no export state.
        /// </summary>
        private void OnExportSettingOpenClick(object sender, RoutedEventArgs e)
        {
            if (null != ExportSetting)
            {
                ExportSetting(sender, e);
            }
        }

        /// <summary>
        /// Raised from the file export item; the owner performs the export.
        /// </summary>
        private void OnFileExportClick(object sender, RoutedEventArgs e)
        {
            if (null != ExportFile)
            {
                ExportFile(sender, e);
            }
        }

        /// <summary>
        /// Right Click Menu Touch Down Event
        /// </summary>
        private void OnControlsTouchDown(object sender, TouchEventArgs e)
        {
            // Marking the touch as handled stops TouchDown from reaching handlers further up the
            // element tree that skip handled events.
            e.Handled = true;
        }
    }
}
