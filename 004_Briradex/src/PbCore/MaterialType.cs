namespace PbCore
{
    /// <summary>
    /// The kind of a material. The tray code uses two names for each kind.
    /// </summary>
    public enum MaterialType
    {
        StillPicture,
        Video,
        Still = StillPicture,
        Animation = Video,
    }
}
