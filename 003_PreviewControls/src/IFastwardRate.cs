namespace PreviewControls
{
    /// <summary>
    /// A fast-forward or rewind rate: the speed, its direction, and the next speed in the cycle.
    /// </summary>
    public interface IFastwardRate
    {
        int Rate { get; }

        IFastwardRate NextRate { get; }

        double Direction { get; set; }
    }
}
