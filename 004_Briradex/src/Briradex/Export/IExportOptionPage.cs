namespace Briradex.Export
{
    /// <summary>
    /// Interface for each export option page
    /// </summary>
    public interface IExportOptionPage 
    {
        /// <summary>
        /// Implemented by each export option page.
        /// </summary>
        void InitExportOptionPage();
        bool PrepareExport();
        void CheckBox3DTo2DWaring();
    }
}
