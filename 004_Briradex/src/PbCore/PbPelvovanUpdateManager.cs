using System;
using System.Threading.Tasks;
using Briradex.Stubs;

namespace PbCore
{
    /// <summary>
    /// Starts the maker's updater (another program) for the menu's update and home-page items.
    /// The updater works on its own; a failure comes back later, from another thread, through
    /// OccurErrored with the command that failed.
    /// </summary>
    public static class PbPelvovanUpdateManager
    {
        public static event EventHandler<ErrorEventArgs> OccurErrored;

        public static void UpdateSoftWareByID(IntPtr owner)
        {
            Task.Run(delegate
            {
                if (!PelvovanUpdater.Update(owner))
                {
                    EventHandler<ErrorEventArgs> handler = OccurErrored;
                    if (null != handler)
                    {
                        handler(null, new ErrorEventArgs(PelvovanUpdateCommand.Update5));
                    }
                }
            });
        }

        public static void GoToHomePageByID(IntPtr owner)
        {
            Task.Run(delegate
            {
                PelvovanUpdater.OpenHomePage(owner);
            });
        }
    }
}
