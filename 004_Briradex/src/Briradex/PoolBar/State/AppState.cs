/*
 * PoolBar states; asUnknown is -1, then asClose 0 up to asQuit 10 in declaration order.
 */
namespace Briradex.PoolBar.State
{
    /// <summary>
    /// PoolBar States
    /// </summary>
    public enum AppState
    {
        asUnknown = -1,
        asClose,
        asLoadProject,
        asMakeTimeline,
        asMaterial,
        asSelectTemplate,
        asUpdateTemplate,
        asSelectBGM,
        asUpdateBGM,
        asPreview,
        asQuit,
    }
}
