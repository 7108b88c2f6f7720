namespace PbCore
{
    /// <summary>
    /// What changed in the trays' material display (MessagerManager.MaterialExpandChanged):
    /// animations extended or closed, one item changed or deleted, the list built or added to.
    /// </summary>
    public enum MaterialExpandChangedType
    {
        Extend,
        Close,
        ItemChange,
        Delete,
        Init,
        ExpandOne,
        CloseOne,
        CloseoneExpandone,
        AddMaterial,
    }
}
