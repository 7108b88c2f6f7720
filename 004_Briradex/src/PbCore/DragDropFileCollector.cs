/*
 * Turns a drag's data object into a list of material file paths. The constructor reads the
 * FileDrop paths and the first material format present; when materials are carried, they take
 * precedence over the dropped paths in FirstDragData and CollectMaterialFiles.
 * CollectMaterialFiles builds its list once per collector, and for dropped paths it searches
 * folders through FileFinder, keeping only SupportFile results. CheckDropFileType sorts the drag
 * by that list and must be called before DragDropFileType says anything. A static cache keyed on
 * the data object and the search depth spares the folder search when the same drag is asked about
 * again.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows;

namespace PbCore
{
    /// <summary>
    /// Reads a drag: files and folders (the FileDrop format) or materials dragged out of a tray
    /// (under their type name, as a tray puts them: one material or a list of them).
    /// </summary>
    internal class DragDropFileCollector : IDragDropFileCollector
    {
        private static readonly string[] MATERIAL_FORMATS = { typeof(StillPicture).FullName, typeof(Animation).FullName };

        // A drag asks again at every move over a tray (the same data each time): its folders are
        // searched once per drag.
        private static WeakReference s_LastData = new WeakReference(null);
        private static DirectoryLevel s_LastLevel;
        /// <summary>
        /// This holds the result of the last folder search and is reused only while s_LastData and
        /// s_LastLevel still match.
        /// </summary>
        private static MaterialArrayList s_LastFiles;

        private readonly IDataObject m_Data;
        private readonly string[] m_DroppedPaths;
        private readonly IList m_Materials;
        private MaterialArrayList m_Files;
        private DragDropFileType m_DragDropFileType = DragDropFileType.NotSupported;

        public DragDropFileCollector(IDataObject data)
        {
            m_Data = data;
            if (null == data)
            {
                return;
            }
            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                m_DroppedPaths = data.GetData(DataFormats.FileDrop) as string[];
            }
            foreach (string format in MATERIAL_FORMATS)
            {
                // The null check makes the first format found win: when StillPicture data is
                // present, any Animation data is not read.
                if (null == m_Materials && data.GetDataPresent(format))
                {
                    object materials = data.GetData(format);
                    // A tray may put a single material rather than a list; that one is wrapped in
                    // a one-element array so both cases are read the same way.
                    m_Materials = materials as IList ?? new object[] { materials };
                }
            }
        }

        public DragDropFileType DragDropFileType
        {
            get { return m_DragDropFileType; }
        }

        public object FirstDragData
        {
            get
            {
                if (null != m_Materials)
                {
                    IMaterialAdvanceBase material = 0 < m_Materials.Count ? m_Materials[0] as IMaterialAdvanceBase : null;
                    return null == material ? null : material.FilePath;
                }
                return null != m_DroppedPaths && 0 < m_DroppedPaths.Length ? m_DroppedPaths[0] : null;
            }
        }

        public bool IsFileDrop
        {
            get { return null != m_DroppedPaths || null != m_Materials; }
        }

        public bool IsFolderDrop
        {
            // This is true when any dropped path is a folder, while EmptyVideoFolder below needs
            // every path to be a folder.
            get { return null != m_DroppedPaths && Array.Exists(m_DroppedPaths, Directory.Exists); }
        }

        public bool CheckDragDataIsMaterial()
        {
            return null != m_Materials;
        }

        /// <summary>
        /// OK when material files are carried; EmptyVideoFolder when only folders without any
        /// are; NotSupported otherwise.
        /// </summary>
        public void CheckDropFileType()
        {
            // For example, two empty folders give no files and only folders, so the result is
            // EmptyVideoFolder. One folder plus a file the program does not take gives
            // NotSupported. Materials that yield no paths also end as NotSupported, since
            // m_DroppedPaths is null then.
            if (0 < CollectMaterialFiles().Count)
            {
                m_DragDropFileType = DragDropFileType.OK;
            }
            else if (null != m_DroppedPaths && 0 < m_DroppedPaths.Length && Array.TrueForAll(m_DroppedPaths, Directory.Exists))
            {
                m_DragDropFileType = DragDropFileType.EmptyVideoFolder;
            }
            else
            {
                m_DragDropFileType = DragDropFileType.NotSupported;
            }
        }

        public object CollectFirstMaterialFile()
        {
            MaterialArrayList files = CollectMaterialFiles();
            return 0 < files.Count ? files[0] : null;
        }

        public MaterialArrayList CollectMaterialFiles()
        {
            // Later calls return the same list without searching again, even if the files on disk
            // have changed since.
            if (null != m_Files)
            {
                return m_Files;
            }
            m_Files = new MaterialArrayList();
            if (null != m_Materials)
            {
                foreach (object item in m_Materials)
                {
                    IAnimation animation = item as IAnimation;
                    // An animation contributes its Header's path, and any other item counts only
                    // if it is an IMaterialAdvanceBase. A path already in the list is skipped.
                    IMaterialAdvanceBase material = null == animation ? item as IMaterialAdvanceBase : animation.Header;
                    if (null != material && !m_Files.Contains(material.FilePath))
                    {
                        m_Files.Add(material.FilePath);
                    }
                }
            }
            else if (null != m_DroppedPaths)
            {
                DirectoryLevel level = 0 != PBEnvironment.CracbTrayReg ? DirectoryLevel.Current : DirectoryLevel.Single;
                // The weak reference lets the data object be collected once the drag ends. A new
                // drag brings a different object, and a changed level gives a different depth, so
                // either one runs the search again.
                if (!ReferenceEquals(s_LastData.Target, m_Data) || level != s_LastLevel)
                {
                    FileFinder finder = new FileFinder();
                    finder.FoundFile(m_DroppedPaths, level);
                    MaterialArrayList found = new MaterialArrayList();
                    foreach (string file in finder.MaterialList)
                    {
                        // FileFinder also returns music files; only SupportFile paths are kept
                        // here.
                        if (FileChecker.IsOfType(file, FileType.SupportFile))
                        {
                            found.Add(file);
                        }
                    }
                    s_LastData = new WeakReference(m_Data);
                    s_LastLevel = level;
                    s_LastFiles = found;
                }
                m_Files.AddRange(s_LastFiles);
            }
            return m_Files;
        }
    }
}
