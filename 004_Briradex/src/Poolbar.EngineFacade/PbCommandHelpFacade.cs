using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Briradex.Stubs;
using PbCore;
using Poolbar.DataSource.PMBData;
using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.WebData;
using Poolbar.HelperFacade;

namespace Poolbar.EngineFacade
{
    /// <summary>
    /// The program's door to the maker's helper services: usage reports, music tags, the photo
    /// library (PMB), web uploads and power settings. One instance serves the whole program: a
    /// web upload is prepared by PrepareUpload and carried out by Upload on later calls.
    /// </summary>
    public class PbCommandHelpFacade : IHelperFacade
    {
        private static readonly PbCommandHelpFacade m_Instance = new PbCommandHelpFacade();

        private WebService m_UploadService;
        private string m_UploadTitle;
        private string m_UploadMode;

        private PbCommandHelpFacade()
        {
        }

        public static PbCommandHelpFacade Instance
        {
            get { return m_Instance; }
        }

        #region usage reports
        public void SubmitEventEntry(uint eventId)
        {
            UsageReport.Submit("Event", eventId, string.Empty);
        }

        public void SubmitEventEntry(uint eventId, string value)
        {
            UsageReport.Submit("Event", eventId, value);
        }

        /// <summary>
        /// Reports an event about a template, named by its movie file.
        /// </summary>
        public void SubmitEventTemplateEntry(uint eventId, string templateMovieFile)
        {
            UsageReport.Submit("Template", eventId, templateMovieFile);
        }
        #endregion

        #region music tags
        /// <summary>
        /// The tags of a music file; every field is empty when the file has none or cannot be read.
        /// </summary>
        public IMusicInfo GetMusicInfo(string filePath)
        {
            MusicInfo info = new MusicInfo();
            try
            {
                using (TagLib.File file = TagLib.File.Create(filePath))
                {
                    TagLib.Tag tag = file.Tag;
                    info.Title = tag.Title ?? string.Empty;
                    info.Artist = tag.FirstPerformer ?? string.Empty;
                    info.AlbumName = tag.Album ?? string.Empty;
                    info.Track = 0 == tag.Track ? string.Empty : tag.Track.ToString();
                    if (0 < tag.Pictures.Length)
                    {
                        info.CoverArtData = tag.Pictures[0].Data.Data;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException
                || e is ArgumentException || e is NotSupportedException
                || e is TagLib.UnsupportedFormatException || e is TagLib.CorruptFileException)
            {
            }
            return info;
        }

        private class MusicInfo : IMusicInfo
        {
            private BitmapSource m_CoverArt;

            public string Title { get; set; } = string.Empty;
            public string Artist { get; set; } = string.Empty;
            public string AlbumName { get; set; } = string.Empty;
            public string Track { get; set; } = string.Empty;
            public byte[] CoverArtData { get; set; }

            /// <summary>
            /// The embedded cover picture, decoded on first use; null when there is none or it
            /// cannot be decoded.
            /// </summary>
            public BitmapSource CoverArt
            {
                get
                {
                    if (null == m_CoverArt && null != CoverArtData)
                    {
                        try
                        {
                            BitmapImage image = new BitmapImage();
                            image.BeginInit();
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.StreamSource = new MemoryStream(CoverArtData);
                            image.EndInit();
                            image.Freeze();
                            m_CoverArt = image;
                        }
                        catch (Exception e) when (e is NotSupportedException || e is FileFormatException || e is IOException)
                        {
                            CoverArtData = null;
                        }
                    }
                    return m_CoverArt;
                }
            }
        }
        #endregion

        #region photo library
        public bool PmbCheckAvailable()
        {
            return PhotoLibrary.IsAvailable();
        }

        /// <summary>
        /// What the library knows of a file; null when the file is not registered.
        /// </summary>
        public IPMBInfo GetInfoFromPMB(string filePath)
        {
            return PhotoLibrary.Files().FirstOrDefault(f => PhotoLibrary.SamePath(f.FilePath, filePath));
        }

        public bool IsRegisteredPath(string path)
        {
            return PhotoLibrary.IsRegisteredPath(path);
        }

        /// <summary>
        /// Adds a label under parent (null or the root: top level). False, with newLabel null, when
        /// the library refuses the name.
        /// </summary>
        public bool AddLabelToPMB(IPMBLabel parent, string labelName, out IPMBLabel newLabel)
        {
            newLabel = PhotoLibrary.AddLabel(null == parent ? Guid.Empty : parent.LabelGUID, labelName);
            return null != newLabel;
        }

        public void RegisterFileToPMB(string filePath, IList<IPMBLabel> labels)
        {
            PhotoLibrary.RegisterFile(filePath, null == labels ? null : labels.Select(l => l.LabelGUID));
        }
        #endregion

        #region web services
        public IList<IServicesInfo> GetAllServiceInfo()
        {
            return WebServices.All().Cast<IServicesInfo>().ToList();
        }

        /// <summary>
        /// Prepares an upload of a movie titled title to the service; mode is "2D", "3D" or empty
        /// (a 2D project). False for a service that does not exist.
        /// </summary>
        public bool PrepareUpload(string serviceId, string title, string mode)
        {
            m_UploadService = WebServices.Find(serviceId);
            m_UploadTitle = title;
            m_UploadMode = mode;
            return null != m_UploadService;
        }

        /// <summary>
        /// Whether the prepared 3D movie goes up as 2D: asked so, or the service takes no 3D.
        /// </summary>
        public bool Is3Dto2D()
        {
            return null != m_UploadService && ("3D" != m_UploadMode || !m_UploadService.Supports3D);
        }

        /// <summary>
        /// The user's space on the prepared service; null when it has no personal space.
        /// </summary>
        public IUserInfo GetUserInfo()
        {
            return null != m_UploadService && 0 < m_UploadService.MaxStorage ? m_UploadService : null;
        }

        /// <summary>
        /// Uploads the rendered movie as prepared by PrepareUpload and returns its address; null
        /// when nothing is prepared or the service refuses the file. The preparation is used up.
        /// </summary>
        public string Upload(string filePath)
        {
            WebService service = m_UploadService;
            m_UploadService = null;
            if (null == service || !File.Exists(filePath))
            {
                return null;
            }
            return WebServices.Upload(service, m_UploadTitle, filePath);
        }
        #endregion

        #region power
        public void EnableScreenProtect(bool enable)
        {
            PowerState.ScreenProtectEnabled = enable;
        }

        public void EnableSleep(bool enable)
        {
            PowerState.SleepEnabled = enable;
        }

        /// <summary>
        /// Allows shutting down, or blocks it with a reason shown to the user.
        /// </summary>
        public void EnableShutDown(bool enable, string reason)
        {
            PowerState.ShutDownEnabled = enable;
            PowerState.ShutDownBlockReason = enable ? string.Empty : reason;
        }

        public void AttachHandle(IntPtr windowHandle)
        {
            PowerState.AttachedWindow = windowHandle;
        }
        #endregion
    }
}
