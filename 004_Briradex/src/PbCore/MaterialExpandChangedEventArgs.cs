/*
 * Carries one MaterialExpandChangedType, fixed in the constructor and only readable through the
 * property, so every handler of the message sees the same kind of display change.
 */
namespace PbCore
{
    /// <summary>
    /// The MaterialExpandChanged message: what changed in the material display.
    /// </summary>
    public class MaterialExpandChangedEventArgs : MessageEventArgs
    {
        private readonly MaterialExpandChangedType m_materialExpandChangedType;

        public MaterialExpandChangedEventArgs(MaterialExpandChangedType materialExpandChangedType)
        {
            m_materialExpandChangedType = materialExpandChangedType;
        }

        public MaterialExpandChangedType MaterialExpandChangedType
        {
            get { return m_materialExpandChangedType; }
        }
    }
}
