namespace PbCore
{
    /// <summary>
    /// The play state kept over a switch from the 3D full-screen preview back to 2D: the frame,
    /// the status to resume (Nothing: none) and whether the switch is pending.
    /// </summary>
    public class PlayStatusStock
    {
        public PlayStatusStock()
        {
            ps = PlayStatus.Nothing;
        }

        public double frame { get; set; }
        public bool isFullScreen { get; set; }
        public bool isSetTo2D { get; set; }
        public PlayStatus ps { get; set; }
    }
}
