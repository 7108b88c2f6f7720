// Reads a CommonUseDlgType from markup text (the value name, any letter case).
using System;
using System.ComponentModel;
using System.Globalization;

namespace PbCore
{
    public class CommonUseDlgTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings are accepted on top of whatever the base converter takes, so markup
            // attribute text can be turned into the enum.
            return typeof(string) == sourceType || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (null == text)
            {
                return base.ConvertFrom(context, culture, value);
            }
            CommonUseDlgType result;
            // Trimming and ignoring case turn " mgtextpreview " into MGTextPreview. TryParse also
            // reads numbers, so "7" parses but IsDefined rejects it and the FormatException
            // follows, while "0" is accepted.
            if (Enum.TryParse(text.Trim(), true, out result) && Enum.IsDefined(typeof(CommonUseDlgType), result))
            {
                return result;
            }
            throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a CommonUseDlgType.", text));
        }
    }
}
