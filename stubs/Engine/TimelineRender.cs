// Stand-in for the video engine's renderer (the native encoder that turns a timeline into an
// MPEG-2, MP4, HDV, AVCHD or MVC movie). It writes, instead of a movie, a plain description of the
// movie to the export file: format and settings, length, music and sound (voice choice, mix rate)
// and the scenes in order. It works on a worker thread in steps of half a second of movie, raising
// start, progress and end; Cancel (or a handler's IsCancel) stops it between steps, removes the
// unfinished file and raises the cancel event. A write failure raises the error event
// (RENDER_SPACE_NOT_ENOUGH when the disk is full).
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using PbCore;
using Poolbar.DataSource;
using Poolbar.DataSource.RenderData;
using Poolbar.EngineFacade;
using Poolbar.Timeline.UIMgr;

namespace Poolbar.Timeline
{
    public class TimelineRender : IRenderOperator, IProcessControl
    {
        // Movie time rendered per step, and the wall time a step takes.
        private const long STEP_MS = 500;
        private const int STEP_WAIT_MS = 10;
        private const string PART_EXTENSION = ".part";

        private readonly IEngineTimeline m_Timeline;
        private readonly RenderCommand m_Command = new RenderCommand();
        private readonly RenderHandler m_Handler = new RenderHandler();
        private volatile bool m_IsCancel;
        private Thread m_Worker;

        public TimelineRender(IEngineTimeline timeline)
        {
            m_Timeline = timeline;
            ExportOutPoint = -1;
            m_Command.OnCommandChange += OnCommandChange;
        }

        public RenderAspectType AspectType { get; set; }
        public RenderAVCHDQuality AvchdQuality { get; set; }
        public RenderEnhanceVideo EnhanceVideo { get; set; }
        public RenderHandler EventHandler { get { return m_Handler; } }
        public string ExportFilename { get; set; }
        public int ExportOutPoint { get; set; }
        public ExportMediaType ExportType { get; set; }
        public ExportMediaType FileType { get; set; }
        public uint Height { get; set; }
        public RenderMP4AVCQuality Mp4AvcQuality { get; set; }
        public RenderMPEG2Quality Mpeg2Quality { get; set; }
        public uint MixRate { get; set; }
        public RenderCommand Operate { get { return m_Command; } }
        public uint Rendermode { get; set; }
        public ExportStandar StandarType { get; set; }
        public VoiceType VoiceChoice { get; set; }
        public uint Width { get; set; }

        public void Cancel()
        {
            m_IsCancel = true;
        }

        private void OnCommandChange(object param)
        {
            if (RenderCommandID.RENDER_START != m_Command.Id || null != m_Worker)
            {
                return;
            }
            if (string.IsNullOrEmpty(ExportFilename))
            {
                throw new FacadeException(ErrorId.RENDER_FAILED, "No export file name was set.");
            }
            m_Worker = new Thread(Render);
            m_Worker.IsBackground = true;
            m_Worker.Start();
        }

        private void Render()
        {
            long total = TimelineReader.GetLength(m_Timeline);
            if (ExportOutPoint >= 0)
            {
                total = Math.Min(total, GlobalVideoStandardMgr.FramesToMs(ExportOutPoint));
            }
            string partFile = ExportFilename + PART_EXTENSION;
            try
            {
                if (!Raise(m_Handler.raise_OnRenderStart, 0, total))
                {
                    using (StreamWriter writer = new StreamWriter(partFile))
                    {
                        WriteDescription(writer, total);
                    }
                }
                if (m_IsCancel)
                {
                    File.Delete(partFile);
                    Raise(m_Handler.raise_OnRenderCanceled, 0, total);
                    return;
                }
                File.Move(partFile, ExportFilename, true);
                Raise(m_Handler.raise_OnRenderEnd, total, total);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                try
                {
                    File.Delete(partFile);
                }
                catch (IOException)
                {
                }
                ErrorId error = IsDiskFull(ex) ? ErrorId.RENDER_SPACE_NOT_ENOUGH : ErrorId.RENDER_FAILED;
                m_Handler.raise_OnRenderError(this, new RenderEventArgs(0, total, (long)error, this));
            }
        }

