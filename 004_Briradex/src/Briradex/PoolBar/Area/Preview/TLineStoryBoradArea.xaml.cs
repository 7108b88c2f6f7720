using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PbCore;
using PbControls;
using PbAreas;

namespace Briradex.PoolBar.Area.Preview
{
    /// <summary>
    /// TLineStoryBoradArea.xaml 的交互逻辑
    /// </summary>
    public partial class TLineStoryBoradArea : UserControl
    {
    }
}
