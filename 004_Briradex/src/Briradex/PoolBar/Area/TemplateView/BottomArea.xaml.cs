// The foot of the template and music views: the wizard buttons (Back/Next while choosing for a new
// movie, OK/Cancel while changing the template or music of one), the movie settings button, and
// mute and volume for the sample being played. The view handles the buttons through the events;
// SetTemplateView connects a TemplateView's handlers.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Briradex.PoolBar.State;
using PbControls;
using PbCore;
using StateManager = Briradex.PoolBar.State.StateManager;

namespace Briradex.PoolBar.Area.TemplateView
{
    /// <summary>
    /// The mute switch of the bottom area.
    /// </summary>
    public class MuteButton : ToggleButton
    {
        /// <summary>
        /// IsChecked is a nullable bool, so an indeterminate (null) state reads as not muted.
        /// </summary>
        public bool IsMuted
        {
            get { return true == IsChecked; }
            set { IsChecked = value; }
        }
    }

    public partial class BottomArea : UserControl
    {
        /// <summary>
        /// Kept only so SetTemplateView can detach the handlers of the previous view.
        /// </summary>
        private View.TemplateView.TemplateView m_TemplateView;

        public event PBottomAreaHandler Back;
        public event PBottomAreaHandler Next;
        public event PBottomAreaHandler Ok;
        public event PBottomAreaHandler Cancel;
        public event PBottomAreaHandler DetailSetting;
        public event PBottomAreaHandler DetailSettingChanged;
        /// <summary>
        /// Carries the mute state and the slider value in slider units.
        /// </summary>
        public event PBottomAreaHandler VolumeEvent;
        /// <summary>
        /// Carries the slider values divided by 100: a move from 30 to 45 arrives as 0.3 to 0.45.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> VolumeChanged;

        public BottomArea()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only. If BackButtonContent is never set, OnLoaded keeps the Back button collapsed.
        /// </summary>
        public string BackButtonContent { set { BackButton.Content = value; } }
        public string NextButtonContent { set { NextButton.Content = value; } }
        public string OkButtonContent { set { OKButton.Content = value; } }
        public string CancelButtonContent { set { CancelButton.Content = value; } }

        public string WinKey { get; set; }

        /// <summary>
        /// A 3D template can only be made in 16:9, so the movie settings then offer only that aspect.
        /// </summary>
        public bool IsCurrent3DTemplate { get; set; }

        /// <summary>
        /// Read only in OnLoaded. It must be set before the control loads, because later changes do
        /// not re-enable OK.
        /// </summary>
        public bool IsTemplateOrBGMChanged { get; set; }

        /// <summary>
        /// Whether a movie setting was changed in the settings dialog.
        /// </summary>
        public bool IsDetailSettingsChanged { get; private set; }

        /// <summary>
        /// Returns the same flag as IsDetailSettingsChanged. The flag is only ever set to true
        /// here, so it stays true for the life of this control.
        /// </summary>
        public bool IsDetailSettingChanged()
        {
            return IsDetailSettingsChanged;
        }

        /// <summary>
        /// Detaching before attaching means that calling this again with the same view leaves one
        /// subscription, and passing null only detaches. Back, DetailSetting and the volume events
        /// are not connected here.
        /// </summary>
        public void SetTemplateView(View.TemplateView.TemplateView view)
        {
            if (null != m_TemplateView)
            {
                Next -= m_TemplateView.OnNext;
                Ok -= m_TemplateView.OnOk;
                Cancel -= m_TemplateView.OnCancel;
                DetailSettingChanged -= m_TemplateView.OnDetailRefresh;
                DetailSettingChanged -= m_TemplateView.OnDetailSetChanged;
            }
            m_TemplateView = view;
            if (null != view)
            {
                Next += view.OnNext;
                Ok += view.OnOk;
                Cancel += view.OnCancel;
                DetailSettingChanged += view.OnDetailRefresh;
                DetailSettingChanged += view.OnDetailSetChanged;
            }
        }

        /// <summary>
        /// SetTemplateView(null) detaches the view first. The events are then cleared, which drops
        /// outside subscribers as well.
        /// </summary>
        public void Dispose()
        {
            SetTemplateView(null);
            Back = null;
            Next = null;
            Ok = null;
            Cancel = null;
            DetailSetting = null;
            DetailSettingChanged = null;
            VolumeEvent = null;
            VolumeChanged = null;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Changing the template or music of a movie asks OK/Cancel; choosing them goes Back/Next.
            bool isUpdate = AppState.asUpdateTemplate == StateManager.CurrentState || AppState.asUpdateBGM == StateManager.CurrentState;
            OKButton.Visibility = isUpdate ? Visibility.Visible : Visibility.Collapsed;
            CancelButton.Visibility = isUpdate ? Visibility.Visible : Visibility.Collapsed;
            NextButton.Visibility = isUpdate ? Visibility.Collapsed : Visibility.Visible;
            // Back shows only in the wizard, and only when some content was given to it.
            BackButton.Visibility = !isUpdate && null != BackButton.Content ? Visibility.Visible : Visibility.Collapsed;
            if (isUpdate)
            {
                // In update mode, OK stays disabled until the template, the music or a movie
                // setting has changed.
                OKButton.IsEnabled = IsTemplateOrBGMChanged || IsDetailSettingsChanged;
            }
        }

