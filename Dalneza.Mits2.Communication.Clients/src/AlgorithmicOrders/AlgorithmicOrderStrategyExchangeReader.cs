/*
 * Fills an AlgorithmicOrderStrategyExchangeInfo from the AlgoOrderStrategyId, Name and
 * ShortTradeEnabled child elements of an XML record. It stores the id as an int, the name as a
 * string and the flag as a bool; other names return false and are not read.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    internal class AlgorithmicOrderStrategyExchangeReader : BaseDataReader<AlgorithmicOrderStrategyExchangeInfo>
    {
        public AlgorithmicOrderStrategyExchangeReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderStrategyExchangeInfo data)
        {
            var handled = true;
            switch (reader.Name)
            {
                case "AlgoOrderStrategyId":
                    data.AlgorithmicOrderStrategyId = reader.ReadElementContentAsInt();
                    break;
                case "Name":
                    data.Name = reader.ReadElementContentAsString();
                    break;
                case "ShortTradeEnabled":
                    // <ShortTradeEnabled>0</ShortTradeEnabled> sets false; text other than true,
                    // false, 1 and 0 throws.
                    data.ShortTradeEnabled = reader.ReadElementContentAsBoolean();
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }
    }
}
