// Stand-in for the video engine's preview manager: the native players that play a timeline or a
// movie file into a preview window. A player here keeps a play position over the length of what it
// plays (frames at 29.97 per second) and a speed: play, pause, stop, cue (seek) and fast or slow
// play forward or backward move it as the commands say, and while it moves a timer reports the
// position ten times a second and reports the end when it reaches either end. Events go through
// the synchronization context of the thread that made the player (the UI thread in the program),
// or are raised at once where there is none. Nothing is drawn: the program's preview window shows
// the scene at the reported position. Switching the preview to 3D goes through the 3D display
// stand-in and fails when no 3D display is connected.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Briradex.Stubs;
using Poolbar.DataSource.PreviewData;
using Poolbar.EngineFacade;
using Poolbar.Timeline.UIMgr;

namespace Poolbar.Timeline
{
    public static class PreviewMgr
    {
        private static readonly List<PreviewPlayer> s_Players = new List<PreviewPlayer>();

        /// <summary>
        /// A player for a timeline; false (and no player) when the timeline has no length.
        /// </summary>
        public static bool CreateTimelinePlayer(IEngineTimeline timeline, out PreviewCommand command, out PreviewHandler handler)
        {
            return Create(timeline, null, TimelineReader.GetLength(timeline), out command, out handler);
        }

        /// <summary>
        /// A player for a movie file; false (and no player) when its length can't be read.
        /// </summary>
        public static bool CreateMoviePlayer(string file, out PreviewCommand command, out PreviewHandler handler)
        {
            return Create(null, file, MediaInfo.GetLength(file), out command, out handler);
        }

        public static void Release(PreviewCommand command)
        {
            PreviewPlayer player = Find(command);
            if (null != player)
            {
                player.Close();
                lock (s_Players)
                {
                    s_Players.Remove(player);
                }
            }
        }

        /// <summary>
        /// The position and lengths of a live player, null for none.
        /// </summary>
        public static IPreviewEventArgs GetState(PreviewCommand command)
        {
            PreviewPlayer player = Find(command);
            return null == player ? null : player.GetState();
        }

        /// <summary>
        /// Holds every player still while the timeline is changed.
        /// </summary>
        public static void BeginTimelineChange()
        {
            foreach (PreviewPlayer player in Players())
            {
                player.Hold();
            }
        }

        /// <summary>
        /// Lets the players go on over the changed timeline, each reporting its position anew.
        /// </summary>
        public static void EndTimelineChange()
        {
            foreach (PreviewPlayer player in Players())
            {
                player.Resume();
            }
        }

        public static void ChangeDisplayMode(bool is3D)
        {
            if (!is3D)
            {
                Stereo3DDisplay.RestoreDisplaySetting();
            }
            else if (!Stereo3DDisplay.SetFor3DPlay())
            {
                throw new FacadeException(ErrorId.FAILED_TO_CHANGE_2D_TO_3D, "No 3D display is connected.");
            }
        }

        private static bool Create(IEngineTimeline timeline, string file, long length, out PreviewCommand command, out PreviewHandler handler)
        {
            command = null;
            handler = null;
            if (length <= 0)
            {
                return false;
            }
            PreviewPlayer player = new PreviewPlayer(timeline, null != file, length);
            lock (s_Players)
            {
                s_Players.Add(player);
            }
            command = player.Command;
            handler = player.Handler;
            return true;
        }

        private static PreviewPlayer Find(PreviewCommand command)
        {
            lock (s_Players)
            {
                return s_Players.Find(p => ReferenceEquals(p.Command, command));
            }
        }

        private static PreviewPlayer[] Players()
        {
            lock (s_Players)
            {
                return s_Players.ToArray();
            }
        }

        private class PreviewPlayer
        {
            private const int TICK_MS = 100;

            public readonly PreviewCommand Command = new PreviewCommand();
            public readonly PreviewHandler Handler = new PreviewHandler();
            private readonly IEngineTimeline m_Timeline;
            private readonly bool m_IsMovie;
            private readonly SynchronizationContext m_Context = SynchronizationContext.Current;
            private readonly object m_Lock = new object();
            private long m_Length;
            private ulong m_Frames;
            // Position at m_Since, and speed (1 plays, 0 stands, negative plays backward).
            private double m_Frame;
            private double m_Speed;
            private long m_Since;
            private double m_HeldSpeed;
            private Timer m_Timer;

            public PreviewPlayer(IEngineTimeline timeline, bool isMovie, long length)
            {
                m_Timeline = timeline;
                m_IsMovie = isMovie;
                SetLength(length);
                Command.OnCommandChange += OnCommand;
            }

