/*
 * Fills an AlgorithmicOrderValidMetaParameterValueInfo from the MetaParametersId,
 * AlgoOrderStrategyId, ValueKeyId and Value child elements of an XML record. The three ids are
 * parsed as int and Value is kept as text; any other name returns false and is left unread.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{

    /// <summary>
    /// Handles reading the algorithmic order XML file where managing the AlgorithmicOrderValidMetaParameterValueInfo
    /// </summary>
    internal class AlgorithmicOrderValidMetaParameterValueReader :   BaseDataReader<AlgorithmicOrderValidMetaParameterValueInfo>
    {
        public AlgorithmicOrderValidMetaParameterValueReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderValidMetaParameterValueInfo data)
        {
            var handled = true;
            switch (reader.Name)
            {
                case "MetaParametersId": //mapped to column MetaParametersId
                    // This reader expects the plural name MetaParametersId; an element called
                    // MetaParameterId, as the other readers use, does not match here.
                    data.MetaParametersId = reader.ReadElementContentAsInt();
                    break;
                case "AlgoOrderStrategyId": //mapped to column AlgoOrderStrategyId  -- (not changed)
                    // The element AlgoOrderStrategyId fills the property
                    // AlgorithmicOrderStrategyId.
                    data.AlgorithmicOrderStrategyId = reader.ReadElementContentAsInt();
                    break;
                case "ValueKeyId": //mapped to column ValueKeyId
                    data.ValueKeyId = reader.ReadElementContentAsInt();
                    break;
                case "Value": //mapped to column Value
                    // Value stays a string, with no parsing or validation.
                    data.Value = reader.ReadElementContentAsString();
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }
    }
}
