using PbCore;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// State Menu UI Error Code
    /// </summary>
    public enum UFB_ERRORCODE
    {
        /// <summary>
        /// HRESULT layout: with the top bit set, every failure code is negative as an int. For
        /// example 0xE0000001 is 3758096385, and minus 4294967296 that gives -536870911.
        /// </summary>
        S_OK = 0,
        E_UFB_INTERNETNOTCONNECTED = -536870911,		// 0xE0000001
        E_UFB_CANNOTACESSSERVER = -536870910,			// 0xE0000002
        E_UFB_FEEDBACKTYPENOTSUPPORTED = -536870909,	// 0xE0000003
        E_UFB_MESSAGENOTFOUND = -536870908,				// 0xE0000004
        E_UFB_DEFAULTBROWSERNOTFOUND = -536870907,		// 0xE0000005	
        /// <summary>
        /// 0x80004005 is 2147500037, and minus 4294967296 that gives -2147467259.
        /// </summary>
        E_FAIL=-2147467259,			                    // 0X80004005,
    }

    /// <summary>
    /// Feedback Types
    /// </summary>
    public enum UFB_FEEDBCAK_TYPE
    {
        /// <summary>
        /// Starts at 1, so 0 is not a named feedback type.
        /// </summary>
        UFB_FEEDBACKTYPE_HTML = 1,
        UFB_FEEDBACKTYPE_DIALOG = 2,
        UFB_FEEDBACKTYPE_OTHER = 3,
    }

    /// <summary>
    /// Message IDs define
    /// </summary>
    public enum UFB_MESSAGEID
    {
        /// <summary>
        /// The 2000 range holds menu messages and the 3000 range holds error messages.
        /// </summary>
        UFB_MSG_MENU_ID = 2000,	                //Common Menu
        UFB_MSG_MENUWITHSHORTCUT_ID = 2001,		// Menu with shortcut
        UFB_MSG_INTERNETNOTCONNECTED_ID = 3000,	// Internet is not connected!
        UFB_MSG_CANNOTACESSSERVER_ID = 3001,	// Cannot access server, please try again!
        UFB_MSG_FEEDBACKTYPENOTSUPPORTED_ID = 3002,// The feedback type is not supported
        /// <summary>
        /// No UFB_ERRORCODE value matches this message.
        /// </summary>
        UFB_MSG_FEEDBACKINFONULL_ID = 3003,			// The feedback information is empty, please try again!
        UFB_MSG_DEFAULTBROWSERNOTFOUND_ID = 3004,	// Default browser is not defined
        UFB_MSG_UNKNOWNERROR_ID = 3005,	// Unknown error
    }
}
