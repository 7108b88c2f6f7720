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
    // used in: FrameUI/StateManager.cs, StateSeqenceManager.cs
    public partial class SequencedItem
    {
        public Sony.PELVOVAN.VMC.FrameUI.SequencedItem DownItem { get; set; }
        public bool IsClickable { get; set; }
        public bool IsReachable { get; set; }
        public bool IsVisible { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.Anon_SequencedItem_LeftItem LeftItem { get; set; }
        public object ReachableDirection { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.SequencedItem RightItem { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.StateEnum State { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.Anon_SequencedItem_UpItem UpItem { get; set; }
    }
}
