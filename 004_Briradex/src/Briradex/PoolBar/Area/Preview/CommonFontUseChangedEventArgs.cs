/*
 * Carries a new CommonUseEnum value, and in the four-argument form a FontApplyType, as data for a
 * WPF routed event; both values are set only in constructors and read through getters.
 */
using System.Windows;
using PbControls;

namespace Briradex.PoolBar.Area.Preview
{
    public class CommonFontUseChangedEventArgs : RoutedEventArgs
    {
        CommonUseEnum m_newValue;
		/// <summary>
		/// Only the four-argument constructor assigns this, so the other two leave ApplyType at the
		/// enum's default value.
		/// </summary>
		FontApplyType m_ApplyType;
        public CommonFontUseChangedEventArgs(CommonUseEnum value)
        {
            m_newValue = value;
        }

        public CommonFontUseChangedEventArgs(RoutedEvent routedEvent,CommonUseEnum value) : base(routedEvent)
        {
            m_newValue = value;
        }

		public CommonFontUseChangedEventArgs(RoutedEvent routedEvent, object source, CommonUseEnum value, FontApplyType type)
			: base(routedEvent, source)
        {
            m_newValue = value;
			m_ApplyType = type;
        }

        public CommonUseEnum NewValue
        {
            get { return m_newValue; }
        }

		public FontApplyType ApplyType
		{
			get { return m_ApplyType; }
		}

    }
}
