/*
 * Maps child elements of an XML record onto an AlgorithmicOrderMetaParameterInfo.
 * ReadBaseDataSubElement receives an XmlReader positioned on one child element and copies that
 * element's text into the matching property of data. It returns whether it recognized the element
 * name.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
   /// <summary>
    /// Handles reading the algorithmic order XML file where managing the AlgorithmicOrderMetaParameterInfo
    /// </summary>
    internal class AlgorithmicOrderMetaParameterReader : BaseDataReader<AlgorithmicOrderMetaParameterInfo>
    {
        public AlgorithmicOrderMetaParameterReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderMetaParameterInfo data)
        {
            var handled = true;
            // Element names are matched exactly and case-sensitively on the reader's qualified
            // name, so a prefixed or differently cased element falls to the default branch.
            switch (reader.Name)
            {
                case "MetaParameterId": //mapped to column MetaParameterId
                    // ReadElementContentAsInt consumes the whole element, so
                    // <MetaParameterId>7</MetaParameterId> gives 7 and leaves the reader past the
                    // end tag; text that is not an integer throws.
                    data.MetaParameterId = reader.ReadElementContentAsInt();
                    break;
                case "DataType": //mapped to column DataType
                    data.DataType = reader.ReadElementContentAsString();
                    break;
                case "Name": //mapped to column Name
                    data.Name = reader.ReadElementContentAsString();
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
