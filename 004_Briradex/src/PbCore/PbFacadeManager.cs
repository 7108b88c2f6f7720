using Poolbar.EngineFacade;

namespace PbCore
{
    /// <summary>
    /// Hands out the facades to the video engine and to the helper services. The helper facade
    /// is one object for the whole program, since a web upload is prepared by one call and
    /// continued by the next.
    /// </summary>
    public static class PbFacadeManager
    {
        public static Qualeno.EngineFacade.EngineFacade CreateFacade()
        {
            return new Qualeno.EngineFacade.EngineFacade();
        }

        public static PbCommandHelpFacade CreateHelperFacde()
        {
            return PbCommandHelpFacade.Instance;
        }
    }
}
