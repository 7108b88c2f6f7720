// The MaterialSelectChanged message: which kind of selection changed.
namespace PbCore
{
    public class MaterialSelectChangeEventArgs : MessageEventArgs
    {
        /// <summary>
        /// Set once in the constructor and never changed, so every handler of one message reads the
        /// same kind.
        /// </summary>
        private readonly MaterialSelectedType m_materialSelectedType;

        public MaterialSelectChangeEventArgs(MaterialSelectedType materialSelectedType)
        {
            m_materialSelectedType = materialSelectedType;
        }

        public MaterialSelectedType MaterialSelectedType
        {
            get { return m_materialSelectedType; }
        }
    }
}
