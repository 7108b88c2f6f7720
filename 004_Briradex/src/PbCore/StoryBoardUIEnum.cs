// Where a story board (and its scene context menu) is shown.
namespace PbCore
{
    public enum StoryBoardUIEnum
    {
        Area_StoryBoard,
        Area_TrimLine,
    }
}
