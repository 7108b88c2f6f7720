// One movie setting changed in MovieSetterMain.
using System;

namespace PbControls
{
    /// <summary>
    /// Carries one setting and its new value; ChangeValue raises it only when the value differs
    /// from the stored one.
    /// </summary>
    public class MovieConfigureValueChangedEventArgs : EventArgs
    {
        private readonly MovieConfigureValueOption m_ValueOption;
        private readonly object m_NewValue;

        public MovieConfigureValueChangedEventArgs(MovieConfigureValueOption valueOption, object newValue)
        {
            m_ValueOption = valueOption;
            m_NewValue = newValue;
        }

        /// <summary>
        /// Three option names are aliases, so this value equals both names of an aliased setting.
        /// </summary>
        public MovieConfigureValueOption ValueOption
        {
            get { return m_ValueOption; }
        }

        public object NewValue
        {
            get { return m_NewValue; }
        }
    }
}
