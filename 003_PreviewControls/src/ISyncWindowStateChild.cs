using System.Windows;

namespace PreviewControls
{
    /// <summary>
    /// A child window whose minimize and restore SyncWindowStateMgr passes on to its owner.
    /// </summary>
    public interface ISyncWindowStateChild
    {
        WindowState ChildState { get; }

        WindowState OwnerCurrentState { get; set; }

        WindowState OwnerLastState { get; set; }

        void ActiveChild();

        void ActiveParentWindow();
    }
}
