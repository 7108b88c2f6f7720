// Engine error codes (Poolbar.EngineFacade.ErrorId and its Qualeno copy share the values) shown to
// the user as messages, and the flag that tells the program to end after a fatal error.
using System;
using System.Collections.Generic;

namespace PbCore
{
    public static class ErrorCase
    {
        private static readonly Dictionary<int, string> s_messages = new Dictionary<int, string>
        {
            { -10, "The file cannot be found. It may have been moved or deleted." },
            { -11, "The movie cannot be made: none of its files can be found." },
            { -12, "This file was exported by another program in a form that cannot be used as material." },
            { -13, "A movie exported by this program cannot be used as material." },
            { -14, "The file cannot be found." },
            { -15, "The file cannot be added." },
            { -20, "There is not enough free disk space." },
            { -21, "The movie cannot be created." },
            { -30, "Switching between 2D and 3D display failed." },
        };

        /// <summary>
        /// Set when an error leaves the program unable to go on; closing then skips the save prompt.
        /// </summary>
        public static bool AppMustExitedWithError { get; set; }

        /// <summary>
        /// The text shown for an error code; codes without a text of their own get the general
        /// text with the code.
        /// </summary>
        public static string GetErrorMessage(Enum errorId)
        {
            int code = Convert.ToInt32(errorId);
            string text;
            if (s_messages.TryGetValue(code, out text))
            {
                return text;
            }
            return string.Format("An unexpected error has occurred (error {0}).", code);
        }

        public static void ShowErrorMessage(Enum errorId)
        {
            ShowErrorMessage(errorId, null);
        }

        public static void ShowErrorMessage(Enum errorId, IMessageBoxParent parent)
        {
            string text = GetErrorMessage(errorId);
            SimpleLog.LogError(text);
            PbMessageBox.ShowErrorInfo(parent, text);
        }
    }
}
