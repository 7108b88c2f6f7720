using PreviewControls;

namespace PbCore
{
    /// <summary>
    /// A still picture in a tray.
    /// </summary>
    public interface IStillPicture
    {
        bool IsOriginal3D { get; }
        object Material { get; }
        StillOrientationEnum Orientation { get; }
        TreeDStructureInfoEnum TreeDFrameStructure { get; }
    }
}
