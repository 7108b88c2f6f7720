/*
 * Hands out pages of tracks taken in turn from a shuffled copy of the given tracks. RandomNextPage
 * reads on from m_Next and calls Shuffle whenever the order runs out, so one page can span two
 * shuffles. CurrentPage stays empty until RandomNextPage first runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Poolbar.DataSource.MusicData;

namespace PbCore
{
    /// <summary>
    /// Pages through a channel's tracks in a random order: each page holds the next tracks of a
    /// shuffled order, shuffled anew once all were shown.
    /// </summary>
    public class MusicRandomPageList
    {
        private static readonly Random s_Random = new Random();

        private readonly List<IMusicData> m_Tracks = new List<IMusicData>();
        private readonly int m_PageSize;
        private int m_Next;

        public MusicRandomPageList(IEnumerable<IMusicData> tracks, int pageSize)
        {
            if (null != tracks)
            {
                m_Tracks.AddRange(tracks);
            }
            m_PageSize = pageSize;
            // Starting past the end makes the first RandomNextPage shuffle before it draws.
            m_Next = m_Tracks.Count;
            CurrentPage = new MusicPage(new List<IMusicData>());
        }

        public IMusicRandomPage CurrentPage { get; private set; }

        public void RandomNextPage()
        {
            List<IMusicData> page = new List<IMusicData>();
            // Capped by the distinct tracks so the loop can end; no tracks or a page size under 1
            // gives an empty page. E.g. 5 tracks, size 3: page two takes positions 3 and 4,
            // reshuffles, then the first new track not yet on it.
            int size = Math.Min(m_PageSize, new HashSet<IMusicData>(m_Tracks).Count);
            while (page.Count < size)
            {
                if (m_Next >= m_Tracks.Count)
                {
                    Shuffle();
                }
                IMusicData track = m_Tracks[m_Next++];
                // A track listed twice, or met again after a reshuffle, is skipped, so a page
                // holds no repeats.
                if (!page.Contains(track))
                {
                    page.Add(track);
                }
            }
            CurrentPage = new MusicPage(page);
        }

        private void Shuffle()
        {
            // The one Random is shared by every list, hence the lock.
            lock (s_Random)
            {
                for (int i = m_Tracks.Count - 1; i > 0; i--)
                {
                    int j = s_Random.Next(i + 1);
                    IMusicData swap = m_Tracks[i];
                    m_Tracks[i] = m_Tracks[j];
                    m_Tracks[j] = swap;
                }
            }
            m_Next = 0;
        }

        private class MusicPage : IMusicRandomPage
        {
            private readonly List<IMusicData> m_Items;

            public MusicPage(List<IMusicData> items)
            {
                m_Items = items;
            }

            public IEnumerator<IMusicData> GetEnumerator()
            {
                return m_Items.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return m_Items.GetEnumerator();
            }
        }
    }
}
