// A window or page that message boxes are shown over.
using System.Windows;

namespace PbCore
{
    public interface IMessageBoxParent
    {
        Window WPFWindow { get; }
    }
}
