namespace PbCore
{
    /// <summary>
    /// Kinds of file FileChecker tells apart.
    /// </summary>
    public enum FileType
    {
        /// <summary>A photo or a video the program takes as material.</summary>
        SupportFile,
        /// <summary>A project file (.vmp).</summary>
        VMCreatorProject,
        /// <summary>A music file usable as background music.</summary>
        Music,
        /// <summary>A playlist handed over with /input (.mpl).</summary>
        PlayList
    }
}
