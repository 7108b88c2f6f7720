/*
 * A WPF window whose close button shuts it, first recording a ticked checkbox as a bit in the
 * shared PBEnvironment.HiddenMessage flags.
 */
using System.Windows;
using System.Windows.Controls;
using PbCore;

namespace Briradex.PoolBar.Dialog.ExportDialog
{
    /// <summary>
    /// Introduction.xaml の相互作用ロジック
    /// </summary>
    public partial class Introduction : Window
    {
        public Introduction()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (this.DisplayCheck.IsChecked.Value)
            {
                // The OR sets only the 128 bit and keeps any bits already set elsewhere in the
                // shared flags.
                PbCore.PBEnvironment.HiddenMessage |= 128;
            }
            this.Close();
        }

        private void DisplayCheck_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }



    }
}
