// Stand-in for the maker's power helper behind the helper facade's EnableScreenProtect,
// EnableSleep, EnableShutDown and AttachHandle: it records what the program allows while a movie
// plays or is exported, instead of changing the system's power settings.
using System;

namespace Briradex.Stubs
{
    public static class PowerState
    {
        public static bool ScreenProtectEnabled = true;
        public static bool SleepEnabled = true;
        public static bool ShutDownEnabled = true;
        /// <summary>Why shutting down is blocked; empty while it is allowed.</summary>
        public static string ShutDownBlockReason = string.Empty;
        /// <summary>The window the shutdown block belongs to.</summary>
        public static IntPtr AttachedWindow = IntPtr.Zero;
    }
}
