// Searches of the WPF visual tree: a named element below a panel, the first child of a type, the
// nearest parent of a type.
using System.Windows;
using System.Windows.Media;

namespace PbCore
{
    public static class PbVisualTreeHelp
    {
        /// <summary>
        /// The element with the given x:Name: from root's name scope, else anywhere below root in
        /// the visual tree (depth first); null when there is none.
        /// </summary>
        public static object FindChildElementByName(DependencyObject root, string name)
        {
            FrameworkElement rootElement = root as FrameworkElement;
            object named = (null != rootElement) ? rootElement.FindName(name) : null;
            return (null != named) ? named : FindVisualChildByName(root, name);
        }

        private static FrameworkElement FindVisualChildByName(DependencyObject root, string name)
        {
            if (null == root)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                FrameworkElement element = child as FrameworkElement;
                if (null != element && element.Name == name)
                {
                    return element;
                }
                FrameworkElement found = FindVisualChildByName(child, name);
                if (null != found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The first descendant of type T (depth first), or null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject root) where T : DependencyObject
        {
            if (null == root)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                T found = child as T;
                if (null == found)
                {
                    found = FindVisualChild<T>(child);
                }
                if (null != found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The element itself or its nearest visual ancestor of type T, or null.
        /// </summary>
        public static T FinVisualParent<T>(DependencyObject element) where T : DependencyObject
        {
            while (null != element && !(element is T))
            {
                element = (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            }
            return element as T;
        }
    }
}
