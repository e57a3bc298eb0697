using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    /// <summary>
    /// Handles reading the algorithmic order xml file where managing the AlgorithmicOrderParameterConditionInfo
    /// </summary>
    internal class AlgorithmicOrderParameterConditionReader : BaseDataReader<AlgorithmicOrderParameterConditionInfo>
    {
        public AlgorithmicOrderParameterConditionReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        /// <summary>
        /// Returns false for element names this reader does not handle; Usage is parsed as
        /// xs:boolean.
        /// </summary>
        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderParameterConditionInfo data)
        {
            var handled = true;
            switch (reader.Name)
            {
                case "ConditionId": //mapped to column ConditionId 
                    data.ConditionId = reader.ReadElementContentAsInt();
                    break;
                case "PatternId": //mapped to column PatternId 
                    data.PatternId = reader.ReadElementContentAsInt();
                    break;
                case "ParameterId": //mapped to column ParameterId 
                    data.ParameterId = reader.ReadElementContentAsInt();
                    break;
                case "Usage": //mapped to column Usage 
                    data.Usage = reader.ReadElementContentAsBoolean();
                    break;
                case "Description": //mapped to column Description 
                    data.Description = reader.ReadElementContentAsString();
                    break;
                case "DefaultValue": //mapped to column DefaultValue 
                    data.DefaultValue = reader.ReadElementContentAsString();
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }
    }
}
