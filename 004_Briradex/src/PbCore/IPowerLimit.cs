namespace PbCore
{
    /// <summary>
    /// A player that PowerLimitManager stops when the computer suspends or the session locks,
    /// and lets play again afterwards.
    /// </summary>
    public interface IPowerLimit
    {
        bool IsNeedResume { get; }
        bool HasPlayWindow { get; }
        void Play();
        void Stop();
    }
}
