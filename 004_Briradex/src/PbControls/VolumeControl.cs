// The program's one volume, shared by every volume slider and mute button pair (main window, full
// screen preview): moving any slider sets it and moves the others, a click on a mute button (or on
// its partner, which forwards the click) turns muting on or off everywhere, and moving a slider
// ends muting. The volume is the program's own level in the Windows mixer, so the preview and the
// background music follow it alike.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PbCore;

namespace PbControls
{
    public class VolumeControl
    {
        private static VolumeControl s_instance;

        private readonly List<Observer> m_observers = new List<Observer>();
        private double m_volume = -1;
        private bool m_isMuted;
        private bool m_isSyncing;

        private VolumeControl()
        {
            uint level;
            if (0 == APIs.waveOutGetVolume(IntPtr.Zero, out level))
            {
                m_volume = VolumeLevel.FromWaveOutVolume(level);
            }
        }

        public static VolumeControl Instance
        {
            get
            {
                if (null == s_instance)
                {
                    s_instance = new VolumeControl();
                }
                return s_instance;
            }
        }

        public bool IsMuted
        {
            get { return m_isMuted; }
            set
            {
                m_isMuted = value;
                Sync();
                Apply();
            }
        }

        /// <summary>
        /// muteButton is shown while the sound is on (a click mutes), unmuteButton while muted.
        /// </summary>
        public void RegisteVolumeObserver(VolumeButton muteButton, Slider slider, VolumeButton unmuteButton)
        {
            if (null == muteButton || null == slider || null == unmuteButton || null != Find(muteButton, slider, unmuteButton))
            {
                return;
            }
            if (m_volume < 0)
            {
                m_volume = VolumeLevel.FromSliderValue(slider.Value, slider.Minimum, slider.Maximum);
            }
            m_observers.Add(new Observer(muteButton, slider, unmuteButton));
            slider.ValueChanged += OnSliderValueChanged;
            muteButton.Click += OnMuteButtonClick;
            Sync();
        }

        public void UnRegisteVolumeObserver(VolumeButton muteButton, Slider slider, VolumeButton unmuteButton)
        {
            Observer observer = Find(muteButton, slider, unmuteButton);
            if (null != observer)
            {
                m_observers.Remove(observer);
                slider.ValueChanged -= OnSliderValueChanged;
                muteButton.Click -= OnMuteButtonClick;
            }
        }

        private Observer Find(VolumeButton muteButton, Slider slider, VolumeButton unmuteButton)
        {
            return m_observers.Find(o => o.MuteButton == muteButton && o.Slider == slider && o.UnmuteButton == unmuteButton);
        }

        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            if (m_isSyncing || null == slider)
            {
                return;
            }
            m_volume = VolumeLevel.FromSliderValue(slider.Value, slider.Minimum, slider.Maximum);
            m_isMuted = false;
            Sync();
            Apply();
        }

        private void OnMuteButtonClick(object sender, RoutedEventArgs e)
        {
            IsMuted = !m_isMuted;
        }

        private void Sync()
        {
            m_isSyncing = true;
            try
            {
                foreach (Observer observer in m_observers)
                {
                    double value = VolumeLevel.ToSliderValue(Math.Max(0, m_volume), observer.Slider.Minimum, observer.Slider.Maximum);
                    if (observer.Slider.Value != value)
                    {
                        observer.Slider.Value = value;
                    }
                    observer.MuteButton.Visibility = m_isMuted ? Visibility.Hidden : Visibility.Visible;
                    observer.UnmuteButton.Visibility = m_isMuted ? Visibility.Visible : Visibility.Hidden;
                }
            }
            finally
            {
                m_isSyncing = false;
            }
        }

        private void Apply()
        {
            APIs.waveOutSetVolume(IntPtr.Zero, VolumeLevel.ToWaveOutVolume(Math.Max(0, m_volume), m_isMuted));
        }

        private sealed class Observer
        {
            public readonly VolumeButton MuteButton;
            public readonly Slider Slider;
            public readonly VolumeButton UnmuteButton;

            public Observer(VolumeButton muteButton, Slider slider, VolumeButton unmuteButton)
            {
                MuteButton = muteButton;
                Slider = slider;
                UnmuteButton = unmuteButton;
            }
        }
    }

    /// <summary>
    /// The shared volume (0 to 1) in the units of a slider and of the Windows mixer (waveOut: a
    /// 16-bit level per channel, left in the low word, right in the high word).
    /// </summary>
    public static class VolumeLevel
    {
        public static double FromSliderValue(double value, double minimum, double maximum)
        {
            if (maximum <= minimum)
            {
                return 0;
            }
            return Math.Min(1, Math.Max(0, (value - minimum) / (maximum - minimum)));
        }

        public static double ToSliderValue(double volume, double minimum, double maximum)
        {
            return minimum + volume * (maximum - minimum);
        }

        public static uint ToWaveOutVolume(double volume, bool isMuted)
        {
            uint channel = isMuted ? 0 : (uint)Math.Round(Math.Min(1, Math.Max(0, volume)) * 0xFFFF);
            return (channel << 16) | channel;
        }

        /// <summary>
        /// The louder of the two channels.
        /// </summary>
        public static double FromWaveOutVolume(uint level)
        {
            return Math.Max(level & 0xFFFF, level >> 16) / (double)0xFFFF;
        }
    }
}
