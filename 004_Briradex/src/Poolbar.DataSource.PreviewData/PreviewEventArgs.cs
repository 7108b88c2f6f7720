/*
 * Carries one preview event's frame positions, lengths and error code, all set once in the
 * constructor. Because the setters are private, handlers can only read these values.
 */
using System;

namespace Poolbar.DataSource.PreviewData
{
    public class PreviewEventArgs : EventArgs, IPreviewEventArgs
    {
        /// <summary>
        /// Mind the argument order: previewFrames comes before totalFrames, and errorCode comes
        /// last.
        /// </summary>
        public PreviewEventArgs(ulong currentFrameIndex, ulong previewFrames, ulong totalFrames, ulong totalTimelength, int errorCode)
        {
            CurrentFrameIndex = currentFrameIndex;
            PreviewFrames = previewFrames;
            TotalFrames = totalFrames;
            TotalTimelength = totalTimelength;
            ErrorCode = errorCode;
        }

        public ulong CurrentFrameIndex { get; private set; }
        public int ErrorCode { get; private set; }
        public ulong PreviewFrames { get; private set; }
        public ulong TotalFrames { get; private set; }
        public ulong TotalTimelength { get; private set; }
    }
}
