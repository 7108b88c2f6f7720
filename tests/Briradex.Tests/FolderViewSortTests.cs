using System;
using System.IO;
using System.Linq;
using PbCore;
using Poolbar.EngineFacade;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// The sort box of the add-material overlay's folder view (FolderArea → FolderView.SortBy... →
    /// PbMaterialMgr): the folder's pool by date taken or by name, also for files added later.
    /// </summary>
    public class FolderViewSortTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "FolderViewSortTests_" + Guid.NewGuid().ToString("N"));

        public FolderViewSortTests()
        {
            Directory.CreateDirectory(m_dir);
            PbMaterialMgr.ClearIexploreMaterial();
        }

        public void Dispose()
        {
            PbMaterialMgr.SortIexploreMaterials(false);
            PbMaterialMgr.ClearIexploreMaterial();
            Directory.Delete(m_dir, true);
        }

        private string Photo(string name, int year)
        {
            string path = Path.Combine(m_dir, name);
            File.WriteAllText(path, "x");
            File.SetLastWriteTime(path, new DateTime(year, 3, 1));
            return path;
        }

        private string[] Names()
        {
            return PbMaterialMgr.GetIexploreMaterialCollection().Select(m => Path.GetFileName(m.Filename)).ToArray();
        }

        [Fact]
        public void FolderViewSortsByDateTakenAndBackByName()
        {
            FacadeException error;
            // The folder is loaded in name order.
            PbMaterialMgr.AddIexploreMaterial(Photo("a.jpg", 2012), out error);
            PbMaterialMgr.AddIexploreMaterial(Photo("b.jpg", 2010), out error);
            PbMaterialMgr.AddIexploreMaterial(Photo("c.jpg", 2011), out error);

            PbMaterialMgr.SortIexploreMaterials(true);
            Assert.Equal(new[] { "b.jpg", "c.jpg", "a.jpg" }, Names());

            // A file still loading takes its place by date.
            Assert.NotNull(PbMaterialMgr.AddIexploreMaterial(Photo("d.jpg", 2011), out error));
            Assert.Equal(new[] { "b.jpg", "c.jpg", "d.jpg", "a.jpg" }, Names());

            PbMaterialMgr.SortIexploreMaterials(false);
            Assert.Equal(new[] { "a.jpg", "b.jpg", "c.jpg", "d.jpg" }, Names());
        }
    }
}
