// A command that moves scenes of the story board (made by SourceCommandFactory): Forward moves the
// source scene to the target place, Exchange swaps the two scenes.
namespace PbCore
{
    public abstract class ManagerCommandBase
    {
        public abstract void ForwardExcute();

        public abstract void ExchangeExcute();
    }
}
