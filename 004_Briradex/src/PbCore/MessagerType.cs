namespace PbCore
{
    /// <summary>
    /// The messages a window can receive through PbAreas.MessagerManager (IMessager.Messagers).
    /// The trays name the same messages in other words; those names are the same values, so a
    /// tray that lists them is registered for them.
    /// </summary>
    public enum MessagerType
    {
        SearchConditionChanged,
        MaterialSelectChanged,
        MaterialExpandChanged,
        MaterialSelectedChange = MaterialSelectChanged,
        MaterialChange = MaterialSelectChanged,
        MaterialExpandChange = MaterialExpandChanged,
    }
}
