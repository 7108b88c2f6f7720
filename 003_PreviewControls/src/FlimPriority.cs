namespace PreviewControls
{
    /// <summary>
    /// Loading priority of a film-roll frame. The All values select a whole part of the roll
    /// (IFilmRollList.GetList); the Red values mark the frame of that part that needs the
    /// accurate image.
    /// </summary>
    public enum FlimPriority
    {
        None,
        Red_In,
        InAll,
        CenterAll,
        Red_Center,
        OutAll,
        Red_Out,
    }
}
