/*
 * Reads an algorithmic order strategy record into an AlgorithmicOrderStrategyInfo one child
 * element at a time. ReadBaseDataSubElement switches on the current element name, converts the
 * text to an int, double, bool or string, and stores it. For names outside its list it returns
 * false, leaving the reader on that element.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    /// <summary>
    /// Handles reading the algorithmic order XML file where managing the AlgorithmicOrderStrategyInfo
    /// </summary>
    internal class AlgorithmicOrderStrategyReader : BaseDataReader<AlgorithmicOrderStrategyInfo>
    {
        public AlgorithmicOrderStrategyReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderStrategyInfo data)
        {
            var handled = true;
            switch (reader.Name)
            {
                case "AlgoOrderStrategyId": //mapped to column AlgoOrderStrategyId
                    // The element AlgoOrderStrategyId fills the property
                    // AlgorithmicOrderStrategyId, and AlgoOrderStrategyGroupId below fills
                    // AlgorithmicOrderStrategyGroupId.
                    data.AlgorithmicOrderStrategyId = reader.ReadElementContentAsInt();
                    break;
                case "BrokerId": //mapped to column BrokerId
                    data.BrokerId = reader.ReadElementContentAsInt();
                    break;
                case "Name": //mapped to column Name
                    data.Name = reader.ReadElementContentAsString();
                    break;
                case "ShortName": //mapped to column ShortName
                    data.ShortName = reader.ReadElementContentAsString();
                    break;
                case "Description": //mapped to column Description
                    data.Description = reader.ReadElementContentAsString();
                    break;
                case "FixTargetStrategy": //mapped to column FixTargetStrategy
                    // FixTargetStrategy is stored as a plain int, not a string.
                    data.FixTargetStrategy = reader.ReadElementContentAsInt();
                    break;
                case "MinAmountUsd": //mapped to column MinAmountUsd 
                    // The element MinAmountUsd goes to the property MinAmountUSD; the value is an
                    // XML Schema double, so 10000.5 reads as written whatever the culture.
                    data.MinAmountUSD = reader.ReadElementContentAsDouble();
                    break;
                case "IsClientEnabled": //mapped to column IsClientEnabled
                    // IsClientEnabled and IsActive accept true, false, 1 or 0.
                    data.IsClientEnabled = reader.ReadElementContentAsBoolean();
                    break;
                case "IsActive": //mapped to column IsActive
                    data.IsActive = reader.ReadElementContentAsBoolean();
                    break;
                case "InstrumentTypes": //mapped to column InstrumentTypes
                    // InstrumentTypes is read as a single int rather than as a list.
                    data.InstrumentTypes = reader.ReadElementContentAsInt();
                    break;
                case "AlgoOrderStrategyGroupId":
                    data.AlgorithmicOrderStrategyGroupId = reader.ReadElementContentAsInt();
                    break;
					case "ClientTypeId":
						// ClientTypeId and AccountType below are stored as raw ints, without
						// conversion to an enum.
						data.ClientTypeId = reader.ReadElementContentAsInt();
						break;
					case "AccountType":
						data.AccountType = reader.ReadElementContentAsInt();
						break;
                default:
                    handled = false;
                    break;

            }
            // True when one of the thirteen names matched.
            return handled;
        }
    }
}
