namespace Poolbar.DataSource.PreviewData
{
    /// <summary>
    /// The slow-play steps 1/2, 1/4 and 1/8. Rate is a double so that the player's 1 / Rate is the
    /// speed fraction and not an integer division.
    /// </summary>
    public class TimelinePreviewRate : ITimelinePreviewRate
    {
        private static readonly double[] RATES = { 2, 4, 8 };
        private readonly int m_Index;

        private TimelinePreviewRate(int index)
        {
            m_Index = index;
        }

        public static ITimelinePreviewRate GetCurrentRate()
        {
            return new TimelinePreviewRate(0);
        }

        public double Rate
        {
            get { return RATES[m_Index]; }
        }

        public ITimelinePreviewRate NextRate
        {
            get { return new TimelinePreviewRate((m_Index + 1) % RATES.Length); }
        }
    }
}
