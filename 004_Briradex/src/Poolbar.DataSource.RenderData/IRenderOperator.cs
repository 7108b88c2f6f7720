namespace Poolbar.DataSource.RenderData
{
    /// <summary>
    /// One render of a timeline to a movie file, made by EngineFacade.CreateRender. The settings
    /// are set first; then Operate.Id = RENDER_START and Operate.raise_OnCommandChange start it, and
    /// EventHandler reports start, progress, end, error or cancel. ExportOutPoint is the last frame
    /// (29.97 fps) to render, -1 for the whole movie. FileType (EmtUnknown: from the file name's
    /// extension) picks which quality applies; Width and Height (0: the quality's) give the picture
    /// size. VoiceChoice and MixRate (0 to 100) give the sound: music, the videos' sound or both.
    /// </summary>
    public interface IRenderOperator
    {
        RenderAspectType AspectType { get; set; }
        RenderAVCHDQuality AvchdQuality { get; set; }
        RenderEnhanceVideo EnhanceVideo { get; set; }
        RenderHandler EventHandler { get; }
        string ExportFilename { get; set; }
        int ExportOutPoint { get; set; }
        ExportMediaType ExportType { get; set; }
        ExportMediaType FileType { get; set; }
        uint Height { get; set; }
        RenderMP4AVCQuality Mp4AvcQuality { get; set; }
        RenderMPEG2Quality Mpeg2Quality { get; set; }
        uint MixRate { get; set; }
        RenderCommand Operate { get; }
        uint Rendermode { get; set; }
        PbCore.ExportStandar StandarType { get; set; }
        PbCore.VoiceType VoiceChoice { get; set; }
        uint Width { get; set; }
    }
}
