using System;

namespace PbCore
{
    /// <summary>
    /// A label of the photo library (PMB) that exported movies are filed under.
    /// </summary>
    public interface IPMBLabel
    {
        Guid LabelGUID { get; }
        string LabelName { get; }
        bool IsChecked { get; set; }
    }
}
