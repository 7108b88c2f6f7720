/*
 * Handler type that receives FontInfoChangedEventArgs from any sender.
 */
namespace Briradex.PoolBar.Area.Preview
{
    public delegate void FontInfoChangedEventHandler(
        object sender,
        FontInfoChangedEventArgs e
        );
}
