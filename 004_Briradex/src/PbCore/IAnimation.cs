namespace PbCore
{
    /// <summary>
    /// A video in a tray: the video itself (Header) or, once it is expanded, one of the steps it
    /// is split into. ExpandedCount is the number of tray items the expanded video takes, the
    /// header included; StartPoint (ms) and StartFrame tell where a step begins.
    /// </summary>
    public interface IAnimation
    {
        AnimationExtendType AnimationExtendType { get; }
        int ExpandedCount { get; }
        IMaterialAdvanceBase Header { get; }
        bool IsExtend { get; }
        ulong StartFrame { get; }
        ulong StartPoint { get; }
    }
}
