namespace PbCore
{
    /// <summary>
    /// Receives MessagerType.MaterialSelectChanged; e is a MaterialSelectChangeEventArgs.
    /// </summary>
    public interface IMaterialSelectChangeMessager
    {
        void OnMaterialChanged(object sender, MessageEventArgs e);
    }
}
