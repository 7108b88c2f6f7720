namespace Qualeno.DataSource.ProjectData
{
    /// <summary>
    /// The material errors of the engine as the material area names them; the values are those of
    /// Poolbar.EngineFacade.ErrorId.
    /// </summary>
    public enum ErrorId
    {
        File_NotFound = (int)Poolbar.EngineFacade.ErrorId.File_NotFound,
    }
}
