/*
 * Export destination kinds: unknown -1, then file 0, web upload 1, disc 2.
 */
namespace Briradex.Export
{
    public enum ExportOptionType
    {
        EotUnknown = -1,
        EotExportFile,
        EotWebUpload,
        EotExportToDisc
    }
}
