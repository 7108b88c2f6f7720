namespace PbCore
{
    /// <summary>
    /// What a drag carries (IDragDropFileCollector.CheckDropFileType): material files the program
    /// takes (OK, also DragDrop_Picture), only folders without any (EmptyVideoFolder), or nothing
    /// it takes (NotSupported).
    /// </summary>
    public enum DragDropFileType
    {
        NotSupported,
        OK,
        EmptyVideoFolder,
        DragDrop_Picture = OK,
    }
}
