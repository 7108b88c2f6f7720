using System;
using System.Collections.Generic;
using System.IO;
using Poolbar.DataSource.MusicData;
using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.TemplateData;

namespace PbCore
{
    /// <summary>
    /// The music channels of the template library: the channel of the current template, its
    /// tracks, and the check that a file is usable music.
    /// </summary>
    public class PbChannelMgr
    {
        /// <summary>Shortest usable music, in milliseconds (10 s).</summary>
        public const ulong MIN_AUDIO_LENGTH = 10000;
        /// <summary>Longest usable music, in milliseconds (30 min).</summary>
        public const ulong MAX_AUDIO_LENGTH = 1800000;

        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, int> s_MusicCounts = new Dictionary<string, int>();

        /// <summary>
        /// The template whose channel the music stage offers.
        /// </summary>
        public static TemplateAdvance CurrentChannelEx { get; private set; }

        public static void ChangeCurrentChannelEx(TemplateAdvance template)
        {
            CurrentChannelEx = template;
        }

        /// <summary>
        /// True when the engine reads the file as audio of 10 s to 30 min.
        /// </summary>
        public static bool CheckAudio(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return false;
            }
            IMaterial audio = PbProjectMgr.AddAudio(filePath);
            if (null == audio)
            {
                return false;
            }
            ulong length = audio.Timelength;
            PbProjectMgr.RemoveAudio(audio);
            return MIN_AUDIO_LENGTH <= length && length <= MAX_AUDIO_LENGTH;
        }

        /// <summary>
        /// Gives the template the usable tracks of its channel (once).
        /// </summary>
        public static void FillChannelExMusic(TemplateAdvance template)
        {
            if (null == template || null != template.MusicCollection)
            {
                return;
            }
            List<IMusicData> tracks = new List<IMusicData>();
            MusicChannel channel = FindChannel(template.MusicChannelID);
            if (null != channel)
            {
                foreach (string file in channel.Files)
                {
                    IMusicData track = ReadTrack(file, channel);
                    if (null != track)
                    {
                        tracks.Add(track);
                    }
                }
            }
            template.MusicCollection = tracks;
        }

        /// <summary>
        /// Counts the usable tracks of every channel, for FindMusicCountOfChannel.
        /// </summary>
        public static void CheckAllChannelMusicCount()
        {
            foreach (MusicChannel channel in PbTemplateMgr.GetChannels())
            {
                CountChannel(channel, true);
            }
        }

        public static int FindMusicCountOfChannel(uint channelId)
        {
            MusicChannel channel = FindChannel(channelId.ToString());
            return null == channel ? 0 : CountChannel(channel, false);
        }

        /// <summary>
        /// The channel track of this file, or null when no channel has it.
        /// </summary>
        public static IMusicData GetMusicInfo(string filePath)
        {
            foreach (MusicChannel channel in PbTemplateMgr.GetChannels())
            {
                foreach (string file in channel.Files)
                {
                    if (string.Equals(file, filePath, StringComparison.OrdinalIgnoreCase))
                    {
                        return ReadTrack(file, channel);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The picture of the channel named like the genre, or empty.
        /// </summary>
        public static string GetMusicThumbnailPath(string genre)
        {
            foreach (MusicChannel channel in PbTemplateMgr.GetChannels())
            {
                if (!string.IsNullOrEmpty(genre) && string.Equals(channel.Name, genre, StringComparison.OrdinalIgnoreCase))
                {
                    return channel.Picture;
                }
            }
            return string.Empty;
        }

        private static MusicChannel FindChannel(string channelId)
        {
            if (string.IsNullOrEmpty(channelId))
            {
                return null;
            }
            foreach (MusicChannel channel in PbTemplateMgr.GetChannels())
            {
                if (channelId.Trim() == channel.Id)
                {
                    return channel;
                }
            }
            return null;
        }

        private static int CountChannel(MusicChannel channel, bool recount)
        {
            lock (s_Lock)
            {
                int count;
                if (!recount && s_MusicCounts.TryGetValue(channel.Id, out count))
                {
                    return count;
                }
                count = 0;
                foreach (string file in channel.Files)
                {
                    if (CheckAudio(file))
                    {
                        count++;
                    }
                }
                s_MusicCounts[channel.Id] = count;
                return count;
            }
        }

        /// <summary>
        /// A track with its tags (the file name when it has no title); null when not usable.
        /// </summary>
        private static IMusicData ReadTrack(string file, MusicChannel channel)
        {
            IMaterial audio = File.Exists(file) ? PbProjectMgr.AddAudio(file) : null;
            if (null == audio)
            {
                return null;
            }
            long length = (long)audio.Timelength;
            PbProjectMgr.RemoveAudio(audio);
            if (length < (long)MIN_AUDIO_LENGTH || length > (long)MAX_AUDIO_LENGTH)
            {
                return null;
            }
            string title;
            string artist;
            using (CMusicInfo info = new CMusicInfo(file))
            {
                title = info.GetProperty(MusicInfoPropertyID.WM_Title).ToString();
                artist = info.GetProperty(MusicInfoPropertyID.WM_Author).ToString();
            }
            if (string.IsNullOrEmpty(title))
            {
                title = Path.GetFileNameWithoutExtension(file);
            }
            return new MusicData(file, title, artist, length, channel.Picture);
        }
    }
}
