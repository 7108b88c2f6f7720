// Shortens a material file name for display: the folder is dropped, and a long name keeps its
// start and its extension around an ellipsis.
using System.IO;

namespace PbCore
{
    public static class ShortFileNameConverter
    {
        public const int MAX_LENGTH = 24;
        private const string ELLIPSIS = "...";

        public static string GetShortFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }
            string name = Path.GetFileName(fileName);
            if (name.Length <= MAX_LENGTH)
            {
                return name;
            }
            string extension = Path.GetExtension(name);
            int keep = MAX_LENGTH - ELLIPSIS.Length - extension.Length;
            if (keep <= 0)
            {
                return name.Substring(0, MAX_LENGTH - ELLIPSIS.Length) + ELLIPSIS;
            }
            return name.Substring(0, keep) + ELLIPSIS + extension;
        }
    }
}
