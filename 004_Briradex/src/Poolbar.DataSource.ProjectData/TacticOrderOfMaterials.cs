namespace Poolbar.DataSource.ProjectData
{
    /// <summary>
    /// The order the materials take in the movie: as arranged in the tray, by shooting date, or
    /// shuffled.
    /// </summary>
    public enum TacticOrderOfMaterials
    {
        Arranged,
        ShootingDate,
        Random,
    }
}
