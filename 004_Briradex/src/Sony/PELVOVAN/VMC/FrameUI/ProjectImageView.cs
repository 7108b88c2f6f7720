/*
 * Two comparers that sort project records by creation time, oldest or newest first, and a template
 * selector that picks a project item's template by whether it has a project file path.
 */
using System;
using System.Collections.Generic;
using Briradex.PoolBar.FrameUI.DataModule.Project;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// used for project list 
    /// </summary>
    public class ProjectTimeComparer : IComparer<IProjectInfo>
    {
        #region IComparer<IProjectInfo> Members

        public int Compare(IProjectInfo x, IProjectInfo y)
        {
            // DateTime.Compare is negative when x is earlier, so sorting with this puts the oldest
            // project first; neither argument may be null.
            return DateTime.Compare(x.CreatTime, y.CreatTime);
        }

        #endregion
    }
    public class ProjectTimeComparerReverse : IComparer<IProjectInfo>
    {
        #region IComparer<IProjectInfo> Members

        public int Compare(IProjectInfo x, IProjectInfo y)
        {
            // Swapping the arguments reverses the order, so the newest project comes first.
            return DateTime.Compare(y.CreatTime, x.CreatTime);
        }

        #endregion
    }
    public class ProjectItemsTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            if (item != null && container != null)
            {
                System.Windows.FrameworkElement element = container as System.Windows.FrameworkElement;
                ProjectItem projectItem = item as ProjectItem;
                // Expects item to be a ProjectItem, since the cast result is used without a null
                // check; an empty or null VmpPath selects the new-project template.
                if (string.IsNullOrEmpty(projectItem.VmpPath))
                {
                    return element.FindResource("NewProjectsItem") as System.Windows.DataTemplate;
                }
                else
                {
                    return element.FindResource("ProjectsItem") as System.Windows.DataTemplate;
                }
            }
            // A null item or container returns null, so no template is chosen here.
            return null;
        }
    }
}
