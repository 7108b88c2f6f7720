namespace PbCore
{
    /// <summary>
    /// Receives MessagerType.MaterialExpandChanged; e is a MaterialExpandChangedEventArgs.
    /// </summary>
    public interface IMaterialExpandChangedMessager
    {
        void OnMaterialExpandChanged(object sender, MessageEventArgs e);
    }
}
