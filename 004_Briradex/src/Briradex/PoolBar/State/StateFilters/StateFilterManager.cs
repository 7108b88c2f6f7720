// The filters the PoolBar StateManager runs before each state change (its StateChanging event):
// while a file is being exported only quitting is let through, and the timeline is not made
// without a project or without materials to make it from.
using System;
using PbCore;

namespace Briradex.PoolBar.State.StateFilters
{
    public static class StateFilterManager
    {
        private static bool s_IsInstalled = false;

        public static void InstallStateFilters()
        {
            if (!s_IsInstalled)
            {
                StateManager.StateChanging += OnStateChanging;
                s_IsInstalled = true;
            }
        }

        public static void UnInstallStateFilters()
        {
            if (s_IsInstalled)
            {
                StateManager.StateChanging -= OnStateChanging;
                s_IsInstalled = false;
            }
        }

        /// <summary>
        /// Whether the change to nextState is refused.
        /// </summary>
        public static bool IsRefused(AppState nextState, bool isFileExporting, bool hasProject, int materialNum)
        {
            if (AppState.asQuit == nextState)
            {
                return false;
            }
            if (isFileExporting)
            {
                return true;
            }
            return AppState.asMakeTimeline == nextState && (!hasProject || materialNum <= 0);
        }

        private static void OnStateChanging(object sender, StateChangeEventArgs e)
        {
            if (!e.Cancel && IsRefused(e.NewState, PbProjectMgr.IsFileExporting, null != PbProjectMgr.CurrentProject, PbMaterialMgr.GetMaterialNum()))
            {
                e.Cancel = true;
            }
        }
    }
}
