namespace PbCore
{
    /// <summary>
    /// What a drag carries: files and folders from outside, or materials dragged out of a tray.
    /// </summary>
    public interface IDragDropFileCollector
    {
        /// <summary>Set by CheckDropFileType.</summary>
        DragDropFileType DragDropFileType { get; }
        /// <summary>The first path dragged.</summary>
        object FirstDragData { get; }
        /// <summary>The drag carries files, folders or materials.</summary>
        bool IsFileDrop { get; }
        bool IsFolderDrop { get; }
        /// <summary>The drag carries materials out of a tray.</summary>
        bool CheckDragDataIsMaterial();
        void CheckDropFileType();
        object CollectFirstMaterialFile();
        /// <summary>The material files carried (the files in the folders, as deep as the tray setting says).</summary>
        MaterialArrayList CollectMaterialFiles();
    }
}
