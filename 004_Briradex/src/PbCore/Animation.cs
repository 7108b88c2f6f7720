namespace PbCore
{
    /// <summary>
    /// A video. The header is the video itself; expanding it splits it into steps of the
    /// expand interval: the header then stands for the first step and one follower follows it
    /// for each further step. Timelength is the length the item stands for (the whole video, or
    /// its step once expanded); MediaLength is the whole video.
    /// </summary>
    public class Animation : MaterialAdvanceBase, IAnimation
    {
        private readonly ulong m_MediaLength;
        private readonly Animation m_Header;
        private readonly ulong m_StartPoint;
        private ulong m_StepLength;
        private int m_ExpandedCount = 1;

        public Animation(string filename, bool isOriginal3D, ulong mediaLength)
            : base(filename, isOriginal3D)
        {
            m_MediaLength = mediaLength;
            m_StepLength = mediaLength;
        }

        /// <summary>
        /// A follower: the step of the header's video beginning at startPoint (ms).
        /// </summary>
        internal Animation(Animation header, ulong startPoint, ulong stepLength)
            : base(header.Filename, header.IsOriginal3D)
        {
            m_Header = header;
            m_MediaLength = header.MediaLength;
            m_StartPoint = startPoint;
            m_StepLength = stepLength;
            DateTime = header.DateTime;
            TreeDFrameStructure = header.TreeDFrameStructure;
        }

        public override MaterialType Type
        {
            get { return MaterialType.Video; }
        }

        public ulong MediaLength
        {
            get { return m_MediaLength; }
        }

        public override ulong Timelength
        {
            get { return m_StepLength; }
        }

        public AnimationExtendType AnimationExtendType
        {
            get { return null == m_Header ? AnimationExtendType.Header : AnimationExtendType.Extend; }
        }

        public int ExpandedCount
        {
            get { return null == m_Header ? m_ExpandedCount : 1; }
        }

        public IMaterialAdvanceBase Header
        {
            get { return null == m_Header ? this : m_Header; }
        }

        /// <summary>
        /// For a header: whether it is expanded; a follower tells its header's state.
        /// </summary>
        public override bool IsExtend
        {
            get { return null == m_Header ? 1 < m_ExpandedCount : m_Header.IsExtend; }
        }

        public ulong StartPoint
        {
            get { return m_StartPoint; }
        }

        public ulong StartFrame
        {
            get { return MovieTimeline.MsecToFrame(m_StartPoint); }
        }

        /// <summary>
        /// The header's state after expanding (count items, the first step stepLength long) or
        /// closing (count 1, the whole video).
        /// </summary>
        internal void SetExpanded(int count, ulong stepLength)
        {
            m_ExpandedCount = count;
            m_StepLength = stepLength;
            OnPropertyChanged("IsExtend");
            OnPropertyChanged("ExpandedCount");
        }
    }
}
