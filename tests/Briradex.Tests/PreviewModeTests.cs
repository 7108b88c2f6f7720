/*
 * Drives PbProjectMgr's static preview settings: the quality with its Changing and Changed
 * callbacks, the preview size option, and the 2D/3D switch against Stereo3DDisplay from
 * Briradex.Stubs. The settings and the display connection are static, so each test removes its
 * handlers and restores them in finally.
 */
using System.Collections.Generic;
using Briradex.Stubs;
using PbCore;
using Poolbar.EngineFacade;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// The preview's quality and size (job 19) and its 2D/3D switch (job 18), as the menus and the
    /// full-screen window call them.
    /// </summary>
    public class PreviewModeTests
    {
        [Fact]
        public void QualityChangeLetsPlayersGoBeforeItAndBindAgainAfterAndSizeIsTold()
        {
            TimelinePreviewQuality before = PbProjectMgr.GetTimelinePreviewQuality();
            List<string> seen = new List<string>();
            // The Changing handler reads the quality at the time it is called, which proves the
            // old value is still in place when it fires.
            TimelinePreviewQualityChangedEventHandler changing = e => seen.Add("changing at " + PbProjectMgr.GetTimelinePreviewQuality());
            TimelinePreviewQualityChangedEventHandler changed = e => seen.Add("changed to " + e.Quality);
            PreviewSizeOptionChangedEventHandler sized = e => seen.Add("size " + e.CurrentPreviewSizeOption);
            PbProjectMgr.RegisteTimelinePreviewQualityChanging(changing);
            PbProjectMgr.RegisteTimelinePreviewQualityChanged(changed);
            PbProjectMgr.RegisteMoviePreviewSizeOptionChanged(sized);
            try
            {
                // The second argument decides whether Changing fires. With false only "changed to
                // Low" is seen. With true "changing at Low" comes before "changed to High", and
                // the size change then reports ActualPixelsSize.
                PbProjectMgr.ChangeQuality(TimelinePreviewQuality.Low, false);
                PbProjectMgr.ChangeQuality(TimelinePreviewQuality.High, true);
                PbProjectMgr.SetPreviewSize(PreviewSizeOption.ActualPixelsSize);

                Assert.Equal(new[] { "changed to Low", "changing at Low", "changed to High", "size ActualPixelsSize" }, seen);
                Assert.Equal(TimelinePreviewQuality.High, PbProjectMgr.GetTimelinePreviewQuality());
                Assert.Equal(PreviewSizeOption.ActualPixelsSize, PbProjectMgr.GetPreviewSize());
            }
            finally
            {
                // The handlers are removed first, so the restoring calls below do not add to seen.
                // The quality goes back without a Changing call, and the size goes back to
                // FitWindowSize.
                PbProjectMgr.UnRegisteTimelinePreviewQualityChanging(changing);
                PbProjectMgr.UnRegisteTimelinePreviewQualityChanged(changed);
                PbProjectMgr.UnRegisteMoviePreviewSizeOptionChanged(sized);
                PbProjectMgr.ChangeQuality(before, false);
                PbProjectMgr.SetPreviewSize(PreviewSizeOption.FitWindowSize);
            }
        }

        [Fact]
        public void SwitchTo3DFailsWithoutA3DDisplayAndWorksWithOne()
        {
            try
            {
                // With no 3D display, switching to 3D throws FacadeException with
                // FAILED_TO_CHANGE_2D_TO_3D, and IsCurrent3DPlay stays false.
                Stereo3DDisplay.Disconnect();
                FacadeException error = Assert.Throws<FacadeException>(() => PbProjectMgr.ChangePreview2D3DMode(true, System.IntPtr.Zero));
                Assert.Equal((int)ErrorId.FAILED_TO_CHANGE_2D_TO_3D, error.ErrorID);
                Assert.False(PbProjectMgr.IsCurrent3DPlay);

                // Once a SeeFront device is connected, the device counts as ready. Switching on
                // and off then toggles both the manager's flag and the display's IsSetFor3DPlay.
                Stereo3DDisplay.Connect(S3DDeviceType.SeeFront);
                Assert.True(PbProjectMgr.Is3DDeviceReadyForUse);
                PbProjectMgr.ChangePreview2D3DMode(true, System.IntPtr.Zero);
                Assert.True(PbProjectMgr.IsCurrent3DPlay);
                Assert.True(Stereo3DDisplay.IsSetFor3DPlay);

                PbProjectMgr.ChangePreview2D3DMode(false, System.IntPtr.Zero);
                Assert.False(PbProjectMgr.IsCurrent3DPlay);
                Assert.False(Stereo3DDisplay.IsSetFor3DPlay);
            }
            finally
            {
                Stereo3DDisplay.Disconnect();
                // The flag is cleared directly because the switch back above is skipped if an
                // assert fails first.
                PbProjectMgr.IsCurrent3DPlay = false;
            }
        }
    }
}
