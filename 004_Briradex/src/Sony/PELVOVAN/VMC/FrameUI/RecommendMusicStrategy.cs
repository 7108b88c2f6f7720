/*
 * Singleton that returns random pages of recommended music from the current channel, with at most
 * MaxCount (8) tracks per page. The page list is rebuilt only when the trimmed channel ID differs
 * from the last one, or when none is stored yet; otherwise the same list moves on to another
 * random page. The rebuild fills and reads PbChannelMgr.CurrentChannelEx, not a channel looked up
 * from the argument.
 */
using System;

using PbCore;
using PbControls;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    public class RecommendMusicStrategy
    {
        #region SingleTon

        private static object lockObject = new object();

        private static RecommendMusicStrategy instance;

        /// <summary>
        /// singleTon
        /// </summary>
        private RecommendMusicStrategy() { }
        /// <summary>
        /// get
        /// </summary>
        public static RecommendMusicStrategy Instance
        {
            // Double-checked locking: the outer test avoids taking the lock once the instance
            // exists, and the inner test stops two threads that both passed the outer test from
            // each creating one.
            get
            {
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                            instance = new RecommendMusicStrategy();
                    }
                }
                return instance;
            }
        }
        #endregion SingleTon

        private string oldChanelID = string.Empty;

        private MusicRandomPageList musicRandomPage;

        const int MaxCount = 8;

        /// <summary>
        /// random to acquire music recommend
        /// </summary>
        public IMusicRandomPage RandomMusicRecommend(string currentChannelId)
        {
            // currentChannelId must not be null, because Trim is called on it. IDs that differ
            // only by surrounding spaces count as the same; for example, "A " followed by "A" does
            // not rebuild.
            if (!oldChanelID.Trim().Equals(currentChannelId.Trim()) || string.IsNullOrEmpty(oldChanelID))
            {
                PbChannelMgr.FillChannelExMusic(PbChannelMgr.CurrentChannelEx);

                this.musicRandomPage = new MusicRandomPageList(PbChannelMgr.CurrentChannelEx.MusicCollection, MaxCount);

                oldChanelID = currentChannelId;
            }

            musicRandomPage.RandomNextPage();

            return musicRandomPage.CurrentPage;
        }
    }
}
