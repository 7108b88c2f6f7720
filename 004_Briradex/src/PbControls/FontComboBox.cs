// The caption font list: the installed font families that PbResource's font white list allows,
// sorted by name, each drawn in its own face. The selected name is SelectedItem (a string).
// While a change of font is being applied, the window's wait hook shows the wait cursor; afterwards
// the element set with SetFocusAfterWaitElement gets the focus.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PbCore;
using PbResource;

namespace PbControls
{
    public class FontComboBox : ComboBox
    {
        private static List<string> s_FontNames;

        private IWndWaitHook m_WaitHook;
        private IInputElement m_FocusAfterWait;

        public FontComboBox()
        {
            ItemsSource = FontNames;
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding());
            text.SetBinding(TextBlock.FontFamilyProperty, new System.Windows.Data.Binding());
            ItemTemplate = new DataTemplate { VisualTree = text };
        }

        /// <summary>
        /// The installed families in the white list, read once.
        /// </summary>
        private static List<string> FontNames
        {
            get
            {
                if (null == s_FontNames)
                {
                    FontLoader loader = FontLoader.CreateInstance();
                    List<string> names = new List<string>();
                    foreach (FontFamily family in Fonts.SystemFontFamilies)
                    {
                        string name = family.Source;
                        if (loader.IsInWhiteList(name) && !names.Contains(name))
                        {
                            names.Add(name);
                        }
                    }
                    names.Sort(StringComparer.CurrentCultureIgnoreCase);
                    s_FontNames = names;
                }
                return s_FontNames;
            }
        }

        /// <summary>
        /// True when the font is one of the names the list offers.
        /// </summary>
        public static bool CheckFont(string font)
        {
            return !string.IsNullOrEmpty(font) && FontNames.Contains(font);
        }

        /// <summary>
        /// The font itself when the list offers it, otherwise the default font.
        /// </summary>
        public static string CheckFontInList(string font)
        {
            return CheckFont(font) ? font : GetDefaultFontName();
        }

        /// <summary>
        /// The system message font when the list offers it, else the first listed font, else the
        /// system message font anyway (an empty list leaves nothing better).
        /// </summary>
        public static string GetDefaultFontName()
        {
            string messageFont = SystemFonts.MessageFontFamily.Source;
            if (CheckFont(messageFont) || 0 == FontNames.Count)
            {
                return messageFont;
            }
            return FontNames[0];
        }

        public void SetWndWaitHook(IWndWaitHook waitHook)
        {
            m_WaitHook = waitHook;
        }

        public void SetFocusAfterWaitElement(IInputElement element)
        {
            m_FocusAfterWait = element;
        }

        /// <summary>
        /// Only a change made by the user (the list has the keyboard focus) shows the wait cursor;
        /// the focus moves on only after a pick from the drop-down.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            bool isUserChange = null != m_WaitHook && IsKeyboardFocusWithin;
            bool isFromDropDown = IsDropDownOpen;
            if (isUserChange)
            {
                m_WaitHook.ChangeWaitCursor(true);
            }
            base.OnSelectionChanged(e);
            if (isUserChange)
            {
                // The caption is redrawn at a lower priority; the cursor comes back after it.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(delegate
                {
                    m_WaitHook.ChangeWaitCursor(false);
                    if (isFromDropDown && null != m_FocusAfterWait)
                    {
                        Keyboard.Focus(m_FocusAfterWait);
                    }
                }));
            }
        }
    }
}
