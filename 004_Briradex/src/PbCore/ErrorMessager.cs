namespace PbCore
{
    /// <summary>
    /// The track of one project load (PbProjectMgr.CreateProjectTrack), handed to the loading
    /// code; the code reads nothing from it yet.
    /// </summary>
    public class ErrorMessager
    {
    }
}
