/*
 * Reads a strategy group record into an AlgorithmicOrderStrategyGroupInfo. Most child elements are
 * copied directly, and MonitorAsOrderType is cast from its integer to OrderType.
 * SupportedDurations is parsed by ConvertToDurationTypes into a DurationType array that is never
 * null or empty.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    internal class AlgorithmicOrderStrategyGroupReader : BaseDataReader<AlgorithmicOrderStrategyGroupInfo>
    {
        public AlgorithmicOrderStrategyGroupReader(InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderStrategyGroupInfo data)
        {
            var handled = true;
            switch (reader.Name)
            {
                case "Id":
                    data.Id = reader.ReadElementContentAsInt();
                    break;
                case "Name":
                    data.Name = reader.ReadElementContentAsString();
                    break;
                case "Description": 
                    data.Description = reader.ReadElementContentAsString();
                    break;
                case "MonitorAsOrderType": 
                    // The cast does not check the integer, so a number with no matching OrderType
                    // member is stored as it is.
                    data.MonitorAsOrderType = (OrderType)reader.ReadElementContentAsInt();
                    break;
                case "SupportedDurations": 
                    data.SupportedDurations = ConvertToDurationTypes(reader.ReadElementContentAsString());
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }

        /// <summary>
        /// Turns the element text into DurationType values with ParseHelper.ParseToEnumArray. Null
        /// or empty text, or a parse that yields no values, falls back to a single DayOrder, so an
        /// empty &lt;SupportedDurations/&gt; gives { DayOrder }.
        /// </summary>
        private static DurationType[] ConvertToDurationTypes(string supportedDurations)
        {
            DurationType[] durationTypes = null;
            if (!string.IsNullOrEmpty(supportedDurations))
            {
                durationTypes = Internal.ParseHelper.ParseToEnumArray<DurationType>(supportedDurations);
            }
            if ((durationTypes == null) || (durationTypes.Length == 0))
            {
                durationTypes = new DurationType[] { DurationType.DayOrder };
            }
            return durationTypes;
        }
    }
}
