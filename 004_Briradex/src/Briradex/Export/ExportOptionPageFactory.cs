namespace Briradex.Export
{
    /// <summary>
    /// Where the export option pages (IExportOptionPage) would be kept between exports. The
    /// program makes none (the export settings are the options window's), so there is nothing to
    /// drop when PbExportManager.ReleaseResources runs.
    /// </summary>
    public static class ExportOptionPageFactory
    {
        public static void ReleaseResources()
        {
        }
    }
}
