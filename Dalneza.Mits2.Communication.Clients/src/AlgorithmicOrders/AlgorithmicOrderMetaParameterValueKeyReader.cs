/*
 * Reads the KeyId, MetaParameterId and Description child elements of an XML record into an
 * AlgorithmicOrderMetaParameterValueKeyInfo, converting the two ids to int; unknown element names
 * return false without being read.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    /// <summary>
    /// Handles reading the algorithmic order xml file where managing the AlgorithmicOrderMetaParameterValueKeyInfo
    /// </summary>
    internal class AlgorithmicOrderMetaParameterValueKeyReader : BaseDataReader<AlgorithmicOrderMetaParameterValueKeyInfo>
    {
        public AlgorithmicOrderMetaParameterValueKeyReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderMetaParameterValueKeyInfo data)
        {
            var handled = true;
            // The switch is on the qualified name, so matching is exact and case-sensitive.
            switch (reader.Name)
            {
                case "KeyId": //mapped to column KeyId
                    // Integer text is parsed in XML Schema form, so <KeyId> 12 </KeyId> yields 12,
                    // while 12.0 or an empty element throws.
                    data.KeyId = reader.ReadElementContentAsInt();
                    break;
                case "MetaParameterId": //mapped to column MetaParameterId 
                    data.MetaParameterId = reader.ReadElementContentAsInt();
                    break;
                case "Description": //mapped to column Description 
                    data.Description = reader.ReadElementContentAsString();
                    break;
                 default:
                    handled = false;
                    break;
            }
            return handled;
        }
    }
}
