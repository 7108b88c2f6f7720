namespace Poolbar.EngineFacade
{
    /// <summary>
    /// Error codes of the engine, as carried by FacadeException.ErrorID and by the ErrorCode of
    /// render and preview events.
    /// </summary>
    public enum ErrorId
    {
        File_NotFound = -10,
        PB_E_GENERATE_TIMELINE_NO_FILE = -11,
        FAIL_NOT_SUPPORTED_OUTER_EXPORTED_FILE_ERROR = -12,
        FAIL_NOT_SUPPORTED_EXPORTED_FILE_ERROR = -13,
        FAIL_FILE_NOT_FOUND_ERROR = -14,
        FAIL_ADD_MATERIAL_EXCEPTION_ERROR = -15,
        RENDER_SPACE_NOT_ENOUGH = -20,
        RENDER_FAILED = -21,
        FAILED_TO_CHANGE_2D_TO_3D = -30,
    }
}
