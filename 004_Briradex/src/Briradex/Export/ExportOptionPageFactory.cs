using System.Collections.Generic;

namespace Briradex.Export
{
    /// <summary>
    /// Keeps the option page of each export type while the export dialog is open, so switching
    /// back to a type shows the page with the choices made on it; PbExportManager.ReleaseResources
    /// drops them once the export ran.
    /// </summary>
    public static class ExportOptionPageFactory
    {
        private static Dictionary<ExportOptionType, IExportOptionPage> m_Pages = new Dictionary<ExportOptionType, IExportOptionPage>();

        /// <summary>
        /// The page kept for the type, or null.
        /// </summary>
        public static IExportOptionPage GetExportOptionPage(ExportOptionType type)
        {
            IExportOptionPage page;
            m_Pages.TryGetValue(type, out page);
            return page;
        }

        public static void SetExportOptionPage(ExportOptionType type, IExportOptionPage page)
        {
            m_Pages[type] = page;
        }

        public static void ReleaseResources()
        {
            m_Pages.Clear();
        }
    }
}
