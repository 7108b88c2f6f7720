namespace Briradex.PoolBar.Area.TemplateView
{
    /// <summary>
    /// Handlers receive BottomAreaEventArgs.
    /// </summary>
    public delegate void PBottomAreaHandler(
        object sender,
        BottomAreaEventArgs args
        );
}
