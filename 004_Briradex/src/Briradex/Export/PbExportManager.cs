/*
 * Holds export settings and runs a movie export, all in static state shared across the process.
 * Initialize fills the file type, target path, qualities, aspect, video mode, enhancement, frame
 * size, checked PMB labels and folder registration from PBEnvironment and the current project.
 * InitializeWidthAndHeight runs after the steps whose fields it reads. Export takes a cached
 * exporter for CurrentExportType from GetExporter and runs it; on success it writes a JPEG
 * thumbnail and calls SaveProject. IsFilePathValid and IsVmpFilePathValid check a chosen path,
 * report problems through message boxes owned by Parent, and move to the first free "name(n)"
 * variant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using PbCore;
using Poolbar.DataSource.PMBData;
using Poolbar.DataSource.RenderData;
using Poolbar.DataSource.TemplateData;
using Poolbar.EngineFacade;
using Poolbar.HelperFacade;
using PreviewMgr = Poolbar.Timeline.PreviewMgr;
using PbApplication;
using Briradex.PoolBar.FrameUI.DataModule.Project;
using m_GlobalVideoStandardMgr = Poolbar.Timeline.UIMgr.GlobalVideoStandardMgr;
using PbResource;

namespace Briradex.Export
{
    public class PbExportManager
    {
        /// <summary>
        /// Written by IsVmpFilePathValid. In the web-upload branch of Export, that call runs just
        /// before SaveProject, so SaveProject receives the numbered project path chosen there.
        /// </summary>
        private static string vmpFilePath = string.Empty;
        private static string vmpFileName = string.Empty;

        #region Private Defination

        /// <summary>
        /// A regex character class matching CR, LF, backslash, slash, colon, asterisk, question
        /// mark, angle brackets, double quote and pipe. IsMatch uses it to reject a name, and
        /// InitializeFilePath uses it with Regex.Replace to strip these characters.
        /// </summary>
        private const string INVALIDFILENAMECHAR = @"[\r\n\\/:*?<>""|]";

        /// <summary>
        /// Added to a path's length before the comparison with MAXPATHLENGHT. A path passes only
        /// while length + 4 &lt;= 259, so 255 characters pass and 256 fail.
        /// </summary>
        private const int TMPPATHLENGTH = 4;
        private const int MAXPATHLENGHT = 259;
        /// <summary>
        /// Titles taken from the template are cut to this many characters. A 60-character
        /// description keeps its first 50.
        /// </summary>
        private const int MAXFILENAMELENGHT = 50;

        /// <summary>
        /// InitializeFilePath appends one of these extensions, chosen by m_iMovieUseFor and, for
        /// HD, HDTypeExportMgr.
        /// </summary>
        private const string MPEG2EXTENSION = ".mpg";
        private const string MP4EXTENSION = ".mp4";
        private const string HDVEXTENSION = ".m2t";
        private const string AVCHDEXTENSION = ".m2ts";
        private const string MVCEXTENSION = ".m2ts";

        /// <summary>
        /// InitializeFilePath compares each title's TitleType with this value to find the main
        /// title.
        /// </summary>
        private const long TITLETYPE_MAINTITLE = 0L;
        /// <summary>
        /// A template whose Id equals this string, compared case-insensitively, skips title-based
        /// naming and keeps its template name as the file name.
        /// </summary>
        private const string TEMPLATEID = "68994e2c-05b0-4a9c-8b9d-89f73facf313";
        #endregion

        #region Private Filed

        /// <summary>
        /// Maps ExportOptionType to one exporter instance. GetExporter fills it lazily, so every
        /// export of a type reuses the same object until ReleaseResources clears the table.
        /// </summary>
        private static Hashtable m_ExporterTable = new Hashtable();
        #endregion

        #region Constructors
        /// <summary>
        /// Private so no instance can be created; every member is static.
        /// </summary>
        private PbExportManager()
        {
        }

        /// <summary>
        /// Call order matters here. InitializeWidthAndHeight reads m_enExportFileType,
        /// m_enAVCHDQuality and m_enMP4AVCQuality, so it must follow the steps that set them. The
        /// file-type, quality and video-mode steps only fill a field that is still unset, so
        /// calling Initialize again keeps the user's earlier choices. InitializeFilePath and
        /// InitializeEnhanceVideo overwrite their fields on every call.
        /// </summary>
        public static void Initialize()
        {
            InitializeExportFileType();
            InitializeFilePath();
            InitializeAVCHDQuality();
            InitializeMPEG2Quality();
            InitializeMP4AVCQuality();
            InitializeAspectType();
            InitializeVideoMode();
            InitializeEnhanceVideo();

            // Must stay after the file-type and quality steps above, because the width it picks
            // depends on them.
            InitializeWidthAndHeight();

            InitializePMBCheckedLabel();

            // Reads m_strExportFolder, which the type filled from PBEnvironment.ExporteFolder when
            // it was first used, unless ExportFolderExportMgr changed it since.
            InitializeIsExportFolderRegistered();
        }

        /// <summary>
        /// Returns the IsAvailable answer of the cached or newly created exporter. GetExporter has
        /// no case for EotUnknown or any other unmapped type and gives null for them, so find stays
        /// false.
        /// </summary>
        public static bool ExporterAvailable(ExportOptionType enExportOptionType)
        {
            bool find = false;
            if (ExportOptionType.EotUnknown == enExportOptionType)
            {
                find = false;
            }
            ExporterBase p = GetExporter(enExportOptionType);
            if (p != null)
            {
                find = p.IsAvailable();
            }
            return find;
        }

        /// <summary>
        /// After this, the next GetExporter call builds fresh exporter instances.
        /// </summary>
        public static void ReleaseResources()
        {
            m_ExporterTable.Clear();
            ExportOptionPageFactory.ReleaseResources();
        }

        /// <summary>
        /// Works like IsFilePathValid but writes vmpFilePath and vmpFileName. For example, if
        /// "C:\p\Movie.vmp" and "C:\p\Movie(1).vmp" both exist, vmpFilePath becomes
        /// "C:\p\Movie(2).vmp", vmpFileName becomes "Movie(2)", and the result is true. A null or
        /// empty path returns false without a message.
        /// </summary>
        public static bool IsVmpFilePathValid(string strFilePath)
        {
            bool bReturn = false;

            try
            {
                if (!string.IsNullOrEmpty(strFilePath))
                {
                    // Only the text after the last separator is checked. With no separator,
                    // LastIndexOf gives -1, so the whole string is tested.
                    if (Regex.IsMatch(strFilePath.Substring(strFilePath.LastIndexOf(Path.DirectorySeparatorChar) + 1), INVALIDFILENAMECHAR))
                    {
                        // L3_MSG_EXPORT_SETTING_BAD_FILENAME_PMBCHECK=文件名含有无效字符,请重新输入
                        PbCore.PbMessageBox.ShowInvalidFileNameInputInfo(m_imParent);
                        return false;
                    }

                    // 分配后缀文件名
                    string dir = Path.GetDirectoryName(strFilePath);
                    string fName = Path.GetFileNameWithoutExtension(strFilePath);
                    string extension = Path.GetExtension(strFilePath);
                    // Stored before the length check. A path rejected as too long therefore still
                    // leaves these fields set to it.
                    vmpFilePath = strFilePath;
                    vmpFileName = fName;

                    // 路径超长
                    if (strFilePath.Length + TMPPATHLENGTH > MAXPATHLENGHT)
                    {
                        PbCore.PbMessageBox.ShowMaxPathOverInfo(m_imParent);
                        return false;
                    }

                    string NameFormat = "({0})";

                    string tmpFileName = fName;
                    // A format template with "{0}" where the file name goes, so each candidate
                    // name can be slotted in.
                    string tmpFilePath = dir + Path.DirectorySeparatorChar + "{0}" + extension;

                    // デフォルトの書き出し先のファイル名
                    string exportFile = string.Format(tmpFilePath, tmpFileName);
                    // ファイルが既に存在する場合
                    if (File.Exists(exportFile))
                    {
                        // 遍数
                        int i = 1;
                        // Numbering starts at 1 and stops at the first name that does not exist on
                        // disk. There is no upper bound on the count.
                        while (true)
                        {
                            tmpFileName = fName + string.Format(NameFormat, i);
                            exportFile = string.Format(tmpFilePath, tmpFileName);

                            // ファイルが存在しない場合、それが即ち書き出し先のファイル名
                            if (!File.Exists(exportFile))
                            {
                                break;
                            }

                            i++;
                        }
                    }
                    // The path is accepted at this point; the checks below can still reset the
                    // result to false.
                    bReturn = true;

                    // The paths differ only when a numbered name was chosen. In that case the
                    // length is checked again, because "(n)" adds at least three characters.
                    if (!vmpFilePath.Equals(exportFile, StringComparison.CurrentCultureIgnoreCase))
                    {
                        vmpFilePath = exportFile;
                        vmpFileName = tmpFileName;
                        if (exportFile.Length + TMPPATHLENGTH > MAXPATHLENGHT)
                        {
                            PbCore.PbMessageBox.ShowMaxPathOverInfo(m_imParent);
                            bReturn = false;
                        }
                        else if (Regex.IsMatch(vmpFileName, INVALIDFILENAMECHAR))
                        {
                            PbCore.PbMessageBox.ShowInvalidFileNameInputInfo(m_imParent);
                            bReturn = false;
                        }
                    }
                }
            }
            catch
            {
                PbCore.PbMessageBox.ShowUnKnownErrorInfo(m_imParent);
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// Runs the exporter for CurrentExportType and, only when it reports ErSucceeded, saves the
        /// project next to the result. A file export saves under the export file name; a web upload
        /// saves under the service type plus today's date. Nothing runs for EotUnknown or when no
        /// exporter exists for the type.
        /// </summary>
        public static void Export(Window ownerWindow)
        {
            if (ExportOptionType.EotUnknown != CurrentExportType)
            {
                ExporterBase p = GetExporter(CurrentExportType);
                if (p != null)
                {
                    ExportResult expResult = p.Export(ownerWindow);

                    // Pauses 1.5 seconds after a web upload when a quit command is pending. The
                    // pause runs before the result is inspected.
                    if (ExportOptionType.EotWebUpload == CurrentExportType && PbProjectMgr.IsExecuteQuitCommand)
                    {
                        Thread.Sleep(1500);
                    }

                    if (ExportResult.ErSucceeded == expResult)
                    {
                        string vmpPath = String.Empty;
                        string exportPath = String.Empty;
                        string vmpThumbnailPath = String.Empty;
                        BitmapSource bmpImage = null;
                        FacadeException facaExcep = null;

                        //B' 2013/10/10 vmcプロジェクトフォルダが存在しない場合、フォルダ作成 只有名称变更没有文件夹无法保存项目
                        if (!Directory.Exists(PBEnvironment.ProjectFolder))
                        {
                            Directory.CreateDirectory(PBEnvironment.ProjectFolder);
                        }
                        //E' 2013/10/10 vmcプロジェクトフォルダが存在しない場合、フォルダ作成 只有名称变更没有文件夹无法保存项目

                        // B'2013/12/12 #f23623 VMC:プロジェクト作成/プロジェクト開く/プロジェクト保存　の検証  
                        if(CurrentExportType == ExportOptionType.EotExportFile)
                        {
                            // Uses FileName, which IsFilePathValid may already have changed to its
                            // numbered form, so the project takes the same base name as the
                            // exported file.
                            vmpPath = PBEnvironment.ProjectFolder;
                            vmpPath += Path.DirectorySeparatorChar;
                            vmpPath += FileName;
                            vmpPath += ".vmp";

                            exportPath = FilePath;
                            
                            PbProjectMgr.GetImageByTime(out bmpImage);
                            // Builds the thumbnail name from a unique temp file name without its
                            // extension. For example, "...\Temp\tmpA1B2.tmp" yields
                            // "<ProjectFolder>\VMCtmpA1B2.JPG".
                            var tmpstrPath = Path.DirectorySeparatorChar + "VMC";
                            var tmpdir = Path.GetTempFileName();
                            // GetTempFileName creates an empty file on disk; it is deleted so that
                            // only its unique name is used.
                            File.Delete(tmpdir);
                            var fileName = tmpdir.Substring(tmpdir.LastIndexOf(Path.DirectorySeparatorChar) + 1, tmpdir.LastIndexOf('.') - tmpdir.LastIndexOf(Path.DirectorySeparatorChar) - 1);
                                        
                            tmpstrPath += fileName; 
                            tmpstrPath += ".JPG";
                            vmpThumbnailPath += PBEnvironment.ProjectFolder + tmpstrPath;

                            // Encodes the WPF frame as JPEG into memory, then loads those bytes
                            // through System.Drawing so they can be written to vmpThumbnailPath.
                            // Export has no catch, so a failure in encoding or saving propagates
                            // to its caller and the project is not saved.
                            var encoder = new JpegBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(bmpImage));
                            System.IO.MemoryStream ms = new System.IO.MemoryStream();
                            encoder.Save(ms);
                            Image temImage = Image.FromStream(ms);

                            temImage.Save(vmpThumbnailPath);

                            // The hidden attribute is set only after SaveProject has recorded the
                            // thumbnail path.
                            SaveProject(vmpPath, vmpThumbnailPath, exportPath);
                            File.SetAttributes(vmpThumbnailPath, FileAttributes.Hidden);
                        }
                        // E'2013/12/12 #f23623 VMC:プロジェクト作成/プロジェクト開く/プロジェクト保存　の検証  

                        if (CurrentExportType == ExportOptionType.EotWebUpload)
                        {
                            DateTime today = DateTime.Today;
                            // The short-date text uses the current culture. CheckTimeString then
                            // replaces separators such as "/" with spaces so the text can be part
                            // of a file name.
                            string strUploadTime = today.Date.ToString("d");
                            string strUploadTimeNew = PbExportManager.CheckTimeString(strUploadTime);
                            //要存放工程文件路径和名字
                            vmpPath = PBEnvironment.ProjectFolder;
                            vmpPath += Path.DirectorySeparatorChar;
                            vmpPath += PbCore.PBEnvironment.ServiceType;
                            vmpPath += " ";
                            vmpPath += strUploadTimeNew;
                            vmpPath += ".vmp";
                            // The project records the upload URL as its export path instead of a
                            // local file.
                            exportPath = FileUploadProgressDlg.UploadFileUrl;
                            // Adds the uploaded local file as project material before
                            // DeleteTempFile removes it and clears FileUploadProgressDlg.FilePath.
                            PbCore.PbMaterialMgr.AddIexploreMaterial(FileUploadProgressDlg.FilePath, out facaExcep);
                            
                            PbProjectMgr.GetImageByTime(out bmpImage);

                            string tmpstrPath = @"\VMC";
                            var tmpdir = Path.GetTempFileName();
                            File.Delete(tmpdir);
                            // Unlike the file branch, this name keeps its ".tmp" part, giving for
                            // example "VMCtmpA1B2.tmp.JPG".
                            var tmpName = tmpdir.Substring(tmpdir.LastIndexOf('\\') + 1);
                            tmpstrPath += tmpName;
                            tmpstrPath += ".JPG";
                            vmpThumbnailPath += PBEnvironment.ProjectFolder + tmpstrPath;

                            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(bmpImage));
                            System.IO.MemoryStream ms = new System.IO.MemoryStream();
                            encoder.Save(ms);
                            Image temImage = Image.FromStream(ms);
                            temImage.Save(vmpThumbnailPath);

                            //空間確保のためウエブアップロード処理完了前にVMP TP 削除処理
                            DeleteTempFile();

                            //ウエブアップロード完了後に保存
                            IsVmpFilePathValid(vmpPath);
                            SaveProject(vmpFilePath, vmpThumbnailPath, exportPath);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Removes the local upload file and the web export folder, and ignores any error from
        /// either delete. Directory.Delete(path) without the recursive flag removes only an empty
        /// folder.
        /// </summary>
        public static void DeleteTempFile()
        {
            if (File.Exists(FileUploadProgressDlg.FilePath))
            {
                try
                {
                    File.Delete(FileUploadProgressDlg.FilePath);
                }
                catch
                {
                }
            }
            if (Directory.Exists(WebExportMp4FileDir))
            {
                try
                {
                    Directory.Delete(WebExportMp4FileDir);
                }
                catch
                {
                }
            }
            // Cleared whether or not the delete succeeded, so later calls no longer see the old
            // file.
            FileUploadProgressDlg.FilePath = string.Empty;
        }

        /// <summary>
        /// Replaces each of / * \ : ? " &lt; &gt; | with a space, and turns null into an empty
        /// string. Example: "a/b:c" becomes "a b c".
        /// </summary>
        public static string CheckTimeString(string str)
        {
            string dateTimeStr = string.Empty;
            if (str == null)
            {
                dateTimeStr = string.Empty;
            }
            else
            {
                dateTimeStr = str.Replace(@"/", " ")
                    .Replace(@"*", " ")
                    .Replace(@"\", " ")
                    .Replace(@":", " ")
                    .Replace(@"?", " ")
                    .Replace(@"""", " ")
                    .Replace(@"<", " ")
                    .Replace(@">", " ")
                    .Replace(@"|", " ");
            }
            return dateTimeStr;
        }

        /// <summary>
        /// Writes the project twice to the same projectPath, in this order: first the XML that
        /// carries the thumbnail and export paths, then PbProjectMgr's save, owned by the main
        /// window's handle.
        /// </summary>
        public static void SaveProject(string projectPath, string thumbnailPath, string exportPath)
        {
            Briradex.PoolBar.FrameUI.DataModule.Project.ProjectMgr projectMgr = new Briradex.PoolBar.FrameUI.DataModule.Project.ProjectMgr();
            projectMgr.WriteXml(projectPath, thumbnailPath, exportPath);
            PbProjectMgr.SaveProject(projectPath, false, PbCore.WindowHandleGetter.GetWindowHandle(PbApplication.AppManager.CurrentApp.MainWindow));
        }

        /// <summary>
        /// Shows the movie-creating message over the export progress dialog, but only while
        /// IsCanOuterErrorShow is true.
        /// </summary>
        public static void RaiseTimelineOuterError()
        {
            if (m_bIsCanOuterErrorShow)
            {
                PbCore.PbMessageBox.ShowMovieCreatingInfo(m_imExportProgressDlg);
            }
        }

        #region Private Static Method
        /// <summary>
        /// Lazy cache. The first request for EotWebUpload creates a WebUploadExporter and stores
        /// it, and later requests return that same object. Types with no case return null and are
        /// never stored, so each request for them is evaluated again.
        /// </summary>
        private static ExporterBase GetExporter(ExportOptionType enExportOptionType)
        {
            ExporterBase exporter = m_ExporterTable[enExportOptionType] as ExporterBase;
            if (null == exporter)
            {
                switch (enExportOptionType)
                {
                    case ExportOptionType.EotExportFile:
                        exporter = new FileExporter();
                        break;
   
                    case ExportOptionType.EotWebUpload:
                        exporter = new WebUploadExporter();
                        break;
                    case ExportOptionType.EotExportToDisc:
                        exporter = new DiscExporter();
                        break;
 
                    default:
                        exporter = null;
                        break;
                }

                if (null != exporter)
                {
                    m_ExporterTable[enExportOptionType] = exporter;
                }
            }
            return exporter;
        }

        /// <summary>
        /// Validates the export file path and, on success, leaves the chosen path in FilePath and
        /// its name in FileName. Example: if "D:\Out\Trip.m2ts" exists and "D:\Out\Trip(1).m2ts"
        /// does not, FilePath becomes the latter, FileName becomes "Trip(1)", and the result is
        /// true. A null or empty path returns false with no message.
        /// </summary>
        public static bool IsFilePathValid(string strFilePath)
        {
            bool bReturn = false;

            try
            {
                if (!string.IsNullOrEmpty(strFilePath))
                {
                    // Tests only the final path segment; with no separator, the whole string is
                    // tested.
                    if (Regex.IsMatch(strFilePath.Substring(strFilePath.LastIndexOf(Path.DirectorySeparatorChar) + 1), INVALIDFILENAMECHAR))
                    {
                        // L3_MSG_EXPORT_SETTING_BAD_FILENAME_PMBCHECK=文件名含有无效字符,请重新输入
                        PbCore.PbMessageBox.ShowInvalidFileNameInputInfo(m_imParent);
                        return false;
                    }

                    // 分配后缀文件名
                    string dir = Path.GetDirectoryName(strFilePath);
                    string fName = Path.GetFileNameWithoutExtension(strFilePath);
                    string extension = Path.GetExtension(strFilePath);
                    // Set before the length check, so a rejected path still stays in FilePath and
                    // FileName.
                    m_strFilePath = strFilePath;
                    m_strFileName = fName;
                    // 路径超长
                    if (strFilePath.Length + TMPPATHLENGTH > MAXPATHLENGHT)
                    {
                        PbCore.PbMessageBox.ShowMaxPathOverInfo(m_imParent);
                        return false;
                    }

                    string NameFormat = "({0})";

                    string tmpFileName = fName;
                    string tmpFilePath = dir + Path.DirectorySeparatorChar + "{0}" + extension;

                    // デフォルトの書き出し先のファイル名
                    string exportFile = string.Format(tmpFilePath, tmpFileName);
                    // ファイルが既に存在する場合
                    if (File.Exists(exportFile))
                    {
                        // 遍数
                        int i = 1;
                        // Stops at the first "name(n)" that does not exist, with n starting at 1.
                        while (true)
                        {
                            tmpFileName = fName + string.Format(NameFormat, i);
                            exportFile = string.Format(tmpFilePath, tmpFileName);

                            // ファイルが存在しない場合、それが即ち書き出し先のファイル名
                            if (!File.Exists(exportFile))
                            {
                                break;
                            }

                            i++;
                        }
                    }
                    bReturn = true;

                    // Case-insensitive, so only a switch to a numbered name triggers the second
                    // length and character checks.
                    if (!m_strFilePath.Equals(exportFile, StringComparison.CurrentCultureIgnoreCase))
                    {
                        m_strFilePath = exportFile;
                        m_strFileName = tmpFileName;
                        if (exportFile.Length + TMPPATHLENGTH > MAXPATHLENGHT)
                        {
                            PbCore.PbMessageBox.ShowMaxPathOverInfo(m_imParent);
                            bReturn = false;
                        }
                        else if (Regex.IsMatch(m_strFileName, INVALIDFILENAMECHAR))
                        {
                            PbCore.PbMessageBox.ShowInvalidFileNameInputInfo(m_imParent);
                            bReturn = false;
                        }
                    }
                }
            }
            catch
            {
                PbCore.PbMessageBox.ShowUnKnownErrorInfo(m_imParent);
                bReturn = false;
            }

            return bReturn;
        }
        #endregion

        /// <summary>
        /// Keeps an existing web, SD, AVCHD or HDV choice. Any other value, including EmtUnknown
        /// and EmtWb3DAvchdFile, is derived again from PBEnvironment.UseFor, and an unrecognised
        /// UseFor falls back to the HD mapping.
        /// </summary>
        private static void InitializeExportFileType()
        {
            // 用户选择文件类型时，不要再从ini文件读取
            if (ExportMediaType.EmtWebFile != m_enExportFileType
                && ExportMediaType.EmtSdFile != m_enExportFileType
                && ExportMediaType.EmtAvchdFile != m_enExportFileType
                && ExportMediaType.EmtHdvFile != m_enExportFileType)
            {
                // 书き出し先文件类型
                switch (PBEnvironment.UseFor)
                {
                    case VALUEMEANING.RESOLUTIONTYPEHD:
                        InitializeExportFileTypeHD();
                        break;

                    case VALUEMEANING.RESOLUTIONTYPESD:
                        InitializeExportFileTypeSD();
                        break;
                    case VALUEMEANING.RESOLUTIONTYPEWEB:
                        InitializeExportFileTypeWeb();
                        break;
                    default:
                        InitializeExportFileTypeHD();
                        break;
                }
            }
        }

        /// <summary>
        /// HDV maps to EmtHdvFile and AVCHD to EmtAvchdFile; any other HDType value gives
        /// EmtWb3DAvchdFile.
        /// </summary>
        private static void InitializeExportFileTypeHD()
        {
            if (VALUEMEANING.HDTYPEHDV == PBEnvironment.HDType)
            {
                m_enExportFileType = ExportMediaType.EmtHdvFile;
            }
            else if (VALUEMEANING.HDTYPEAVCHD == PBEnvironment.HDType)
            {
                m_enExportFileType = ExportMediaType.EmtAvchdFile;
            }
            else
            {
                m_enExportFileType = ExportMediaType.EmtWb3DAvchdFile;
            }
        }

        private static void InitializeExportFileTypeSD()
        {
            m_enExportFileType = ExportMediaType.EmtSdFile;
        }

        private static void InitializeExportFileTypeWeb()
        {
            m_enExportFileType = ExportMediaType.EmtWebFile;
        }
        /// <summary>
        /// Builds "&lt;PBEnvironment.ExporteFolder&gt;\&lt;name&gt;&lt;extension&gt;" and stores
        /// both the name and the path. The name defaults to the template name. For templates other
        /// than TEMPLATEID that contain titles, a non-empty main-title description replaces it
        /// after invalid characters are stripped, spaces are trimmed and the result is cut to 50
        /// characters.
        /// </summary>
        public static void InitializeFilePath()
        {
            string dir = PBEnvironment.ExporteFolder;
            dir += Path.DirectorySeparatorChar;


            Template tmpl = PbTemplateMgr.GetCurrentTemplate();
            m_strFileName = tmpl.Name;

            if (!string.Equals(tmpl.Id, TEMPLATEID, StringComparison.CurrentCultureIgnoreCase)
                && tmpl.Count > 0)
            {
                // イニシャル値としてノーマルタイトル１＆２を探す
                string desc = string.Empty;
                // No break, so when several titles are main titles, the last one's description
                // wins.
                foreach (ITitle title in tmpl)
                {
                    if (title.TitleType == TITLETYPE_MAINTITLE)
                    {
                        desc = title.Description;
                    }
                }

                if (!string.IsNullOrEmpty(desc))
                {
                    // Example: " My:Trip? " becomes "MyTrip". If stripping leaves nothing, the
                    // template name is used unchanged.
                    m_strFileName = Regex.Replace(desc, INVALIDFILENAMECHAR, "").Trim();

                    if (!string.IsNullOrEmpty(m_strFileName))
                    {
                        if (m_strFileName.Length > MAXFILENAMELENGHT)
                        {
                            m_strFileName = m_strFileName.Substring(0, MAXFILENAMELENGHT);
                        }
                    }
                    else
                    {
                        // テンプレート名が不正の場合、デフォルト値
                        m_strFileName = tmpl.Name;
                    }
                }
            }

            dir += m_strFileName;

            // Reads the m_iMovieUseFor and HDTypeExportMgr fields, which start from PBEnvironment
            // and can be changed through their properties. An unrecognised use, or an HD type
            // other than HDV or AVCHD, gets MVCEXTENSION.
            switch (m_iMovieUseFor)
            {
                case VALUEMEANING.RESOLUTIONTYPEHD:
                    if (VALUEMEANING.HDTYPEHDV == HDTypeExportMgr)
                    {
                        dir += HDVEXTENSION;
                    }
                    else if (VALUEMEANING.HDTYPEAVCHD == HDTypeExportMgr)
                    {
                        dir += AVCHDEXTENSION;
                    }
                    else
                    {
                        dir += MVCEXTENSION;
                    }
                    break;
                case VALUEMEANING.RESOLUTIONTYPESD:
                    dir += MPEG2EXTENSION;
                    break;
                case VALUEMEANING.RESOLUTIONTYPEWEB:
                    dir += MP4EXTENSION;
                    break;
                default:
                    dir += MVCEXTENSION;
                    break;
            }

            m_strFilePath = dir;
        }

        /// <summary>
        /// Runs only while the field is still ERAVCQError, so a quality already set is kept. An
        /// unrecognised environment value becomes ERAVCQAvcs.
        /// </summary>
        private static void InitializeAVCHDQuality()
        {
            if (RenderAVCHDQuality.ERAVCQError == m_enAVCHDQuality)
            {
                switch (PBEnvironment.AVCHDQuality)
                {
                    case VALUEMEANING.AVCHDQUANLITYAVCSCHD:
                        m_enAVCHDQuality = RenderAVCHDQuality.ERAVCQAvcs;
                        break;
                    case VALUEMEANING.AVCHDQUANLITYAVCHD222:
                        m_enAVCHDQuality = RenderAVCHDQuality.ERAVCQAvchd222;
                        break;
                    case VALUEMEANING.AVCHDQUANLITYAVCHD555:
                        m_enAVCHDQuality = RenderAVCHDQuality.ERAVCQAvchd555;
                        break;
                    default:
                        m_enAVCHDQuality = RenderAVCHDQuality.ERAVCQAvcs;
                        break;
                }
            }
        }

        /// <summary>
        /// Same pattern as the AVCHD step: fills the field only from the ERMPEG2QError state, and
        /// an unknown value becomes ERMPEG2QTv.
        /// </summary>
        private static void InitializeMPEG2Quality()
        {
            if (RenderMPEG2Quality.ERMPEG2QError == m_enMPEG2Quality)
            {
                switch (PBEnvironment.MPEG2Quality)
                {
                    case VALUEMEANING.MPEG2TV:
                        m_enMPEG2Quality = RenderMPEG2Quality.ERMPEG2QTv;
                        break;
                    case VALUEMEANING.MPEG2HD:
                        m_enMPEG2Quality = RenderMPEG2Quality.ERMPEG2QHd;
                        break;
                    case VALUEMEANING.MPEG2HI:
                        m_enMPEG2Quality = RenderMPEG2Quality.ERMPEG2QHigh;
                        break;
                    default:
                        m_enMPEG2Quality = RenderMPEG2Quality.ERMPEG2QTv;
                        break;
                }
            }
        }

        /// <summary>
        /// Fills the field only from the ERMP4AVCQError state. Eight environment values map to
        /// qualities, and anything else becomes ERMP4AVCQ320240Pf30.
        /// </summary>
        private static void InitializeMP4AVCQuality()
        {
            if (m_enMP4AVCQuality == RenderMP4AVCQuality.ERMP4AVCQError)
            {
                switch (PBEnvironment.MP4Quality)
                {
                    case VALUEMEANING.MP4QUALITYAVCPF30:
                        m_enMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQ640480Pf30;
                        break;
                    case VALUEMEANING.MP4QUALITYAVCPF60:
                        m_enMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQ640480Pf60;
                        break;
                    case VALUEMEANING.MP4QUALITYAVC60PF60:
                        m_enMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQ1920Pf60;
                        break;
                    case VALUEMEANING.MP4QUALITYMPEG30:
                        m_enMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQ320240Pf30;
                        break;
                    case VALUEMEANING.MP4QUALITYMPEG60:
                        m_enMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQ320240Pf60;
                        break;
                    case VALUEMEANING.MP4QUALITYLOW:
                        m_enMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQLow;
                        break;
                    case VALUEMEANING.MP4QUALITYSW720:
                        m_enMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQSw720;
                        break;
                    case VALUEMEANING.MP4QUALITYSW360:
                        m_enMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQSw360;
                        break;
                    default:
                        m_enMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQ320240Pf30;
                        break;
                }
            }
        }

        /// <summary>
        /// Maps the current project's 16:9, 16:10 or 4:3 aspect. For any other aspect the field
        /// keeps its previous value, which starts as ERATUnknown.
        /// </summary>
        private static void InitializeAspectType()
        {
            if (AspectType.Aspect16X9 == PbProjectMgr.CurrentProject.Aspect)
            {
                m_enAspectType = RenderAspectType.ERATWidescreen;
            }
            else if (AspectType.Aspect16X10 == PbProjectMgr.CurrentProject.Aspect)
            {
                m_enAspectType = RenderAspectType.ERATWideScreen1610;
            }
            else if (AspectType.Aspect4X3 == PbProjectMgr.CurrentProject.Aspect)
            {
                m_enAspectType = RenderAspectType.ERATStandard;
            }
        }

        /// <summary>
        /// Fills the field only while it is EsdUnknown: NTSC maps to EsdNTSC and every other format
        /// to EsdPAL.
        /// </summary>
        private static void InitializeVideoMode()
        {
            if (m_enVideoMode == ExportStandar.EsdUnknown)
            {
                if (VALUEMEANING.VIDEOFORMATNTSC == PBEnvironment.Format)
                {
                    m_enVideoMode = ExportStandar.EsdNTSC;
                }
                else
                {
                    m_enVideoMode = ExportStandar.EsdPAL;
                }
            }
        }

        /// <summary>
        /// Overwritten on every call: only OPTIMIZEOFF gives EEVNoEnhance, and any other Optimize
        /// value gives EEVEnhance.
        /// </summary>
        private static void InitializeEnhanceVideo()
        {
            if (VALUEMEANING.OPTIMIZEOFF == PBEnvironment.Optimize)
            {
                m_enEnhanceVideo = RenderEnhanceVideo.EEVNoEnhance;
            }
            else
            {
                m_enEnhanceVideo = RenderEnhanceVideo.EEVEnhance;
            }
        }

        /// <summary>
        /// Chooses the frame size from PBEnvironment.UseFor, not from m_iMovieUseFor. For HD, an
        /// HDV file forces the AVCHD1440 width, and otherwise the AVCHD quality picks the width.
        /// For web, WEB320 x WEB240 applies unless the MP4 quality is 1920Pf60, Sw720 (1280 x 720)
        /// or Sw360 (640 x 360). For any other UseFor value, width and height keep their previous
        /// values.
        /// </summary>
        public static void InitializeWidthAndHeight()
        {
            switch (PBEnvironment.UseFor)
            {
                case VALUEMEANING.RESOLUTIONTYPESD:
                    m_uiWidth = MOVIEWIDTH.SD720;
                    m_uiHeight = MOVIEHEIGHT.SD480;
                    break;
                case VALUEMEANING.RESOLUTIONTYPEHD:
                    m_uiHeight = MOVIEHEIGHT.HD1080;
                    if (ExportMediaType.EmtHdvFile == m_enExportFileType)
                    {
                        m_uiWidth = MOVIEWIDTH.AVCHD1440;
                    }
                    else
                    {
                        switch (m_enAVCHDQuality)
                        {
                            case RenderAVCHDQuality.ERAVCQAvcs:
                                m_uiWidth = MOVIEWIDTH.AVC1920;
                                break;
                            case RenderAVCHDQuality.ERAVCQAvchd222:
                                m_uiWidth = MOVIEWIDTH.AVCHD1920;
                                break;
                            case RenderAVCHDQuality.ERAVCQAvchd555:
                                m_uiWidth = MOVIEWIDTH.AVCHD1440;
                                break;
                            default:
                                m_uiWidth = MOVIEWIDTH.AVC1920;
                                break;
                        }
                    }
                    break;
                case VALUEMEANING.RESOLUTIONTYPEWEB:
                    m_uiWidth = MOVIEWIDTH.WEB320;
                    m_uiHeight = MOVIEHEIGHT.WEB240;

                    switch (m_enMP4AVCQuality)
                    {
                        case RenderMP4AVCQuality.ERMP4AVCQ1920Pf60:
                            m_uiWidth = MOVIEWIDTH.WIDTH1920;
                            m_uiHeight = MOVIEHEIGHT.HEIGHT1080;
                            break;
                        case RenderMP4AVCQuality.ERMP4AVCQSw720:
                            m_uiWidth = MOVIEWIDTH.WIDTH1280;
                            m_uiHeight = 720;
                            break;
                        case RenderMP4AVCQuality.ERMP4AVCQSw360:
                            m_uiWidth = MOVIEWIDTH.WIDTH640;
                            m_uiHeight = 360;
                            break;
                    }
                    break;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Selects which exporter Export and GetExporter use. EotUnknown, the starting value, makes
        /// Export do nothing.
        /// </summary>
        public static ExportOptionType CurrentExportType
        {
            get
            {
                return m_CurrentExportType;
            }
            set
            {
                m_CurrentExportType = value;
            }
        }

        public static string ExportFolderExportMgr
        {
            get
            {
                return m_strExportFolder;
            }
            set
            {
                m_strExportFolder = value;
            }
        }

        /// <summary>
        /// Also written by IsFilePathValid and InitializeFilePath. Export uses it as the base name
        /// of the project file.
        /// </summary>
        public static string FileName
        {
            get
            {
                return m_strFileName;
            }

            set
            {
                m_strFileName = value;
            }
        }

        /// <summary>
        /// Holds the full export target. IsFilePathValid and InitializeFilePath overwrite it, and
        /// Export records it as the project's export path.
        /// </summary>
        public static string FilePath
        {
            get
            {
                return m_strFilePath;
            }

            set
            {
                m_strFilePath = value;
            }
        }

        public static ExportMediaType ExportFileType
        {
            get
            {
                return m_enExportFileType;
            }
            set
            {
                m_enExportFileType = value;
            }
        }

        // vmcでプロジェクトを保存時、VMP作成のタイムアウトする 
        public static bool OutPutExportFileType
        {
            get
            {
                return m_ForExportFileType;
            }

            set
            {
                m_ForExportFileType = value;
            }
        }

        public static bool ShortKeyClosed
        {
            get
            {
                return m_ShortKeyClosed;
            }

            set
            {
                m_ShortKeyClosed = value;
            }
        }

        public static int MovieUseFor
        {
            get
            {
                return m_iMovieUseFor;
            }

            set
            {
                m_iMovieUseFor = value;
            }
        }

        public static int HDTypeExportMgr
        {
            get
            {
                return m_iHDType;
            }
            set
            {
                m_iHDType = value;
            }
        }

        public static RenderAVCHDQuality AVCHDQuality
        {
            get
            {
                return m_enAVCHDQuality;
            }
            set
            {
                m_enAVCHDQuality = value;
            }
        }

        /// <summary>
        /// Holds the raw integer quality captured from PBEnvironment. No code in this class keeps
        /// it in step with the AVCHDQuality enum property.
        /// </summary>
        public static int AVCHDQualityExportMgr
        {
            get
            {
                return m_iAVCHDQuality;
            }
            set
            {
                m_iAVCHDQuality = value;
            }
        }

        public static RenderMPEG2Quality MPEG2Quality
        {
            get
            {
                return m_enMPEG2Quality;
            }
            set
            {
                m_enMPEG2Quality = value;
            }
        }

        public static int MPEG2QualityExportMgr
        {
            get
            {
                return m_iMPEG2Quality;
            }
            set
            {
                m_iMPEG2Quality = value;
            }
        }

        public static RenderMP4AVCQuality MP4AVCQuality
        {
            get
            {
                return m_enMP4AVCQuality;
            }
            set
            {
                m_enMP4AVCQuality = value;
            }
        }

        public static int MP4QualityExportMgr
        {
            get
            {
                return m_iMP4Quality;
            }
            set
            {
                m_iMP4Quality = value;
            }
        }

        /// <summary>
        /// The getter calls InitializeAspectType first, so a value stored through the setter is
        /// replaced on the next read whenever the project aspect is 16:9, 16:10 or 4:3.
        /// </summary>
        public static RenderAspectType VideoAspectType
        {
            get
            {
                InitializeAspectType();
                return m_enAspectType;
            }
            set
            {
                m_enAspectType = value;
            }
        }

        public static ExportStandar VideoMode
        {
            get
            {
                return m_enVideoMode;
            }
            set
            {
                m_enVideoMode = value;
            }
        }

        public static int VideoFormatExportMgr
        {
            get
            {
                return m_iVideoFormat;
            }
            set
            {
                m_iVideoFormat = value;
            }
        }

        public static RenderEnhanceVideo EnhanceVideo
        {
            get
            {
                return m_enEnhanceVideo;
            }
            set
            {
                m_enEnhanceVideo = value;
            }
        }

        public static int OptimizeExportMgr
        {
            get
            {
                return m_iOptimize;
            }
            set
            {
                m_iOptimize = value;
            }
        }

        /// <summary>
        /// Zero until InitializeWidthAndHeight sets it for an SD, HD or web use.
        /// </summary>
        public static uint VideoWidth
        {
            get
            {
                return m_uiWidth;
            }
            set
            {
                m_uiWidth = value;
            }
        }

        public static uint VideoHeight
        {
            get
            {
                return m_uiHeight;
            }
            set
            {
                m_uiHeight = value;
            }
        }

        // PMB
        public static PMBLabels AllPMBLabels
        {
            // Creates a PMBLabels instance on first read if none was assigned, so this getter does
            // not return null.
            get
            {
                if (null == m_allPMBLabels)
                {
                    m_allPMBLabels = new PMBLabels();
                }
                return m_allPMBLabels;
            }
            set
            {
                m_allPMBLabels = value;
            }
        }

        public static IPMBLabel PMBLabelParent
        {
            // Defaults on first read to the root label of AllPMBLabels, which may itself create
            // the label collection.
            get
            {
                if (null == m_PMBLabelParent)
                {
                    m_PMBLabelParent = AllPMBLabels.PMBLabelRoot;
                }
                return m_PMBLabelParent;
            }
            set
            {
                m_PMBLabelParent = value;
            }
        }

        public static IList<IPMBLabel> PMBLabelList
        {
            get
            {
                return m_PMBLabelList;
            }
            set
            {
                m_PMBLabelList = value;
            }
        }

        public static string PMBNewLabelName
        {
            get
            {
                return m_strNewLabelName;
            }
            set
            {
                m_strNewLabelName = value;
            }
        }

        /// <summary>
        /// Starts as the result of CheckedPMBInstalled, evaluated once when the type is first used.
        /// A later set replaces that result.
        /// </summary>
        public static bool IsPMBInstalled
        {
            get
            {
                return m_bIsPMBInstalled;
            }
            set
            {
                m_bIsPMBInstalled = value;
            }
        }

        /// <summary>
        /// Reports installed only when PBEnvironment.PMBPath is non-empty, the trimmed path names
        /// an existing file, and the helper facade says PMB is available. A null facade or an
        /// exception from File.Exists counts as not installed. The result is also stored in
        /// m_bIsPMBInstalled.
        /// </summary>
        private static bool CheckedPMBInstalled()
        {
            bool bIsInstalled = true;
            if (string.IsNullOrEmpty(PBEnvironment.PMBPath))
            {
                bIsInstalled = false;
            }
            else
            {
                try
                {
                    if (!File.Exists(PBEnvironment.PMBPath.Trim()))
                    {
                        bIsInstalled = false;
                    }
                }
                catch
                {
                    bIsInstalled = false;
                }
            }

            IHelperFacade pbHelperFacade = PbFacadeManager.CreateHelperFacde();
            bool bIsPMBAvalible = false;
            if (null != pbHelperFacade)
            {
                bIsPMBAvalible = pbHelperFacade.PmbCheckAvailable();
            }

            if (bIsInstalled && !bIsPMBAvalible)
            {
                bIsInstalled = false;
            }

            m_bIsPMBInstalled = bIsInstalled;

            return bIsInstalled;
        }

        /// <summary>
        /// Replaces the whole label collection with a freshly created one and copies its checked
        /// names and checked label list into the fields that CheckedLabelNames reads.
        /// </summary>
        private static void InitializePMBCheckedLabel()
        {
            PMBLabels tmpPMBLabels = new PMBLabels();
            if (null != tmpPMBLabels)
            {
                AllPMBLabels = tmpPMBLabels;
                m_strCheckedLabelNames = tmpPMBLabels.CheckedLabelsNames;
                m_PMBLabelList = tmpPMBLabels.PMBCheckedLabelList;
            }
        }

        public static int WithLabels
        {
            get
            {
                return m_iWithLabels;
            }
            set
            {
                m_iWithLabels = value;
            }
        }

        /// <summary>
        /// The getter writes state as it reads. With no labels selected it clears the names. If PMB
        /// is installed and no names, new label, GUIDs or checked labels exist, it loads the
        /// default label text and makes it unique. If a new label name exists but no checked names
        /// do, it uses the new label name. It reads m_PMBLabelList.Count, so
        /// InitializePMBCheckedLabel must have assigned the list first. Once a name is stored,
        /// later reads return it unchanged.
        /// </summary>
        public static string CheckedLabelNames
        {
            get
            {
                if (VALUEMEANING.WITHLABLESNONE == m_iWithLabels)
                {
                    m_strCheckedLabelNames = string.Empty;
                }
                else
                {
                    if (m_bIsPMBInstalled)
                    {
                        if (string.IsNullOrEmpty(m_strCheckedLabelNames)
                            && string.IsNullOrEmpty(m_strNewLabelName))
                        {
                            if (((null == m_CheckedLabelsGUID) || (m_CheckedLabelsGUID.Length == 0))
                                && (m_PMBLabelList.Count == 0))
                            {
                                m_strCheckedLabelNames = StringLoader.GlobalStringLoader.GetString("D_OPT_STR_13");
                                m_strCheckedLabelNames = CheckLabelNameUnique(m_strCheckedLabelNames);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(m_strCheckedLabelNames))
                            {
                                m_strCheckedLabelNames = m_strNewLabelName;
                            }
                        }
                    }
                }

                return m_strCheckedLabelNames;
            }
            set
            {
                m_strCheckedLabelNames = value;
            }
        }
        /// <summary>
        /// Gathers every non-empty existing label name, then appends "(n)" until no existing label
        /// matches. Example: with "Label" and "Label(1)" present, the result is "Label(2)". The
        /// result is also left in m_strNewLabelName.
        /// </summary>
        static private string CheckLabelNameUnique(string labelName)
        {
            List<string> oldLabelNameList = new List<string>();

            if (null != AllPMBLabels.PMBLabelList)
            {
                foreach (IPMBLabel pbLabel in AllPMBLabels.PMBLabelList)
                {
                    if (!string.IsNullOrEmpty(pbLabel.LabelName))
                    {
                        oldLabelNameList.Add(pbLabel.LabelName);
                    }
                }
            }

            // Assigned before each Exists call, because PredicateCondition compares against this
            // static field rather than taking the candidate name as an argument.
            m_strNewLabelName = labelName;
            // ラベル名の重複がないか、チェックして
            // 重複がある場合、ファイル名の後に續く番号を増やす
            if (oldLabelNameList.Exists(PredicateCondition))
            {
                // 遍数
                int i = 1;
                while (true)
                {
                    m_strNewLabelName = string.Format(labelName + "({0})", i);

                    // ファイルが存在しない場合、それが即ちラベル名
                    if (!oldLabelNameList.Exists(PredicateCondition))
                    {
                        break;
                    }

                    i++;
                }
            }

            return m_strNewLabelName;
        }
        /// <summary>
        /// An ordinal, case-sensitive comparison with m_strNewLabelName, so "label" and "Label"
        /// count as different names.
        /// </summary>
        private static bool PredicateCondition(string strLableName)
        {
            return m_strNewLabelName.Equals(strLableName);
        }

        /// <summary>
        /// Starts from PBEnvironment.CheckedLabelsGUID. CheckedLabelNames treats null or empty as
        /// "no labels chosen".
        /// </summary>
        public static string[] CheckedLabelsGUID
        {
            get
            {
                return m_CheckedLabelsGUID;
            }
            set
            {
                m_CheckedLabelsGUID = value;
            }
        }

        /// <summary>
        /// Gates RaiseTimelineOuterError: while false, that method shows nothing.
        /// </summary>
        public static bool IsCanOuterErrorShow
        {
            get
            {
                return m_bIsCanOuterErrorShow;
            }
            set
            {
                m_bIsCanOuterErrorShow = value;
            }
        }

        public static IMessageBoxParent ExportProgressDalog
        {
            get
            {
                return m_imExportProgressDlg;
            }
            set
            {
                m_imExportProgressDlg = value;
            }
        }

        /// <summary>
        /// Owner of every message box shown by IsFilePathValid and IsVmpFilePathValid; null until
        /// something assigns it.
        /// </summary>
        public static IMessageBoxParent Parent
        {
            get
            {
                return m_imParent;
            }
            set
            {
                m_imParent = value;
            }
        }

        public static bool IsMemoryEnough
        {
            get
            {
                return m_bIsMemoryEnough;
            }
            set
            {
                m_bIsMemoryEnough = value;
            }
        }

        public static bool IsDiscSpaceLess
        {
            get
            {
                return m_bIsDiscSpaceLess;
            }
            set
            {
                m_bIsDiscSpaceLess = value;
            }
        }

        /// <summary>
        /// Asks the helper facade whether the current export folder is registered, and starts the
        /// force-register flag at the same value.
        /// </summary>
        private static void InitializeIsExportFolderRegistered()
        {
            IHelperFacade pbHelperFacade = PbFacadeManager.CreateHelperFacde();
            m_bIsRegisteredFolder = pbHelperFacade.IsRegisteredPath(m_strExportFolder);
            m_bIsForceToRegisterFolder = m_bIsRegisteredFolder;
        }

        public static bool IsRegisteredFolder
        {
            get
            {
                return m_bIsRegisteredFolder;
            }
            set
            {
                m_bIsRegisteredFolder = value;
            }
        }

        public static bool IsForceToRegisterFolder
        {
            get
            {
                return m_bIsForceToRegisterFolder;
            }
            set
            {
                m_bIsForceToRegisterFolder = value;
            }
        }

        public static bool ExportMode
        {
            get
            {
                return m_bExportMode;
            }
            set
            {
                m_bExportMode = value;
            }
        }

        public static string SelectedServiceType
        {
            get
            {
                return m_SelectedServiceType;
            }
            set
            {
                m_SelectedServiceType = value;
            }
        }

        public static RenderMP4AVCQuality WebMP4AVCQuality
        {
            get
            {
                return m_enWebMP4AVCQuality;
            }
            set
            {
                m_enWebMP4AVCQuality = value;
            }
        }

        public static string WebExportMp4FileName
        {
            get
            {
                return m_WebExportMp4FileName;
            }
            set
            {
                m_WebExportMp4FileName = value;
            }
        }

        public static string WebExportMp4FileDir
        {
            get
            {
                return m_WebExportMp4FileDir;
            }
            set
            {
                m_WebExportMp4FileDir = value;
            }
        }

        public static int WebExportMp4OutPoint
        {
            get
            {
                return m_WebExportMp4OutPoint;
            }
            set
            {
                m_WebExportMp4OutPoint = value;
            }
        }

        public static bool Cover3DTo2DIsChecked
        {
            get
            {
                // Backed by a static field that starts false, so the last value set stays for
                // later exports in the same process.
                return Judge3DTo2DIsChecked;
            }
            set
            {
                Judge3DTo2DIsChecked = value;
            }
        }

        #endregion

        #region Private Filed

        // 书き出しマネージャ
        private static ExportOptionType m_CurrentExportType = ExportOptionType.EotUnknown;

        // 書き出し先フォルダ
        private static string m_strExportFolder = PBEnvironment.ExporteFolder;

        // 書き出し先ファイル名
        private static string m_strFileName = string.Empty;

        // 書き出し先ファイルパス
        private static string m_strFilePath = string.Empty;

        // 書き出し先ファイル種別
        private static ExportMediaType m_enExportFileType = ExportMediaType.EmtUnknown;

        // 書き出し先ファイル種別を使用するかどうか
        // vmcでプロジェクトを保存時、VMP作成のタイムアウトする 
        private static bool m_ForExportFileType = true;
        private static bool m_ShortKeyClosed = true;

        // ムービー使用用途
        private static int m_iMovieUseFor = PBEnvironment.UseFor;

        // HD ムービータイプ
        private static int m_iHDType = PBEnvironment.HDType;

        // AVCHDの画質
        private static RenderAVCHDQuality m_enAVCHDQuality = RenderAVCHDQuality.ERAVCQError;
        /// <summary>
        /// Like the other fields initialised from PBEnvironment, this captures the environment
        /// value when the type is first used. Later changes to PBEnvironment do not reach it unless
        /// its property is set.
        /// </summary>
        private static int m_iAVCHDQuality = PBEnvironment.AVCHDQuality;

        // MPEG2の画質
        private static RenderMPEG2Quality m_enMPEG2Quality = RenderMPEG2Quality.ERMPEG2QError;
        private static int m_iMPEG2Quality = PBEnvironment.MPEG2Quality;

        // MP4AVCの画質
        private static RenderMP4AVCQuality m_enMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQError;
        private static int m_iMP4Quality = PBEnvironment.MP4Quality;

        // アスペクト比
        private static RenderAspectType m_enAspectType = RenderAspectType.ERATUnknown;

        // ビデオモード
        private static ExportStandar m_enVideoMode = new ExportStandar();

        // ビデオフォーマット
        private static int m_iVideoFormat = PBEnvironment.Format;

        // 高画質（動くぶんを優先を作成する）
        private static RenderEnhanceVideo m_enEnhanceVideo = RenderEnhanceVideo.EEVNoEnhance;

        // 动作优先
        private static int m_iOptimize = PBEnvironment.Optimize;

        // 書き出しの場合に、動画の大きさ
        private static uint m_uiWidth = 0;
        /// <summary>
        /// Stays 0 until InitializeWidthAndHeight handles an SD, HD or web use.
        /// </summary>
        private static uint m_uiHeight = 0;

        //PMB
        private static PMBLabels m_allPMBLabels = null;
        private static IPMBLabel m_PMBLabelParent = null;
        // 作成ディスクに添付するラベル
        private static IList<IPMBLabel> m_PMBLabelList = null;
        private static string m_strNewLabelName = string.Empty;
        /// <summary>
        /// Static field initialisers run in textual order, so this check runs during type
        /// initialisation, after the fields above it are set.
        /// </summary>
        private static bool m_bIsPMBInstalled = CheckedPMBInstalled();

        // 作成ディスクに添付するラベル
        private static int m_iWithLabels = PBEnvironment.WithLabels;
        private static string m_strCheckedLabelNames = string.Empty;
        private static string[] m_CheckedLabelsGUID = PBEnvironment.CheckedLabelsGUID;

        // マルチスレッドのとき、経過ダイアログ非表示フラグ
        private static bool m_bIsCanOuterErrorShow = true;
        // 書き出し中ダイアログ
        private static IMessageBoxParent m_imExportProgressDlg = null;
        // 親Window
        private static IMessageBoxParent m_imParent = null;

        // 书き出し前にメモリチェックの結果
        private static bool m_bIsMemoryEnough = true;

        // DVD/BDの容量が不足することがあったら、Trueに設置する
        private static bool m_bIsDiscSpaceLess = false;

        // 保存先フォルダ一致かどうか
        private static bool m_bIsRegisteredFolder = false;
        private static bool m_bIsForceToRegisterFolder = false;

        //ウエブ
        private static bool m_bExportMode = false;
        private static string m_SelectedServiceType = string.Empty;
        /// <summary>
        /// Starts in the ERMP4AVCQError state and is changed only through WebMP4AVCQuality.
        /// </summary>
        private static RenderMP4AVCQuality m_enWebMP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQError;

        private static string m_WebExportMp4FileName = string.Empty;
        /// <summary>
        /// DeleteTempFile removes this folder after a web upload.
        /// </summary>
        private static string m_WebExportMp4FileDir = string.Empty;
        private static int m_WebExportMp4OutPoint = -1;

        // B'2013/04/27 3D 支持100%正片 3D对应2D切り替えボタンは最後に押したのが継承できない
        private static bool Judge3DTo2DIsChecked = false;
        // E'2013/04/27 3D 支持100%正片 3D对应2D切り替えボタンは最後に押したのが継承できない
        #endregion


    }
}
