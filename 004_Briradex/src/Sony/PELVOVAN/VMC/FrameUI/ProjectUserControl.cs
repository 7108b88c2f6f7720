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
    // used in: ProjectStatePage.xaml, ProjectStatePage.xaml.cs
    public partial class ProjectUserControl
    {
        public Sony.PELVOVAN.VMC.FrameUI.Anon_ProjectUserControl_lvProject lvProject { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.Anon_ProjectUserControl_ProjectManager ProjectManager { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.Anon_ProjectUserControl_Projects Projects { get; set; }
        public Sony.PELVOVAN.VMC.FrameUI.Anon_ProjectUserControl_SortCombo SortCombo { get; set; }
        public event Sony.PELVOVAN.VMC.FrameUI.FlickTo OnSelectItem;
        public void SortProject() { throw new NotImplementedException(); }
    }
}
