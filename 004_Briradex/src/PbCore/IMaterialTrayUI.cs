namespace PbCore
{
    /// <summary>
    /// Marks a view that shows a material tray (the project's tray or the folder view).
    /// </summary>
    public interface IMaterialTrayUI
    {
        /// <summary>
        /// The materials the tray's list shows.
        /// </summary>
        MaterialAdvanceCollection MaterialCollection { get; }
    }
}
