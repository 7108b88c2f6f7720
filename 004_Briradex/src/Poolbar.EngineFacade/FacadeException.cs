using System;

namespace Poolbar.EngineFacade
{
    /// <summary>
    /// A failure reported by the engine; ErrorID is an ErrorId value.
    /// </summary>
    public class FacadeException : Exception
    {
        public FacadeException(ErrorId errorId, string message)
            : base(message)
        {
            ErrorID = (int)errorId;
        }

        public int ErrorID { get; private set; }
    }
}
