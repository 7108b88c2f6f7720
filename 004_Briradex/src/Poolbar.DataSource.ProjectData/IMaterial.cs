namespace Poolbar.DataSource.ProjectData
{
    /// <summary>
    /// A media file the project uses: its path, its date (shooting date text), whether it is 3D
    /// by itself, and its length in milliseconds (0 for a still picture).
    /// </summary>
    public interface IMaterial
    {
        object DateTime { get; set; }
        string Filename { get; }
        bool IsOriginal3D { get; }
        ulong Timelength { get; }
    }
}
