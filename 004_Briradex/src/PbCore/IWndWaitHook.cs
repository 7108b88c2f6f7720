// The wait cursor of one window (see WndWaitHook).
namespace PbCore
{
    public interface IWndWaitHook
    {
        /// <summary>
        /// While true, ChangeWaitCursor(false) is ignored: the wait cursor stays until it is cleared.
        /// </summary>
        bool IsAwaysWait { get; set; }

        void ChangeWaitCursor(bool isWait);
    }
}
