/*
 * Reads the PatternId, RuleId and Description child elements of an XML record into an
 * AlgorithmicOrderParameterPatternInfo. Each recognized element is consumed completely and its
 * text converted, while unknown names are left unread and reported as false.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    /// <summary>
    /// Handles reading the algorithmic order xml file where managing the AlgorithmicOrderParameterPatternInfo
    /// </summary>
    internal class AlgorithmicOrderParameterPatternReader : BaseDataReader<AlgorithmicOrderParameterPatternInfo>
    {
        public AlgorithmicOrderParameterPatternReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderParameterPatternInfo data)
        {
            var handled = true;
            switch (reader.Name)
            {
                case "PatternId": //mapped to column PatternId 
                    data.PatternId = reader.ReadElementContentAsInt();
                    break;
                // Each case overwrites its property, so if this method is called twice for the
                // same element name, the later value replaces the earlier one.
                case "RuleId": //mapped to column RuleId 
                    data.RuleId = reader.ReadElementContentAsInt();
                    break;
                case "Description": //mapped to column Description 
                    data.Description = reader.ReadElementContentAsString();
                    break;
                default:
                    handled = false;
                    break;
            }
            // True only when one of the three names matched.
            return handled;
        }
    }
}
