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
    // used in: FullScreenMaskWindow.xaml.cs
    public partial class Anon_PreviewStatePage_Player
    {
        public double CurrentFrame { get; set; }
        public PbCore.PlayStatus PlayStatus { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.Anon_Anon_PreviewStatePage_Player_TimelineStatus TimelineStatus { get; set; }
        public void PausePreview() { throw new NotImplementedException(); }
    }
}
