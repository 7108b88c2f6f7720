// The template categories in a row. Choosing one raises CategoryChanged with its index and whether
// its templates are 3D; SetCategoryIndex follows the template list without raising it.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Poolbar.DataSource.TemplateData;

namespace Briradex.PoolBar.Area.TemplateView
{
    public partial class TemplateCategoryArea : UserControl
    {
        /// <summary>
        /// Static, and reassigned from the resources by every constructor, so the last instance
        /// built supplies it. It is null before any instance exists.
        /// </summary>
        private static DataTemplate s_CategoryNameColumn;

        private readonly List<TemplateCategoryListItem> m_Items = new List<TemplateCategoryListItem>();
        /// <summary>
        /// This list runs parallel to m_Items: m_Is3D[i] belongs to m_Items[i].
        /// </summary>
        private readonly List<bool> m_Is3D = new List<bool>();
        /// <summary>
        /// Setting SelectedIndex from code raises SelectionChanged right away. While this flag is
        /// true, OnCategorySelectionChanged raises no CategoryChanged.
        /// </summary>
        private bool m_IsSetting = false;

        public event PTemplateCategoryAreaHandler CategoryChanged;

        public TemplateCategoryArea()
        {
            InitializeComponent();
            s_CategoryNameColumn = Resources["CategoryNameColumn"] as DataTemplate;
            foreach (TemplateCategory category in PbTemplateMgr.GetCategoryCollection())
            {
                m_Items.Add(new TemplateCategoryListItem(category.Name, category.Index));
                m_Is3D.Add(category.Is3D);
            }
            categorylistview.ItemsSource = m_Items;
            if (0 < m_Items.Count)
            {
                m_IsSetting = true;
                // Out-of-range current indexes fall back to the first item. For example, a
                // CurrentCategoryIndex of 5 with three categories selects index 0.
                categorylistview.SelectedIndex = 0 <= PbTemplateMgr.CurrentCategoryIndex && PbTemplateMgr.CurrentCategoryIndex < m_Items.Count ? PbTemplateMgr.CurrentCategoryIndex : 0;
                m_IsSetting = false;
            }
        }

        /// <summary>
        /// The template of a category name in the list.
        /// </summary>
        public static DataTemplate CategoryNameColumn
        {
            get { return s_CategoryNameColumn; }
        }

        public void SetCategoryIndex(int index)
        {
            // An out-of-range index, or the one already selected, is ignored, and nothing is
            // scrolled.
            if (0 <= index && index < m_Items.Count && index != categorylistview.SelectedIndex)
            {
                m_IsSetting = true;
                categorylistview.SelectedIndex = index;
                categorylistview.ScrollIntoView(m_Items[index]);
                m_IsSetting = false;
            }
        }

        public void Dispose()
        {
            CategoryChanged = null;
            categorylistview.ItemsSource = null;
        }

        private void OnCategorySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = categorylistview.SelectedIndex;
            // Also covers a cleared selection (index -1) and the case of having no subscriber.
            if (m_IsSetting || index < 0 || null == CategoryChanged)
            {
                return;
            }
            TemplateCategoryAreaEventArgs args = new TemplateCategoryAreaEventArgs();
            // The event carries the category's own Index, not its position in the list.
            args.SelectedCategoryIndex = m_Items[index].CategoryIndex;
            args.Is3DTemplate = m_Is3D[index];
            CategoryChanged(this, args);
        }
    }
}
