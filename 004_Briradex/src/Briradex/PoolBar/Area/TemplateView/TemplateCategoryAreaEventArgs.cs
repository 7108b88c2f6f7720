using System;

namespace Briradex.PoolBar.Area.TemplateView
{
    /// <summary>
    /// Handlers receive TemplateCategoryAreaEventArgs.
    /// </summary>
    public delegate void PTemplateCategoryAreaHandler(
         object sender,
         TemplateCategoryAreaEventArgs args);

    /// <summary>
    /// The category chosen in the template category area.
    /// </summary>
    public class TemplateCategoryAreaEventArgs : EventArgs
    {
        public bool Is3DTemplate { get; set; }
        public int SelectedCategoryIndex { get; set; }
    }
}
