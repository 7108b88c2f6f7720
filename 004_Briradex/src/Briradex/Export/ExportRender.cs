using PbCore;
using Poolbar.DataSource.RenderData;

namespace Briradex.Export
{
    /// <summary>
    /// Sets up the engine's render of the current timeline into an export file with the settings
    /// PbExportManager.Initialize read (file type, qualities, aspect, NTSC/PAL, enhancement,
    /// frame size) and the project's sound (voice choice, mix rate). ExportProgressPage starts it
    /// and follows its events.
    /// </summary>
    public static class ExportRender
    {
        public static IRenderOperator CreateFileRender(string fileName)
        {
            IRenderOperator renderoperator = PbProjectMgr.MgrInstance.EngineFacade.CreateRender(PbProjectMgr.CurrentProject.TimelineObject);
            // As for the web MP4: 1 renders 2D, 0 keeps a 3D template in 3D. A file or disc export
            // sets it as Cover3DTo2D.Init3DTo2DCheckBox does: true unless the template is 3D.
            PbExportManager.ExportMode = !PbProjectMgr.IsCurrent3DTemplate;
            renderoperator.Rendermode = PbExportManager.ExportMode ? 1u : 0u;
            renderoperator.ExportFilename = fileName;
            renderoperator.ExportType = ExportMediaType.MEDIATYPE_PICTURE | ExportMediaType.MEDIATYPE_SOUND | ExportMediaType.MEDIATYPE_VIDEO;

            renderoperator.FileType = PbExportManager.ExportFileType;
            renderoperator.AvchdQuality = PbExportManager.AVCHDQuality;
            renderoperator.Mpeg2Quality = PbExportManager.MPEG2Quality;
            renderoperator.Mp4AvcQuality = PbExportManager.MP4AVCQuality;
            renderoperator.StandarType = PbExportManager.VideoMode;
            renderoperator.AspectType = PbExportManager.VideoAspectType;
            renderoperator.EnhanceVideo = PbExportManager.EnhanceVideo;
            renderoperator.Width = PbExportManager.VideoWidth;
            renderoperator.Height = PbExportManager.VideoHeight;
            renderoperator.VoiceChoice = PbProjectMgr.CurrentProject.VoiceChoice;
            renderoperator.MixRate = PbProjectMgr.CurrentProject.MixRate;
            return renderoperator;
        }
    }
}
