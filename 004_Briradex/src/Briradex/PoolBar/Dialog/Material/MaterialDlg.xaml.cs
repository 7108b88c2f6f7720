// The material window of the old PoolBar wizard: the material tray (photos and videos of the
// movie) and Next, which goes on to choosing the template once there is material.
using System.ComponentModel;
using System.Windows;
using Briradex.PoolBar.State;
using Briradex.QualeNo.Area.Material;
using PbCore;
using PbResource;
using StateManager = Briradex.PoolBar.State.StateManager;

namespace Briradex.PoolBar.Dialog.Material
{
    public partial class MaterialDlg : Window, IMessageBoxParent
    {
        public MaterialDlg()
        {
            InitializeComponent();
            Title = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
        }

        public MaterialArea MaterialAreaPart
        {
            get { return materialArea; }
        }

        public Window WPFWindow
        {
            get { return this; }
        }

        /// <summary>
        /// Whether files may be dropped on the tray (off while a dialog of the window is open).
        /// </summary>
        public void SetMaterialDragFlag(bool isCanDrag)
        {
            materialArea.CanDragDrop = isCanDrag;
        }

        private void OnNextClick(object sender, RoutedEventArgs e)
        {
            if (0 >= PbMaterialMgr.GetMaterialNum())
            {
                PbMessageBox.ShowErrorInfo(this, "Add photos or videos first.");
                return;
            }
            StateManager.SetState(AppState.asSelectTemplate, true);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            materialArea.Unregistshortkey(null, null);
        }
    }
}
