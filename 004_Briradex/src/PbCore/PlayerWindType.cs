namespace PbCore
{
    /// <summary>
    /// Which window a project player shows in.
    /// </summary>
    public enum PlayerWindType
    {
        Customize,
        Preview,
        PlayerWindType_Edit,
    }
}
