/*
 * Reads the child elements of option root base data into an InstrumentBaseData, one element per
 * call to ReadBaseDataSubElement, and returns false for names it does not handle. Values come from
 * XmlReader's typed content methods, so numbers and booleans must follow XML Schema formats. The
 * two tick scheme elements are turned into lists of expiry-to-tick-size mappings by
 * CreateOptionTickScheme.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{

    internal class OptionRootBaseDataReader : CommonInstrumentBaseDataReader
    {

        public OptionRootBaseDataReader(InstrumentCacheInputData icid)
            : base(icid)
        { }

        /// <summary>
        /// Several element names differ from the properties they fill: OptionRoot fills Symbol,
        /// UnderlyingType fills BaseInstrumentType, and RootId fills OptionRootId. A recognised
        /// element returns true; any other name returns false with the reader left in place.
        /// </summary>
        protected override bool ReadBaseDataSubElement(XmlReader reader, InstrumentBaseData data)
        {
            var result = true;

            switch (reader.Name)
            {
                case "ContractSizeDecimal":
                    // ReadElementContentAsDouble parses with XML Schema rules, so '.' is the
                    // separator whatever the culture.
                    data.ContractSize = reader.ReadElementContentAsDouble();
                    break;
                case "OptionRoot":
                    data.Symbol = reader.ReadElementContentAsString();
                    break;
                case "RootId":
                    data.OptionRootId = reader.ReadElementContentAsInt();
                    break;
                case "StrikeTickSize":
                    data.StrikeTickSize = reader.ReadElementContentAsDouble();
                    break;
                case "TickSize":
                    data.TickSize = reader.ReadElementContentAsDouble();
                    break;
                case "UnderlyingSymbol":
                    data.UnderlyingSymbol = reader.ReadElementContentAsString();
                    break;
                case "Description":
                    data.Description = reader.ReadElementContentAsString();
                    break;
                case "Keywords":
                    data.Keywords = CreateInstrumentKeywords(reader.ReadElementContentAsString());
                    break;
                case "ExchangeId":
                    data.ExchangeId = reader.ReadElementContentAsInt();
                    break;
                case "SectorId":
                    data.SectorId = reader.ReadElementContentAsInt();
                    break;
                case "LegalTradeTypes":

                    data.LegalTradeTypes = (InstrumentTypes)reader.ReadElementContentAsInt();
                    break;

                case "UnderlyingType":
                    data.BaseInstrumentType = (InstrumentTypes)reader.ReadElementContentAsInt();
                    break;
                case "Decimals":
                    data.Decimals = reader.ReadElementContentAsInt();
                    break;
                case "DisplayDecimals":
                    data.DisplayDecimals = reader.ReadElementContentAsInt();
                    break;
                case "CurrencyCode":
                    data.CurrencyCode = reader.ReadElementContentAsString();
                    break;
                case "OptionTickScheme":
                    data.ExpiryTickSizeMappings = CreateOptionTickScheme(reader.ReadElementContentAsString());
                    break;
                case "MultiLegOptionTickScheme":
                    data.ExpiryMultiLegTickSizeMappings = CreateOptionTickScheme(reader.ReadElementContentAsString());
                    break;
                case "ExerciseStyle":
                    data.ExerciseStyle = (ContractOptionExerciseStyle)reader.ReadElementContentAsInt();
                    break;
                case "LotSize":
                    // The content must be a whole number; "100" is stored as 100.0, while "100.5"
                    // fails to parse.
                    data.LotSize = reader.ReadElementContentAsInt(); // int to double
                    break;
                case "FigureSize":
                    data.FigureSize = reader.ReadElementContentAsDouble();
                    break;
                case "SettlementStyle":
                    data.SettlementStyle = (SettlementStyle)reader.ReadElementContentAsInt();
                    break;
                case "SpecialFuturesFormat":
                    data.SpecialFuturesFormat = reader.ReadElementContentAsBoolean();
                    break;
                case "GroupRootId":
                    // The flag marks that the element was present, so a GroupRootId of zero can be
                    // told apart from an absent element.
                    data.IsGroupRootIdValid = true;
                    data.GroupRootId = reader.ReadElementContentAsInt();
                    break;
                case "CanParticipateInMultiLegOrder":
                    // Stored as an integer, not converted to a boolean.
                    data.CanParticipateInMultiLegOrder = reader.ReadElementContentAsInt();
                    break;
                case "PriceCurrencyDisplayName":
                    data.PriceCurrencyDisplayName = reader.ReadElementContentAsString();
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Builds one mapping from each entry returned by the colon converter. Each entry must hold
        /// at least three comma-separated integers: the first, a time unit, and the third. A
        /// malformed entry is dropped without affecting the others.
        /// </summary>
        private List<ExpiryToTickSizeSchemeMapping> CreateOptionTickScheme(String data)
        {
            var retVal = new List<ExpiryToTickSizeSchemeMapping>();
            List<string> exps = new List<string>(CollectionStringConverter<string>.ConvertFromColonString(data, System.Convert.ToString));

            foreach (string item in exps)
            {
                // Only the first three values are used, and any extras are ignored. For example,
                // "3,1,12" yields a mapping built from 3, time unit 1 and 12. The time unit is
                // cast from the integer without a check.
                var params2 = new List<int>(CollectionStringConverter<int>.ConvertFromCommaString(item, System.Convert.ToInt32));
                try
                {
                    int param21 = params2[0];
                    var param22 = (ExpiryTickSizeMappingTimeUnit)params2[1];
                    int param23 = params2[2];
                    var exp = new ExpiryToTickSizeSchemeMapping(param21, param22, param23); // creates an instance of this object
                    retVal.Add(exp);

                }
                catch (ArgumentOutOfRangeException ex)
                {
                    // An entry with fewer than three values makes the list indexer throw
                    // ArgumentOutOfRangeException. That entry is skipped and logged when a logger
                    // is set.
                    if (Log != null)
                    {
                        Log.Error("Error reading option tick size scheme : ", ex);
                    }
                }
            }
            // The list is empty when no entry held three values.
            return retVal;
        }
    }
}
