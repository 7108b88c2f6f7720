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

            // Each part is left-padded with zeros to the width of the matching part of the
            // reference format "1.46.00.0000" (missing parts count as zero), then the digits are
            // read as one number, so "1.46.0.0000" gives 146000000.
            string[] parts = versionStr.Split('.');
            int[] partWidths = { 1, 2, 2, 4 };
            string newVersion = "";
            for ( int i = 0; i < parts.Length || i < partWidths.Length; i++ )
            {
                string part = i < parts.Length ? parts[i] : "";
                newVersion += i < partWidths.Length ? part.PadLeft(partWidths[i], '0') : part;
            }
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
