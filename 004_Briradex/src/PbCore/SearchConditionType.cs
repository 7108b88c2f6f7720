namespace PbCore
{
    /// <summary>
    /// Which search condition changed, as broadcast by MessagerManager.SearchConditionChange.
    /// No sender in the code names a value yet.
    /// </summary>
    public enum SearchConditionType
    {
    }
}
