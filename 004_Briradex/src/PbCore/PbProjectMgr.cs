using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Briradex.PoolBar.FrameUI.DataModule.Project;
using Poolbar.DataSource.TemplateData;

namespace PbCore
{
    /// <summary>
    /// The project: the current project (a new one from the start), whether it changed since it
    /// was last saved, making a new one, loading and saving the project file (ProjectFile) and the
    /// events around them, and the program-wide states the other parts share through it.
    /// The timeline part is in PbProjectMgr.Timeline.cs, the preview part in PbProjectMgr.Preview.cs.
    /// </summary>
    public partial class PbProjectMgr
    {
        /// <summary>
        /// The name a new project is offered to be saved under; {0} is ProjectIndex.
        /// </summary>
        public const string PROJECT_NAME_FORMAT = "Project {0}.vmp";

        private static readonly PbProjectMgr s_Instance = new PbProjectMgr();
        private static PbProject s_CurrentProject = new PbProject();
        private static bool s_IsChanged;
        private static LoadProjectBeginEventHandler s_LoadProjectBegin;
        private static LoadProjectEndEventHandler s_LoadProjectEnd;
        private static CreateProjectEventHandler s_ProjectCreated;

        private PbProjectMgr()
        {
        }

        /// <summary>
        /// The one manager, for the members that work on an instance.
        /// </summary>
        public static PbProjectMgr MgrInstance
        {
            get { return s_Instance; }
        }

        public static PbProject CurrentProject
        {
            get { return s_CurrentProject; }
        }

        #region states
        /// <summary>Changed since it was made, loaded or last saved.</summary>
        public static bool IsChanged
        {
            get { return s_IsChanged; }
        }

        public static bool IsProjectChanged
        {
            get { return s_IsChanged; }
            set { s_IsChanged = value; }
        }

        /// <summary>
        /// Marks the project changed; the window is the one the change was made in.
        /// </summary>
        public static void SetProjectChanged(IntPtr changedInWindow)
        {
            s_IsChanged = true;
        }

        /// <summary>
        /// The project has no file of its own yet: it was never saved, or it was loaded from a
        /// temporary file handed over on the command line.
        /// </summary>
        public static bool IsNeverSaved
        {
            get { return string.IsNullOrEmpty(s_CurrentProject.Filename) || IsTempProject; }
        }

        /// <summary>
        /// The smallest number n for which PROJECT_NAME_FORMAT names no file in the project folder.
        /// </summary>
        public static int ProjectIndex
        {
            get
            {
                string folder = PBEnvironment.ProjectFolder;
                int index = 1;
                while (File.Exists(Path.Combine(folder, string.Format(CultureInfo.InvariantCulture, PROJECT_NAME_FORMAT, index))))
                {
                    index++;
                }
                return index;
            }
        }

        /// <summary>The project was loaded from a temporary file (command line).</summary>
        public static bool IsTempProject { get; set; }
        /// <summary>The project file was read-only before loading cleared that.</summary>
        public static bool IsProjectFileReadOnly { get; set; }
        public static string NewProjectFilePathToLoad { get; set; }
        public static bool IsLoadingProjectHasTimeline { get; set; }
        /// <summary>Some material of the loaded project was missing.</summary>
        public static bool IsLoadMissMaterialMusic { get; set; }
        /// <summary>The music of the loaded project was missing.</summary>
        public static bool IsLoadProjectMissAudio { get; set; }
        /// <summary>A project was loaded and the music stage is to take its music.</summary>
        public static bool IsNewProjectForLoadBGM { get; set; }
        public static bool IsExecuteQuitCommand { get; set; }
        public static bool IsFileExporting { get; set; }
        /// <summary>
        /// The MVC (3D) licence, set only by the start-up licence check (MVCLisenceChecker).
        /// </summary>
        public static bool IsHaveMVCLisence { get; set; }
        #endregion

        /// <summary>
        /// Makes a new, empty project the current project.
        /// </summary>
        public static void CreateProject()
        {
            RestoreFileReadOnly(s_CurrentProject.Filename);
            s_CurrentProject = new PbProject();
            s_IsChanged = false;
            IsTempProject = false;
            IsProjectFileReadOnly = false;
            IsLoadMissMaterialMusic = false;
            IsLoadProjectMissAudio = false;
            CreateProjectEventHandler handler = s_ProjectCreated;
            if (null != handler)
            {
                handler(new CreateProjectEventArgs());
            }
        }

        /// <summary>
        /// The track of one project load.
        /// </summary>
        public static ErrorMessager CreateProjectTrack()
        {
            return new ErrorMessager();
        }