        /// <summary>
        /// Writes the movie description step by step, raising progress; stops early on cancel.
        /// </summary>
        private void WriteDescription(StreamWriter writer, long total)
        {
            writer.WriteLine("Movie rendered by the engine stand-in");
            writer.WriteLine("Format: " + GetFormat());
            writer.WriteLine("Picture: " + Width + "x" + Height + ", aspect: " + AspectType + ", standard: " + StandarType
                + ", enhance: " + EnhanceVideo + ", mode: " + Rendermode);
            writer.WriteLine("Length: " + total.ToString(CultureInfo.InvariantCulture) + " ms, "
                + GlobalVideoStandardMgr.MsToFrames(total).ToString(CultureInfo.InvariantCulture) + " frames");
            writer.WriteLine("Music: " + (string.IsNullOrEmpty(m_Timeline.AudioFile) ? "none" : m_Timeline.AudioFile)
                + ", sound: " + VoiceChoice + ", mix rate: " + MixRate);

            long sceneStart = 0;
            long done = 0;
            int sceneNumber = 0;
            foreach (IEngineScene scene in TimelineReader.GetScenes(m_Timeline))
            {
                if (sceneStart >= total)
                {
                    break;
                }
                long sceneEnd = Math.Min(sceneStart + scene.Duration, total);
                sceneNumber++;
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "Scene {0}: {1} ms to {2} ms, {3}",
                    sceneNumber, sceneStart, sceneEnd, scene.Filename));
                while (done < sceneEnd)
                {
                    if (m_IsCancel)
                    {
                        return;
                    }
                    done = Math.Min(done + STEP_MS, sceneEnd);
                    Thread.Sleep(STEP_WAIT_MS);
                    if (Raise(m_Handler.raise_OnRenderring, done, total))
                    {
                        return;
                    }
                }
                sceneStart += scene.Duration;
            }
        }

        private string GetFormat()
        {
            ExportMediaType fileType = FileType;
            if (ExportMediaType.EmtUnknown == fileType)
            {
                switch (Path.GetExtension(ExportFilename).ToLowerInvariant())
                {
                    case ".mp4":
                        fileType = ExportMediaType.EotMP4Video;
                        break;
                    case ".mpg":
                        fileType = ExportMediaType.EotDVD;
                        break;
                    case ".m2t":
                        fileType = ExportMediaType.EotHDVFile;
                        break;
                    case ".m2ts":
                        fileType = ExportMediaType.EotAVCHDFile;
                        break;
                }
            }
            switch (fileType)
            {
                case ExportMediaType.EotMP4Video:
                    return "MP4 " + Mp4AvcQuality;
                case ExportMediaType.EotDVD:
                    return "MPEG-2 " + Mpeg2Quality;
                case ExportMediaType.EotAVCHDFile:
                    return "AVCHD " + AvchdQuality;
                case ExportMediaType.EotHDVFile:
                    return "HDV";
                case ExportMediaType.EotMVCDisc:
                case ExportMediaType.EotMVCFile:
                    return "MVC 3D";
                default:
                    return fileType.ToString();
            }
        }

        /// <summary>
        /// Raises one event; true when the render is to stop (cancelled by the control or the
        /// handler).
        /// </summary>
        private bool Raise(Action<object, IRenderEventArgs> raise, long process, long total)
        {
            RenderEventArgs args = new RenderEventArgs(process, total, 0, this);
            raise(this, args);
            if (args.IsCancel)
            {
                m_IsCancel = true;
            }
            return m_IsCancel;
        }

        private static bool IsDiskFull(Exception ex)
        {
            // ERROR_HANDLE_DISK_FULL and ERROR_DISK_FULL on Windows, ENOSPC elsewhere.
            int code = ex.HResult & 0xFFFF;
            return 0x27 == code || 0x70 == code || (ex.HResult == 28);
        }

        private class RenderEventArgs : IRenderEventArgs
        {
            public RenderEventArgs(long process, long total, long errorCode, IProcessControl control)
            {
                Process = process;
                TotalLength = total;
                ErrorCode = errorCode;
                ProcessControl = control;
            }

            public long ErrorCode { get; private set; }
            public bool IsCancel { get; set; }
            public long Process { get; private set; }
            public IProcessControl ProcessControl { get; private set; }
            public long TotalLength { get; private set; }
        }
    }
}
