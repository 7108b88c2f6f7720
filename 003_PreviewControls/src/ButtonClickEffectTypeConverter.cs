/*
 * Turns text into a ButtonClickEffect value: CanConvertFrom accepts string sources, and
 * ConvertFrom matches that text against the known effects without regard to case.
 */
using System;
using System.Windows;
using System.Globalization;
using System.ComponentModel;

namespace PreviewControls
{
    class ButtonClickEffectTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            ButtonClickEffect result = ButtonClickEffect.None;
            if (value == null)
	   	    {
                return ButtonClickEffect.None;
            }
            // Lowercasing lets "WaitCursor" and "WAITCURSOR" both match; any other text, including
            // an empty string, leaves result at None instead of throwing.
            switch(value.ToString().ToLower()) {
                case "waitcursor" :
                    result = ButtonClickEffect.WaitCursor;
                    break;
            }
            return result;
        }
    }
}
