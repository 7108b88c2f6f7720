/*
 * Supports a template category list. Each item holds a name and an index that are fixed once by
 * the assembly-internal constructor. A converter widens a list header image by a fixed 35 units.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Briradex.PoolBar.Area.TemplateView
{
    /// <summary>
    /// テンプレートカテゴリリストのアイテム
    /// </summary>
    public class TemplateCategoryListItem
    {
        //カテゴリインデックス
        private int m_CategoryIndex;
        //カテゴリ名
        private string m_Name = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        internal TemplateCategoryListItem( string name, int categoryIndex )
        {
            // The name is stored as given, so passing null replaces the empty-string default and
            // CategoryName then returns null.
            m_Name = name;
            m_CategoryIndex = categoryIndex;
        }
                
        /// <summary>
        /// カテゴリ名のプロパティ。外部から参照する。
        /// </summary>
        public string CategoryName
        {
            get{ return m_Name; }
        }

        /// <summary>
        /// カテゴリインデックスのプロパティ。外部から参照する。
        /// </summary>
        public int CategoryIndex
        {
            get { return m_CategoryIndex; }
        }
    }

    public class ListHeaderImageWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes the bound double and adds 35, so 100.0 becomes 135.0. A value that is not a
            // boxed double throws InvalidCastException.
            double result = (double)value;
            result = result + 35;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
