using System;
using System.Collections.Generic;
using Poolbar.HelperFacade;

namespace PbControls
{
    /// <summary>
    /// A music file with what the music analysis found in it: the chorus ("sabi") sections, set
    /// by SamuraiDataAdapter, from which the chorus fade points are worked out.
    /// </summary>
    public class DataItemExtend
    {
        private const long FADE_TIME = 3000;
        private readonly List<KeyValuePair<long, long>> m_SabiSections = new List<KeyValuePair<long, long>>();

        public DataItemExtend(string filePath)
        {
            FilePath = filePath;
            State = samurai_state.SAMURAI_STATE_NONE;
        }

        public string FilePath { get; set; }

        public samurai_state State { get; set; }

        /// <summary>
        /// Adds a chorus section found by the analysis, from inPoint to outPoint (ms).
        /// </summary>
        public void AddSabiSection(long inPoint, long outPoint)
        {
            m_SabiSections.Add(new KeyValuePair<long, long>(inPoint, outPoint));
        }

        /// <summary>
        /// Plays the earliest chorus that starts within the music: a fade-in of FADE_TIME from its
        /// start and a fade-out of FADE_TIME up to its end (cut at the music's end), both limited
        /// to the chorus. Null when there is no such chorus.
        /// </summary>
        public ISabiItem GetSabiItem(long musicLength)
        {
            KeyValuePair<long, long> sabi = new KeyValuePair<long, long>(-1, -1);
            foreach (KeyValuePair<long, long> section in m_SabiSections)
            {
                if (0 <= section.Key && section.Key < section.Value && section.Key < musicLength
                    && (sabi.Key < 0 || section.Key < sabi.Key))
                {
                    sabi = section;
                }
            }
            if (sabi.Key < 0)
            {
                return null;
            }
            long begin = sabi.Key;
            long end = Math.Min(sabi.Value, musicLength);
            return new SabiItem(begin, Math.Min(begin + FADE_TIME, end), Math.Max(end - FADE_TIME, begin), end);
        }

        private class SabiItem : ISabiItem
        {
            private readonly long m_BeginFadeIn;
            private readonly long m_EndFadeIn;
            private readonly long m_BeginFadeOut;
            private readonly long m_EndFadeOut;

            public SabiItem(long beginFadeIn, long endFadeIn, long beginFadeOut, long endFadeOut)
            {
                m_BeginFadeIn = beginFadeIn;
                m_EndFadeIn = endFadeIn;
                m_BeginFadeOut = beginFadeOut;
                m_EndFadeOut = endFadeOut;
            }

            public long BeginFadeInPoint { get { return m_BeginFadeIn; } }
            public long EndFadeInPoint { get { return m_EndFadeIn; } }
            public long BeginFadeOutPoint { get { return m_BeginFadeOut; } }
            public long EndFadeOutPoint { get { return m_EndFadeOut; } }
        }
    }
}
