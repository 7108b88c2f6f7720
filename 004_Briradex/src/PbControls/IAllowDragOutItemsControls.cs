// A list whose items can be dragged out of it (the material tray); the story board frames the scene
// such an item would replace.
namespace PbControls
{
    public interface IAllowDragOutItemsControls
    {
        bool AllowDragOut { get; }
    }
}
