using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Briradex.PoolBar.FrameUI.State.StagePage.VMCHistory;
using PbCore;

namespace Briradex.PoolBar.FrameUI.DataModule.Project
{
    /// <summary>
    /// The project history (the "VmcHistory" plist the project list shows): one entry per
    /// project file with its thumbnail and the movie exported from it. It lives beside the
    /// settings in the program's per-user data folder.
    /// </summary>
    public class ProjectMgr
    {
        public const string HISTORY_FILE_NAME = "VmcHistory.xml";
        private const string VMPPATH_KEYS = "/plist/dict/array/dict/dict/key[.=\"vmpPath\"]";
        private const string THUMBNAILPATH_KEYS = "/plist/dict/array/dict/dict/key[.=\"thumbnailPath\"]";
        private const string EXPORTPATH_KEYS = "/plist/dict/array/dict/dict/key[.=\"exportFilePathOrURL\"]";

        private readonly string m_HistoryFilePath;

        public ProjectMgr()
            : this(Path.Combine(Path.GetDirectoryName(PBEnvironment.SettingsFilePath), HISTORY_FILE_NAME))
        {
        }

        public ProjectMgr(string historyFilePath)
        {
            m_HistoryFilePath = historyFilePath;
        }

        /// <summary>
        /// Records a saved project: its entry is made new (an older entry of the same file goes).
        /// </summary>
        public void WriteXml(string vmpPath, string thumbnailPath, string exportFilePathOrURL)
        {
            if (string.IsNullOrEmpty(vmpPath))
            {
                return;
            }
            ProjectItem info = new ProjectItem();
            info.VmpPath = vmpPath;
            info.ThumbnailPath = thumbnailPath ?? string.Empty;
            info.ExportFilePathOrURL = exportFilePathOrURL ?? string.Empty;

            HistoryXMLWriter writer = new HistoryXMLWriter(m_HistoryFilePath);
            if (File.Exists(m_HistoryFilePath) && writer.DeleteProjectInfoXML(vmpPath) && writer.AppendProjectInfoXML(info))
            {
                return;
            }
            // No history yet, or one that cannot be read: it starts again with this project.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_HistoryFilePath)));
            writer.CreateProjectInfoXML(info);
        }

        /// <summary>
        /// The projects of the history whose file still exists, in the order they were recorded.
        /// Entries of project files that are gone are taken out of the history.
        /// </summary>
        public IList<IProjectInfo> ProjectInfoList
        {
            get
            {
                List<IProjectInfo> projects = new List<IProjectInfo>();
                if (!File.Exists(m_HistoryFilePath))
                {
                    return projects;
                }
                IList<string> vmpPaths;
                IList<string> thumbnailPaths;
                IList<string> exportPaths;
                try
                {
                    HistoryXMLReader reader = new HistoryXMLReader(m_HistoryFilePath);
                    vmpPaths = reader.GetPropertyList(VMPPATH_KEYS);
                    thumbnailPaths = reader.GetPropertyList(THUMBNAILPATH_KEYS);
                    exportPaths = reader.GetPropertyList(EXPORTPATH_KEYS);
                }
                catch (Exception e) when (e is XmlException || e is IOException || e is UnauthorizedAccessException)
                {
                    return projects;
                }
                HistoryXMLWriter writer = null;
                for (int i = 0; i < vmpPaths.Count; i++)
                {
                    if (!File.Exists(vmpPaths[i]))
                    {
                        writer = writer ?? new HistoryXMLWriter(m_HistoryFilePath);
                        writer.DeleteProjectInfoXML(vmpPaths[i]);
                        continue;
                    }
                    ProjectItem item = new ProjectItem();
                    item.VmpPath = vmpPaths[i];
                    item.ThumbnailPath = i < thumbnailPaths.Count ? thumbnailPaths[i] : string.Empty;
                    item.ExportFilePathOrURL = i < exportPaths.Count ? exportPaths[i] : string.Empty;
                    projects.Add(item);
                }
                return projects;
            }
        }
    }
}
