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
    public partial class PreviewStatePage
    {
        public Grid GetPlayCtrlArea { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.Anon_PreviewStatePage_GetPlayerArea GetPlayerArea { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.Anon_PreviewStatePage_Menuer Menuer { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.Anon_PreviewStatePage_moveStart moveStart { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.Anon_PreviewStatePage_Player Player { get; set; }
        public void BackwardPreview() { throw new NotImplementedException(); }
        public void BWSlowPreview() { throw new NotImplementedException(); }
        public void FDSlowPreview() { throw new NotImplementedException(); }
        public void ForwardPreview() { throw new NotImplementedException(); }
        public void PausePreview() { throw new NotImplementedException(); }
        public void PlayPreview() { throw new NotImplementedException(); }
    }
}
