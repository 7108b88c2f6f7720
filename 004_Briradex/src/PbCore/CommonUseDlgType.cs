// The kind of source the "apply to all" dialog is opened for.
using System.ComponentModel;

namespace PbCore
{
    [TypeConverter(typeof(CommonUseDlgTypeConverter))]
    public enum CommonUseDlgType
    {
        MGTextPreview,
    }
}