        /// <summary>
        /// Loads a project file: it becomes the current project and its materials fill the tray
        /// (call on the thread of the views). False, with nothing changed, when the file is no
        /// readable project.
        /// </summary>
        public static bool LoadProject(string path)
        {
            PbProject project;
            List<KeyValuePair<MaterialAdvanceBase, ulong>> materials;
            int missing;
            if (string.IsNullOrEmpty(path) || !ProjectFile.Load(path, out project, out materials, out missing))
            {
                // The file that failed keeps the read-only bit the loading cleared.
                RestoreFileReadOnly(path);
                return false;
            }
            PbMaterialMgr.RemoveClearMaterial();
            s_CurrentProject = project;
            // The project's template becomes the current one, which SetTemplate gives it again.
            if (null != project.TemplateObject)
            {
                PbTemplateMgr.SetOldProjectTemplateIndex();
            }
            MaterialAdvanceCollection tray = PbMaterialMgr.GetMaterialCollection();
            foreach (KeyValuePair<MaterialAdvanceBase, ulong> material in materials)
            {
                tray.Add(material.Key);
                Animation video = material.Key as Animation;
                if (null != video && 0 < material.Value)
                {
                    PbMaterialMgr.ExtendOneAnimation(video, material.Value);
                }
            }
            IsLoadMissMaterialMusic = 0 < missing;
            IsLoadProjectMissAudio = 0 < project.AudioFile.Length && !File.Exists(project.AudioFile);
            s_IsChanged = false;
            return true;
        }

        /// <summary>
        /// Writes the project to path; unless it is only a copy, path becomes the project's file,
        /// the project counts as saved and is in the project history. False when the file cannot
        /// be written: the saving window (none: IntPtr.Zero) tells the user, and the project stays
        /// changed.
        /// </summary>
        public static bool SaveProject(string path, bool isSaveCopy, IntPtr savingWindow)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (!ProjectFile.Save(s_CurrentProject, PbMaterialMgr.GetMaterialCollection(), path))
            {
                if (IntPtr.Zero != savingWindow)
                {
                    PbMessageBox.ShowProjectFileWriteErrorInfo(savingWindow);
                }
                return false;
            }
            if (!isSaveCopy)
            {
                // The read-only state belonged to the file loaded, which gets it back; a file saved
                // under a new name is writable.
                string oldFile = s_CurrentProject.Filename;
                if (0 < oldFile.Length && !string.Equals(Path.GetFullPath(path), Path.GetFullPath(oldFile), StringComparison.OrdinalIgnoreCase))
                {
                    RestoreFileReadOnly(oldFile);
                }
                s_CurrentProject.Filename = path;
                IsTempProject = false;
                s_IsChanged = false;
                // The entry that Save As or an export made keeps its thumbnail and movie.
                ProjectMgr history = new ProjectMgr();
                if (!history.ProjectInfoList.Any(p => string.Equals(p.VmpPath, path, StringComparison.OrdinalIgnoreCase)))
                {
                    history.WriteXml(path, string.Empty, string.Empty);
                }
            }
            return true;
        }

        /// <summary>
        /// Gives the project file back the read-only bit that loading cleared (IsProjectFileReadOnly),
        /// before another project takes its place.
        /// </summary>
        public static void RestoreFileReadOnly(string file)
        {
            if (IsProjectFileReadOnly && File.Exists(file))
            {
                try
                {
                    new FileInfo(file).IsReadOnly = true;
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            IsProjectFileReadOnly = false;
        }

        #region load events
        public static void RegisteProjectLoadBeginEvent(LoadProjectBeginEventHandler handler)
        {
            s_LoadProjectBegin += handler;
        }

        public static void RegisteProjectLoadEndEvent(LoadProjectEndEventHandler handler)
        {
            s_LoadProjectEnd += handler;
        }

        public static void RegistProjectCreateEvent(CreateProjectEventHandler handler)
        {
            s_ProjectCreated += handler;
        }

        /// <summary>
        /// Tells that a load begins; true when a listener cancels it.
        /// </summary>
        public static bool RaiseProjectLoadedBegin()
        {
            LoadProjectBeginEventArgs e = new LoadProjectBeginEventArgs();
            LoadProjectBeginEventHandler handler = s_LoadProjectBegin;
            if (null != handler)
            {
                handler(e);
            }
            return e.Cancel;
        }

        public static void RaiseProjectLoadedEnd(bool success)
        {
            LoadProjectEndEventHandler handler = s_LoadProjectEnd;
            if (null != handler)
            {
                handler(new LoadProjectEndEventArgs(success));
            }
        }
        #endregion
    }
}
