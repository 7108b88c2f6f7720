/*
 * Drives a single-material context menu whose items forward their clicks to handler delegates the
 * owner assigns through properties. Five interval items act as one exclusive choice: the
 * constructor checks the one matching the current animation extend interval, and each click on an
 * interval rechecks the group before calling its delegate. Each time the menu opens it asks the
 * CheckMenuStatus delegate, through a fresh MenuStatusArgs, which items to enable, then records
 * that it is shown until it closes. Setting IsInTimeLineDialog shows or hides the extend-related
 * items.
 */
using System.Windows;
using System.Windows.Controls;

namespace Briradex.PoolBar.Area.Material
{
	/// <summary>
	/// MaterialSingleContextMenu.xaml 的交互逻辑
	/// </summary>
	public partial class MaterialSingleContextMenu : ContextMenu
	{
		/// <summary>
		/// Delegates assigned by the owner; a null one means its menu item does nothing when
		/// clicked.
		/// </summary>
		private RoutedEventHandler preview;//预览
		private RoutedEventHandler extendMore;
		private RoutedEventHandler closeMore;
		private RoutedEventHandler setTo3D;
		private RoutedEventHandler rotate90;
		private RoutedEventHandler rotateMinus90;
		private RoutedEventHandler deleteMaterial;//删除
		private RoutedEventHandler oneSecond;
		private RoutedEventHandler fiveSecond;
		private RoutedEventHandler tenSecond;
		private RoutedEventHandler oneMinute;
		private RoutedEventHandler fiveMinute;
		/// <summary>
		/// Called on each opening to fill a MenuStatusArgs with the enabled and checked states of
		/// the items.
		/// </summary>
		private RoutedEventHandler checkMenuStatus;
		/// <summary>
		/// Defaults to false, but visibility is only applied when the property is set, so until
		/// then the extend items keep the markup's visibility.
		/// </summary>
		private bool isInTimeLineDialog = false;
		/// <summary>
		/// True between OnOpened and OnClosed; read through MenuShown.
		/// </summary>
		private bool menuShown = false;

		public MaterialSingleContextMenu()
		{
			// InitializeComponent must run first because SetDefaultMenu touches the named interval
			// items it creates.
			InitializeComponent();
			SetDefaultMenu();
		}

		public bool IsInTimeLineDialog
		{
			get { return isInTimeLineDialog; }
			// Every assignment, even of the same value, reapplies the visibility of the four
			// extend-related elements.
			set
			{
				isInTimeLineDialog = value;
				SetMenuVisibility();
			}
		}
		public RoutedEventHandler Preview
		{
			set { preview = value; }
			get { return preview; }
		}
		public RoutedEventHandler ExtendMore
		{
			set { extendMore = value; }
			get { return extendMore; }
		}
		public RoutedEventHandler CloseMore
		{
			set { closeMore = value; }
			get { return closeMore; }
		}
		public RoutedEventHandler SetTo3D
		{
			set { setTo3D = value; }
			get { return setTo3D; }
		}
		public RoutedEventHandler Rotate90
		{
			set { rotate90 = value; }
			get { return rotate90; }
		}
		public RoutedEventHandler RotateMinus90
		{
			set { rotateMinus90 = value; }
			get { return rotateMinus90; }
		}
		public RoutedEventHandler DeleteMaterial
		{
			set { deleteMaterial = value; }
			get { return deleteMaterial; }
		}
		public RoutedEventHandler OneSecond
		{
			set { oneSecond = value; }
			get { return oneSecond; }
		}
		public RoutedEventHandler FiveSecond
		{
			set { fiveSecond = value; }
			get { return fiveSecond; }
		}
		public RoutedEventHandler TenSecond
		{
			set { tenSecond = value; }
			get { return tenSecond; }
		}
		public RoutedEventHandler OneMinute
		{
			set { oneMinute = value; }
			get { return oneMinute; }
		}
		public RoutedEventHandler FiveMinute
		{
			set { fiveMinute = value; }
			get { return fiveMinute; }
		}
		public RoutedEventHandler CheckMenuStatus
		{
			get { return checkMenuStatus; }
			set { checkMenuStatus = value; }
		}
		public bool MenuShown
		{
			get { return menuShown; }
		}

