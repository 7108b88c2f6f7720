using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Poolbar.DataSource.PreviewData;
using Sony.PELVOVAN.VMC.FrameUI;

namespace PbCore
{
    /// <summary>
    /// Plays music for the music stage, with fade in and out when given fade points. Positions
    /// are counted in milliseconds (one "frame" a millisecond). OnMusicStartPlay tells the length
    /// once the file is open, OnMusicPlay the position while it plays. Volume is 0 to 1.
    /// </summary>
    public class BgmPlayer
    {
        public delegate void MusicPlayProgress(IPreviewEventArgs param);

        private static readonly TimeSpan TICK = TimeSpan.FromMilliseconds(200);

        private readonly MediaPlayer m_Player = new MediaPlayer();
        private readonly DispatcherTimer m_Timer;
        private FadePlayData m_Fade;
        private double m_Volume = 0.5;

        public BgmPlayer(Border host)
        {
            m_Timer = new DispatcherTimer(TICK, DispatcherPriority.Background, OnTick, host.Dispatcher);
            m_Timer.Stop();
            m_Player.MediaOpened += OnMediaOpened;
            m_Player.MediaEnded += OnMediaEnded;
        }

        public MusicPlayProgress OnMusicPlay { get; set; }
        public MusicPlayProgress OnMusicStartPlay { get; set; }

        public double CurrentVolume
        {
            get { return m_Volume; }
            set
            {
                m_Volume = Math.Max(0, Math.Min(1, value));
                ApplyVolume(PositionMsec());
            }
        }

        public void Play(string filePath)
        {
            Play(filePath, null);
        }

        /// <summary>
        /// Plays the file; with fade points, from the fade in to the end of the fade out.
        /// </summary>
        public void Play(string filePath, FadePlayData fade)
        {
            Stop();
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return;
            }
            m_Fade = fade;
            m_Player.Open(new Uri(Path.GetFullPath(filePath)));
            ApplyVolume(null == fade ? 0 : fade.BeginFadeInPoint);
            m_Player.Play();
            m_Timer.Start();
        }

        /// <summary>
        /// Goes on after Pause.
        /// </summary>
        public void MusicPlay()
        {
            if (null != m_Player.Source)
            {
                m_Player.Play();
                m_Timer.Start();
            }
        }

        public void Pause()
        {
            m_Player.Pause();
            m_Timer.Stop();
        }

        public void Stop()
        {
            m_Timer.Stop();
            m_Player.Stop();
            m_Player.Close();
            m_Fade = null;
        }

        public void Seek(ulong position)
        {
            m_Player.Position = TimeSpan.FromMilliseconds(position);
        }

        private void OnMediaOpened(object sender, EventArgs e)
        {
            if (null != m_Fade && 0 < m_Fade.BeginFadeInPoint)
            {
                m_Player.Position = TimeSpan.FromMilliseconds(m_Fade.BeginFadeInPoint);
            }
            if (null != OnMusicStartPlay)
            {
                OnMusicStartPlay(Progress(PositionMsec(), LengthMsec()));
            }
        }

        /// <summary>
        /// At the end the file stays open at its start, so MusicPlay plays it again.
        /// </summary>
        private void OnMediaEnded(object sender, EventArgs e)
        {
            m_Timer.Stop();
            m_Player.Stop();
        }

        private void OnTick(object sender, EventArgs e)
        {
            long position = PositionMsec();
            if (null != m_Fade && m_Fade.EndFadeOutPoint > m_Fade.BeginFadeInPoint && position >= m_Fade.EndFadeOutPoint)
            {
                Stop();
                return;
            }
            ApplyVolume(position);
            if (null != OnMusicPlay && 0 < LengthMsec())
            {
                OnMusicPlay(Progress(position, LengthMsec()));
            }
        }

        /// <summary>
        /// The volume, lowered in the fade in and the fade out.
        /// </summary>
        private void ApplyVolume(long position)
        {
            double factor = 1;
            if (null != m_Fade)
            {
                if (position < m_Fade.EndFadeInPoint && m_Fade.EndFadeInPoint > m_Fade.BeginFadeInPoint)
                {
                    factor = (double)(position - m_Fade.BeginFadeInPoint) / (m_Fade.EndFadeInPoint - m_Fade.BeginFadeInPoint);
                }
                else if (position > m_Fade.BeginFadeOutPoint && m_Fade.EndFadeOutPoint > m_Fade.BeginFadeOutPoint)
                {
                    factor = (double)(m_Fade.EndFadeOutPoint - position) / (m_Fade.EndFadeOutPoint - m_Fade.BeginFadeOutPoint);
                }
            }
            m_Player.Volume = m_Volume * Math.Max(0, Math.Min(1, factor));
        }

        private long PositionMsec()
        {
            return (long)m_Player.Position.TotalMilliseconds;
        }

        private static IPreviewEventArgs Progress(long position, long length)
        {
            return new PreviewEventArgs((ulong)position, (ulong)position, (ulong)length, (ulong)length, 0);
        }

        private long LengthMsec()
        {
            return m_Player.NaturalDuration.HasTimeSpan ? (long)m_Player.NaturalDuration.TimeSpan.TotalMilliseconds : 0;
        }
    }
}
