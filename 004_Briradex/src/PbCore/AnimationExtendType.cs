namespace PbCore
{
    /// <summary>
    /// Place of a video item in the tray: the video itself (Header) or one of the steps it is
    /// split into when it is expanded (Extend, also called Follower).
    /// </summary>
    public enum AnimationExtendType
    {
        Header,
        Extend,
        HEADER = Header,
        Follower = Extend,
    }
}
