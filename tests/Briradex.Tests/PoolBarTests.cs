using Briradex.PoolBar.State;
using Briradex.PoolBar.State.StateFilters;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// The filters of the PoolBar state changes (job 14: the old wizard makes the timeline only from
    /// a project with material, and nothing but quitting happens while a file is exported).
    /// </summary>
    public class PoolBarTests
    {
        [Fact]
        public void MakeTimelineNeedsProjectAndMaterial()
        {
            Assert.False(StateFilterManager.IsRefused(AppState.asMakeTimeline, false, true, 3));
            Assert.True(StateFilterManager.IsRefused(AppState.asMakeTimeline, false, true, 0));
            Assert.True(StateFilterManager.IsRefused(AppState.asMakeTimeline, false, false, 3));
        }

        [Fact]
        public void OnlyQuitWhileExporting()
        {
            Assert.False(StateFilterManager.IsRefused(AppState.asQuit, true, true, 3));
            Assert.True(StateFilterManager.IsRefused(AppState.asPreview, true, true, 3));
            Assert.True(StateFilterManager.IsRefused(AppState.asMaterial, true, false, 0));
        }

        [Fact]
        public void OtherChangesPassWithoutMaterial()
        {
            Assert.False(StateFilterManager.IsRefused(AppState.asMaterial, false, true, 0));
            Assert.False(StateFilterManager.IsRefused(AppState.asSelectTemplate, false, false, 0));
        }
    }
}
