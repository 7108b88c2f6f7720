using System.Windows;
using System.Windows.Media;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Searches below an element in the visual tree (template parts included), depth first.
    /// </summary>
    public static class VisualTreeUtilities
    {
        /// <summary>
        /// The first descendant element with the given name, or null.
        /// </summary>
        public static object FindNodeByNameFromVisualTree(DependencyObject root, string name)
        {
            if (root == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                FrameworkElement element = child as FrameworkElement;
                if (element != null && element.Name == name)
                {
                    return element;
                }

                object found = FindNodeByNameFromVisualTree(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The first descendant of type T, or null.
        /// </summary>
        public static T FindTNodeFromVisualTree<T>(DependencyObject root) where T : DependencyObject
        {
            if (root == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                T found = child as T;
                if (found == null)
                {
                    found = FindTNodeFromVisualTree<T>(child);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
