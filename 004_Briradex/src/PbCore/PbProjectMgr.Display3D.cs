using Briradex.Stubs;

namespace PbCore
{
    /// <summary>
    /// The 3D display of the preview, the 3D to 2D choice of the export, and the engine facade.
    /// </summary>
    public partial class PbProjectMgr
    {
        private static Stereo3DPlayHelper s_Stereo3DPlayHelper = new Stereo3DPlayHelper(S3DDeviceType.None);

        public Qualeno.EngineFacade.EngineFacade EngineFacade
        {
            get { return PbFacadeManager.CreateFacade(); }
        }

        public static S3DDeviceType Selected3DDevice
        {
            get { return Stereo3DDisplay.ConnectedDevice; }
        }

        public static bool Is3DDeviceReadyForUse
        {
            get { return S3DDeviceType.None != Stereo3DDisplay.ConnectedDevice; }
        }

        public static Stereo3DPlayHelper Stereo3DPlayHelper
        {
            get { return s_Stereo3DPlayHelper; }
            set { s_Stereo3DPlayHelper = value; }
        }

        public static bool Is3DTo2DCheckBoxChecked { get; set; }

        /// <summary>
        /// The hint on how to leave 3D play is shown the first time only.
        /// </summary>
        public static bool IsShowed3DExitInfo { get; set; }

        public static bool Show3DExitInfo
        {
            get { return !IsShowed3DExitInfo; }
        }
    }
}
