using System;

namespace PbCore
{
    /// <summary>
    /// A new, empty project has become the current project.
    /// </summary>
    public class CreateProjectEventArgs : EventArgs
    {
    }
}
