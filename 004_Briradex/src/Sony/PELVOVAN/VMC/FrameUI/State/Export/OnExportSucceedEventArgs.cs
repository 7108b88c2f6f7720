/*
 * Export success handler type in this namespace: any sender, plain EventArgs.
 */
using System;

namespace Sony.PELVOVAN.VMC.FrameUI.State.Export
{
    public delegate void OnExportSucceedEventHandler(
        object sender,
        System.EventArgs e
        );
}
