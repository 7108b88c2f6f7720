using System;
using System.Collections;
using System.IO;

namespace PbCore
{
    /// <summary>
    /// Makes the playlist of a path when it is a playlist file (.mpl): a text file naming one
    /// material file a line, relative names taken from the playlist's folder. Build gives null for
    /// any other path.
    /// </summary>
    public class PlayListBuilder
    {
        private string m_Path;

        public PlayListBuilder(string path)
        {
            m_Path = path;
        }

        public void Reset(string path)
        {
            m_Path = path;
        }

        public IPlayList Build()
        {
            if (!FileChecker.CheckFile(m_Path, FileType.PlayList))
            {
                return null;
            }
            return new PlayList(m_Path);
        }

        private class PlayList : IPlayList
        {
            private readonly string m_Path;

            public PlayList(string path)
            {
                m_Path = path;
            }

            public ICollection ReadFiles()
            {
                ArrayList files = new ArrayList();
                string folder = Path.GetDirectoryName(Path.GetFullPath(m_Path));
                foreach (string line in File.ReadAllLines(m_Path))
                {
                    string name = line.Trim().Trim('"');
                    if (0 == name.Length)
                    {
                        continue;
                    }
                    string file = Path.GetFullPath(Path.Combine(folder, name));
                    if (FileChecker.CheckFile(file, FileType.SupportFile))
                    {
                        files.Add(file);
                    }
                }
                return files;
            }
        }
    }
}
