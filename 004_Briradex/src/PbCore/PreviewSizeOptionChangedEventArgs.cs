/*
 * Carries the preview size option now in effect to handlers; the constructor sets it once and
 * nothing changes it later.
 */
using System;

namespace PbCore
{
    public class PreviewSizeOptionChangedEventArgs : EventArgs
    {
        public PreviewSizeOptionChangedEventArgs(PreviewSizeOption option)
        {
            CurrentPreviewSizeOption = option;
        }

        public PreviewSizeOption CurrentPreviewSizeOption { get; private set; }
    }
}
