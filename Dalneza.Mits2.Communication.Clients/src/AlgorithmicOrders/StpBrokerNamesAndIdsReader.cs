/*
 * Reads the Id and Name child elements of an XML record into a StpBrokerNamesAndIdsInfo, parsing
 * Id as an int and keeping Name as text; other element names return false and are not read.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    internal class StpBrokerNamesAndIdsReader : BaseDataReader<StpBrokerNamesAndIdsInfo>
    {
        public StpBrokerNamesAndIdsReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, StpBrokerNamesAndIdsInfo data)
        {
            var handled = true;
            // Matching is exact and case-sensitive.
            switch (reader.Name)
            {
                case "Id":
                    // <Id>3</Id> sets Id to 3; text that is not an integer throws.
                    data.Id = reader.ReadElementContentAsInt();
                    break;
                case "Name":
                    data.Name = reader.ReadElementContentAsString();
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }
    }
}
