// SKELETON (generated from the gap map; to be written for real)
// PbProjectMgr members of the 3D display and the window/power handling that no helper has
// written yet (taken out of PbProjectMgr.cs by helper "project"); whoever writes one deletes it here.
using System;

namespace PbCore
{
    public partial class PbProjectMgr
    {
        public static bool Is3DDeviceReadyForUse { get; set; }
        public static bool Is3DTo2DCheckBoxChecked { get; set; }
        public static bool IsShowed3DExitInfo { get; set; }
        public static object Selected3DDevice { get; set; }
        public static bool Show3DExitInfo { get; set; }
        public static PbCore.Stereo3DPlayHelper Stereo3DPlayHelper { get; set; }
    }
}
