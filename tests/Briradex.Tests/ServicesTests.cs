/*
 * Exercises the helper facade's upload services, photo-library labels and registration, and the
 * music tag and chorus readers against files made on disk. Each test gets its own temporary
 * folder, and StandInStore.DataFolder is pointed inside it, so whatever the services write lands
 * there and is deleted in Dispose. Upload is a two-call protocol: PrepareUpload chooses the
 * service, title and 3D tag, and the next Upload uses and spends that choice. Chorus data is read
 * from a result file placed next to the music file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Briradex.Stubs;
using PbControls;
using PbCore;
using Poolbar.DataSource.PMBData;
using Poolbar.DataSource.ProjectData;
using Poolbar.EngineFacade;
using Poolbar.HelperFacade;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// The helper facade on its stand-ins (web services, photo library) and the music analysis
    /// results, each test with a per-user data folder of its own.
    /// </summary>
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// A new GUID in "N" form (32 hex digits, no dashes) per instance, so parallel or repeated
        /// runs never share a folder.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "svc-" + Guid.NewGuid().ToString("N"));
        private readonly PbCommandHelpFacade m_Facade = PbCommandHelpFacade.Instance;

        public ServicesTests()
        {
            Directory.CreateDirectory(m_Folder);
            // A static setting, set here before any facade call so the services resolve their
            // storage under this test's folder.
            StandInStore.DataFolder = Path.Combine(m_Folder, "data");
        }

        /// <summary>
        /// Recursive delete removes the data folder the services filled, as well as the files
        /// MakeFile wrote.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        private string MakeFile(string name, int size)
        {
            string path = Path.Combine(m_Folder, name);
            // Byte i is i cast to byte, so values wrap every 256: a 4096-byte file repeats 0..255
            // sixteen times, and the upload comparison can detect any changed or reordered byte.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            return path;
        }

        [Fact]
        public void UploadPutsTheMovieWhereItsAddressPoints()
        {
            string movie = MakeFile("render.mp4", 4096);

            // The title contains a backslash; the expected path below shows it becoming an
            // underscore, giving Holiday_Beach.mp4.
            Assert.True(m_Facade.PrepareUpload("youtube", "Holiday\\Beach", string.Empty));
            string address = m_Facade.Upload(movie);

            // Upload returns a file URI; LocalPath turns it back into a path that can be read.
            string uploaded = new Uri(address).LocalPath;
            Assert.Equal(File.ReadAllBytes(movie), File.ReadAllBytes(uploaded));
            Assert.Equal(Path.Combine(StandInStore.DataFolder, "WebServices", "youtube", "Holiday_Beach.mp4"), uploaded);
            // The preparation is used up by the first Upload, so a second call without
            // PrepareUpload gives null.
            Assert.Null(m_Facade.Upload(movie));
        }

        [Fact]
        public void UnknownServiceIsNotPreparedAndNothingIsUploaded()
        {
            string movie = MakeFile("render.mp4", 16);

            Assert.False(m_Facade.PrepareUpload("nosuchservice", "Holiday", string.Empty));
            Assert.Null(m_Facade.Upload(movie));
            // A refused PrepareUpload does not hide the known services: "personalspace" is still
            // listed, with a content type that mentions video.
            Assert.Contains(m_Facade.GetAllServiceInfo(), s => s.ServiceId == "personalspace" && s.ContentType.Contains("video"));
        }

        [Fact]
        public void A3DMovieGoesUpAs2DOnlyWhereTheServiceTakesNo3D()
        {
            m_Facade.PrepareUpload("youtube", "Holiday", "3D");
            // Is3Dto2D follows the service last prepared: false for "youtube", true for
            // "dailymotion" and "personalspace", even though the last call tags the movie as 2D.
            Assert.False(m_Facade.Is3Dto2D());
            m_Facade.PrepareUpload("dailymotion", "Holiday", "3D");
            Assert.True(m_Facade.Is3Dto2D());
            Assert.Null(m_Facade.GetUserInfo());
            m_Facade.PrepareUpload("personalspace", "Holiday", "2D");
            Assert.True(m_Facade.Is3Dto2D());
            // A data folder with no uploads yet reports 0 used space for "personalspace", while
            // "dailymotion" has no user info at all.
            Assert.Equal(0, m_Facade.GetUserInfo().UsedSpace);
        }

        [Fact]
        public void MusicInfoComesFromTheTagsAndIsEmptyForAnUnreadableFile()
        {
            // An ID3v2.3 tag with four text frames, then silent MPEG-1 layer III frames.
            List<byte> frames = new List<byte>();
            foreach (string[] f in new[] { new[] { "TIT2", "Song" }, new[] { "TPE1", "Me" }, new[] { "TALB", "Album" }, new[] { "TRCK", "3/12" } })
            {
                frames.AddRange(Encoding.ASCII.GetBytes(f[0]));
                // Per the ID3v2.3 frame layout: a 4-byte big-endian size, two flag bytes, then an
                // encoding byte of 0. The size is the text length plus 1 so that it covers the
                // encoding byte, for example 5 for "Song".
                frames.AddRange(new byte[] { 0, 0, 0, (byte)(f[1].Length + 1), 0, 0, 0 });
                frames.AddRange(Encoding.ASCII.GetBytes(f[1]));
            }
            // The header is "ID3", version 3, revision 0, no flags, then a 4-byte synchsafe size.
            // Only the last byte is filled, which holds because the four frames total 59 bytes,
            // below the 128 that one synchsafe byte can carry.
            List<byte> bytes = new List<byte>(Encoding.ASCII.GetBytes("ID3")) { 3, 0, 0, 0, 0, 0, (byte)frames.Count };
            bytes.AddRange(frames);
            for (int i = 0; i < 20; i++)
            {
                bytes.AddRange(new byte[] { 0xFF, 0xFB, 0x90, 0x64 });
                // Each frame is the 4 header bytes plus 413 zero bytes, 417 bytes in all, repeated
                // twenty times after the tag.
                bytes.AddRange(new byte[413]);
            }
            string music = Path.Combine(m_Folder, "song.mp3");
            File.WriteAllBytes(music, bytes.ToArray());

            IMusicInfo info = m_Facade.GetMusicInfo(music);
            // The TRCK frame holds "3/12", but only the number before the slash comes back as
            // Track.
            Assert.Equal(new[] { "Song", "Me", "Album", "3" }, new[] { info.Title, info.Artist, info.AlbumName, info.Track });

            File.WriteAllText(music, "not audio");
            info = m_Facade.GetMusicInfo(music);
            // After the file is overwritten with plain text, the four fields joined together are
            // empty.
            Assert.Equal(string.Empty, info.Title + info.Artist + info.AlbumName + info.Track);
        }

        [Fact]
        public void AddedLabelsAreListedBackAndNamesAreUniqueUnderOneParent()
        {
            IHelperFacade facade = HelperFacade.CreateInstance();
            IPMBLabel holiday;
            IPMBLabel beach;
            IPMBLabel again;

            Assert.True(facade.AddLabelToPMB(new PMBLabels().PMBLabelRoot, "Holiday", out holiday));
            Assert.True(facade.AddLabelToPMB(holiday, "Beach", out beach));
            // A null parent is refused, and the out label is not checked here.
            Assert.False(facade.AddLabelToPMB(null, "Holiday", out again));
            // The same name under a different parent is accepted; uniqueness is only required
            // among siblings.
            Assert.True(facade.AddLabelToPMB(beach, "Holiday", out again));

            // A fresh PMBLabels still sees all three labels, in the order they were added, so they
            // are kept outside the instance that added them.
            string[] names = new PMBLabels().PMBLabelList.Select(l => l.LabelName).ToArray();
            Assert.Equal(new[] { "Holiday", "Beach", "Holiday" }, names);
        }

        [Fact]
        public void RegisteredFileAndItsFolderAreKnownToTheLibrary()
        {
            string movie = MakeFile("export.m2ts", 16);
            string still = MakeFile("pair.MPO", 16);
            IHelperFacade facade = HelperFacade.CreateInstance();

            Assert.False(facade.IsRegisteredPath(m_Folder));
            Assert.Null(facade.GetInfoFromPMB(movie));
            facade.RegisterFileToPMB(movie, null);
            facade.RegisterFileToPMB(still, null);

            Assert.True(facade.IsRegisteredPath(m_Folder));
            // Registering a file makes its whole folder known, including paths of files that do
            // not exist, but not the folder above it.
            Assert.True(facade.IsRegisteredPath(Path.Combine(m_Folder, "later.mp4")));
            Assert.False(facade.IsRegisteredPath(Path.GetDirectoryName(m_Folder)));
            Assert.Equal(File.GetLastWriteTime(movie).ToString(), facade.GetInfoFromPMB(movie).DateTime);
            Assert.False(PMBDataManager.Instance().FindItem(movie).Is3D);
            // The 3D flag follows the extension: the uppercase .MPO file is 3D and the .m2ts file
            // is not.
            Assert.True(PMBDataManager.Instance().FindItem(still).Is3D);
            // The manager is shared through Instance(), so its resources are released before the
            // test ends.
            PMBDataManager.Instance().ReleaseResource();
        }

        [Fact]
        public void ChorusFadesComeFromTheAnalysisResultsAndStopAtTheMusicEnd()
        {
            string music = MakeFile("song.mp3", 16);
            DataItemExtend none = new DataItemExtend(music);
            SamuraiDataAdapter.GetSamuraiMelodyData(none);
            // With no result file beside the music, the state stays NONE.
            Assert.Equal(samurai_state.SAMURAI_STATE_NONE, none.State);

            File.WriteAllText(music + SamuraiAnalysis.RESULT_SUFFIX,
                "<Analysis><Music><Melody>"
                + "<Section Type=\"A\" InPoint=\"0\" OutPoint=\"20000\"/>"
                + "<Section Type=\"Sabi\" InPoint=\"120000\" OutPoint=\"150000\"/>"
                + "<Section Type=\"Sabi\" InPoint=\"60000\" OutPoint=\"90000\"/>"
                + "</Melody></Music></Analysis>");
            DataItemExtend item = new DataItemExtend(music);
            // The Sabi sections are listed out of order (120000 before 60000), yet the earliest
            // one is taken below.
            SamuraiDataAdapter.GetSamuraiMelodyData(item);

            Assert.Equal(samurai_state.SAMURAI_STATE_FINISHED, item.State);
            ISabiItem sabi = item.GetSabiItem(200000);
            // With the music running to 200000, the section 60000–90000 gets 3000-long fades at
            // each end: in from 60000 to 63000, out from 87000 to 90000.
            Assert.Equal(new long[] { 60000, 63000, 87000, 90000 },
                new[] { sabi.BeginFadeInPoint, sabi.EndFadeInPoint, sabi.BeginFadeOutPoint, sabi.EndFadeOutPoint });
            sabi = item.GetSabiItem(61000);
            // A music end of 61000 cuts into the section, so both fades collapse to 60000–61000.
            Assert.Equal(new long[] { 60000, 61000, 60000, 61000 },
                new[] { sabi.BeginFadeInPoint, sabi.EndFadeInPoint, sabi.BeginFadeOutPoint, sabi.EndFadeOutPoint });
            // When the music ends at 50000, before any Sabi section starts, there is no chorus and
            // the result is null.
            Assert.Null(item.GetSabiItem(50000));
        }
    }
}