            public IPreviewEventArgs GetState()
            {
                lock (m_Lock)
                {
                    return Args(Position());
                }
            }

            public void Hold()
            {
                lock (m_Lock)
                {
                    m_HeldSpeed = m_Speed;
                    SetSpeed(0);
                }
            }

            public void Resume()
            {
                IPreviewEventArgs args;
                lock (m_Lock)
                {
                    if (null != m_Timeline)
                    {
                        SetLength(TimelineReader.GetLength(m_Timeline));
                    }
                    m_Frame = Math.Min(m_Frame, m_Frames);
                    SetSpeed(m_HeldSpeed);
                    args = Args(m_Frame);
                }
                Post(Handler.raise_OnPreviewPlay, args);
            }

            public void Close()
            {
                lock (m_Lock)
                {
                    SetSpeed(0);
                    if (null != m_Timer)
                    {
                        m_Timer.Dispose();
                        m_Timer = null;
                    }
                }
            }

            private void OnCommand(object param)
            {
                IPreviewEventArgs args = null;
                bool isStart = false;
                lock (m_Lock)
                {
                    switch (Command.Id)
                    {
                        case PreviewCommandID.Start:
                            m_Frame = Clamp(Command.Param1);
                            m_Speed = 0;
                            SetSpeed(1);
                            args = Args(m_Frame);
                            isStart = true;
                            break;
                        case PreviewCommandID.Play:
                            SetSpeed(1);
                            break;
                        case PreviewCommandID.Pause:
                            SetSpeed(0);
                            break;
                        case PreviewCommandID.Stop:
                            SetSpeed(0);
                            m_Frame = 0;
                            break;
                        case PreviewCommandID.Cue:
                            m_Frame = Clamp(Command.Param1);
                            m_Since = Stopwatch.GetTimestamp();
                            args = Args(m_Frame);
                            break;
                        case PreviewCommandID.StartFWDPlay:
                            SetSpeed(Command.Param1);
                            break;
                        case PreviewCommandID.End:
                            SetSpeed(0);
                            break;
                        default:
                            // Full-screen display is a matter of the native window, which the
                            // stand-in has not.
                            break;
                    }
                    if (0 != m_Speed && null == m_Timer)
                    {
                        m_Timer = new Timer(OnTick, null, TICK_MS, TICK_MS);
                    }
                }
                if (isStart)
                {
                    Post(Handler.raise_OnPreviewStart, args);
                }
                else if (null != args)
                {
                    Post(Handler.raise_OnPreviewPlay, args);
                }
            }

            private void OnTick(object state)
            {
                IPreviewEventArgs args;
                bool isEnd = false;
                lock (m_Lock)
                {
                    if (0 == m_Speed)
                    {
                        return;
                    }
                    double frame = Position();
                    if ((m_Speed > 0 && frame >= m_Frames) || (m_Speed < 0 && frame <= 0))
                    {
                        isEnd = true;
                        SetSpeed(0);
                        m_Frame = 0;
                    }
                    args = Args(frame);
                }
                Post(Handler.raise_OnPreviewPlay, args);
                if (isEnd)
                {
                    Post(Handler.raise_OnPreviewEnd, Args(0));
                }
            }

            private void SetLength(long length)
            {
                m_Length = length;
                m_Frames = GlobalVideoStandardMgr.MsToFrames(length);
            }

            // The following run under m_Lock.
            private void SetSpeed(double speed)
            {
                m_Frame = Position();
                m_Since = Stopwatch.GetTimestamp();
                m_Speed = speed;
            }

            private double Position()
            {
                double seconds = (double)(Stopwatch.GetTimestamp() - m_Since) / Stopwatch.Frequency;
                return Clamp(m_Frame + m_Speed * seconds * GlobalVideoStandardMgr.FramesPerSecond);
            }

            private double Clamp(double frame)
            {
                return Math.Max(0, Math.Min(frame, m_Frames));
            }

            private IPreviewEventArgs Args(double frame)
            {
                // A movie reports one frame more in all, as the movie decoder does.
                return new PreviewEventArgs((ulong)frame, m_Frames, m_IsMovie ? m_Frames + 1 : m_Frames, (ulong)m_Length, 0);
            }

            private void Post(Action<object, IPreviewEventArgs> raise, IPreviewEventArgs args)
            {
                if (null == m_Context)
                {
                    raise(this, args);
                }
                else
                {
                    m_Context.Post(delegate { raise(this, args); }, null);
                }
            }
        }
    }
}
