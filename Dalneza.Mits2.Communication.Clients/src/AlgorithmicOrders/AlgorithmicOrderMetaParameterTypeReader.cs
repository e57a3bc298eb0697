/*
 * Copies the DataType and Description child elements of an XML record into an
 * AlgorithmicOrderMetaParameterTypeInfo as strings; any other element name is left unread and
 * reported as unhandled by returning false.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    /// <summary>
    /// Handles reading the algorithmic order XML file where managing the AlgorithmicOrderMetaParameterTypeInfo
    /// </summary>
    internal class AlgorithmicOrderMetaParameterTypeReader : BaseDataReader<AlgorithmicOrderMetaParameterTypeInfo>
    {
        public AlgorithmicOrderMetaParameterTypeReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderMetaParameterTypeInfo data)
        {
            var handled = true;
            switch (reader.Name)
            {
                 case "DataType": //mapped to column DataType
                    // ReadElementContentAsString returns the text and moves past the end tag; an
                    // empty element such as <DataType/> gives an empty string, not null.
                    data.DataType = reader.ReadElementContentAsString();
                    break;
                case "Description": //mapped to column Description
                    data.Description = reader.ReadElementContentAsString();
                    break;
                 default:
                    // The reader is not advanced here, so it stays on the unknown element.
                    handled = false;
                    break;
            }
            return handled;
        }
    }
}
