// Stand-in for the maker's updater program that PbPelvovanUpdateManager starts for the menu's
// "update" and "home page" items. No updater is installed here, so each request is written to
// Updater.log in the per-user data folder and an update ends as failed: nothing can be updated.
using System;

namespace Briradex.Stubs
{
    public static class PelvovanUpdater
    {
        public const string LOG_NAME = "Updater.log";

        /// <summary>
        /// Returns whether the updater ran; false here, where there is none.
        /// </summary>
        public static bool Update(IntPtr owner)
        {
            StandInStore.AppendLog(LOG_NAME, "Update", owner.ToInt64(), "no updater installed");
            return false;
        }

        /// <summary>
        /// The updater knows the product's home page; without it the request is only recorded.
        /// </summary>
        public static bool OpenHomePage(IntPtr owner)
        {
            StandInStore.AppendLog(LOG_NAME, "HomePage", owner.ToInt64(), "no updater installed");
            return false;
        }
    }
}
