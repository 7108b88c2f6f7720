/*
 * Wraps one scene move for the command manager. Create captures the two indexes and returns a
 * command whose forward and exchange runs both call PbSourceMgr.MoveSource with that same pair,
 * differing only in the last argument.
 */
namespace PbCore
{
    /// <summary>
    /// Makes the command that moves or exchanges two scenes of the timeline.
    /// </summary>
    public class SourceCommandFactory
    {
        public static ManagerCommandBase Create(int sourceIndex, int destinationIndex)
        {
            return new SourceMoveCommand(sourceIndex, destinationIndex);
        }

        /// <summary>
        /// The indexes are fixed when the command is made, so each later run uses the same pair.
        /// </summary>
        private class SourceMoveCommand : ManagerCommandBase
        {
            private readonly int m_Source;
            private readonly int m_Destination;

            public SourceMoveCommand(int source, int destination)
            {
                m_Source = source;
                m_Destination = destination;
            }

            public override void ForwardExcute()
            {
                PbSourceMgr.MoveSource(m_Source, m_Destination, false);
            }

            public override void ExchangeExcute()
            {
                PbSourceMgr.MoveSource(m_Source, m_Destination, true);
            }
        }
    }
}
