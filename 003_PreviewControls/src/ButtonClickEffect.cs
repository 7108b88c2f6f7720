namespace PreviewControls
{
    /// <summary>
    /// What PlayButtonGroup does while a button's click is handled: nothing, or a wait cursor.
    /// </summary>
    public enum ButtonClickEffect
    {
        None,
        WaitCursor,
    }
}
