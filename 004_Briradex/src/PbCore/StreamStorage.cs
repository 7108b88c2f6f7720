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

namespace PbCore
{
    // used in: FlickBox.xaml.cs, FrameUI/StateManager.cs
    public partial class StreamStorage
    {
        public StreamStorage(object p0, object p1) { throw new NotImplementedException(); }
        public FrameworkElement Element { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.FlickDirection Location { get; set; }
        public object TempImage { get; set; }
        public event Action<Sony.PELVOVAN.VMC.FrameUI.StateEnum> DeleteStateItemEvent;
    }
}
