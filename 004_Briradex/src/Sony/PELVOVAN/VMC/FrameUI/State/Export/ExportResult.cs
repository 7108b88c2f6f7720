namespace Sony.PELVOVAN.VMC.FrameUI.State.Export
{
    /// <summary>
    /// Same values as Briradex.Export.ExportResult but a separate type, so moving between the two
    /// needs a cast.
    /// </summary>
    public enum ExportResult
    {
        ErError = -1,
        ErSucceeded,
        ErCanceled,
    }

}