        /// <summary>
        /// Each raise gets fresh, default arguments with this control as the sender.
        /// </summary>
        private static void Raise(PBottomAreaHandler handler, object sender)
        {
            if (null != handler)
            {
                handler(sender, new BottomAreaEventArgs());
            }
        }

        private void OnBackClick(object sender, RoutedEventArgs e) { Raise(Back, this); }
        private void OnNextClick(object sender, RoutedEventArgs e) { Raise(Next, this); }
        private void OnOkClick(object sender, RoutedEventArgs e) { Raise(Ok, this); }
        private void OnCancelClick(object sender, RoutedEventArgs e) { Raise(Cancel, this); }

        private void OnMuteChanged(object sender, RoutedEventArgs e)
        {
            if (null != VolumeEvent)
            {
                BottomAreaEventArgs args = new BottomAreaEventArgs();
                // A mute toggle also sends the current slider value, so the listener receives the
                // whole state. IsValueChanged is not set here.
                args.IsMute = menubuttonwithchange.IsMuted;
                args.NewValue = volumeSlider.Value;
                VolumeEvent(this, args);
            }
        }

        private void OnVolumeSliderChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (null != VolumeEvent)
            {
                BottomAreaEventArgs args = new BottomAreaEventArgs();
                args.IsMute = menubuttonwithchange.IsMuted;
                args.IsValueChanged = true;
                args.NewValue = e.NewValue;
                VolumeEvent(this, args);
            }
            if (null != VolumeChanged)
            {
                // This event is raised after VolumeEvent, and only for slider moves, not for mute
                // toggles.
                VolumeChanged(this, new RoutedPropertyChangedEventArgs<double>(e.OldValue / 100.0, e.NewValue / 100.0));
            }
        }

        /// <summary>
        /// The movie settings dialog, seeded from the project; each value changed there is written
        /// into the project.
        /// </summary>
        private void OnDetailClick(object sender, RoutedEventArgs e)
        {
            // Raised before the project check, so listeners hear of the click even when no project
            // is loaded.
            Raise(DetailSetting, this);
            if (null == PbProjectMgr.CurrentProject)
            {
                return;
            }
            // The settings page keeps its values statically, so they are seeded here before the
            // dialog opens.
            MovieConfigureBasePage.SetValue(MovieConfigureValueOption.Aspect, MovieAspectConverter.AspectTypeConvertString(PbProjectMgr.CurrentProject.Aspect));
            MovieConfigureBasePage.SetValue(MovieConfigureValueOption.MovieLength, PbProjectMgr.CurrentProject.MovieLength);
            MovieConfigureBasePage.SetValue(MovieConfigureValueOption.VoiceChoice, PbProjectMgr.CurrentProject.VoiceChoice);
            MovieConfigureBasePage.SetValue(MovieConfigureValueOption.TacticOrder, PbProjectMgr.CurrentProject.TacticOrder);
            MovieConfigureBasePage.SetValue(MovieConfigureValueOption.MixRate, PbProjectMgr.CurrentProject.MixRate);
            bool isChanged = false;
            // Each reported change is written into the project immediately, while the dialog is
            // still open. Convert.ToInt64 and Convert.ToUInt32 throw when a value is out of their
            // range.
            MovieConfigureValueChangedEventHandler handler = delegate(object s, MovieConfigureValueChangedEventArgs args)
            {
                isChanged = true;
                switch (args.ValueOption)
                {
                    case MovieConfigureValueOption.Aspect:
                        PbProjectMgr.CurrentProject.Aspect = MovieAspectConverter.ConvertAspectType((string)args.NewValue);
                        break;
                    case MovieConfigureValueOption.MovieLength:
                        PbProjectMgr.CurrentProject.MovieLength = Convert.ToInt64(args.NewValue);
                        break;
                    case MovieConfigureValueOption.VoiceChoice:
                        PbProjectMgr.CurrentProject.VoiceChoice = (VoiceType)args.NewValue;
                        break;
                    case MovieConfigureValueOption.TacticOrder:
                        PbProjectMgr.CurrentProject.TacticOrder = (Poolbar.DataSource.ProjectData.TacticOrderOfMaterials)args.NewValue;
                        break;
                    case MovieConfigureValueOption.MixRate:
                        PbProjectMgr.CurrentProject.MixRate = Convert.ToUInt32(args.NewValue);
                        break;
                }
            };
            // The event is static, so the handler is attached only for the time of ShowDialog.
            // Otherwise it would keep this closure alive and keep writing changes made in later
            // dialogs.
            MovieConfigureBasePage.MovieConfigureValueChanged += handler;
            MovieSetterMain setter = new MovieSetterMain();
            setter.Owner = Window.GetWindow(this);
            setter.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            setter.IsAspectOnly16R9 = IsCurrent3DTemplate;
            setter.ShowDialog();
            MovieConfigureBasePage.MovieConfigureValueChanged -= handler;
            if (isChanged)
            {
                IsDetailSettingsChanged = true;
                // In wizard mode OK is collapsed, so its enabled state is left alone.
                if (Visibility.Visible == OKButton.Visibility)
                {
                    OKButton.IsEnabled = true;
                }
                // Multicast order follows subscription order, so the view's OnDetailRefresh runs
                // before OnDetailSetChanged.
                Raise(DetailSettingChanged, this);
            }
        }
    }
}
