// DWM_TIMING_INFO (dwmapi.h, 1-byte packed), filled by APIs.DwmGetCompositionTimingInfo; the
// caller sets cbSize to the structure size first. Ratios are split into numerator/denominator.
using System.Runtime.InteropServices;

namespace PbCore
{
    /// <summary>
    /// Sequential with Pack = 1 lays the fields out in declaration order with no padding. Every
    /// field's order and width must therefore match the native structure, or every later field is
    /// read at the wrong offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DwmTimingInfo
    {
        public int cbSize;
        /// <summary>
        /// Each uint is a native 32-bit value and each ulong is a 64-bit count or
        /// QueryPerformanceCounter time. This pair is the refresh rate as a ratio, for example
        /// 60000/1001 for about 59.94 Hz.
        /// </summary>
        public uint rateRefreshNumerator, rateRefreshDenominator;
        public ulong qpcRefreshPeriod;
        public uint rateComposeNumerator, rateComposeDenominator;
        public ulong qpcVBlank, cRefresh;
        public uint cDXRefresh;
        public ulong qpcCompose, cFrame;
        public uint cDXPresent;
        public ulong cRefreshFrame, cFrameSubmitted;
        public uint cDXPresentSubmitted;
        public ulong cFrameConfirmed;
        public uint cDXPresentConfirmed;
        public ulong cRefreshConfirmed;
        public uint cDXRefreshConfirmed;
        public ulong cFramesLate;
        public uint cFramesOutstanding;
        public ulong cFrameDisplayed, qpcFrameDisplayed, cRefreshFrameDisplayed, cFrameComplete, qpcFrameComplete;
        public ulong cFramePending, qpcFramePending, cFramesDisplayed, cFramesComplete, cFramesPending;
        public ulong cFramesAvailable, cFramesDropped, cFramesMissed, cRefreshNextDisplayed, cRefreshNextPresented;
        public ulong cRefreshesDisplayed, cRefreshesPresented, cRefreshStarted, cPixelsReceived, cPixelsDrawn, cBuffersEmpty;
    }
}
