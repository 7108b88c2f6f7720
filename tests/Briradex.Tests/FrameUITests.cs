/*
 * Tests the main window's stage navigator and the Version.txt reader. Each test builds a
 * StateSeqenceManager, moves it with ToState and then asks it for neighbours (GetNext,
 * GetPrevious) and allowed flicks. The per-stage reachable, clickable and visible flags are read
 * from SequencedItemDictionary.Instance, a singleton shared by every test, which the manager
 * updates on each move. The stages run Project, Material, Template, BGM and on to Preview, with
 * Edit below Preview. The last test writes Version.txt beside the VersionInfo assembly and checks
 * what LoadVersionTxt accepts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sony.PELVOVAN.VMC.FrameUI;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// The stage sequence of the main window (order, flick directions, what the navigator shows
    /// and lets the user click) and the version read from Version.txt for the feedback page.
    /// </summary>
    public class FrameUITests
    {
        [Fact]
        public void StagesRunLeftToRightWithTheEditorBelowPreview()
        {
            // A fresh manager reports None until the first ToState call.
            StateSeqenceManager seq = new StateSeqenceManager();
            Assert.Equal(StateEnum.None, seq.Current);

            // ToState returns the stage that is now current. GetNext and GetPrevious only report a
            // neighbour and do not move: after these two calls the current stage is still
            // Material, which is why previous gives Project and not Material.
            Assert.Equal(StateEnum.Material, seq.ToState(StateEnum.Material));
            Assert.Equal(StateEnum.Template, seq.GetNext());
            Assert.Equal(StateEnum.Project, seq.GetPrevious());

            // Preview has no right neighbour, so only a downward flick has a target.
            seq.ToState(StateEnum.Preview);
            // Nothing lies right of Preview, so "next" goes down to the editor.
            Assert.Equal(StateEnum.Edit, seq.GetNext());
            Assert.True(seq.CanFlickDirection(FlickDirection.Down));
            Assert.False(seq.CanFlickDirection(FlickDirection.Right));

            seq.ToState(StateEnum.Edit);
            // From Edit the way back is up to Preview. GetNext returns Edit itself, which is how
            // "no next stage" shows up instead of None or an exception.
            Assert.Equal(StateEnum.Preview, seq.GetPrevious());
            Assert.True(seq.CanFlickDirection(FlickDirection.Up));
            Assert.Equal(StateEnum.Edit, seq.GetNext());
            // The static StateManager.CurrentState follows the manager's ToState, so the move to
            // Edit is visible there too.
            Assert.Equal(StateEnum.Edit, StateManager.CurrentState);
        }

        [Fact]
        public void TheEndsOfTheSequenceAreNotReachable()
        {
            StateSeqenceManager seq = new StateSeqenceManager();
            seq.ToState(StateEnum.Project);

            // Project is the first stage, so GetPrevious returns Project itself. The left item is
            // a placeholder whose state is None, not a null reference.
            Assert.Equal(StateEnum.Project, seq.GetPrevious());
            Assert.False(seq.CanFlickDirection(FlickDirection.Left));
            Assert.Equal(StateEnum.None, seq.SeqItem.LeftItem.State);
        }

        [Fact]
        public void AStageMadeUnreachableIsSkippedByFlicks()
        {
            StateSeqenceManager seq = new StateSeqenceManager();
            seq.ToState(StateEnum.Template);
            // This changes the shared singleton item. With BGM unreachable, GetNext from Template
            // falls back to Template and a right flick is refused.
            SequencedItemDictionary.Instance[StateEnum.BGM].IsReachable = false;

            Assert.Equal(StateEnum.Template, seq.GetNext());
            Assert.False(seq.CanFlickDirection(FlickDirection.Right));
        }

        [Fact]
        public void EarlierStagesAndTheNextOneAreClickable()
        {
            StateSeqenceManager seq = new StateSeqenceManager();
            seq.ToState(StateEnum.Template);

            Dictionary<StateEnum, bool> clickable = new Dictionary<StateEnum, bool>();
            // After ToState(Template), the flags show that earlier stages and the next one (BGM)
            // can be clicked, while the current stage and the stages beyond the next cannot.
            foreach (SequencedItem item in SequencedItemDictionary.Instance.Values)
            {
                clickable[item.State] = item.IsClickable;
            }
            Assert.True(clickable[StateEnum.Project]);
            Assert.True(clickable[StateEnum.Material]);
            Assert.False(clickable[StateEnum.Template]);
            Assert.True(clickable[StateEnum.BGM]);
            Assert.False(clickable[StateEnum.Preview]);
            Assert.False(clickable[StateEnum.Edit]);

            // IsAllClickable overrides that rule: even after going back to Material, Preview stays
            // clickable.
            seq.IsAllClickable = true;
            seq.ToState(StateEnum.Material);
            Assert.True(SequencedItemDictionary.Instance[StateEnum.Preview].IsClickable);
        }

        [Fact]
        public void OnlyTheProjectListShowsAtBeginAndItHidesElsewhere()
        {
            StateSeqenceManager seq = new StateSeqenceManager();
            seq.ToState(StateEnum.Begin);
            Assert.True(SequencedItemDictionary.Instance[StateEnum.Project].IsVisible);
            Assert.False(SequencedItemDictionary.Instance[StateEnum.Material].IsVisible);

            seq.ToState(StateEnum.Material);
            Assert.False(SequencedItemDictionary.Instance[StateEnum.Project].IsVisible);
            Assert.True(SequencedItemDictionary.Instance[StateEnum.Preview].IsVisible);
        }

        [Fact]
        public void AStateChangeIsReportedOnceWithTheOldAndNewState()
        {
            StateSeqenceManager seq = new StateSeqenceManager();
            List<string> changes = new List<string>();
            // The handler gets the old and the new state, recorded here as "old>new".
            seq.StateChangedHandler += (oldValue, newValue) => changes.Add(oldValue + ">" + newValue);

            seq.ToState(StateEnum.Material);
            // Moving to the current stage raises nothing. ToState(Mediaplayer) raises nothing and
            // leaves Current at Material, so only "None>Material" is recorded.
            seq.ToState(StateEnum.Material);
            seq.ToState(StateEnum.Mediaplayer);

            Assert.Equal(new[] { "None>Material" }, changes);
            Assert.Equal(StateEnum.Material, seq.Current);
        }

        [Fact]
        public void VersionTxtGivesItsFirstLineWhenItIsAVersion()
        {
            // The file sits in the folder of the assembly that holds VersionInfo, which is where
            // LoadVersionTxt reads it.
            string path = Path.GetDirectoryName(typeof(VersionInfo).Assembly.Location) + "\\" + "Version.txt";
            try
            {
                File.WriteAllText(path, " 1.2.3.4\t\nsecond line\n");
                Assert.Equal("1.2.3.4", VersionInfo.LoadVersionTxt());

                File.WriteAllText(path, "1.2.3\n");
                Assert.Null(VersionInfo.LoadVersionTxt());

                File.Delete(path);
                Assert.Null(VersionInfo.LoadVersionTxt());
            }
            finally
            {
                // This delete runs even when an assert fails. File.Delete does not throw when the
                // file is already gone.
                File.Delete(path);
            }
        }
    }
}
