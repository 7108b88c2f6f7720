namespace PbCore
{
    /// <summary>
    /// The video standard of an export. A new ExportStandar is EsdUnknown; ExportStandarNtsc is
    /// another name for EsdNTSC.
    /// </summary>
    public enum ExportStandar
    {
        EsdUnknown = 0,
        EsdNTSC = 1,
        EsdPAL = 2,
        ExportStandarNtsc = EsdNTSC,
    }
}
