namespace PbApplication
{
    public class VCExporterVersionChecker : IAppChecker
    {
        private const long VCEEXPORTER_LIMIT_VERSION = 146000000;

        public bool Check()
        {
            // With no exporter installed there is nothing to check, so the check passes.
            if (string.IsNullOrEmpty(PbCore.PBEnvironment.VCExporterPath))
            {
                return true;
            }

            return VersionCheck();
        }

        public CheckerType CheckerType
        {
            get { return PbApplication.CheckerType.VCExporterVersionChecker; }
        }

        private bool VersionCheck()
        {
            string versionStr = PbCore.PBEnvironment.VCExporterVersion;
            if ( string.IsNullOrEmpty(versionStr) )
            {
                return false;
            }

            // Dots are stripped and the digits read as one number, so "1.46.0.0000" gives
            // 146000000; components of differing widths compare by concatenated digits, not per
            // part.
            string newVersion = versionStr.Replace(".", "");
            long version = 0;
            // Unparseable or overflowing text counts as too old.
            if ( long.TryParse(newVersion, out version) )
            {
                if ( version >= VCEEXPORTER_LIMIT_VERSION )
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }
    }
}
