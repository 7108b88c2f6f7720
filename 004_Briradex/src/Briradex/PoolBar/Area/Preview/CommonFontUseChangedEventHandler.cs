/*
 * Handler type that receives CommonFontUseChangedEventArgs from any sender.
 */
namespace Briradex.PoolBar.Area.Preview
{
    public delegate void CommonFontUseChangedEventHandler(
        object sender,
        CommonFontUseChangedEventArgs e
        );
}
