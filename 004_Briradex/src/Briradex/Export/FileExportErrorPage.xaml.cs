/*
 * Code-behind for a page that only loads its XAML content and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using PbControls;

namespace Briradex.Export
{
    public partial class FileExportErrorPage : Page
    {
        public FileExportErrorPage()
        {
             InitializeComponent();
        }
    }
}
