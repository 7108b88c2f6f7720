// The program's help: the .chm that PbResource's HelpFileLoader names for the UI language (e.g.
// "JPN\vms.chm"), in the Help folder beside the program, opened with HtmlHelp at the page's
// context number, or at its first page when the file maps no topic to that number.
using System;
using System.IO;
using System.Runtime.InteropServices;
using PbResource;

namespace PbCore
{
    public static class CHMHelpManager
    {
        public const string HELP_FOLDER = "Help";

        public static ICHMHelp GetVMStoryHelpCHM()
        {
            return new CHMHelp(GetHelpFilePath(AppDomain.CurrentDomain.BaseDirectory, new HelpFileLoader().GetHelpPath()));
        }

        /// <summary>
        /// The help file for a path relative to the Help folder, as HelpFileLoader gives it.
        /// </summary>
        public static string GetHelpFilePath(string programFolder, string helpPath)
        {
            string relative = helpPath.Replace('\\', Path.DirectorySeparatorChar);
            return Path.Combine(programFolder, HELP_FOLDER, relative);
        }

        private sealed class CHMHelp : ICHMHelp
        {
            private const uint HH_DISPLAY_TOPIC = 0x0000;
            private const uint HH_HELP_CONTEXT = 0x000F;

            private readonly string m_helpFile;
            private IntPtr m_callerHwnd;
            private HTMLHelpContextID m_contextID;

            public CHMHelp(string helpFile)
            {
                m_helpFile = helpFile;
            }

            public IntPtr CallerHwnd
            {
                set { m_callerHwnd = value; }
            }

            public HTMLHelpContextID ContextID
            {
                set { m_contextID = value; }
            }

            public void Show()
            {
                if (!File.Exists(m_helpFile))
                {
                    throw new FileNotFoundException("The help file is missing: " + m_helpFile, m_helpFile);
                }
                if (IntPtr.Zero == HtmlHelp(m_callerHwnd, m_helpFile, HH_HELP_CONTEXT, (IntPtr)(int)m_contextID))
                {
                    HtmlHelp(m_callerHwnd, m_helpFile, HH_DISPLAY_TOPIC, IntPtr.Zero);
                }
            }

            [DllImport("hhctrl.ocx", CharSet = CharSet.Unicode, EntryPoint = "HtmlHelpW")]
            private static extern IntPtr HtmlHelp(IntPtr hwndCaller, string pszFile, uint uCommand, IntPtr dwData);
        }
    }
}
