/*
 * Reads the child elements of an algorithmic order parameter record into an
 * AlgorithmicOrderParameterInfo. Ids are parsed as int, flags as XML Schema booleans and text
 * fields as strings. Any other element name is passed over by returning false without reading.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    internal class AlgorithmicOrderParameterReader : BaseDataReader<AlgorithmicOrderParameterInfo>
    {
        public AlgorithmicOrderParameterReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderParameterInfo data)
        {
            var handled = true;
            switch (reader.Name)
            {
                case "ParameterId": //mapped to column ParameterId  -- (not changed)
                    data.ParameterId = reader.ReadElementContentAsInt();
                    break;
                case "AlgoOrderStrategyId": //mapped to column AlgoOrderStrategyId -- changed 
                    // The XML element AlgoOrderStrategyId fills the property
                    // AlgorithmicOrderStrategyId; the two names differ, and both must stay in step
                    // with the data.
                    data.AlgorithmicOrderStrategyId = reader.ReadElementContentAsInt();
                    break;
                case "TagId": //mapped to column TagId 
                    data.TagId = reader.ReadElementContentAsInt();
                    break;
                case "DisplayName": //mapped to column DisplayName 
                    data.DisplayName = reader.ReadElementContentAsString();
                    break;
                case "Description": //mapped to column Description 
                    data.Description = reader.ReadElementContentAsString();
                    break;
                case "ConstValue": //mapped to column ConstValue 
                    // ConstValue is kept as raw text, with no conversion.
                    data.ConstValue = reader.ReadElementContentAsString();
                    break;
                case "IsMandatory": //mapped to column IsMandatory 
                    // Booleans accept true, false, 1 or 0, so <IsMandatory>1</IsMandatory> sets
                    // true; any other text, such as yes or True, throws.
                    data.IsMandatory = reader.ReadElementContentAsBoolean();
                    break;
                case "IsActive": //mapped to column IsActive 
                    data.IsActive = reader.ReadElementContentAsBoolean();
                    break;
                case "NeedsToBeFactored": //mapped to column NeedsToBeFactored 
                    data.NeedsToBeFactored = reader.ReadElementContentAsBoolean();
                    break;
                // This element name ends in a capital ID, unlike MetaParameterId in the sibling
                // readers; the match is case-sensitive, so a record spelling it MetaParameterId is
                // not handled here.
                case "MetaParameterID": //mapped to column MetaParameterID 
                    data.MetaParameterId = reader.ReadElementContentAsInt();
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }
    }
}