		/// <summary>
		/// Outside the timeline dialog the extend items and their separator are collapsed rather
		/// than hidden, so they take no space in the menu.
		/// </summary>
		private void SetMenuVisibility()
		{
			if (!isInTimeLineDialog)
			{
				menuExtendMore.Visibility = Visibility.Collapsed;
				menuCloseMore.Visibility = Visibility.Collapsed;
				menuExtendShow.Visibility = Visibility.Collapsed;
				separatorMiddle.Visibility = Visibility.Collapsed;
			}
			else
			{
				menuExtendMore.Visibility = Visibility.Visible;
				menuCloseMore.Visibility = Visibility.Visible;
				menuExtendShow.Visibility = Visibility.Visible;
				separatorMiddle.Visibility = Visibility.Visible;
			}
		}
		private void SetDefaultMenu()
		{
			// Integer division gives whole seconds: 5000 gives 5 and checks FiveSec, 5500 also
			// gives 5, while 2000 gives 2 and falls to the default case.
			ulong intervalSeconds = PbCore.PBEnvironment.AnimationExtendInterval / 1000;
			switch (intervalSeconds)
			{
				case 1:
					OneSec.IsChecked = true;
                    FiveSec.IsChecked = false;
                    TenSec.IsChecked = false;
                    OneMin.IsChecked = false;
                    FiveMin.IsChecked = false;
					break;
				case 5:
					FiveSec.IsChecked = true;
                    OneSec.IsChecked = false;
                    TenSec.IsChecked = false;
                    OneMin.IsChecked = false;
                    FiveMin.IsChecked = false;
					break;
				case 10:
					TenSec.IsChecked = true;
                    FiveSec.IsChecked = false;
                    OneSec.IsChecked = false;
                    OneMin.IsChecked = false;
                    FiveMin.IsChecked = false;
					break;
				case 60:
					OneMin.IsChecked = true;
                    FiveSec.IsChecked = false;
                    OneSec.IsChecked = false;
                    TenSec.IsChecked = false;
                    FiveMin.IsChecked = false;
					break;
				case 300:
					FiveMin.IsChecked = true;
                    FiveSec.IsChecked = false;
                    OneSec.IsChecked = false;
                    TenSec.IsChecked = false;
                    OneMin.IsChecked = false;
					break;
				// An interval matching no item leaves the check states as the markup set them.
				default:
					break;
			}
		}
		private void OnMaterialPreview(object sender, RoutedEventArgs e)
		{
			// Each forwarder passes the original sender and args to its delegate and does nothing
			// when none is assigned.
			if (preview != null)
			{
				preview(sender, e);
			}
		}
		private void OnSetTo3D(object sender, RoutedEventArgs e)
		{
			if (setTo3D != null)
			{
				setTo3D(sender, e);
			}
		}
		private void OnRotate90(object sender, RoutedEventArgs e)
		{
			if (rotate90 != null)
			{
				rotate90(sender, e);
			}
		}
		private void OnRotateMinus90(object sender, RoutedEventArgs e)
		{
			if (rotateMinus90 != null)
			{
				rotateMinus90(sender, e);
			}
		}
		private void OnDeleteCmd(object sender, RoutedEventArgs e)
		{
			if (deleteMaterial != null)
			{
				deleteMaterial(sender, e);
			}
		}
		private void OnExtendMore(object sender, RoutedEventArgs e)
		{
			if (extendMore != null)
			{
				extendMore(sender, e);
			}
		}
		private void OnCloseMore(object sender, RoutedEventArgs e)
		{
			if (closeMore != null)
			{
				closeMore(sender, e);
			}
		}
		/// <summary>
		/// Each interval handler checks its own item and clears the other four before calling its
		/// delegate, so after a click exactly one interval item is checked.
		/// </summary>
		private void OnOneSecond(object sender, RoutedEventArgs e)
		{
            OneSec.IsChecked = true;
            FiveSec.IsChecked = false;
            TenSec.IsChecked = false;
            OneMin.IsChecked = false;
            FiveMin.IsChecked = false;
			if (oneSecond != null)
			{
				oneSecond(sender, e);
			}
		}
		private void OnFiveSecond(object sender, RoutedEventArgs e)
		{
			FiveSec.IsChecked = true;
            OneSec.IsChecked = false;
            TenSec.IsChecked = false;
            OneMin.IsChecked = false;
            FiveMin.IsChecked = false;
			if (fiveSecond != null)
			{
				fiveSecond(sender, e);
			}
		}
		private void OnTenSecond(object sender, RoutedEventArgs e)
		{
			TenSec.IsChecked = true;
            FiveSec.IsChecked = false;
            OneSec.IsChecked = false;
            OneMin.IsChecked = false;
            FiveMin.IsChecked = false;	
			if(tenSecond != null)
			{
				tenSecond(sender, e);
			}
		}
		private void OnOneMinute(object sender, RoutedEventArgs e)
		{
			OneMin.IsChecked = true;
            FiveSec.IsChecked = false;
            OneSec.IsChecked = false;
            TenSec.IsChecked = false;
            FiveMin.IsChecked = false;
			if(oneMinute != null)
			{
				oneMinute(sender, e);
			}
		}
		private void OnFiveMinute(object sender, RoutedEventArgs e)
		{
			FiveMin.IsChecked = true;
            FiveSec.IsChecked = false;
            OneSec.IsChecked = false;
            TenSec.IsChecked = false;
            OneMin.IsChecked = false;
			if(fiveMinute != null)
			{
				fiveMinute(sender, e);
			}
		}

		protected override void OnOpened(RoutedEventArgs e)
		{
			base.OnOpened(e);
			// Without a CheckMenuStatus delegate the items keep whatever enabled and checked
			// states they last had.
			if (checkMenuStatus != null)
			{
				// A new args object per opening means the handler starts from MenuStatusArgs
				// defaults rather than the previous opening's answers.
				MenuStatusArgs args = new MenuStatusArgs();
				// The menu itself is passed as sender; the item states are read back from args
				// only after the handler returns.
				checkMenuStatus(this,args);
				menuPreview.IsEnabled = args.PreviewEnable;
				menuExtendMore.IsEnabled = args.ExtendMoreMenuEnable;
				menuCloseMore.IsEnabled = args.CloseMoreMenuEnable;
				menuExtendShow.IsEnabled = args.MenuExtendShowEnable;
				menuRotate90.IsEnabled = args.RotateEnable;
				menuRotateMinus90.IsEnabled = args.RotateMinusEnable;
				menuDelete.IsEnabled = args.DeleteMaterialEnable;
				// SetTo3D takes both a checked and an enabled state from the args, unlike the
				// other items, which are only enabled or disabled.
				menuSetTo3D.IsChecked = args.SetTo3DChecked;
				menuSetTo3D.IsEnabled = args.SetTo3DEnable;
			}
			// Set even when no status delegate is assigned.
			menuShown = true;
		}

		protected override void OnClosed(RoutedEventArgs e)
		{
			base.OnClosed(e);
			// Cleared after the base close handling, so MenuShown reports false once the menu has
			// closed.
			menuShown = false;
		}
	}
}
