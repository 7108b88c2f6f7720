/*
 * Exports the current project as an MP4 and hands it to the web service chosen in the export
 * manager. BeforeExport clears the temp upload folder and finds the selected service's info. It
 * warns if the movie is longer than the service allows, builds the upload name, asks the helper
 * facade to prepare the upload and, for personal space, records the remaining storage. DoExport
 * then picks a render quality and out point that fit the size limit, sets a GUID-named path in the
 * temp folder and shows a modal progress dialog. AfterExport releases export resources.
 * CaculateFileSize reads m_ServicesInfo, so BeforeExport must have succeeded before DoExport runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Briradex;
using PbCore;
using PbResource;
using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.RenderData;
using Poolbar.DataSource.WebData;
using System.Windows;

using PbCore;
using PbControls;
using Poolbar.DataSource.WebData;
using System.Windows;
using PbApplication;


namespace Briradex.Export
{
    public class WebUploadExporter : ExporterBase
    {
        private const string VIDEOTYPE = "video";
        /// <summary>
        /// Bitrates are in bytes per second, the bit rate divided by 8: 15 Mbit/s / 8 = 1875000 and
        /// 128 kbit/s audio / 8 = 16000. Size checks multiply these by milliseconds and divide by
        /// MSEC to get bytes.
        /// </summary>
        private const uint MP4_VIDEO_BITRATE_15M = 1875000;
        private const uint MP4_VIDEO_BITRATE_9M = 1125000;
        private const uint MP4_VIDEO_BITRATE_3M = 375000;
        private const uint MP4_VIDEO_BITRATE_768 = 96000;
        private const uint MP4_VIDEO_BITRATE_384 = 48000;
        private const uint MP4_AUDIO_BITRATE = 16000;
        private const uint MSEC = 1000;
        /// <summary>
        /// With FRAMERATE this gives 30000/1001 frames per second; milliseconds become frames as ms
        /// * 30000 / (1001 * 1000), so 10000 ms gives 299 after integer division.
        /// </summary>
        private const uint FRAMERATEBASE = 1001;
        private const uint FRAMERATE = 30000;
        private const uint TEN_MINUTE = 1000 * 60 * 10;
        private const uint MP4_VIDEO_HD_HEIGHT = 720;
        private const uint MP4_VIDEO_HD_WIDTH = 1280;
        /// <summary>
        /// The MP4 is written under the user temp path in this subfolder, which is deleted before
        /// each export.
        /// </summary>
        private const string VMSFIXEDFOLDER = "VMSWebUpload";   // Only Main folder support RW, other folders in the RW folder is RW.
        private const string YOUTUBE = "youtube";
        private const string PERSONALSPACE = "personalspace";
        /// <summary>
        /// Set by BeforeExport to the service whose ServiceId matches
        /// PbExportManager.SelectedServiceType; stays null when nothing matches.
        /// </summary>
        private IServicesInfo m_ServicesInfo;
        private String m_FileExtense = ".mp4";
        /// <summary>
        /// Remaining personal space storage (MaxStorage - UsedSpace), set only for the
        /// personalspace service and compared with the byte estimates in CaculateFileSize.
        /// </summary>
        private Double m_PMOMaxSize;

        /// <summary>
        /// Created anew on each DoExport that gets a file name, and exposed through
        /// FileUploadProgress.
        /// </summary>
        private FileUploadProgressDlg m_FileUploadProgress;

        protected override ExportResult BeforeExport()
        {
            // A failure to clear the old temp folder is ignored so the export can still go on.
            try
            {
                //Before start, detemine whether need to clear the history 
                string strMp4Dir = Path.GetTempPath() + VMSFIXEDFOLDER + @"\";
                if (Directory.Exists(strMp4Dir))
                {
                    DeleteTempFolder();
                }
            }
            catch
            {
                //do nothing here 
            }
            
            // Starts as ErError, so every early return reports failure until PrepareUpload
            // succeeds.
            ExportResult ret = ExportResult.ErError;
			IList<IServicesInfo> oservices = PbFacadeManager.CreateHelperFacde().GetAllServiceInfo();
			string selservice = PbExportManager.SelectedServiceType;
			m_ServicesInfo = null;
			foreach (IServicesInfo info in oservices)
			{
				if (info.ServiceId == selservice)
				{
					m_ServicesInfo = info;
					break;
				}
			}

			if (m_ServicesInfo == null)
			{
				return ret;
			}

			//check if duration of video is more than the service allows.
			if ( PbCore.PbProjectMgr.CurrentMovieLength > (m_ServicesInfo.MaxDuration*MSEC))
			{
			    // MaxDuration is in seconds while CurrentMovieLength is compared in milliseconds;
			    // for the warning 605 s splits into 5 s and 10 min.
			    uint uiSecond = m_ServicesInfo.MaxDuration % 60;
                uint uiMinute = (m_ServicesInfo.MaxDuration - uiSecond) / 60;
				// Only an explicit Yes continues; the movie is later cut at MaxDuration by
				// CaculateFileSize.
				if (MessageBoxResult.Yes != PbCore.PbMessageBox.ShowUploadWarningMessage(this.OwnerWindow as PbCore.IMessageBoxParent, uiMinute, uiSecond))
				{
					return ret;
				}
			}

			if (!string.IsNullOrEmpty(PbExportManager.SelectedServiceType))
			{
				PBEnvironment.ServiceType = PbExportManager.SelectedServiceType;
				string servicetype = PbExportManager.SelectedServiceType;

			    string strFileName = PbExportManager.FileName;
				
				string strFileDir;
				string strFileSub = String.Empty;

                MaterialAdvanceCollection materialcollection;
                materialcollection = PbMaterialMgr.GetMaterialCollection();
                
                // The parent folder of the first material is appended to the name, backslash
                // included: for C:\Media\Trip\clip.mp4 and name Holiday the result is
                // Holiday\Trip.
                if (materialcollection[0] != null)
                {
                    strFileDir = ((IMaterial)materialcollection[0]).Filename;
                    
                    int sublast = strFileDir.LastIndexOf('\\');
                    strFileDir = strFileDir.Remove(sublast);
                    sublast = strFileDir.LastIndexOf('\\');
                    if (sublast >= 0)
                    {
                        strFileSub = strFileDir.Substring(sublast);
                    }
                }

				strFileName = strFileName + strFileSub;
				
				// For 3d template, check whether need 2d
                string is2d = String.Empty;
                // The 2D/3D flag is passed to PrepareUpload only for 3D templates and is empty
                // otherwise.
                if (PbProjectMgr.IsCurrent3DTemplate)
                {
                    if (PbExportManager.ExportMode)
                    {
                        is2d = "2D";
                    }
                    else
                    {
                        is2d = "3D";
                    }
                }
                
                bool isPrepared = PbFacadeManager.CreateHelperFacde().PrepareUpload(servicetype, strFileName, is2d);
                if (isPrepared)
                {
                    ret = ExportResult.ErSucceeded;
                    if (PbCore.PbProjectMgr.IsCurrent3DTemplate)
                    {
                        // ExportMode is overwritten with the facade's answer after preparation, so
                        // the quality choice in CaculateFileSize sees that value.
                        bool bis2d = PbCore.PbFacadeManager.CreateHelperFacde().Is3Dto2D();
                        PbExportManager.ExportMode = bis2d;
                    }

                    // ServiceId is compared case-insensitively.
                    if (String.Compare(m_ServicesInfo.ServiceId, PERSONALSPACE, true) == 0)
                    {
                        IUserInfo userinfo = PbFacadeManager.CreateHelperFacde().GetUserInfo();
                        if (userinfo != null)
                        {
                            m_PMOMaxSize = userinfo.MaxStorage - userinfo.UsedSpace;
                        }
                    }
                }   
		    }

            return ret;
        }


        protected override void DoExport()
        {
            // If no quality and out point fit the limit, the user is warned and no file name or
            // dialog is created.
            if (!CaculateFileSize())
            {
                PbCore.PbMessageBox.ShowWebSpaceNotEnoughWaringMessage(this.OwnerWindow as PbCore.IMessageBoxParent);
                return;
            }

            if (CreateRandomFileName())
            {
			    m_FileUploadProgress = new FileUploadProgressDlg();
			    m_FileUploadProgress.Owner = this.OwnerWindow;
			    // The finish handler is attached before ShowDialog, because ShowDialog blocks
			    // until the dialog closes; ExportProgressWindow is set only while the dialog is
			    // open.
			    AttachFinishHandler(m_FileUploadProgress);

                PbApplication.AppManager.CurrentApp.ExportProgressWindow = m_FileUploadProgress;
			    m_FileUploadProgress.ShowDialog();		    
                PbApplication.AppManager.CurrentApp.ExportProgressWindow = null;
            }
        }

        protected override ExportResult AfterExport()
        {
            // release resources occupied during export process
            PbExportManager.ReleaseResources();

            return ExportResult.ErSucceeded;
        }

        /// <summary>
        /// mark up the function that whether this exporter is available
        /// </summary>
        /// <returns>true if this exporter is available</returns>
        public override bool IsAvailable()
        {
            // The exporter counts as available when any service's ContentType contains "video"; a
            // null list gives false.
            bool ret = false;
            IList<IServicesInfo> oservices = PbFacadeManager.CreateHelperFacde().GetAllServiceInfo();
            if (oservices != null)
            {
                foreach (IServicesInfo info in oservices)
                {
                    if (info.ContentType.Contains(VIDEOTYPE))
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        private bool CaculateFileSize()
        {
            // The out point in milliseconds is capped at the service's MaxDuration; 1000L makes
            // the product a long rather than a uint.
            long loutpoint = Math.Min(PbCore.PbProjectMgr.CurrentMovieLength, m_ServicesInfo.MaxDuration * 1000L);
                      
            if (loutpoint < 0)
            {
                loutpoint = PbCore.PbProjectMgr.CurrentMovieLength;
            }

            // An out point of -1 means the whole movie. A capped one becomes a frame count: 600000
            // ms gives 600000 * 30000 / 1001000 = 17982.
            if (loutpoint == PbCore.PbProjectMgr.CurrentMovieLength)
            {
                PbExportManager.WebExportMp4OutPoint = -1;
            }
            else
            {
                PbExportManager.WebExportMp4OutPoint = (int)(loutpoint * FRAMERATE / (FRAMERATEBASE * MSEC));
            }

            double dMaxSize = 0;
            // For personal space with ExportMode false, only the 15M 1080P quality is tried. A 60
            // s movie needs 60000 * 1891000 / 1000 = 113460000 bytes; anything that does not fit
            // returns false.
            if (String.Compare(m_ServicesInfo.ServiceId, PERSONALSPACE, true) == 0)
            {
                dMaxSize = m_PMOMaxSize;
                if (!PbExportManager.ExportMode)
                {
                    //for personal space, use the 15M bitrate to get the available file size
                    if (dMaxSize > loutpoint * (MP4_VIDEO_BITRATE_15M + MP4_AUDIO_BITRATE) / (MSEC))
                    {
                        PbExportManager.WebMP4AVCQuality = RenderMP4AVCQuality.MP4AVC_15M_1080P;
                        return true;
                    }
                    return false;
                }
            }
            else
            {
                dMaxSize = m_ServicesInfo.MaxSize;
            }
            
            // The remaining checks walk down from 9M to 384k, picking the first quality whose
            // estimated bytes (ms * bytes per second / 1000) are below dMaxSize.
            bool isajustselect = false;
            
            if (dMaxSize > loutpoint * (MP4_VIDEO_BITRATE_9M + MP4_AUDIO_BITRATE) / (MSEC))
            {
                // YouTube without WebUploadHD gets 3M 360P even when 9M fits. So does any service
                // whose MaxHeight and MaxWidth are both set but below 720 or 1280; other services
                // get 9M 720P.
                if( String.Compare(PbExportManager.SelectedServiceType, YOUTUBE, StringComparison.OrdinalIgnoreCase) == 0 && !PbCore.PBEnvironment.WebUploadHD)
                {
                    PbExportManager.WebMP4AVCQuality = RenderMP4AVCQuality.MP4AVC_3M_360P;
                    isajustselect = true;
                }
                else
                {
                    if (m_ServicesInfo.MaxHeight > 0 && m_ServicesInfo.MaxWidth > 0)
                    {
                        if (m_ServicesInfo.MaxHeight < (int)MP4_VIDEO_HD_HEIGHT || m_ServicesInfo.MaxWidth < (int)MP4_VIDEO_HD_WIDTH)
                        {
                            PbExportManager.WebMP4AVCQuality = RenderMP4AVCQuality.MP4AVC_3M_360P;
                            isajustselect = true;

                            return isajustselect;
                        }
                    }
                    PbExportManager.WebMP4AVCQuality = RenderMP4AVCQuality.MP4AVC_9M_720P;
                    isajustselect = true;
                }
                //if exceed the max size, use 3m for youtube and use 9m for other site. 
            }
            else if (dMaxSize > loutpoint * (MP4_VIDEO_BITRATE_3M + MP4_AUDIO_BITRATE) / (MSEC))
            {
                PbExportManager.WebMP4AVCQuality = RenderMP4AVCQuality.MP4AVC_3M_360P;
                isajustselect = true;
                //if exceed the max size, use 768k   
            }
            else if (dMaxSize > loutpoint * (MP4_VIDEO_BITRATE_768 + MP4_AUDIO_BITRATE) / (MSEC))
            {
                PbExportManager.WebMP4AVCQuality = RenderMP4AVCQuality.MP4AVC_768_CIF;
                isajustselect = true;
                //if exceed the max size, use 384k
            }
            else if (dMaxSize > loutpoint * (MP4_VIDEO_BITRATE_384 + MP4_AUDIO_BITRATE) / (MSEC))
            {
                PbExportManager.WebMP4AVCQuality = RenderMP4AVCQuality.MP4AVC_384_CIF;
                isajustselect = true;
                //if exceed the max size, use 384k and changed the time.
            }
            else
            {
                // Even 384k is too big, so the duration is cut instead. The bitrate is (48000 +
                // 16000) / 1000 = 64 bytes per millisecond, and the out point drops one second at
                // a time until the estimate fits. For 1000000 bytes and 20000 ms the loop stops at
                // 15000 ms (960000 bytes), which gives frame 449.
                PbExportManager.WebMP4AVCQuality = RenderMP4AVCQuality.MP4AVC_384_CIF;
                long loutpoint1 = loutpoint;
                double bitrate = (MP4_VIDEO_BITRATE_384 + MP4_AUDIO_BITRATE) / MSEC;
                double datatotal = loutpoint1 * bitrate;
                while (datatotal - dMaxSize > 0)
                {
                    loutpoint1 -= MSEC;
                    datatotal = loutpoint1 * bitrate;
                }
                PbExportManager.WebExportMp4OutPoint = (int)(loutpoint1 * FRAMERATE / (FRAMERATEBASE * MSEC));
                // The method succeeds only if a positive out point remains after the cut.
                isajustselect = loutpoint1 > 0;
            }
            return isajustselect;
        }
        /// <summary>
        /// Returns the dialog from the latest DoExport, or null before one has been shown.
        /// </summary>
        public FileUploadProgressDlg FileUploadProgress
        {
            get
            {
                return m_FileUploadProgress;
            }
        }

        //for temporory resolutin for HD upload fileupload error

        //for the original resolution solution, it would case export very slow.
        //so create mp4 file in temp folder first
        public bool CreateRandomFileName()
        {
            // The folder is created (nothing happens if it already exists) and the export manager
            // gets the folder and a GUID-named .mp4 path. Any exception shows an unknown-error
            // message and returns false, so DoExport shows no dialog.
            bool bRet = true;
            try
            {
                string strMp4Dir = Path.GetTempPath() + VMSFIXEDFOLDER + @"\";
                Directory.CreateDirectory(strMp4Dir);

                PbExportManager.WebExportMp4FileDir = strMp4Dir;
                PbExportManager.WebExportMp4FileName = strMp4Dir + MakFileName + m_FileExtense;
            }
            catch
            {
                PbCore.PbMessageBox.ShowUnKnownErrorInfo(null);
                bRet = false;
            }

            return bRet;

        }

        public void DeleteTempFolder()
        {
            try
            {
                    // Read-only attributes are stripped first so the recursive Directory.Delete
                    // can remove every entry; any error is swallowed.
                    string strMp4Dir = Path.GetTempPath() + VMSFIXEDFOLDER + @"\";
                    if (Directory.Exists(strMp4Dir))
                    {
                        DirectoryInfo dirinfo = new DirectoryInfo(strMp4Dir);
                        RemoveReadonlyAttribute(dirinfo);
                        Directory.Delete(strMp4Dir, true);
                    }
 
            }
            catch
            {
                //do nothing here 
            }
        }
        
        /// <summary>
        /// make sure that folder and files can be deleted
        /// </summary>
        /// <param name="dirInfo"></param>
        public void RemoveReadonlyAttribute(DirectoryInfo dirInfo)
        {
            //set the attributes of the current directory
            if ((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // Setting Normal clears every attribute, not only ReadOnly.
                dirInfo.Attributes = FileAttributes.Normal;
            }
            //get a reference to each file in that directory
            FileInfo[] fiArr = dirInfo.GetFiles();
            //loop through them all and strip the attributes
            foreach (FileInfo fileInfo in fiArr)
            {
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    fileInfo.Attributes = FileAttributes.Normal;
                }
            }
            //call all subdirectories
            DirectoryInfo[] diArr = dirInfo.GetDirectories();
            // Subfolders are handled recursively, depth first, after the files of the current
            // folder.
            foreach (DirectoryInfo subDirInfo in diArr)
            {
                RemoveReadonlyAttribute(subDirInfo);
            }        
        }

        string MakFileName
        {
            get
            {
                // Each read returns a new random GUID in its default hyphenated form, so every
                // export writes a distinct file name.
                System.Guid g;
                g = new System.Guid();
                g = System.Guid.NewGuid();
                return g.ToString();
            }
        }
    }
}
