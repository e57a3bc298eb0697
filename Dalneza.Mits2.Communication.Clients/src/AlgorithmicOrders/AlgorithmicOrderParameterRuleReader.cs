/*
 * Reads the RuleId, AlgoOrderStrategyId, Description and IsActive child elements into an
 * AlgorithmicOrderParameterRuleInfo, converting ids to int and IsActive to bool. Each call handles
 * the single element the reader is on and returns false for any other name.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    /// <summary>
    /// Handles reading the algorithmic order xml file where managing the AlgorithmicOrderParameterRuleInfo
    /// </summary>
    internal class AlgorithmicOrderParameterRuleReader : BaseDataReader<AlgorithmicOrderParameterRuleInfo>
    {
        public AlgorithmicOrderParameterRuleReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderParameterRuleInfo data)
        {
            var handled = true;
            switch (reader.Name)
            {
                case "RuleId": //mapped to column RuleId 
                    data.RuleId = reader.ReadElementContentAsInt();
                    break;
                case "AlgoOrderStrategyId": //mapped to column AlgoOrderStrategyId 
                    // The element AlgoOrderStrategyId maps to the property
                    // AlgorithmicOrderStrategyId.
                    data.AlgorithmicOrderStrategyId = reader.ReadElementContentAsInt();
                    break;
                case "Description": //mapped to column Description 
                    data.Description = reader.ReadElementContentAsString();
                    break;
                case "IsActive": //mapped to column IsActive 
                    // IsActive takes XML Schema booleans: true, false, 1 or 0. An empty element
                    // throws rather than defaulting to false.
                    data.IsActive = reader.ReadElementContentAsBoolean();
                    break;
                 default:
                    handled = false;
                    break;
            }
            // False reports that the element was not consumed.
            return handled;
        }
    }
}
