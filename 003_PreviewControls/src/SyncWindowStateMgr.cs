/*
 * Keeps a child window's record of its owner's state in step with the child's own window state,
 * using only the members of ISyncWindowStateChild. If the child is minimized while the owner
 * counts as Normal or Maximized, that state is saved as OwnerLastState, the owner is marked
 * Minimized and the parent is activated. If the child returns to Normal, the saved state is
 * restored and the child may be activated.
 */
using System.Windows;

namespace PreviewControls
{
    /// <summary>
    /// 维持子窗口与父窗口状态同步的管理类
    /// </summary>
    public static class SyncWindowStateMgr
    {
        /// <summary>
        /// 维持子窗口与主窗口的状态
        /// 注意：调用该方法，需要子窗口实现ISyncWindowStateChild接口
        /// </summary>
        public static void SyncWindowState(ISyncWindowStateChild child)
        {
            switch (child.ChildState)
            {
                case WindowState.Minimized:
                    if (child.OwnerCurrentState == WindowState.Normal || child.OwnerCurrentState == WindowState.Maximized)
                    {
                        child.OwnerLastState = child.OwnerCurrentState;
                        child.OwnerCurrentState = WindowState.Minimized;
                        child.ActiveParentWindow();
                    }
                    break;
                case WindowState.Normal:
                    if (child.OwnerCurrentState == WindowState.Minimized)
                    {
                        child.OwnerCurrentState = child.OwnerLastState;

                    }
                    // This runs after the restore, so an owner restored to Normal leads to
                    // ActiveChild in the same call, while a restored Maximized owner does not.
                    if (child.OwnerCurrentState == WindowState.Normal)
                    {
                        child.ActiveChild();
                    }
                    break;
                case WindowState.Maximized:
                    break;
                default:
                    break;
            }
        }
    }
}
