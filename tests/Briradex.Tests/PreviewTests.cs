/*
 * Tests internal preview controls that are made through reflection, and MessagerManager's
 * dispatch. FastwardRate steps through a fixed cycle of rates via NextRate and keeps its
 * direction. The click-effect converter maps text to ButtonClickEffect. MessagerManager delivers
 * each message only to registered IMessager objects whose Messagers list names that message type,
 * calling the matching interface method.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using PbAreas;
using PbCore;
using PreviewControls;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// The light box's fast-forward rates (PreviewControls.FastwardRate, internal: made through
    /// reflection), the play-button click-effect converter, and MessagerManager's dispatch.
    /// </summary>
    public class PreviewTests
    {
        /// <summary>
        /// GetType with true throws if the name is not in the assembly that holds IFastwardRate.
        /// Activator then picks a public constructor that matches the given arguments.
        /// </summary>
        private static object CreateInternal(string typeName, params object[] args)
        {
            Type type = typeof(IFastwardRate).Assembly.GetType(typeName, true);
            return Activator.CreateInstance(type, args);
        }

        [Fact]
        public void FastwardRateCyclesTwoFourTenAndKeepsDirection()
        {
            // Each NextRate step yields the next rate in the cycle 2, 4, 10 and back to 2,
            // carrying Direction over. Starting at 2 with direction -1, four steps give 4, 10, 2,
            // 4, each still at -1.
            IFastwardRate rate = (IFastwardRate)CreateInternal("PreviewControls.FastwardRate", 2);
            rate.Direction = -1;

            List<int> rates = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                rate = rate.NextRate;
                rates.Add(rate.Rate);
                Assert.Equal(-1, rate.Direction);
            }

            Assert.Equal(new[] { 4, 10, 2, 4 }, rates);
        }

        [Fact]
        public void FastwardRateStartsAtItsOwnRate()
        {
            // A rate built with 10 reports 10 first, and its next rate wraps to 2.
            IFastwardRate rate = (IFastwardRate)CreateInternal("PreviewControls.FastwardRate", 10);

            Assert.Equal(10, rate.Rate);
            Assert.Equal(2, rate.NextRate.Rate);
        }

        [Fact]
        public void ClickEffectConverterMatchesWaitCursorInAnyCase()
        {
            // ConvertFrom is called with no context and no culture. "WAITCURSOR" matches
            // regardless of case, while the partial "wait" and an empty string fall back to None
            // rather than throwing.
            TypeConverter converter = (TypeConverter)CreateInternal("PreviewControls.ButtonClickEffectTypeConverter");

            Assert.Equal(ButtonClickEffect.WaitCursor, converter.ConvertFrom(null, null, "WAITCURSOR"));
            Assert.Equal(ButtonClickEffect.None, converter.ConvertFrom(null, null, "wait"));
            Assert.Equal(ButtonClickEffect.None, converter.ConvertFrom(null, null, string.Empty));
        }

        /// <summary>
        /// Tray lists the message types it wants in Messagers and records the arguments of every
        /// expand and select call, so the test can count deliveries.
        /// </summary>
        private class Tray : IMessager, IMaterialExpandChangedMessager, IMaterialSelectChangeMessager
        {
            private readonly Collection<MessagerType> m_types;
            public readonly List<MessageEventArgs> Expanded = new List<MessageEventArgs>();
            public readonly List<MessageEventArgs> Selected = new List<MessageEventArgs>();

            public Tray(params MessagerType[] types)
            {
                m_types = new Collection<MessagerType>(types);
            }

            public Collection<MessagerType> Messagers
            {
                get { return m_types; }
            }

            public void OnMaterialExpandChanged(object sender, MessageEventArgs e)
            {
                Expanded.Add(e);
            }

            public void OnMaterialChanged(object sender, MessageEventArgs e)
            {
                Selected.Add(e);
            }
        }

        [Fact]
        public void MessagerManagerSendsToRegisteredTraysUntilUnregistered()
        {
            // The names the trays use (MaterialExpandChange, MaterialChange) reach the same messages.
            Tray tray = new Tray(MessagerType.MaterialExpandChange, MessagerType.MaterialChange);
            // expandOnly asks for expand messages only, so it gets the Delete message but never
            // the select message.
            Tray expandOnly = new Tray(MessagerType.MaterialExpandChanged);
            MessagerManager.RegisteMessager(tray);
            MessagerManager.RegisteMessager(expandOnly);
            try
            {
                MessagerManager.MaterialExpandChanged(this, MaterialExpandChangedType.Delete);
                MessagerManager.MaterialSelectChange(this, default(MaterialSelectedType));
            }
            finally
            {
                MessagerManager.UnRegisteMessager(tray);
                MessagerManager.UnRegisteMessager(expandOnly);
            }
            // This message is sent after both trays are unregistered and reaches neither of them,
            // which is why each list below holds exactly one entry.
            MessagerManager.MaterialExpandChanged(this, MaterialExpandChangedType.Init);

            // The expand message arrives as MaterialExpandChangedEventArgs and carries the type
            // that was passed in, here Delete.
            MaterialExpandChangedEventArgs expanded = Assert.IsType<MaterialExpandChangedEventArgs>(Assert.Single(tray.Expanded));
            Assert.Equal(MaterialExpandChangedType.Delete, expanded.MaterialExpandChangedType);
            Assert.IsType<MaterialSelectChangeEventArgs>(Assert.Single(tray.Selected));
            Assert.Single(expandOnly.Expanded);
            Assert.Empty(expandOnly.Selected);
        }
    }
}
