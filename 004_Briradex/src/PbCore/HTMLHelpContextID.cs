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
    // used in: BGMStatePage.xaml.cs, BgmView.xaml.cs, EditorStatePage.xaml.cs, ProjectStatePage.xaml.cs, StateInterface.cs, TemplateStatePage.xaml.cs, TemplateView.xaml.cs
    public enum HTMLHelpContextID
    {
        MIDAS31,
        SelectTemplatePage,
        EditorStatePage,
        EditorStatePageTimeLine,
    }
}
