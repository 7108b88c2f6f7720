// Base of the messages MessagerManager sends between the material areas.
using System;

namespace PbCore
{
    public class MessageEventArgs : EventArgs
    {
    }
}
