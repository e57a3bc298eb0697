/*
 * Turns XML records of cached instrument reference data into typed base-data objects, and looks up
 * cached instruments by UIC. Each reader overrides ReadBaseDataSubElement, which copies one
 * recognised child element, or for the attribute-based readers the current element's attributes,
 * into a field of the data object it is given. It returns whether it handled the node.
 * BaseDataReaderForAttributes supplies its own element loop for records whose values sit in
 * attributes. CacheUicMapHandler builds a dictionary from an InstrumentCacheData's instrument list
 * on first lookup, keyed through LookUpCacheUicMapFactory, and answers lookups narrowed to the
 * client-visible instrument types; InstrumentDataComparerUic orders instruments by UIC, then by
 * category.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Dalneza.Mits2.Communication.Clients.Internal;


namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	/// <summary>
	/// Maps the child elements of an exchange record onto ExchangeBaseData: identity and naming
	/// fields, plus per-instrument-type lists of order, duration and order-relation types.
	/// </summary>
	internal class ExchangeBaseDataReader : BaseDataReader<ExchangeBaseData>
	{
		public ExchangeBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		/// <summary>
		/// Each recognised case consumes the whole element with ReadElementContentAsString, which
		/// leaves the reader just past its end tag. An element that appears twice overwrites the
		/// plain fields with the later value.
		/// </summary>
		protected override bool ReadBaseDataSubElement(XmlReader reader, ExchangeBaseData ebd)
		{
			bool ret = true;
			// The string switch matches names exactly and case-sensitively, so "exchangeId" would
			// fall through to the default case.
			switch (reader.Name)
			{
				case "ExchangeID":
					// XmlConvert.ToInt32 parses culture-independent XML integers and throws
					// FormatException or OverflowException for text that isn't a 32-bit integer;
					// "42" gives 42.
					ebd.ExchangeId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "Symbol":
					ebd.Symbol = reader.ReadElementContentAsString();
					break;
				case "ShortDescription":
					ebd.ShortDescription = reader.ReadElementContentAsString();
					break;
				case "Description":
					ebd.Description = reader.ReadElementContentAsString();
					break;
				case "Market":
					ebd.MarketName = reader.ReadElementContentAsString();
					break;
				case "ShortMarket":
					ebd.ShortMarketName = reader.ReadElementContentAsString();
					break;
				case "SourceAttributionDescription":
					ebd.SourceAttributionDescription = reader.ReadElementContentAsString();
					break;
				case "Exchange":
					ebd.ExchangeName = reader.ReadElementContentAsString();
					break;
				case "ShortExchange":
					ebd.ShortExchangeName = reader.ReadElementContentAsString();
					break;
				case "Country":
					ebd.Country = reader.ReadElementContentAsString();
					break;
				case "CurrencyCode":
					ebd.Currency = reader.ReadElementContentAsString();
					break;
				case "Delay":
					ebd.Delay = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "TimeZoneId":
					// The int-to-enum cast does no range check, so a number with no matching
					// TimeZoneId member is still stored.
					ebd.TimeZoneId = (TimeZoneId)XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				// The raw element text is passed on together with an (instrument type, trade
				// subtype) pair. Only the two forex families, FxSpot and FxForwards, have a
				// DirectMarketAccess variant; every other family is recorded under
				// RequestForStream.
				case "ForexDma_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.FxSpot, 
						TradeSubTypes.DirectMarketAccess);
					break;
				case "ForexRtc_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.FxSpot,
						TradeSubTypes.RequestForStream);
					break;
				case "ForexForwardDma_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.FxForwards,
						TradeSubTypes.DirectMarketAccess);
					break;
				case "ForexForwardRtc_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.FxForwards,
						TradeSubTypes.RequestForStream);
					break;
				case "Stocks_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.Stocks,
						TradeSubTypes.RequestForStream);
					break;
				case "CFD_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.ContractsForDifference,
						TradeSubTypes.RequestForStream);
					break;
				case "Futures_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.Futures,
						TradeSubTypes.RequestForStream);
					break;
				case "FuturesStrategies_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.FuturesStrategies,
						TradeSubTypes.RequestForStream);
					break;
				case "MutualFunds_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.MutualFund,
						TradeSubTypes.RequestForStream);
					break;
				case "Bonds_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.Bond,
						TradeSubTypes.RequestForStream);
					break;
				case "CFDCommodities_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.ContractsForDifferenceCommodity,
						TradeSubTypes.RequestForStream);
					break;
				case "FuturesOptions_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.FuturesOptions,
						TradeSubTypes.RequestForStream);
					break;
				case "StockOptions_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.CompanyOptions,
						TradeSubTypes.RequestForStream);
					break;
				case "StockIndexOptions_OrderTypes":
					ebd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.StockIndexOptions,
						TradeSubTypes.RequestForStream);
					break;
				
				// Duration types use the same element-name-to-(instrument type, trade subtype)
				// pairing as the order types above.
				case "ForexDma_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.FxSpot, TradeSubTypes.DirectMarketAccess);
					break;
				case "ForexRtc_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.FxSpot, TradeSubTypes.RequestForStream);
					break;
				case "ForexForwardDma_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.FxForwards, TradeSubTypes.DirectMarketAccess);
					break;
				case "ForexForwardRtc_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.FxForwards, TradeSubTypes.RequestForStream);
					break;
				case "Stocks_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.Stocks, TradeSubTypes.RequestForStream);
					break;
				case "CFD_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.ContractsForDifference, TradeSubTypes.RequestForStream);
					break;
				case "Futures_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.Futures, TradeSubTypes.RequestForStream);
					break;
				case "FuturesStrategies_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.FuturesStrategies, TradeSubTypes.RequestForStream);
					break;
				case "MutualFunds_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.MutualFund, TradeSubTypes.RequestForStream);
					break;
				case "Bonds_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.Bond, TradeSubTypes.RequestForStream);
					break;
				case "CFDCommodities_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.ContractsForDifferenceCommodity, TradeSubTypes.RequestForStream);
					break;
				case "FuturesOptions_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.FuturesOptions, TradeSubTypes.RequestForStream);
					break;
				case "StockOptions_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.CompanyOptions, TradeSubTypes.RequestForStream);
					break;
				case "StockIndexOptions_DurationTypes":
					ebd.DurationTypeSupport.SetDurationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.StockIndexOptions, TradeSubTypes.RequestForStream);
					break;
				
				// Order relation types are keyed by instrument type alone, with no trade subtype.
				// For forex only the FxSpot element exists.
				case "ForexSpot_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.FxSpot);
					break;
				case "Stocks_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.Stocks);
					break;
				case "CFD_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.ContractsForDifference);
					break;
				case "Futures_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.Futures);
					break;
				case "FuturesStrategies_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.FuturesStrategies);
					break;
				case "MutualFunds_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.MutualFund);
					break;
				case "Bonds_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.Bond);
					break;
				case "CFDCommodities_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.ContractsForDifferenceCommodity);
					break;
				case "FuturesOptions_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.FuturesOptions);
					break;
				case "StockOptions_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.CompanyOptions);
					break;
				case "StockIndexOptions_OrderRelationTypes":
					ebd.OrderRelationTypesSupport.SetOrderRelationTypes(
						reader.ReadElementContentAsString(), InstrumentTypes.StockIndexOptions);
					break;
				// Unknown names are not read here, so the reader stays on that element and the
				// caller decides how to move past it.
				default:
					ret = false;
					break;
			}
			return ret;
		}
	}

	/// <summary>
	/// Maps a sector record. ParentSectorId is kept as a plain integer and not resolved to another
	/// sector here.
	/// </summary>
	internal class SectorBaseDataReader : BaseDataReader<SectorBaseData>
	{
		public SectorBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		protected override bool ReadBaseDataSubElement(XmlReader reader, SectorBaseData sbd)
		{
			bool ret = true;
			switch (reader.Name)
			{
				case "SectorID":
					sbd.SectorId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "ParentSectorID":
					sbd.ParentSectorId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "Name":
					sbd.Name = reader.ReadElementContentAsString();
					break;
				case "Description":
					sbd.Description = reader.ReadElementContentAsString();
					break;
				default:
					ret = false;
					break;
			}
			return ret;
		}
	}
	
	internal class InstrumentGroupBaseDataReader : BaseDataReader<InstrumentGroupBaseData>
	{
		public InstrumentGroupBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		/// <summary>
		/// The parameter is named sbd but holds an InstrumentGroupBaseData; it links a group to its
		/// UIC, trade region and collection by integer ids.
		/// </summary>
		protected override bool ReadBaseDataSubElement(XmlReader reader, InstrumentGroupBaseData sbd)
		{
			bool ret = true;
			switch (reader.Name)
			{
				case "IndicesID":
					sbd.IndicesId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "Name":
					sbd.Name = reader.ReadElementContentAsString();
					break;
				case "UIC":
					sbd.Uic = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "TradeRegionID":
					sbd.TradeRegionId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "CollectionID":
					sbd.CollectionId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				default:
					ret = false;
					break;
			}
			return ret;
		}
	}
	
	/// <summary>
	/// Reads one membership row: which UIC, with which instrument type, belongs to group IndicesID,
	/// and its DisplayOrder position.
	/// </summary>
	internal class InstrumentGroupEntryBaseDataReader : BaseDataReader<InstrumentGroupEntryBaseData>
	{
		public InstrumentGroupEntryBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		protected override bool ReadBaseDataSubElement(XmlReader reader, InstrumentGroupEntryBaseData sbd)
		{
			bool ret = true;
			switch (reader.Name)
			{
				case "IndicesID":
					sbd.IndicesId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "UIC":
					sbd.Uic = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "InstrumentType":
					// As with TimeZoneId, the cast keeps any integer, including values with no
					// named InstrumentTypes member.
					sbd.InstrumentType = (InstrumentTypes)XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "DisplayOrder":
					sbd.DisplayOrder = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				default:
					ret = false;
					break;
			}
			return ret;
		}
	}
	
	/// <summary>
	/// Reads one band of a tick-size scheme: TickSize paired with the band's HighPrice, grouped by
	/// SchemeId.
	/// </summary>
	internal class TickSizeSchemeBaseDataReader : BaseDataReader<TickSizeSchemeBaseData>
	{
		public TickSizeSchemeBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		protected override bool ReadBaseDataSubElement(XmlReader reader, TickSizeSchemeBaseData tsbd)
		{
			bool ret = true;
			switch (reader.Name)
			{
				case "TickSizeSchemeID":
					tsbd.SchemeId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "HighPrice":
					tsbd.HighPrice = XmlConvert.ToDouble(reader.ReadElementContentAsString());
					break;
				case "TickSize":
					tsbd.TickSize = XmlConvert.ToDouble(reader.ReadElementContentAsString());
					break;
				default:
					ret = false;
					break;
			}
			return ret;
		}
	}
	
	internal class TradeRegionBaseDataReader : BaseDataReader<TradeRegionBaseData>
	{
		public TradeRegionBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		protected override bool ReadBaseDataSubElement(XmlReader reader, TradeRegionBaseData tbd)
		{
			bool ret = true;
			switch (reader.Name)
			{
				case "Name":
					tbd.Name = reader.ReadElementContentAsString();
					break;
				case "TradeRegionID":
					tbd.TradeRegionId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "CountryCodes":
					// CountryCodes is stored as the raw element text, unsplit.
					tbd.CountryCodes = reader.ReadElementContentAsString();
					break;
				default:
					ret = false;
					break;
			}
			return ret;
		}
	}
	
	internal class InstrumentGroupCollectionBaseDataReader : BaseDataReader<InstrumentGroupCollectionBaseData>
	{
		public InstrumentGroupCollectionBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		/// <summary>
		/// FallbackIndicesID is stored as an integer id, in the same id space as the group readers'
		/// IndicesID field.
		/// </summary>
		protected override bool ReadBaseDataSubElement(XmlReader reader, InstrumentGroupCollectionBaseData ibd)
		{
			bool ret = true;
			switch (reader.Name)
			{
				case "Name":
					ibd.Name = reader.ReadElementContentAsString();
					break;
				case "CollectionID":
					ibd.CollectionId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "FallbackIndicesID":
					ibd.FallbackIndicesId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				default:
					ret = false;
					break;
			}
			return ret;
		}
	}

	internal class InstrumentDescriptionBaseDataReader : BaseDataReader<InstrumentDescriptionBaseData>
	{
		public InstrumentDescriptionBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		protected override bool ReadBaseDataSubElement(XmlReader reader, InstrumentDescriptionBaseData ibd)
		{
			bool ret = true;
			switch (reader.Name)
			{
				case "UIC":
					ibd.Uic = XmlConvert.ToInt32(reader.ReadElementContentAsString());
					break;
				case "LanguageCode":
					ibd.LanguageCode = reader.ReadElementContentAsString();
					break;
				// The element named Description fills the Text property, not a Description
				// property.
				case "Description":
					ibd.Text = reader.ReadElementContentAsString();
					break;
				default:
					ret = false;
					break;
			}
			return ret;
		}
	}
	
	internal class TradingUnitsBaseDataReader : BaseDataReader<TradingUnitsBaseData>
	{
		public TradingUnitsBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		/// <summary>
		/// Key, LanguageCode and Text together form one localized trading-unit label; nothing is
		/// validated or combined here.
		/// </summary>
		protected override bool ReadBaseDataSubElement(XmlReader reader, TradingUnitsBaseData ibd)
		{
			bool ret = true;
			switch (reader.Name)
			{
				case "Key":
					ibd.Key = reader.ReadElementContentAsString();
					break;
				case "LanguageCode":
					ibd.LanguageCode = reader.ReadElementContentAsString();
					break;
				case "Text":
					ibd.Text = reader.ReadElementContentAsString();
					break;
				default:
					ret = false;
					break;
			}
			return ret;
		}
	}

	/// <summary>
	/// Base for records whose values sit in attributes rather than child elements; it replaces the
	/// element loop so subclasses can read attributes of the element they are positioned on.
	/// </summary>
	internal abstract class BaseDataReaderForAttributes<T> : BaseDataReader<T>
		where T : class, new()
	{
		protected BaseDataReaderForAttributes(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}
		
		protected override T ReadBaseDataElement(XmlReader reader, string xmlElementName, InstrumentTypes instrumentTypes)
		{
			// Null is returned when the reader isn't on a start tag named xmlElementName, so the
			// caller can tell that no record began here.
			T ret = null;
			if (XmlNodeType.Element == reader.NodeType && reader.Name == xmlElementName)
			{
				// The object is created before the loop, so a record whose attributes all fail to
				// parse still comes back as a default-filled object.
				ret = CreateDataObject(instrumentTypes);
				bool done = false;
				// The ReadState.Error test ends the loop once the reader has failed. Otherwise an
				// XmlException that the catch only logs could repeat without end.
				while (!done && !reader.EOF && ReadState.Error != reader.ReadState)
				{
					try
					{
						// Every element reached here, the record's own start tag on the first pass
						// included, goes to ReadBaseDataSubElement. The attribute subclasses
						// always return true, so Skip runs only for subclasses that reject a node.
						if (reader.NodeType == XmlNodeType.Element)
						{
							if (!ReadBaseDataSubElement(reader, ret))
							{
								reader.Skip();
							}
						}
						else
						{
							// On the record's own end tag, done is set but the Read below still
							// runs, so the reader ends just past the end tag.
							if (reader.NodeType == XmlNodeType.EndElement && reader.Name == xmlElementName)
							{
								done = true;
							}
							// Read moves from an attribute, or from an attribute's text node, to
							// the next node after the element. It returns false at end of input,
							// which ends the loop.
							if (!reader.Read())
							{
								done = true;
							}
							// Reaching the next sibling record with the same name stops the loop
							// there without consuming it, so the following ReadBaseDataElement
							// call can start on it.
							if (reader.NodeType == XmlNodeType.Element && reader.Name == xmlElementName)
							{
								done = true;
							}
						}
					}
					catch (XmlException ex)
					{
						// Only XmlException is caught; a FormatException or OverflowException from
						// XmlConvert in a subclass passes out of this method.
						Log.Error("Error reading element from XIC file: '" + xmlElementName + "'", ex);
					}
				}
			}
			return ret;
		}
	}
	
	/// <summary>
	/// Reads a record linking a UIC to a trading schedule id from the Schedule and Uic attributes.
	/// </summary>
	internal class TradingScheduleMapBaseDataReader : BaseDataReaderForAttributes<TradingScheduleMapBaseData>
	{
		public TradingScheduleMapBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		protected override bool ReadBaseDataSubElement(XmlReader reader, TradingScheduleMapBaseData ibd)
		{
			bool ret = true;
			// The count is taken before moving to the attributes. It bounds the loop together with
			// the MoveToNextAttribute check, so neither a stale count nor a missing attribute can
			// run past the end.
			int count = reader.AttributeCount;
			if (reader.MoveToFirstAttribute())
			{
				for (int i = 0; i < count; i++)
				{
				    // Attribute names are matched case-sensitively; unknown attributes are
				    // ignored, and the method returns true in every case.
				    switch (reader.Name)
				    {
				        case "Schedule":
				            // ReadAttributeValue moves into the attribute's text node, so Value
				            // below is the attribute text. If it returns false, the field keeps
				            // its previous value.
				            if (reader.ReadAttributeValue())
				            {
				                ibd.ScheduleId = XmlConvert.ToInt32(reader.Value);
				            }
				            break;
				        case "Uic":
				            if (reader.ReadAttributeValue())
				            {
				                ibd.Uic = XmlConvert.ToInt32(reader.Value);
				            }
				            break;
				    }
				    // When no attribute follows, the reader stays on the last attribute. The
				    // element loop's Read then moves it on to the next node.
				    if (!reader.MoveToNextAttribute())
					{
						break;
					}
				}
			}
			return ret;
		}
	}
	
	/// <summary>
	/// Reads one entry of a trading schedule: at Time, schedule Schedule enters the
	/// ExchangeTradeState given by State.
	/// </summary>
	internal class TradingScheduleItemBaseDataReader : BaseDataReaderForAttributes<TradingScheduleItemBaseData>
	{
		public TradingScheduleItemBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
			: base(icid)
		{
		}

		protected override bool ReadBaseDataSubElement(XmlReader reader, TradingScheduleItemBaseData ibd)
		{
			bool ret = true;
			int count = reader.AttributeCount;
			if (reader.MoveToFirstAttribute())
			{
				for (int i = 0; i < count; i++)
				{
					switch (reader.Name)
					{
						case "Schedule":
							if (reader.ReadAttributeValue())
							{
								ibd.ScheduleId = XmlConvert.ToInt32(reader.Value);
							}
							break;
						case "State":
							if (reader.ReadAttributeValue())
							{
								// The cast keeps any integer, even one that matches no
								// ExchangeTradeState member.
								ibd.State = (ExchangeTradeState)XmlConvert.ToInt32(reader.Value);
							}
							break;
						case "Time":
							if (reader.ReadAttributeValue())
							{
								// Utc mode returns a DateTime of kind Utc; text carrying an offset
								// is converted to UTC first.
								ibd.Time = XmlConvert.ToDateTime(reader.Value, XmlDateTimeSerializationMode.Utc);
							}
							break;
					}
					if (!reader.MoveToNextAttribute())
					{
						break;
					}
				}
			}
			return ret;
		}
	}

	/// <summary>
	/// Keeps cache.InstrumentDataCacheUicMap, a lookup from a key built from (UIC, option root id,
	/// instrument type) to the cached InstrumentData.
	/// </summary>
	internal static class CacheUicMapHandler
	{
		/// <summary>
		/// Returns InstrumentData.NoInstrument instead of null whenever nothing usable is found, so
		/// callers get a single not-found value to check against.
		/// </summary>
		public static InstrumentData LookUpInUicMap(int uic, int optionRootId, Dalneza.Mits2.Communication.InstrumentTypes type,
			InstrumentCacheData cache, Dalneza.Mits2.Communication.InstrumentTypes clientVisibleInstruments)
		{
			type &= clientVisibleInstruments; // That's is what we are really looking for
			if (type == InstrumentTypes.None)
			{
				return InstrumentData.NoInstrument;
			}
			// Builds the map on the first lookup for this cache; later lookups reuse it.
			PopulateUicMap(cache);
			const Dalneza.Mits2.Communication.InstrumentTypes widenedSearchTypes = Dalneza.Mits2.Communication.InstrumentTypes.ForexAll;
			// Any request that includes a forex type is searched under the whole forex group. For
			// example, a request for only FxSpot searches with ForexAll, masked on the next line
			// to the visible types; any other request searches with its own type.
			Dalneza.Mits2.Communication.InstrumentTypes searchType = ((type & widenedSearchTypes) != 0) ? widenedSearchTypes : type;
			searchType &= clientVisibleInstruments;
			InstrumentData ret;
			InstrumentPersistData key = GetUicMapKey(uic, optionRootId, searchType);
			// An index CFD is stored under its combined type (StockIndex | StockCfd): a request for either half looks there when its own key is missing.
			if (!cache.InstrumentDataCacheUicMap.ContainsKey(key) && (type & InstrumentTypes.IndexCfd) == type)
				key = GetUicMapKey(uic, optionRootId, InstrumentTypes.IndexCfd);
			// A hit counts only if the stored Type contains every requested bit. If the stored
			// Type has extra bits, for example A|B when A was asked for, a new InstrumentData(ret,
			// type) narrowed to the request is returned. The cached object itself is returned only
			// when the types are equal.
			return (cache.InstrumentDataCacheUicMap.TryGetValue(key, out ret) && ret != null &&
				(ret.Type & type) == type) ? ((ret.Type != type) ? new InstrumentData(ret, type) : ret) : InstrumentData.NoInstrument;
		}

		/// <summary>
		/// Null caches, null instruments and instruments that are not IsValid are dropped without
		/// error. The key is built the same way as in lookups, through GetUicMapKey.
		/// </summary>
		public static void AddToUicMap(InstrumentData id, InstrumentCacheData cache)
		{
			if (cache == null || id == null || !id.IsValid)
			{
				return;
			}
			InstrumentPersistData key = GetUicMapKey(id.Uic, id.OptionRootId, id.Type);
			// Dictionary.Add throws ArgumentException when two instruments produce the same key,
			// and that also stops the PopulateUicMap loop partway.
			cache.InstrumentDataCacheUicMap.Add(key, id);
		}

		private static void PopulateUicMap(InstrumentCacheData cache)
		{
			if (cache == null)
			{
				return;
			}

			// The map is built only while it is null. Instruments added to cache.Instruments later
			// reach it only through direct AddToUicMap calls.
			if (cache.InstrumentDataCacheUicMap == null)
			{
				// The map must be assigned before the loop, because AddToUicMap writes into
				// cache.InstrumentDataCacheUicMap. Sizing it to Instruments.Count avoids rehashing
				// while it fills.
				cache.InstrumentDataCacheUicMap = new Dictionary<InstrumentPersistData, InstrumentData>(
					cache.Instruments.Count);
				foreach (InstrumentData id in cache.Instruments)
				{
					AddToUicMap(id, cache);
				}
			}
		}

		private static InstrumentPersistData GetUicMapKey(int uic, int optionRootId, 
			Dalneza.Mits2.Communication.InstrumentTypes instrumentTypes)
		{
			// Adds and lookups both build their keys here, so stored entries and searches are
			// always keyed the same way.
			return LookUpCacheUicMapFactory.Create(uic, optionRootId, instrumentTypes).CreateKey();
		}

	}
	#region Outside classes
	/// <summary>
	/// Orders InstrumentData by Uic ascending, then by InstrumentCategory, for sorting or binary
	/// search by UIC.
	/// </summary>
	internal class InstrumentDataComparerUic : Comparer<InstrumentData>
	{
		public override int Compare(InstrumentData ix, InstrumentData iy)
		{
			if (ReferenceEquals(ix, iy))
			{
				return 0;
			}
			// A null on either side compares as equal to anything, so nulls are not grouped at
			// either end of a sort.
			if (ix == null || iy == null)
			{
				return 0;
			}
			int diff = ix.Uic - iy.Uic;
			// The sign of a difference gives the order. Uic 5 against 3 gives 2, so ix sorts after
			// iy. With equal Uic 7 and categories 1 and 4, the result is -3, so ix sorts first.
			return diff != 0 ? diff : ((int) ix.InstrumentCategory - (int) iy.InstrumentCategory);
		}
	}
	#endregion
}
