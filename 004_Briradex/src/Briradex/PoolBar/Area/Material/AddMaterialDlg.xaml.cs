/*
 * Hosts a material picker: Add passes the file paths of the items selected in the folder view to a
 * FileFinder, whose result list reaches AddMaterial subscribers later. Close, Add, Escape and
 * Alt+F4 all end in the same 500 ms opacity fade. Only the fade's Completed handler clears the
 * main frame's material preview grid, tells the folder view it is leaving and raises
 * CloseAddDlgEvent. Loaded adjusts the folder area layout, hooks touch on the material list and
 * then prepares the data. A shared flag lets the grid swallow touches except those the list saw
 * first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Poolbar.HelperFacade;
using PbCore;
using System.Threading;
using System.Windows.Threading;

namespace Briradex.PoolBar.Area.Material
{
    /// <summary>
    /// AddMaterialDlg.xaml 的互動邏輯
    /// </summary>
    public partial class AddMaterialDlg : System.Windows.Controls.Grid
    {
        public event d_AddMaterial AddMaterial;
        public event CloseAddDlgEventHandler CloseAddDlgEvent;

        /// <summary>
        /// Cleared by a touch on the material list and set back to true by the grid's handler after
        /// every touch, so only a grid touch with no list touch before it is marked handled.
        /// </summary>
        bool m_Touch = true;
        Storyboard m_MaterialAreaFadeOutAnimation;

        public AddMaterialDlg()
        {
            InitializeComponent();
            FolderArea.FolderView.IsSelectionEmpty = true;
        }

        private void DoFadeOutGrid()
        {
            DoubleAnimation opacityAnimation = new DoubleAnimation();
            opacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            opacityAnimation.To = 0.0;
            Storyboard.SetTargetName(opacityAnimation, MaterialDlgGrid.Name);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(UIElement.OpacityProperty));

            m_MaterialAreaFadeOutAnimation = new Storyboard();
            m_MaterialAreaFadeOutAnimation.Children.Add(opacityAnimation);
            m_MaterialAreaFadeOutAnimation.Completed += new EventHandler(m_MaterialAreaFadeOutAnimation_Completed);
            // Passing this as the containing object resolves MaterialDlgGrid by name in this
            // control's scope, and true makes the storyboard controllable.
            m_MaterialAreaFadeOutAnimation.Begin(this, true);
        }

        private void m_MaterialAreaFadeOutAnimation_Completed(object sender, EventArgs e)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler that DoFadeOutGrid attached.
            m_MaterialAreaFadeOutAnimation.Completed -= new EventHandler(m_MaterialAreaFadeOutAnimation_Completed);
            Sony.PELVOVAN.VMC.FrameUI.MainFrame.materialPreviewGrid.Children.Clear();
            FolderArea.FolderView.OnLeaving();
            CloseAddDlgEvent();
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            FolderArea.FolderView.Unregistshortkey(null, null);
            DoFadeOutGrid();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FolderArea.FolderSelectCtrl.SelectButton.Focus();
            FolderArea.FolderSelectCtrl.SelectButton.Margin = new Thickness(-5, 0, 0, 0);
            FolderArea.FolderSelectCtrl.folderview.Margin = new Thickness(0, 9, 3, 0);
            FolderArea.FolderSelectCtrl.Margin = new Thickness(0, 7, 0, 31);
            FolderArea.FolderSelectCtrl.SelectButton.Height = 34;
            FolderArea.FolderSelectCtrl.richtextbox.Height = 34;
            FolderArea.SortComboBox.Margin = new Thickness(11, 7, 0, 31);
            FolderArea.FolderView.Margin = new Thickness(0, -17, 0, 0);
            FolderArea.FolderView.MaterialList.TouchDown += new EventHandler<TouchEventArgs>(MaterialList_TouchDown);
            // Data is prepared last, after the layout changes and the list's touch hook are in
            // place.
            FolderArea.PrepareData();
        }
        private void Addition_Click(object sender, RoutedEventArgs e)
        {

            // With nothing selected, Add does nothing and the dialog stays open.
            if (FolderArea.FolderView .MaterialList .SelectedItems.Count ==0)
            {
                return;
            }
            string[] pathlist = new string[FolderArea.FolderView .MaterialList .SelectedItems.Count ];
            for (int i = 0; i < FolderArea.FolderView .MaterialList .SelectedItems.Count; i++)
            {
                pathlist [i] = (FolderArea.FolderView.MaterialList.SelectedItems[i] as IMaterialAdvanceBase).FilePath;
            }
           
            FileFinder finder = new FileFinder();
            finder.FoundFile(pathlist, DirectoryLevel.One);
            // SystemIdle defers the callback until the dispatcher is idle, so the selection is
            // cleared and the fade is started below before AddMaterial receives the finder's list;
            // the usage event is submitted only when a subscriber exists.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ThreadStart(
                 delegate
                 {
                     if (AddMaterial != null)
                     {
                         AddMaterial(finder.MaterialList);
                         PbFacadeManager.CreateHelperFacde().SubmitEventEntry((uint)Poolbar.EventNotifier.Util.PEN_EventID.GEN_BTN_TO_PB_MA);
                     }
                 }));
            FolderArea.FolderView.ClearItemsSelectedState();
            FolderArea.FolderView.Unregistshortkey(null, null);
            DoFadeOutGrid();

        }

        /// <summary>
        /// Escape and Alt+F4 both start the fade and mark the key handled so it goes no further.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DoFadeOutGrid();
                e.Handled = true;
            }
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
            {
                DoFadeOutGrid();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Arrow keys are marked handled in the tunneling preview, so controls inside the dialog
        /// never get KeyDown for them; other keys pass on unchanged.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private void MaterialDlgGrid_TouchDown(object sender, TouchEventArgs e)
        {
            if (m_Touch)
            {
                e.Handled = true;
            }
            m_Touch = true;
        }

        private void MaterialList_TouchDown(object sender, TouchEventArgs e)
        {
            m_Touch = false;
        }
    }
}
