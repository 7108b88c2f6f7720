// What a drag started from the story board carries: LocalAIO moves a scene inside the story board or
// hands its material to the material tray.
namespace PbCore
{
    public enum StoryBoardDragTypeEnum
    {
        StoryBoardDragType_None,
        StoryBoardDragType_LocalAIO,
    }
}
