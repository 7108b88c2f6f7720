// Base of the pages in MovieSetterMain. The movie settings live in one static table: the caller
// seeds it with SetValue before the dialog opens, the pages read it with GetValue, and a page that
// changes a value calls ChangeValue, which updates the table and raises MovieConfigureValueChanged.
using System.Collections.Generic;
using System.Windows.Controls;

namespace PbControls
{
    public class MovieConfigureBasePage : UserControl
    {
        private static readonly Dictionary<MovieConfigureValueOption, object> s_Values = new Dictionary<MovieConfigureValueOption, object>();

        public static event MovieConfigureValueChangedEventHandler MovieConfigureValueChanged;

        public static void SetValue(MovieConfigureValueOption option, object value)
        {
            s_Values[option] = value;
        }

        public static object GetValue(MovieConfigureValueOption option)
        {
            object value;
            return s_Values.TryGetValue(option, out value) ? value : null;
        }

        /// <summary>
        /// Raises the event only when the value differs from the stored one.
        /// </summary>
        internal static void ChangeValue(object sender, MovieConfigureValueOption option, object newValue)
        {
            if (Equals(GetValue(option), newValue))
            {
                return;
            }
            s_Values[option] = newValue;
            MovieConfigureValueChangedEventHandler handler = MovieConfigureValueChanged;
            if (null != handler)
            {
                handler(sender, new MovieConfigureValueChangedEventArgs(option, newValue));
            }
        }
    }
}
