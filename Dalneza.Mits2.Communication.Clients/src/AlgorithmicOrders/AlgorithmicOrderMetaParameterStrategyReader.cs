/*
 * Fills an AlgorithmicOrderMetaParameterStrategyInfo one XML element at a time.
 * ReadBaseDataSubElement checks the current element's name, converts its text to an int, double or
 * DateTime and stores it. For names it does not know it reports false and reads nothing.
 */
using System.Xml;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    internal class AlgorithmicOrderMetaParameterStrategyReader : BaseDataReader<AlgorithmicOrderMetaParameterStrategyInfo>
     {
          public AlgorithmicOrderMetaParameterStrategyReader(InstrumentCacheInputData icid)
              : base(icid)
          {
          }

          protected override bool ReadBaseDataSubElement(XmlReader reader, AlgorithmicOrderMetaParameterStrategyInfo data)
          {
              var handled = true;
              switch (reader.Name)
              {
                    case "MetaParameterId": //mapped to column MetaParameterId (not changed)
                        data.MetaParameterId = reader.ReadElementContentAsInt();
                        break;
                    case "AlgoOrderStrategyId": // mapped to column AlgoOrderStrategyId
                        // The XML name AlgoOrderStrategyId is stored in the property
                        // AlgorithmicOrderStrategyId; the two names differ, and renaming either
                        // side breaks the mapping.
                        data.AlgorithmicOrderStrategyId = reader.ReadElementContentAsInt();
                        break;
                  case "MinFloatValue": //mapped to column MinFloatValue 
                      // Doubles are parsed in XML Schema form regardless of the current culture,
                      // so 2.5 reads as 2.5 while 2,5 throws.
                      data.MinFloatValue =  reader.ReadElementContentAsDouble();
                      break;
                  case "MaxFloatValue": //mapped to column MaxFloatValue 
                        data.MaxFloatValue = reader.ReadElementContentAsDouble();
                      break;
                  case "MinDateTimeValue": //mapped to column MinDateTimeValue 
                      // The text must follow the xs:dateTime lexical form, which is a date, the
                      // letter T, a time and an optional zone; any other layout throws.
                      data.MinDateTimeValue = reader.ReadElementContentAsDateTime();
                      break;
                  case "MaxDateTimeValue": //mapped to column MaxDateTimeValue 
                        data.MaxDateTimeValue = reader.ReadElementContentAsDateTime();
                      break;
                 default:
                      // Nothing is read in this branch, so the reader stays on the unrecognized
                      // element.
                      handled = false;
                      break;
              }
              return handled;
          }
      }
}
