/*
 * Connects to the native feedback library UFBMenuWrapper.dll, which sits in the executing
 * assembly's directory. Each private helper loads the DLL, looks up one export, wraps it in a
 * delegate, calls it with LANGUAGEID and frees the DLL again, so no handle is kept between calls.
 * IsFeedbackPageServerAvailable checks availability and then fetches display text for resource
 * 2000. DoShowFeedbackPage opens the page and, on failure, maps the returned code to a resource ID
 * for an error message. All exceptions are caught, so callers only ever see false or empty
 * strings.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;

namespace Sony.PELVOVAN.VMC.FrameUI
{
   public class UFBWrapper
    {
        //UFB Configuration
        private delegate int IsFeedbackPageAvailable(int iCategory,
                                     int iLanguageId,
                                     out bool bValid);

        /// <summary>
        /// These delegate fields are overwritten on each call. They point into a library that is
        /// freed before the helper returns, so they are only meaningful during that call.
        /// </summary>
        private IsFeedbackPageAvailable gnIsFeedbackPageAvailable = null;

        //Get Sring to call after IsFeedbackPageAvailable
        private delegate int GetLocalizedResource(int iMessageID,
                                              int iLanguageId,
                                              [MarshalAsAttribute(UnmanagedType.LPWStr)] StringBuilder strBuffer,
                                               out int iSize);

        private GetLocalizedResource fnGetLocalizedResource = null;

        //Show Feedback Page
        private delegate int ShowFeedbackPage(
        [MarshalAsAttribute(UnmanagedType.LPWStr)] StringBuilder strAppNameId,
        int     iLanguageId,
        [MarshalAsAttribute(UnmanagedType.LPWStr)] StringBuilder strAppVersion);

        private ShowFeedbackPage fnShowFeedbackPage = null;

        /// <summary>
        /// Sent as the application identifier to ShowFeedbackPage.
        /// </summary>
        private const string APPNAMEID = "PELVOVAN Movie Creator";
        /// <summary>
        /// Sent to all three exported functions.
        /// </summary>
        private const int LANGUAGEID = 1041;
        private const string UFBDLLINFO = "UFBMenuWrapper.dll";

        /// <summary>
        /// Returns true only when the library reports the feedback page as available. diplayLetter
        /// can still be empty after a true result if the lookup of resource 2000 fails.
        /// </summary>
        public bool IsFeedbackPageServerAvailable(out string diplayLetter)
        {
            bool ret = false;
            diplayLetter = string.Empty;
            try
            {
                ret = FeedbackPageAvailableFromLibrary();
                if (ret)
                {
                    int typeCode = 2000;
                    GetLocalizedResourceFromLibrary(typeCode, out diplayLetter);
                }
            }
            catch (System.Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Returns true only when ShowFeedbackPage returns 0. On failure, errMessage holds the
        /// localized text for the mapped resource ID, or an empty string if that lookup fails.
        /// </summary>
        public bool DoShowFeedbackPage(out string errMessage)
        {
            bool ret = false;
            errMessage = string.Empty;
            try
            {
                int iMessageID = 0;
                ret = ShowFeedbackPageFromLibrary(out iMessageID);

                if (!ret)
                {
                    int typeCode = 3005;

                    // Maps return codes to resource IDs: 0x80004005 and any unlisted code give
                    // 3005, and 0xE0000001 to 0xE0000005 give 3000 to 3004. unchecked is needed
                    // because these literals are larger than int.MaxValue.
                    switch (iMessageID)
                    {
                        case unchecked((int)0x80004005):
                            typeCode = 3005;
                            break;
                        case unchecked((int)0xE0000001):
                            typeCode = 3000;
                            break;
                        case unchecked((int)0xE0000002):
                            typeCode = 3001;
                            break;
                        case unchecked((int)0xE0000003):
                            typeCode = 3002;
                            break;
                        case unchecked((int)0xE0000004):
                            typeCode = 3003;
                            break;
                        case unchecked((int)0xE0000005):
                            typeCode = 3004;
                            break;
                    }
                    GetLocalizedResourceFromLibrary(typeCode, out errMessage);
                }
            }
            catch (System.Exception)
            {
            }
            return ret;
        }


        /// <summary>
        /// The kernel32 functions are bound at run time instead of importing the feedback DLL
        /// directly. If the DLL or an export is missing, the helpers just return their defaults.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        internal static extern IntPtr LoadLibrary(
            [MarshalAs(UnmanagedType.LPStr)] string lpLibFileName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        internal static extern IntPtr GetProcAddress(IntPtr hModule,
            [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        internal static extern int FreeLibrary(IntPtr hModule);

        
        /// <summary>
        /// Builds the DLL path from the executing assembly's folder plus a backslash and
        /// UFBDLLINFO, regardless of the current directory.
        /// </summary>
        private static string GetUFBInfoDllPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + UFBDLLINFO;
        }

        //UFB test in VMC
        private bool FeedbackPageAvailableFromLibrary()
        {
            bool ret = false; //UFBに接続できない

            //UFBの有効・無効チェック
            try
            {
                IntPtr nHandle = LoadLibrary(GetUFBInfoDllPath());
                if (IntPtr.Zero != nHandle)
                {
                    IntPtr procAdd = GetProcAddress(nHandle, "IsFeedbackPageAvailable");
                    if (IntPtr.Zero != procAdd)
                    {
                        gnIsFeedbackPageAvailable =
                           (IsFeedbackPageAvailable)Marshal.GetDelegateForFunctionPointer(
                                       procAdd, typeof(IsFeedbackPageAvailable));

                        int iCat = 1;
                        int iLan = LANGUAGEID;
                        bool bValid = false;
                        // Both conditions are needed: the call must return 0 and it must set
                        // bValid to true.
                        int iRet = gnIsFeedbackPageAvailable(iCat, iLan, out bValid);
                        if (0 == iRet)//OK
                        {
                            if (bValid)//Available
                            {
                                ret = true;
                            }
                        }
                    }
                }
                FreeLibrary(nHandle);
            }
            catch (System.Exception)
            {
            }

            return ret;
        }



        //UFB
        private void GetLocalizedResourceFromLibrary(int iMessageID, out string resource)
        {
            resource = string.Empty;
            try
            {
                //申請区分画面で使用するテキスト取得
                IntPtr nHandle = LoadLibrary(GetUFBInfoDllPath());
                if (IntPtr.Zero != nHandle)
                {
                    IntPtr procAdd = GetProcAddress(nHandle, "GetLocalizedResource");
                    if (IntPtr.Zero != procAdd)
                    {
                        fnGetLocalizedResource =
                           (GetLocalizedResource)Marshal.GetDelegateForFunctionPointer(
                                       procAdd, typeof(GetLocalizedResource));
                        int iLan = LANGUAGEID;//日本語
                        int iLength = 0;

                        // Two-call pattern: the first call passes a null buffer and only gets the
                        // length. A StringBuilder with that capacity is then filled by the second
                        // call. A non-zero return or a zero length leaves resource empty.
                        int iRet = fnGetLocalizedResource(iMessageID, iLan, null, out iLength);
                        if (0 == iRet && 0 != iLength)
                        {
                            StringBuilder strBuilder = new StringBuilder(iLength);
                            iRet = fnGetLocalizedResource(iMessageID, iLan, strBuilder, out iLength);
                            if (0 == iRet)
                            {
                                resource = strBuilder.ToString();
                            }
                        }
                    }
                }

                FreeLibrary(nHandle);
            }
            catch (System.Exception)
            {
            }
        }



        //UFB
        private bool ShowFeedbackPageFromLibrary(out int iMessageID)
        {
            bool ret = false; //UFBに接続できない
            // Convert.ToInt32 with base 16 accepts the 0x prefix and wraps the value to a negative
            // int. If the DLL or export cannot be loaded, this default reaches DoShowFeedbackPage
            // and maps to resource 3005.
            iMessageID = Convert.ToInt32("0x80004005", 16);
            try
            {
                IntPtr nHandle = LoadLibrary(GetUFBInfoDllPath());
                if (IntPtr.Zero != nHandle)
                {
                    IntPtr procAdd = GetProcAddress(nHandle, "ShowFeedbackPage");
                    if (IntPtr.Zero != procAdd)
                    {
                        fnShowFeedbackPage =
                           (ShowFeedbackPage)Marshal.GetDelegateForFunctionPointer(
                                       procAdd, typeof(ShowFeedbackPage));
                        string release_ver = VersionInfo.LoadVersionTxt();
                        if (string.IsNullOrEmpty(release_ver))
                        {
                            release_ver = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
                        }

                        if (!string.IsNullOrEmpty(release_ver))
                        {
                            StringBuilder appName = new StringBuilder(APPNAMEID);
                            StringBuilder ver = new StringBuilder(release_ver);
                            int iLan = LANGUAGEID;

                            // 0 means success. Any other return value stays in iMessageID so the
                            // caller can map it to a message.
                            iMessageID = fnShowFeedbackPage(appName, iLan, ver);
                            if (0 == iMessageID)
                            {
                                ret = true;
                            }
                        }
                    }
                }
                FreeLibrary(nHandle);
            }
            catch (System.Exception)
            {
            }
            return ret;
        }

    }
}
