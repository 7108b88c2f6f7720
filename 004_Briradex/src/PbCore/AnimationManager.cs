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
    // used in: FlickBox.xaml.cs, FrameUI/StateManager.cs, State/StateManager.cs
    public partial class AnimationManager
    {
        public AnimationTimeline FadeInAnimation { get; set; }
        public AnimationTimeline FadeOutAnimation { get; set; }
        public static PbCore.AnimationManager Instance { get; set; }
        public bool IsShowAnimation { get; set; }
        public double MoveTo { get; set; }
        public AnimationTimeline SliderAnimation { get; set; }
    }
}
