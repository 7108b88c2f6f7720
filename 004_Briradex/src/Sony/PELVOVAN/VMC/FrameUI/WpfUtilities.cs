// SKELETON (generated from the gap map; to be written for real)
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Threading;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    // used in: BgmListView.xaml.cs, BGMStatePage.xaml.cs, FlickBox.xaml.cs, MainFrame.cs, TemplateBGmListView.xaml.cs, TemplateListArea.xaml.cs
    public partial class WpfUtilities
    {
        public static void CheckIsDoubleClickedItem(object p0, RoutedEventArgs p1) { throw new NotImplementedException(); }
        public static bool CheckIsTouchDoubleClickedItem(object p0, RoutedEventArgs p1) { throw new NotImplementedException(); }
        public static bool HasModelSubWindow(Sony.PELVOVAN.VMC.FrameUI.MainFrame p0) { throw new NotImplementedException(); }
        public static void UpdateUiImmediately() { throw new NotImplementedException(); }
    }
}
