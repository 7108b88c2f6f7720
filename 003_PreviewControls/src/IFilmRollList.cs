namespace PreviewControls
{
    /// <summary>
    /// The frames of a film roll, in order; GetList gives the frames of one priority part
    /// (FlimPriority.None: the whole roll).
    /// </summary>
    public interface IFilmRollList
    {
        int Count { get; }

        IFilmRollList GetList(FlimPriority priority);

        IFilmRollItem this[int index] { get; }
    }
}
