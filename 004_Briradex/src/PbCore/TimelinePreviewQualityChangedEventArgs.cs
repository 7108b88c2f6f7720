using System;

namespace PbCore
{
    public class TimelinePreviewQualityChangedEventArgs : EventArgs
    {
        public TimelinePreviewQualityChangedEventArgs(TimelinePreviewQuality quality, bool isRaiseChangingEvent)
        {
            Quality = quality;
            IsRaiseChangingEvent = isRaiseChangingEvent;
        }

        /// <summary>
        /// Whether the changing event was raised before this change (players were released then
        /// and bind again on the changed event).
        /// </summary>
        public bool IsRaiseChangingEvent { get; private set; }
        public TimelinePreviewQuality Quality { get; private set; }
    }
}
