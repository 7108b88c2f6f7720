// How the preview player is bound to a play source: the timeline (Developer), a single movie file
// (MoviePlay), or nothing.
namespace PbCore
{
    public enum BindingType
    {
        NullOrError,
        Developer,
        MoviePlay,
    }
}
