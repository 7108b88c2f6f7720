// Stand-in for the disc authoring program the disc export hands the rendered movie to (it writes
// a DVD or a Blu-ray disc in the burner). The burner is a folder on this machine, Disc\ in the
// stand-ins' data folder (StandInStore); each write makes a new disc there, a folder named by the
// disc title, with the movie under VIDEO_TS (an MPEG-2 movie: DVD) or BDMV\STREAM (Blu-ray) and the
// materials, when given, under MATERIALS. A disc holds 4.7 GB (DVD) or 25 GB (Blu-ray).
using System;
using System.Collections.Generic;
using System.IO;

namespace Briradex.Stubs
{
    public static class DiscAuthoring
    {
        private const long DVD_CAPACITY = 4700000000L;
        private const long BD_CAPACITY = 25000000000L;

        public static string DriveFolder
        {
            get { return StandInStore.PathOf("Disc"); }
        }

        /// <summary>
        /// Whether the burner can be written to.
        /// </summary>
        public static bool IsAvailable()
        {
            try
            {
                Directory.CreateDirectory(DriveFolder);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsDvd(string movieFile)
        {
            return string.Equals(Path.GetExtension(movieFile), ".mpg", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Bytes a disc for the movie holds.
        /// </summary>
        public static long Capacity(string movieFile)
        {
            return IsDvd(movieFile) ? DVD_CAPACITY : BD_CAPACITY;
        }

        /// <summary>
        /// Writes the movie and the materials (may be null) on a new disc titled title and returns
        /// the disc's folder; null when they do not fit on it or cannot be written.
        /// </summary>
        public static string WriteDisc(string movieFile, string title, IList<string> materials)
        {
            try
            {
                long size = new FileInfo(movieFile).Length;
                if (null != materials)
                {
                    foreach (string material in materials)
                    {
                        size += new FileInfo(material).Length;
                    }
                }
                if (size > Capacity(movieFile))
                {
                    return null;
                }

                string disc = Path.Combine(DriveFolder, title);
                for (int n = 2; Directory.Exists(disc); n++)
                {
                    disc = Path.Combine(DriveFolder, title + " (" + n + ")");
                }
                string video = IsDvd(movieFile) ? Path.Combine(disc, "VIDEO_TS") : Path.Combine(disc, "BDMV", "STREAM");
                Directory.CreateDirectory(video);
                File.Copy(movieFile, Path.Combine(video, Path.GetFileName(movieFile)));
                if (null != materials && 0 < materials.Count)
                {
                    string folder = Path.Combine(disc, "MATERIALS");
                    Directory.CreateDirectory(folder);
                    foreach (string material in materials)
                    {
                        File.Copy(material, Path.Combine(folder, Path.GetFileName(material)), true);
                    }
                }
                return disc;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
