// The project file dialogs (.vmp), on the framework's own open and save dialogs. They start in the
// project folder and are owned by the window whose handle is given.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Windows;
using Briradex.PoolBar.Dialog.Material;
using Microsoft.Win32;

namespace PbCore
{
    public static class OpenFileDialogManager
    {
        private const string PROJECT_FILTER = "Project files (*.vmp)|*.vmp";
        private const string PROJECT_EXTENSION = ".vmp";

        /// <summary>
        /// Allows picking only one file, which must already exist; the owner handle stays with the
        /// wrapper and is looked up only when Show runs.
        /// </summary>
        public static IOpenFileDialog GetProjectFileSelectDialog(IntPtr owner)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = PROJECT_FILTER;
            dialog.DefaultExt = PROJECT_EXTENSION;
            dialog.CheckFileExists = true;
            dialog.Multiselect = false;
            // A missing or unset project folder becomes an empty string, so the dialog is not
            // started in a path that does not exist.
            dialog.InitialDirectory = ExistingFolder(PBEnvironment.ProjectFolder);
            return new ProjectOpenDialog(dialog, owner);
        }

        /// <summary>
        /// Offers PbProjectMgr.PROJECT_NAME_FORMAT with the given index as the file name.
        /// </summary>
        public static ISaveFileDialog GetProjectFileSaveDialog(IntPtr owner, int projectIndex)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = PROJECT_FILTER;
            dialog.DefaultExt = PROJECT_EXTENSION;
            // With AddExtension a name typed without .vmp gets it appended, and OverwritePrompt
            // asks before an existing project is replaced.
            dialog.AddExtension = true;
            dialog.OverwritePrompt = true;
            dialog.InitialDirectory = ExistingFolder(PBEnvironment.ProjectFolder);
            // Formatted with the invariant culture so the index digits do not vary with the user's
            // culture settings.
            dialog.FileName = string.Format(CultureInfo.InvariantCulture, PbProjectMgr.PROJECT_NAME_FORMAT, projectIndex);
            return new ProjectSaveDialog(dialog, owner);
        }

        private static string ExistingFolder(string folder)
        {
            return (!string.IsNullOrEmpty(folder) && Directory.Exists(folder)) ? folder : string.Empty;
        }

        /// <summary>
        /// The program's window with the given handle, or null (the dialog is then owned by the
        /// active window).
        /// </summary>
        private static Window FindWindow(IntPtr handle)
        {
            // Only this program's WPF windows are searched; a zero handle, no running Application
            // or the handle of any other window gives null.
            if (IntPtr.Zero != handle && null != Application.Current)
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (WindowHandleGetter.GetWindowHandle(window) == handle)
                    {
                        return window;
                    }
                }
            }
            return null;
        }

        private static VistaFileDialogResualt Show(CommonDialog dialog, IntPtr owner)
        {
            Window window = FindWindow(owner);
            bool? result = (null != window) ? dialog.ShowDialog(window) : dialog.ShowDialog();
            // Only an explicit true from ShowDialog counts as OK; false and null both map to
            // Cancel.
            return (true == result) ? VistaFileDialogResualt.OK : VistaFileDialogResualt.Cancel;
        }

        /// <summary>
        /// Adapts an OpenFileDialog to IOpenFileDialog, keeping the owner handle with it so the
        /// shared Show can find the owning window.
        /// </summary>
        private sealed class ProjectOpenDialog : IOpenFileDialog
        {
            private readonly OpenFileDialog m_dialog;
            private readonly IntPtr m_owner;

            public ProjectOpenDialog(OpenFileDialog dialog, IntPtr owner)
            {
                m_dialog = dialog;
                m_owner = owner;
            }

            public ArrayList FileNames
            {
                // A new ArrayList is built on each read, so a caller changing it does not affect
                // the dialog.
                get { return new ArrayList(m_dialog.FileNames); }
            }

            public VistaFileDialogResualt Show()
            {
                return OpenFileDialogManager.Show(m_dialog, m_owner);
            }
        }

        /// <summary>
        /// The save counterpart; its Show goes through the same owner lookup.
        /// </summary>
        private sealed class ProjectSaveDialog : ISaveFileDialog
        {
            private readonly SaveFileDialog m_dialog;
            private readonly IntPtr m_owner;

            public ProjectSaveDialog(SaveFileDialog dialog, IntPtr owner)
            {
                m_dialog = dialog;
                m_owner = owner;
            }

            public string SaveFileName
            {
                // Before Show this still holds the name offered from PROJECT_NAME_FORMAT, so it is
                // the user's choice only after an OK result.
                get { return m_dialog.FileName; }
            }

            public VistaFileDialogResualt Show()
            {
                return OpenFileDialogManager.Show(m_dialog, m_owner);
            }
        }
    }
}
