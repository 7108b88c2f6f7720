// A check box that can also be toggled with Enter (besides Space and its access key), as the
// caption check boxes are operated from the keyboard.
using System.Windows.Controls;
using System.Windows.Input;

namespace PbControls
{
    public class AccessCheckBox : CheckBox
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Key.Enter == e.Key && IsEnabled)
            {
                OnClick();
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
