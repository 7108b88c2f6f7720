// The mute/unmute button beside the volume slider. Two of them are paired by VolumeControl: one
// shown while sound is on, the other while it is muted; a click is forwarded as a plain Click.
using System.Windows.Controls;
using System.Windows.Input;

namespace PbControls
{
    public class VolumeButton : Button
    {
        public VolumeButton()
        {
            Focusable = true;
            Cursor = Cursors.Hand;
        }
    }
}
