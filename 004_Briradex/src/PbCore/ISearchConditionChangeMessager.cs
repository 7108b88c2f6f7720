namespace PbCore
{
    /// <summary>
    /// Receives MessagerType.SearchConditionChanged; e is a SearchConditionChangeEventArgs.
    /// </summary>
    public interface ISearchConditionChangeMessager
    {
        void OnSearchConditionChange(object sender, MessageEventArgs e);
    }
}
