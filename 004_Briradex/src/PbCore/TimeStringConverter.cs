// Converts between time texts and milliseconds: "HH:MM:SS" (also "MM:SS" or plain seconds, with an
// optional fraction) to milliseconds, and milliseconds to "MM:SS" (minutes may exceed 59).
using System;
using System.Globalization;

namespace PbCore
{
    public static class TimeStringConverter
    {
        private const long MSEC_PER_SECOND = 1000;

        /// <summary>
        /// Returns 0 for an empty or unreadable text.
        /// </summary>
        public static long HHMMSSToMsec(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            string[] parts = text.Trim().Split(':');
            if (parts.Length > 3)
            {
                return 0;
            }
            double seconds = 0;
            foreach (string part in parts)
            {
                double value;
                if (!double.TryParse(part, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
                {
                    return 0;
                }
                seconds = seconds * 60 + value;
            }
            return (long)Math.Round(seconds * MSEC_PER_SECOND);
        }

        public static string MsecToMMSS(ulong msec)
        {
            ulong totalSeconds = msec / (ulong)MSEC_PER_SECOND;
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", totalSeconds / 60, totalSeconds % 60);
        }
    }
}
