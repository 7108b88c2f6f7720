namespace PbCore
{
    /// <summary>
    /// Kind of a timeline scene. A photo scene is an Image, a video scene a Video (only those are
    /// "Scence" items that can be adjusted); the template's titles are ScenceTitle.
    /// </summary>
    public enum SourceType
    {
        NonSource,
        Image,
        Video,
        ScenceTitle,
        PhotoData = Image,
        VideoData = Video,
        Scence = Video,
    }
}
