// Which items of the material context menu are enabled or checked for the selected material(s).
using System.Windows;

namespace Briradex
{
    public class MenuStatusArgs : RoutedEventArgs
    {
        public bool CloseMoreMenuEnable { get; set; }
        public bool DeleteMaterialEnable { get; set; }
        public bool ExtendMoreMenuEnable { get; set; }
        public bool MenuExtendShowEnable { get; set; }
        public bool PreviewEnable { get; set; }
        public bool RotateEnable { get; set; }
        public bool RotateMinusEnable { get; set; }
        public bool SetTo3DChecked { get; set; }
        public bool SetTo3DEnable { get; set; }
    }
}
