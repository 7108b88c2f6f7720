using System.Windows.Media;

namespace Qualeno.DataSource.ProjectData
{
    /// <summary>
    /// A picture of a material made by the engine (StrongImage) and its size.
    /// </summary>
    public interface IThumbnailImage
    {
        ImageSource StrongImage { get; }

        double Width
        {
            get { return null == StrongImage ? 0 : StrongImage.Width; }
        }

        double Height
        {
            get { return null == StrongImage ? 0 : StrongImage.Height; }
        }
    }
}
