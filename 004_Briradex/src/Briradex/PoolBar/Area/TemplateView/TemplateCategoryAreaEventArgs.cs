namespace Briradex.PoolBar.Area.TemplateView
{
    /// <summary>
    /// Handlers receive TemplateCategoryAreaEventArgs.
    /// </summary>
    public delegate void PTemplateCategoryAreaHandler(
         object sender,
         TemplateCategoryAreaEventArgs args);
    

}
