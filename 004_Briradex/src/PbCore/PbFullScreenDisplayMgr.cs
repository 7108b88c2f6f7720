using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PbCore
{
    /// <summary>
    /// Shows the play controls of the full-screen preview while the mouse moves over the window
    /// and hides them once it has rested MOUSE_INTERVAL_TIME ms; ShowPlayArea comes only when they
    /// were hidden (the window's show animation starts from nothing). Stop keeps them shown (the
    /// pointer is over them or a menu), Start lets them hide again. SeefrontFaceDetectDelegate
    /// carries the face tracker's reports (is the viewer's face where the 3D panel can follow it).
    /// </summary>
    public class PbFullScreenDisplayMgr
    {
        private const int MOUSE_INTERVAL_TIME = 1500;

        public delegate void SeefrontFaceDetectHandler(object sender, bool isFaceValid);
        public static SeefrontFaceDetectHandler SeefrontFaceDetectDelegate;

        private readonly Window m_Window;
        private readonly DispatcherTimer m_HideTimer;
        private bool m_IsStarted = true;
        private bool m_IsShown = true;
        private Point m_LastPosition = new Point(double.NaN, double.NaN);

        public event RoutedEventHandler ShowPlayArea;
        public event RoutedEventHandler HidePlayArea;

        public PbFullScreenDisplayMgr(Window window)
        {
            m_Window = window;
            m_HideTimer = new DispatcherTimer(DispatcherPriority.Normal, window.Dispatcher);
            m_HideTimer.Interval = TimeSpan.FromMilliseconds(MOUSE_INTERVAL_TIME);
            m_HideTimer.Tick += OnHideTimerTick;
            m_Window.MouseMove += OnMouseMove;
            m_HideTimer.Start();
        }

        public void Start()
        {
            m_IsStarted = true;
            m_HideTimer.Stop();
            m_HideTimer.Start();
        }

        public void Stop()
        {
            m_IsStarted = false;
            m_HideTimer.Stop();
        }

        public void ShowPlayControlArea()
        {
            if (!m_IsShown)
            {
                m_IsShown = true;
                Raise(ShowPlayArea);
            }
            if (m_IsStarted)
            {
                m_HideTimer.Stop();
                m_HideTimer.Start();
            }
        }

        public void ReleaseResource()
        {
            m_HideTimer.Stop();
            m_HideTimer.Tick -= OnHideTimerTick;
            m_Window.MouseMove -= OnMouseMove;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // WPF also sends MouseMove when the layout under a resting pointer changes (the
            // controls sliding in); only a real move counts.
            Point position = e.GetPosition(m_Window);
            if (position == m_LastPosition)
            {
                return;
            }
            m_LastPosition = position;
            ShowPlayControlArea();
        }

        private void OnHideTimerTick(object sender, EventArgs e)
        {
            m_HideTimer.Stop();
            m_IsShown = false;
            Raise(HidePlayArea);
        }

        private void Raise(RoutedEventHandler handler)
        {
            if (null != handler)
            {
                handler(this, new RoutedEventArgs());
            }
        }
    }
}
