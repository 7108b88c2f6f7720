using System;
using PbCore;

namespace Poolbar.DataSource.PMBData
{
    /// <summary>
    /// A photo-library label. The root of the label tree has the empty GUID and no name.
    /// </summary>
    public class PMBLabel : IPMBLabel
    {
        private Guid m_LabelGUID;
        private string m_LabelName;
        private Guid m_ParentGUID;

        public PMBLabel()
            : this(Guid.Empty, string.Empty, Guid.Empty)
        {
        }

        public PMBLabel(Guid labelGUID, string labelName, Guid parentGUID)
        {
            m_LabelGUID = labelGUID;
            m_LabelName = labelName;
            m_ParentGUID = parentGUID;
        }

        public Guid LabelGUID
        {
            get { return m_LabelGUID; }
        }

        public string LabelName
        {
            get { return m_LabelName; }
        }

        public Guid ParentGUID
        {
            get { return m_ParentGUID; }
        }

        public bool IsChecked { get; set; }
    }
}
