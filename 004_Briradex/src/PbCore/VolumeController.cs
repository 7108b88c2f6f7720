// A volume element for a player's control area (found there by the name "volume"); its IsMuted is
// the program's shared mute (PbControls.VolumeControl).
using System.Windows.Controls;
using PbControls;

namespace PbCore
{
    public class VolumeController : Control
    {
        public bool IsMuted
        {
            get { return VolumeControl.Instance.IsMuted; }
            set { VolumeControl.Instance.IsMuted = value; }
        }
    }
}
