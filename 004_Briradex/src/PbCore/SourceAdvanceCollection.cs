using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PbCore
{
    /// <summary>
    /// The scenes of the timeline in order, and those under the play position (PlayingList).
    /// </summary>
    public class SourceAdvanceCollection : ObservableCollection<SourceAdvance>
    {
        private readonly List<SourceAdvance> m_PlayingList = new List<SourceAdvance>();

        public IList<SourceAdvance> PlayingList
        {
            get { return m_PlayingList; }
        }

        /// <summary>
        /// Puts the scenes that cover the frame into PlayingList.
        /// </summary>
        public void FindPlayItem(ulong frame)
        {
            m_PlayingList.Clear();
            foreach (SourceAdvance item in this)
            {
                ulong begin = item.TimelineRange.FrameBegin;
                if (begin <= frame && frame < begin + item.TimelineRange.FrameDuration)
                {
                    m_PlayingList.Add(item);
                }
            }
        }

        public void ClearPlayList()
        {
            m_PlayingList.Clear();
        }
    }
}
