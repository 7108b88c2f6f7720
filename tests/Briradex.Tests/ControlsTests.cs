// Tests of the control helpers that hold logic and load no WPF type.
using System;
using System.IO;
using PbCore;
using Xunit;

namespace Briradex.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void DurationTagIsReadAsMilliseconds()
        {
            // "01:02:03" is 1 h 2 min 3 s, that is 3600000 + 120000 + 3000 = 3723000 ms.
            Assert.Equal(3723000L, TimeStringConverter.HHMMSSToMsec("01:02:03"));
        }

        /// <summary>
        /// Shorter texts count from the right: "3:05" is 3 min 5 s = 185000 ms, a bare "42" is
        /// seconds, and fractions are kept (1.5 s = 1500 ms). Empty, non-numeric or four-part texts
        /// give 0 rather than throwing.
        /// </summary>
        [Theory]
        [InlineData("3:05", 185000L)]
        [InlineData("42", 42000L)]
        [InlineData("00:00:01.5", 1500L)]
        [InlineData("", 0L)]
        [InlineData("ab:cd", 0L)]
        [InlineData("1:2:3:4", 0L)]
        public void ShortAndBadDurationTexts(string text, long expected)
        {
            Assert.Equal(expected, TimeStringConverter.HHMMSSToMsec(text));
        }

        [Fact]
        public void PlayTimeShowsMinutesBeyondAnHour()
        {
            // 3723999 ms is 62 min 3.999 s: minutes are not wrapped into hours, and the spare
            // milliseconds are dropped, not rounded up.
            Assert.Equal("62:03", TimeStringConverter.MsecToMMSS(3723999UL));
            Assert.Equal("00:00", TimeStringConverter.MsecToMMSS(0));
        }

        [Fact]
        public void ShortFileNameDropsTheFolder()
        {
            Assert.Equal("beach.jpg", ShortFileNameConverter.GetShortFileName(Path.Combine("Photos", "2012", "beach.jpg")));
        }

        [Fact]
        public void LongFileNameKeepsItsExtension()
        {
            string shortName = ShortFileNameConverter.GetShortFileName(Path.Combine("Videos", "a_very_long_holiday_video_name_from_camera.m2ts"));
            // A name over MAX_LENGTH is cut to exactly that length, keeping its start and ending
            // in "..." plus the dotted extension.
            Assert.Equal(ShortFileNameConverter.MAX_LENGTH, shortName.Length);
            Assert.StartsWith("a_very_long_holi", shortName);
            Assert.EndsWith("....m2ts", shortName);
        }

        [Fact]
        public void DialogTypeIsReadFromMarkupInAnyCase()
        {
            CommonUseDlgTypeConverter converter = new CommonUseDlgTypeConverter();
            Assert.Equal(CommonUseDlgType.MGTextPreview, converter.ConvertFrom(null, null, "mgtextpreview"));
            // The name is matched ignoring case, and a name that is not an enum member raises
            // FormatException.
            Assert.Throws<FormatException>(() => converter.ConvertFrom(null, null, "Preview"));
        }
    }
}
