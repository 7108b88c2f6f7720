using System.Windows;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// With several handlers attached, invoking the event returns only the last handler's result.
    /// </summary>
    public delegate bool RaiseCommandDelegate(UIInterCmdArgs args);

    /// <summary>
    /// Command interface
    /// Command process object
    /// </summary>
    public interface UIInterCmd
    {
         /// <summary>
         /// Handle the incoming command
         /// </summary>
         /// <returns>return true if processed</returns>
        bool HandleCommand(UIInterCmdArgs args);

        /// <summary>
        /// Raised when this item sends a command onward; the handler reports through its bool
        /// result.
        /// </summary>
        event RaiseCommandDelegate RaiseCommandEvent;
    }

}
