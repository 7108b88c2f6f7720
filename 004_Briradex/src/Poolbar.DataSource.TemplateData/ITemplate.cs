namespace Poolbar.DataSource.TemplateData
{
    /// <summary>
    /// A movie template: its files, its music channel and its ids.
    /// </summary>
    public interface ITemplate
    {
        string AudioFile { get; }
        string AudioTitle { get; }
        string CategoryId { get; }
        string Description { get; }
        string Id { get; }
        string MovieFile { get; }
        string MusicChannelID { get; }
        string Name { get; }
        string PictureFile { get; }
        string ThumbnailPath { get; }
        string Uuid { get; }
    }
}
