/*
 * Turns text into a ButtonClickEffect for TypeConverter callers: CanConvertFrom accepts strings,
 * and ConvertFrom maps "waitcursor" in any letter case to WaitCursor and everything else, null
 * included, to None.
 */
using System.ComponentModel;
using System.Globalization;
using Program.mvc.forms;
using System;
using System.Windows.Forms;

namespace EditPreviewControls
{
    class ButtonClickEffectTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            ButtonClickEffect returnValue = ButtonClickEffect.None;

            if (value == null)
            {
                return ButtonClickEffect.None;
            }

            // Non-string values are matched through their ToString text; "WAITCURSOR" matches,
            // while unknown text falls through and stays None.
            switch (value.ToString().ToLower())
            {
                case "waitcursor":
                    returnValue = ButtonClickEffect.WaitCursor;
                    break;
                default:
                    break;
            }

            return returnValue;
        }
    }
}
