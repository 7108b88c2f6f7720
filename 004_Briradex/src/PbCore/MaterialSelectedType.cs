namespace PbCore
{
    /// <summary>
    /// How the material selection changed, as broadcast by MessagerManager.MaterialSelectChange.
    /// No sender in the code names a value yet.
    /// </summary>
    public enum MaterialSelectedType
    {
    }
}
