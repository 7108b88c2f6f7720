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

namespace Sony.PELVOVAN.VMC.Dac.Strings
{
    // used in: StateSeqenceManager.cs
    public partial class SeqItemPreview
    {
        public SeqItemPreview(object p0) { throw new NotImplementedException(); }
    }
}
