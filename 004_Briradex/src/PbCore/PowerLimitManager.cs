/*
 * Keeps one shared manager with a list of players, each held once, and turns the system's suspend
 * or lock reports into stop calls and its resume or unlock reports into play calls. Register and
 * UnRegister change the list, while the system handlers only queue StopPlayers or ResumePlayers on
 * the captured dispatcher.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Threading;

namespace PbCore
{
    /// <summary>
    /// Stops the registered players that have a play window when the computer suspends or the
    /// session locks, and lets those that want it play again on resume or unlock. The system
    /// reports on its own thread; the players are called on the thread that made the manager.
    /// </summary>
    public class PowerLimitManager
    {
        private static PowerLimitManager m_Instance;
        private readonly List<IPowerLimit> m_Players = new List<IPowerLimit>();
        private readonly Dispatcher m_Dispatcher;

        private PowerLimitManager()
        {
            // CurrentDispatcher belongs to the calling thread, so the thread of the first
            // CreateInstance call is the one that later runs StopPlayers and ResumePlayers.
            m_Dispatcher = Dispatcher.CurrentDispatcher;
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            SystemEvents.SessionSwitch += OnSessionSwitch;
        }

        public static PowerLimitManager CreateInstance()
        {
            if (null == m_Instance)
            {
                m_Instance = new PowerLimitManager();
            }
            return m_Instance;
        }

        public void Register(IPowerLimit player)
        {
            // The Contains check keeps a player from being stopped or played twice when it
            // registers again.
            if (!m_Players.Contains(player))
            {
                m_Players.Add(player);
            }
        }

        public void UnRegister(IPowerLimit player)
        {
            m_Players.Remove(player);
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (PowerModes.Suspend == e.Mode)
            {
                // BeginInvoke queues the call and returns at once, so the system's thread never
                // waits on the players.
                m_Dispatcher.BeginInvoke(new System.Action(StopPlayers));
            }
            else if (PowerModes.Resume == e.Mode)
            {
                m_Dispatcher.BeginInvoke(new System.Action(ResumePlayers));
            }
        }

        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (SessionSwitchReason.SessionLock == e.Reason)
            {
                m_Dispatcher.BeginInvoke(new System.Action(StopPlayers));
            }
            else if (SessionSwitchReason.SessionUnlock == e.Reason)
            {
                m_Dispatcher.BeginInvoke(new System.Action(ResumePlayers));
            }
        }

        private void StopPlayers()
        {
            // Looping over a copy lets a player register or unregister inside Stop, since changing
            // a List during foreach throws InvalidOperationException.
            foreach (IPowerLimit player in m_Players.ToArray())
            {
                if (player.HasPlayWindow)
                {
                    player.Stop();
                }
            }
        }

        private void ResumePlayers()
        {
            foreach (IPowerLimit player in m_Players.ToArray())
            {
                // Resume checks IsNeedResume, not HasPlayWindow, so a stopped player plays again
                // only if it says it wants to.
                if (player.IsNeedResume)
                {
                    player.Play();
                }
            }
        }
    }
}
