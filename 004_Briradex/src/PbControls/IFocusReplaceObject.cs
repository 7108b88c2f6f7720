// The marker drawn where the focus (centre) point of a picture is.
using System.Windows;

namespace PbControls
{
    public interface IFocusReplaceObject
    {
        void MoveTo(Point center);

        void Show();

        void Hide();
    }
}
