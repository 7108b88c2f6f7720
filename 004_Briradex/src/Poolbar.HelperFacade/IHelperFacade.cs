using System.Collections.Generic;
using PbCore;
using Poolbar.DataSource.PMBData;

namespace Poolbar.HelperFacade
{
    /// <summary>
    /// The helper services the program calls: usage reports and the photo library (PMB).
    /// </summary>
    public interface IHelperFacade
    {
        void SubmitEventEntry(uint eventId);
        void SubmitEventEntry(uint eventId, string value);
        bool PmbCheckAvailable();
        IPMBInfo GetInfoFromPMB(string filePath);
        bool IsRegisteredPath(string path);
        bool AddLabelToPMB(IPMBLabel parent, string labelName, out IPMBLabel newLabel);
        void RegisterFileToPMB(string filePath, IList<IPMBLabel> labels);
    }
}
