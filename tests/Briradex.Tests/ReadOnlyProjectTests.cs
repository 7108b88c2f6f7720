using System;
using System.IO;
using PbCore;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// A read-only project file (CommandInterpreter.PrepareLoading clears the bit to load it,
    /// PbProjectMgr gives it back): after a load that fails, and when a new project replaces it.
    /// </summary>
    public class ReadOnlyProjectTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "ReadOnlyProjectTests_" + Guid.NewGuid().ToString("N"));

        public ReadOnlyProjectTests()
        {
            Directory.CreateDirectory(m_dir);
            PbProjectMgr.CreateProject();
        }

        public void Dispose()
        {
            PbProjectMgr.CreateProject();
            PbMaterialMgr.RemoveClearMaterial();
            foreach (string file in Directory.GetFiles(m_dir))
            {
                new FileInfo(file).IsReadOnly = false;
            }
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// What PrepareLoading does with a read-only file before the loading window loads it.
        /// </summary>
        private static bool LoadReadOnly(string path)
        {
            PbProjectMgr.IsProjectFileReadOnly = true;
            new FileInfo(path).IsReadOnly = false;
            return PbProjectMgr.LoadProject(path);
        }

        [Fact]
        public void ReadOnlyProjectFileGetsItsBitBack()
        {
            string broken = Path.Combine(m_dir, "broken.vmp");
            File.WriteAllText(broken, "<VMCreatorProject><Settings");
            Assert.False(LoadReadOnly(broken));
            Assert.True(new FileInfo(broken).IsReadOnly);

            string good = Path.Combine(m_dir, "good.vmp");
            Assert.True(PbProjectMgr.SaveProject(good, false, IntPtr.Zero));
            Assert.True(LoadReadOnly(good));
            Assert.False(new FileInfo(good).IsReadOnly);
            PbProjectMgr.CreateProject();
            Assert.True(new FileInfo(good).IsReadOnly);
        }
    }
}
