// The window shown while the movie's timeline is made (PbProjectMgr.MakeTimeline). Right after it
// is made it tells whether the timeline can be made at all (IsMakeTimelineOK: a project with
// material); once shown it makes it and closes (IsColsed). Shown as the main window of the old
// PoolBar wizard, it then goes on to the preview, or back to the material when making failed.
using System;
using System.Windows;
using System.Windows.Threading;
using Briradex.PoolBar.State;
using PbCore;
using StateManager = Briradex.PoolBar.State.StateManager;

namespace Briradex.PoolBar.Dialog
{
    public class MakeTimelineProgress : Window
    {
        private bool m_IsMade = false;

        public MakeTimelineProgress()
        {
            ProjectLoadingProgress.SetBusyContent(this, "Making the movie...");
            IsMakeTimelineOK = null != PbProjectMgr.CurrentProject && 0 < PbMaterialMgr.GetMaterialNum();
            ContentRendered += OnContentRendered;
            Closed += delegate { IsColsed = true; };
        }

        public bool IsMakeTimelineOK { get; private set; }

        public bool IsColsed { get; private set; }

        private void OnContentRendered(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(MakeTimeline));
        }

        private void MakeTimeline()
        {
            if (m_IsMade)
            {
                return;
            }
            m_IsMade = true;
            IsMakeTimelineOK = PbProjectMgr.MakeTimeline();
            PbProjectMgr.IsMakeTimelineOK = IsMakeTimelineOK;
            // WPF makes the first window of the program its main window by itself, so the
            // wizard's use is told by its state (a project loaded at start comes before any).
            if (AppState.asMakeTimeline == StateManager.CurrentState && Application.Current.MainWindow == this)
            {
                // The next window of the wizard takes over and closes this one.
                StateManager.SetState(IsMakeTimelineOK ? AppState.asPreview : AppState.asMaterial, true);
            }
            else
            {
                Close();
            }
        }
    }
}
