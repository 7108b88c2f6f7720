// A compiled help file (.chm) shown over a window at a topic.
using System;

namespace PbCore
{
    public interface ICHMHelp
    {
        IntPtr CallerHwnd { set; }

        HTMLHelpContextID ContextID { set; }

        void Show();
    }
}
