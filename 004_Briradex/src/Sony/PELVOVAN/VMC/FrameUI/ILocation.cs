/*
 * Exposes a read-write FlickDirection as an object's location.
 */
namespace Sony.PELVOVAN.VMC.FrameUI
{
    public interface ILocation
    {
        FlickDirection Location
        {
            get;
            set;
        }
    }
}
