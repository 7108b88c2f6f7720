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

namespace PbControls
{
    // used in: FullScreenMaskWindow.xaml.cs, MainFrame.cs
    public partial class VolumeControl
    {
        public static PbControls.VolumeControl Instance { get; set; }
        public void RegisteVolumeObserver(PbControls.VolumeButton p0, Slider p1, PbControls.VolumeButton p2) { throw new NotImplementedException(); }
        public void UnRegisteVolumeObserver(PbControls.VolumeButton p0, Slider p1, PbControls.VolumeButton p2) { throw new NotImplementedException(); }
    }
}
