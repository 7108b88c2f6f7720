using System.Windows.Media;
using PreviewControls;
using Qualeno.DataSource.ProjectData;

namespace PbCore
{
    /// <summary>
    /// A material as the trays show it: a still picture (IStillPicture) or a video
    /// (IAnimation), its pictures and how it is turned and holds 3D.
    /// </summary>
    public interface IMaterialAdvanceBase
    {
        /// <summary>Width / height of the material's picture, 0 while unknown.</summary>
        double Aspect { get; }
        string Filename { get; }
        string FilePath { get; }
        ImageSource ImageSource { get; }
        bool IsExtend { get; }
        bool IsOriginal3D { get; }
        object Material { get; }
        StillOrientationEnum Orientation { get; }
        IThumbnailImage ThumbnailImage { get; set; }
        TreeDStructureInfoEnum TreeDFrameStructure { get; }
        MaterialType Type { get; }
        void ReleaseFacadeMaterial();
    }
}
