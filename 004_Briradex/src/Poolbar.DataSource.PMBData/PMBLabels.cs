/*
 * Reads the library's labels once, in the constructor. Each label whose GUID text is in
 * PBEnvironment.CheckedLabelsGUID is marked checked and also added to a second list.
 * CheckedLabelsNames is built from that second list.
 */
using System;
using System.Collections.Generic;
using Briradex.Stubs;
using PbCore;

namespace Poolbar.DataSource.PMBData
{
    /// <summary>
    /// The photo library's labels as they are when made, with those chosen at the last export
    /// (PBEnvironment.CheckedLabelsGUID) checked.
    /// </summary>
    public class PMBLabels
    {
        private readonly IPMBLabel m_PMBLabelRoot = new PMBLabel();
        private readonly List<IPMBLabel> m_PMBLabelList = new List<IPMBLabel>();
        private readonly List<IPMBLabel> m_PMBCheckedLabelList = new List<IPMBLabel>();

        public PMBLabels()
        {
            // Read once before the loop; when it is null, the null test below leaves every label
            // unchecked.
            string[] checkedGUIDs = PBEnvironment.CheckedLabelsGUID;
            foreach (PMBLabel label in PhotoLibrary.Labels())
            {
                // Array.IndexOf compares strings exactly, so a stored GUID must match
                // Guid.ToString() in its lowercase hyphenated form; a braced or uppercase copy
                // does not match.
                if (null != checkedGUIDs && 0 <= Array.IndexOf(checkedGUIDs, label.LabelGUID.ToString()))
                {
                    label.IsChecked = true;
                    // A checked label ends up in both lists, and both keep the library's order.
                    m_PMBCheckedLabelList.Add(label);
                }
                m_PMBLabelList.Add(label);
            }
        }

        public IPMBLabel PMBLabelRoot
        {
            get { return m_PMBLabelRoot; }
        }

        public IEnumerable<IPMBLabel> PMBLabelList
        {
            get { return m_PMBLabelList; }
        }

        public IList<IPMBLabel> PMBCheckedLabelList
        {
            get { return m_PMBCheckedLabelList; }
        }

        /// <summary>
        /// The checked labels' names, comma separated.
        /// </summary>
        public string CheckedLabelsNames
        {
            get
            {
                List<string> names = new List<string>();
                foreach (IPMBLabel label in m_PMBCheckedLabelList)
                {
                    names.Add(label.LabelName);
                }
                // With no checked labels this returns an empty string; with labels "Family" and
                // "Trip" it returns "Family, Trip".
                return string.Join(", ", names);
            }
        }
    }
}
