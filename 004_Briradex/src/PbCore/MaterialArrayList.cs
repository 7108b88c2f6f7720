using System.Collections;

namespace PbCore
{
    /// <summary>
    /// A list of material file paths (strings) on their way into a material tray.
    /// </summary>
    public class MaterialArrayList : ArrayList
    {
    }
}
