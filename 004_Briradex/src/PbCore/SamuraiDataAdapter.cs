using System;
using System.Globalization;
using System.Xml;
using Briradex.Stubs;
using PbControls;
using PbResource;
using Poolbar.HelperFacade;

namespace PbCore
{
    /// <summary>
    /// Fills a music item from the analysis engine's results: with results, the chorus sections
    /// found by the Sabi query of SamuraiXPath.xml (InPoint/OutPoint in ms) and the state
    /// SAMURAI_STATE_FINISHED; without, the item stays SAMURAI_STATE_NONE.
    /// </summary>
    public static class SamuraiDataAdapter
    {
        public static void GetSamuraiMelodyData(DataItemExtend item)
        {
            XmlDocument analysis = SamuraiAnalysis.Load(item.FilePath);
            string xpath = SamuraiXPathLoader.GetMelodyXPath(MelodyType.MelodyType_Sabi);
            if (null == analysis || string.IsNullOrEmpty(xpath))
            {
                item.State = samurai_state.SAMURAI_STATE_NONE;
                return;
            }
            foreach (XmlElement section in analysis.SelectNodes(xpath))
            {
                long inPoint;
                long outPoint;
                if (long.TryParse(section.GetAttribute("InPoint"), NumberStyles.Integer, CultureInfo.InvariantCulture, out inPoint)
                    && long.TryParse(section.GetAttribute("OutPoint"), NumberStyles.Integer, CultureInfo.InvariantCulture, out outPoint))
                {
                    item.AddSabiSection(inPoint, outPoint);
                }
            }
            item.State = samurai_state.SAMURAI_STATE_FINISHED;
        }
    }
}
