using System.IO;
using PbApplication;

namespace PbCore
{
    /// <summary>
    /// Decides whether a command-line value may become a command of the given option.
    /// </summary>
    public static class CommandBuildChecker
    {
        /// <summary>
        /// Paths this long (Windows MAX_PATH) cannot be opened by the engine.
        /// </summary>
        private const int MAX_PATH = 260;

        public static bool Check(string value, CommandOption option)
        {
            if (string.IsNullOrEmpty(value) || value.Length >= MAX_PATH)
            {
                return false;
            }
            switch (option)
            {
                case CommandOption.Material:
                    return FileChecker.CheckFile(value, FileType.SupportFile);
                case CommandOption.Project:
                    return FileChecker.CheckFile(value, FileType.VMCreatorProject);
                case CommandOption.Directory:
                    return Directory.Exists(value);
                case CommandOption.Input:
                    // The receiver deletes every file named after /input once it is read, so only
                    // playlists are let through.
                    return FileChecker.CheckFile(value, FileType.PlayList);
                case CommandOption.UnKnown:
                    // An existing file of another kind goes on to the material batch, which
                    // refuses it with its own message; a word naming no file is dropped.
                    return File.Exists(value);
                default:
                    return false;
            }
        }
    }
}
