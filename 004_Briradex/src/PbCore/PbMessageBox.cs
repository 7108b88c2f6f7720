// The program's messages. Each is a Win32 message box (dialog class "#32770") titled with the
// program's name (PB_CMMN_PROGRAM_NAME), owned by the parent's window, so that other code can find
// it by that title. The scene-move question has a "do not show again" box: ticking it sets a bit
// of PBEnvironment.HiddenMessage, and while the bit is set the move is allowed without asking
// (the settings window clears all such bits).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using PbResource;

namespace PbCore
{
    /// <summary>
    /// Every public method funnels into Show, or ShowWithNeverAgain for the scene-move question,
    /// and both pick the owner window through GetOwner and the title through Caption, so callers
    /// only choose the text, buttons and icon.
    /// </summary>
    public static class PbMessageBox
    {
        /// <summary>
        /// The HiddenMessage bit of the scene-move question.
        /// </summary>
        public const int HIDE_SCENE_MOVE_INFO = 16;

        public static void ShowAllMaterialInTrayInfo(IMessageBoxParent parent)
        {
            Show(parent, "All the selected materials are already in the tray.", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowBackMusicCannotRead(IMessageBoxParent parent)
        {
            Show(parent, "The background music file cannot be read.", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowBackMusicMissing(IMessageBoxParent parent)
        {
            Show(parent, "The background music file cannot be found. It may have been moved or deleted.", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowDragEmptyFolder(IMessageBoxParent parent)
        {
            Show(parent, "The folder contains no files that can be used as materials.", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowInvalidFileNameInputInfo(IMessageBoxParent parent)
        {
            // The escaped literal reads as a backslash, then / : * ? and a double quote, then < >
            // | on screen.
            Show(parent, "The file name is not valid. A file name cannot contain any of these characters: \\ / : * ? \" < > |", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Asks before the movie edits are discarded; isDecided is true when the user answered Yes.
        /// </summary>
        public static MessageBoxResult ShowIsOrNotDestroyTimeLine(object parent, out bool isDecided)
        {
            MessageBoxResult result = Show(parent, "The edits made to the movie will be discarded. Do you want to continue?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // isDecided is false for any other answer. A YesNo box has no Cancel, so No is the
            // only other result the user can give.
            isDecided = MessageBoxResult.Yes == result;
            return result;
        }

        public static void ShowMaterialMissing(IMessageBoxParent parent)
        {
            Show(parent, "Some materials of the project cannot be found. They may have been moved or deleted, and are left out.", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowMaterialBeyondInfo(IMessageBoxParent parent)
        {
            Show(parent, "Some materials were not added because the project has reached its maximum number of materials.", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowMaterialBeyondWithExporterInfo(int materialMax, IMessageBoxParent parent)
        {
            // The limit is formatted into the text: a materialMax of 300 reads "A project can hold
            // up to 300 materials."
            Show(parent, string.Format("The material cannot be added. A project can hold up to {0} materials.", materialMax), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowMaxPathOverInfo(IMessageBoxParent parent)
        {
            Show(parent, "The file path is too long. Choose a shorter file name or another folder.", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowMovieCreatingInfo(IMessageBoxParent parent)
        {
            Show(parent, "The movie is being created. Wait until it is finished.", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowMusicMaxNumberInfo(IMessageBoxParent parent)
        {
            Show(parent, "No more music can be added: the list is full.", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Warns that 3D (MVC) video was added; isShown is true once the message has been shown.
        /// </summary>
        public static void ShowMVCWaringMessage(IMessageBoxParent parent, out bool isShown)
        {
            Show(parent, "The added video includes 3D (MVC) movies. They take longer to process than other video.", MessageBoxButton.OK, MessageBoxImage.Information);
            // MessageBox.Show is modal, so isShown is set only after the user dismisses the box,
            // and it is always true.
            isShown = true;
        }

        public static void ShowProjectFileReadErrorInfo(IMessageBoxParent parent)
        {
            Show(parent, "The project file cannot be read.", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// The owner is the saving window, given by its handle.
        /// </summary>
        public static void ShowProjectFileWriteErrorInfo(IntPtr parent)
        {
            // FromHwnd gives null when the handle belongs to no HwndSource of this process. A null
            // owner then falls back through GetOwner to the main window.
            HwndSource source = HwndSource.FromHwnd(parent);
            // RootVisual is a Visual. If it is not a Window, GetOwner's "as Window" gives null and
            // the main window is used instead.
            Show(null == source ? null : source.RootVisual, "The project file cannot be saved. It may be read-only, or its folder may have been moved or deleted.", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static MessageBoxResult ShowSaveProjectInfo(IMessageBoxParent parent)
        {
            // The caller gets Yes, No or Cancel. Escape or the close button also give Cancel in a
            // YesNoCancel box.
            return Show(parent, "Do you want to save the changes to the project?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks before a scene is moved; Yes without asking once "do not show again" was ticked.
        /// </summary>
        public static MessageBoxResult ShowSceneMoveInfo(IMessageBoxParent parent, out bool isNeverAskAgain)
        {
            // An example of the test: a HiddenMessage of 0x13 has the bit 0x10 set, so the result
            // is nonzero. No dialog is shown, and the caller gets Yes with isNeverAskAgain already
            // true.
            isNeverAskAgain = 0 != (PBEnvironment.HiddenMessage & HIDE_SCENE_MOVE_INFO);
            if (isNeverAskAgain)
            {
                return MessageBoxResult.Yes;
            }
            MessageBoxResult result = ShowWithNeverAgain(parent, "The order of the scenes will change. Do you want to move the scene?", out isNeverAskAgain);
            // The bit is stored only for a ticked box together with Yes. With the box ticked and
            // No, the caller still sees isNeverAskAgain true, but the next move asks again.
            if (isNeverAskAgain && MessageBoxResult.Yes == result)
            {
                PBEnvironment.HiddenMessage |= HIDE_SCENE_MOVE_INFO;
            }
            return result;
        }

        public static void ShowThumbnailMaxInfo(IMessageBoxParent parent)
        {
            Show(parent, "No more materials can be shown: the tray has reached its maximum number of thumbnails.", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowTimelinePreviewErrorInfo(IMessageBoxParent parent)
        {
            Show(parent, "The movie cannot be previewed.", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowTrackMaxLimitMessage(IMessageBoxParent parent)
        {
            Show(parent, "No more music tracks can be added to the project.", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowUnKnownErrorInfo(object parent)
        {
            Show(parent, "An unexpected error has occurred.", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static MessageBoxResult ShowUploadWarningMessage(IMessageBoxParent parent, uint minutes, uint seconds)
        {
            // Both values are formatted as given: minutes 15 and seconds 0 give "(15 min 0 s)".
            return Show(parent, string.Format("The movie is longer than the service accepts ({0} min {1} s). Only that length may be uploaded. Do you want to continue?", minutes, seconds), MessageBoxButton.YesNo, MessageBoxImage.Warning);
        }

        public static void ShowWebMP4ExportSpaceNotEnoughInfo(IMessageBoxParent parent)
        {
            Show(parent, "There is not enough free disk space to create the movie for uploading.", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowWebSpaceNotEnoughWaringMessage(IMessageBoxParent parent)
        {
            Show(parent, "There is not enough free space on the service for this movie.", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static MessageBoxResult ShowFileUploadStopInfo(IMessageBoxParent parent)
        {
            return Show(parent, "Do you want to stop uploading?", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// Shows an error text (see ErrorCase).
        /// </summary>
        public static void ShowErrorInfo(object parent, string text)
        {
            Show(parent, text, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private static string Caption
        {
            // The name is looked up through the global string loader each time the property is
            // read, not cached.
            get { return StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME"); }
        }

        /// <summary>
        /// The owner: the parent itself when it is a window, else its WPFWindow, else the main window.
        /// </summary>
        private static Window GetOwner(object parent)
        {
            // The candidates are tried in order: the parent as a Window, then the WPFWindow of an
            // IMessageBoxParent, then the application's main window. A later one is used only
            // while every earlier one is null.
            Window owner = parent as Window;
            IMessageBoxParent boxParent = parent as IMessageBoxParent;
            if (null == owner && null != boxParent)
            {
                owner = boxParent.WPFWindow;
            }
            // Application.Current is null when no WPF Application object exists, and this check
            // keeps the lookup from failing then.
            if (null == owner && null != Application.Current)
            {
                owner = Application.Current.MainWindow;
            }
            // A window that is not loaded is never returned. The caller then gets null, and the
            // box is shown without an owner.
            return (null != owner && owner.IsLoaded) ? owner : null;
        }

        private static MessageBoxResult Show(object parent, string text, MessageBoxButton button, MessageBoxImage image)
        {
            Window owner = GetOwner(parent);
            // With no owner, the overload without a Window is used, so the box belongs to no
            // window of the program.
            return (null != owner) ? MessageBox.Show(owner, text, Caption, button, image) : MessageBox.Show(text, Caption, button, image);
        }

        /// <summary>
        /// A Yes/No question with a "Do not show this message again" box.
        /// </summary>
        private static MessageBoxResult ShowWithNeverAgain(object parent, string text, out bool isNeverAgain)
        {
            // A hand-built WPF window stands in for MessageBox here, since the standard box has no
            // check box. It is sized to its content and cannot be resized.
            Window dialog = new Window();
            dialog.Title = Caption;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.ResizeMode = ResizeMode.NoResize;
            dialog.ShowInTaskbar = false;
            dialog.WindowStyle = WindowStyle.ToolWindow;
            Window owner = GetOwner(parent);
            dialog.Owner = owner;
            // Without an owner it is centred on the screen, because CenterOwner has nothing to
            // centre on.
            dialog.WindowStartupLocation = (null != owner) ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(16);
            panel.Children.Add(new TextBlock { Text = text, MaxWidth = 400, TextWrapping = TextWrapping.Wrap });
            CheckBox neverAgain = new CheckBox { Content = "Do not show this message again", Margin = new Thickness(0, 12, 0, 12) };
            panel.Children.Add(neverAgain);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            // This is the answer when the window is closed by its title-bar button rather than by
            // a button, so dismissing it counts as No.
            MessageBoxResult result = MessageBoxResult.No;
            // IsDefault makes Enter press Yes. The button captions come from the string loader
            // rather than fixed text.
            Button yes = new Button { Content = StringLoader.GlobalStringLoader.GetHai(), MinWidth = 80, IsDefault = true };
            // The handler sets the result before Close, so the value is in place when ShowDialog
            // returns.
            yes.Click += delegate { result = MessageBoxResult.Yes; dialog.Close(); };
            // IsCancel makes Escape press No, which closes the window through this handler.
            Button no = new Button { Content = StringLoader.GlobalStringLoader.GetIie(), MinWidth = 80, IsCancel = true, Margin = new Thickness(8, 0, 0, 0) };
            no.Click += delegate { result = MessageBoxResult.No; dialog.Close(); };
            buttons.Children.Add(yes);
            buttons.Children.Add(no);
            panel.Children.Add(buttons);
            dialog.Content = panel;

            // ShowDialog blocks, with the owner disabled, until one of the handlers or the
            // title-bar button closes the window.
            dialog.ShowDialog();
            // IsChecked is a nullable bool. Comparing it with true turns null into false, as well
            // as an unticked box.
            isNeverAgain = true == neverAgain.IsChecked;
            return result;
        }
    }
}
