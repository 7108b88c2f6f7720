/*
 * Hands every caller the same shared PbCommandHelpFacade and its state.
 */
namespace Poolbar.HelperFacade
{
    public static class HelperFacade
    {
        public static IHelperFacade CreateInstance()
        {
            return Poolbar.EngineFacade.PbCommandHelpFacade.Instance;
        }
    }
}
