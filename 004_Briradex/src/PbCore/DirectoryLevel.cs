namespace PbCore
{
    /// <summary>
    /// How deep FileFinder looks into a folder.
    /// </summary>
    public enum DirectoryLevel
    {
        /// <summary>The folder and every folder below it.</summary>
        Current,
        /// <summary>The files directly in the folder.</summary>
        Single,
        /// <summary>The files directly in the folder (a chosen folder among chosen files).</summary>
        One,
        /// <summary>The folder and the folders directly in it.</summary>
        SecondDirecory
    }
}
