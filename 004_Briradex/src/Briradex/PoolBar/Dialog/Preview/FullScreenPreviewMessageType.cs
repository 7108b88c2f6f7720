using System;

namespace Briradex.PoolBar.Dialog.Preview
{
    /// <summary>
    /// FullScreenPreviewDlg Message Show Type
    /// </summary>
    public enum FullScreenPreviewMessageType
    {
        /// <summary>
        /// None is 0, so a default value shows no message.
        /// </summary>
        None = 0,
        LocationErrorInfo,
        Preview3DExitInfo
    }
}
