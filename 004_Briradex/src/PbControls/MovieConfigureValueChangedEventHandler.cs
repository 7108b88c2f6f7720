/*
 * Signature of MovieConfigureValueChanged handlers; sender is the object passed to ChangeValue.
 */
namespace PbControls
{
    public delegate void MovieConfigureValueChangedEventHandler(object sender, MovieConfigureValueChangedEventArgs e);
}
