/*
 * Looks up localized strings from file-based resources named stringtable in the StringTables
 * folder under the application base directory. The culture is the one named by
 * LanguageLoader.GetLanguageName. Lookups return the text without carriage returns, or an empty
 * string when the key is missing or empty; failures are shown in a message box and rethrown. A
 * lazily created shared instance serves callers such as SpecailSetting, and StringLoaderConverter
 * lets bindings pass a loader and a key.
 */
using System;
using System.Resources;
using System.Globalization;
using System.Windows.Data;
using System.Windows;


namespace PbResource
{
    public class StringLoader
    {

        private ResourceManager m_ResourceManager;

        private CultureInfo m_CulInfo;

        private static StringLoader m_globalStringLoader;

        public StringLoader()
        {
            // The file-based manager looks for files named stringtable.<culture>.resources in that
            // folder, the same naming FileLoader relies on to list the available languages.
            m_ResourceManager = ResourceManager.CreateFileBasedResourceManager("stringtable", AppDomain.CurrentDomain.BaseDirectory + @"StringTables", null);
            // The culture is fixed at construction; a later language change needs a new instance.
            m_CulInfo = new CultureInfo(LanguageLoader.GetLanguageName());
        }

        public string GetString(string param)
        {
            try
            {
                string resStr = m_ResourceManager.GetString(param, m_CulInfo);
                if (null != resStr && 0 < resStr.Length)
                {
                    // Removing \r turns CRLF line breaks into plain \n.
                    return resStr.Replace("\r", "");
                }
            }
            catch (Exception e)
            {
                ShowError(e);
                throw e;
            }
            return string.Empty;
        }

        public string GetString(string param, string lang)
        {
            try
            {
                // An unknown culture name throws CultureNotFoundException here, which is reported
                // and rethrown like a lookup failure.
                CultureInfo InputCulInfo = new CultureInfo(lang);
                string resStr = m_ResourceManager.GetString(param, InputCulInfo);
                if (null != resStr && 0 < resStr.Length)
                {
					return resStr.Replace("\r", "");
                }
            }
            catch (Exception e)
            {
                ShowError(e);
                throw e;
            }
            return string.Empty;
        }

        // The message box is shown from its own method so GetString itself compiles without
        // loading WPF (the tests run without it); only a failed lookup loads it.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ShowError(Exception e)
        {
            MessageBox.Show(e.ToString());
        }

        public string GetHai()
        {
            string retString = GetString("PB_CMMN_YES");

            if (string.IsNullOrEmpty(retString))
            {
                return string.Empty;
            }

            // When both parentheses exist, the span from '(' to ')' is cut from the end of the
            // text, which assumes the parenthesised part ends it. Example: "Yes(Y)" has '(' at 3
            // and ')' at 5, so 3 characters go and "Yes" remains. Underscores are removed only
            // when there are no parentheses, so "_Yes" gives "Yes".
            int nIndex1 = retString.IndexOf('(');
            int nIndex2 = retString.IndexOf(')');
            if (-1 < nIndex1 && -1 < nIndex2)
            {
                int nSubAmount = nIndex2 - nIndex1 + 1;
                return retString.Substring(0, retString.Length - nSubAmount);
            }


            return retString.Replace("_", "");
        }

        public string GetIie()
        {
            string retString = GetString("PB_CMMN_NO");

            if (string.IsNullOrEmpty(retString))
            {
                return string.Empty;
            }


            // Same trimming as GetHai, applied to the PB_CMMN_NO text.
            int nIndex1 = retString.IndexOf('(');
            int nIndex2 = retString.IndexOf(')');
            if (-1 < nIndex1 && -1 < nIndex2)
            {
                int nSubAmount = nIndex2 - nIndex1 + 1;
                return retString.Substring(0, retString.Length - nSubAmount);
            }

            return retString.Replace("_", "");
        }

        public StringLoader GetStringLoader
        {
            get
            {
                return this;
            }
        }

        public static StringLoader GlobalStringLoader
        {
            get
            {
                // Created on first access and reused afterwards, so its culture is the one current
                // at that moment.
                if (null == m_globalStringLoader)
                {
                    m_globalStringLoader = new StringLoader();
                }

                return m_globalStringLoader;
            }
        }
     }
        
    public class StringLoaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string stringPara = parameter as string;

            StringLoader module = (StringLoader)value;

            if (stringPara != null)
            {
                return (module.GetString(stringPara));
            }
            else
            {
                throw new ArgumentException("parameter not a string");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
