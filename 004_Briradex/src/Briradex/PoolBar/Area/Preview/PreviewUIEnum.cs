namespace Briradex.PoolBar.Area.Preview
{
    /// <summary>
    /// Dialogue type
    /// </summary>
    public enum PreviewUIEnum
    {
        /// <summary>
        /// CommentEditUI is 0 and so is the default.
        /// </summary>
        CommentEditUI = 0,
        ChangeContentUI
    }
}
