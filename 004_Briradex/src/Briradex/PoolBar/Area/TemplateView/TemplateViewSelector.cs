/*
 * Two template selectors that ignore both item and container and each return one fixed template,
 * read from static members of TemplateCategoryArea and TemplateListArea.
 */
using System.Windows.Controls;
using System.Windows;

namespace Briradex.PoolBar.Area.TemplateView
{
    public class TemplateViewSelector1 : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
                return TemplateCategoryArea.CategoryNameColumn;

        }
    }



    public class TemplateViewSelector2 : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return TemplateListArea.TempalteItem;

        }
    }

}
