using System;
using System.IO;

namespace PbCore
{
    /// <summary>
    /// Collects the photo, video and music files found at given paths: a file is taken as it is,
    /// a folder is searched as deep as the DirectoryLevel says. Hidden and system files are left
    /// out (the program keeps its own thumbnails as hidden files).
    /// </summary>
    public class FileFinder
    {
        private MaterialArrayList m_materialList;

        /// <summary>
        /// The files found by the last search, in folder order and by name within a folder; null
        /// before any search.
        /// </summary>
        public MaterialArrayList MaterialList
        {
            get { return m_materialList; }
        }

        public void FoundFile(string[] paths, DirectoryLevel level)
        {
            m_materialList = new MaterialArrayList();
            if (paths == null)
            {
                return;
            }
            int depth = (DirectoryLevel.Current == level) ? int.MaxValue : (DirectoryLevel.SecondDirecory == level) ? 2 : 1;
            foreach (string path in paths)
            {
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }
                if (File.Exists(path))
                {
                    AddIfMedia(path);
                }
                else if (Directory.Exists(path))
                {
                    SearchFolder(path, depth);
                }
            }
        }

        /// <summary>
        /// The files directly in one folder.
        /// </summary>
        public void FoundFileinCurrentFolder(string folder)
        {
            FoundFile(new string[] { folder }, DirectoryLevel.Single);
        }

        private void SearchFolder(string folder, int depth)
        {
            string[] files;
            string[] folders;
            try
            {
                files = Directory.GetFiles(folder);
                folders = (depth > 1) ? Directory.GetDirectories(folder) : new string[0];
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }
            catch (IOException)
            {
                return;
            }
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                AddIfMedia(file);
            }
            foreach (string sub in folders)
            {
                if (!IsHidden(sub))
                {
                    SearchFolder(sub, depth - 1);
                }
            }
        }

        private void AddIfMedia(string file)
        {
            if (!IsHidden(file)
                && (FileChecker.IsOfType(file, FileType.SupportFile) || FileChecker.IsOfType(file, FileType.Music)))
            {
                m_materialList.Add(file);
            }
        }

        private static bool IsHidden(string path)
        {
            try
            {
                return 0 != (File.GetAttributes(path) & (FileAttributes.Hidden | FileAttributes.System));
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }
    }
}
