namespace PbCore
{
    /// <summary>
    /// How far a still picture is turned clockwise from the way it was shot. Landscape (also
    /// called vSignal) is the picture as shot.
    /// </summary>
    public enum StillOrientationEnum
    {
        Landscape,
        Right90,
        Turn180,
        Left90,
        vSignal = Landscape,
    }
}
