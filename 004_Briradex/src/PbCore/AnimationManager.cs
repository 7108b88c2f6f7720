// The page-change animations of the flick box, shared by all moves: a slide to MoveTo (set MoveTo
// before each slide), a fade in and a fade out. IsShowAnimation switches animated page changes on
// and off.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace PbCore
{
    public class AnimationManager
    {
        private static readonly TimeSpan SLIDE_TIME = TimeSpan.FromMilliseconds(400);
        private static readonly TimeSpan FADE_TIME = TimeSpan.FromMilliseconds(200);

        private static AnimationManager s_instance;

        private readonly DoubleAnimation m_sliderAnimation;
        private readonly DoubleAnimation m_fadeInAnimation;
        private readonly DoubleAnimation m_fadeOutAnimation;

        private AnimationManager()
        {
            IsShowAnimation = true;
            m_sliderAnimation = new DoubleAnimation(0.0, new Duration(SLIDE_TIME));
            m_sliderAnimation.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut };
            m_fadeInAnimation = new DoubleAnimation(0.0, 1.0, new Duration(FADE_TIME));
            m_fadeOutAnimation = new DoubleAnimation(1.0, 0.0, new Duration(FADE_TIME));
        }

        /// <summary>
        /// Made on first use; the animations belong to the UI thread that first asks.
        /// </summary>
        public static AnimationManager Instance
        {
            get
            {
                if (null == s_instance)
                {
                    s_instance = new AnimationManager();
                }
                return s_instance;
            }
        }

        public bool IsShowAnimation { get; set; }

        /// <summary>
        /// Where the slide ends.
        /// </summary>
        public double MoveTo
        {
            get { return (double)m_sliderAnimation.To; }
            set { m_sliderAnimation.To = value; }
        }

        public AnimationTimeline SliderAnimation
        {
            get { return m_sliderAnimation; }
        }

        public AnimationTimeline FadeInAnimation
        {
            get { return m_fadeInAnimation; }
        }

        public AnimationTimeline FadeOutAnimation
        {
            get { return m_fadeOutAnimation; }
        }
    }
}
