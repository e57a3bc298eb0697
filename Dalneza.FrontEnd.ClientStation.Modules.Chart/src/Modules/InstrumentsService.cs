/*
 * Translates between two descriptions of an instrument: the chart-side market category with its
 * symbol, and the instrument data held by the shell's instrument list. CreateInstrumentInfo and
 * CreateInstrument map between the two kinds, and both the fallback search for a valid default
 * instrument and the comparative-chart array builder run through them. The GetModuleName overloads
 * pick the trading module key for placing, closing or cancelling orders, with an empty string
 * where no module applies. GetInstrumentType builds a display string for a type value that may
 * hold several flags. All members are static and keep no state between calls.
 */
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Text;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Abstract with only a protected constructor, so it is never created directly and serves as a
    /// holder for the static helpers below.
    /// </summary>
    public abstract class InstrumentsService
    {
        /// <summary>
        /// Default cap on how many instruments CreateInstrumentInfoArray turns into chart entries;
        /// any list entries past this count are dropped.
        /// </summary>
        public const int MAXIMUM_INSTRUMENTS_IN_COMPARATIVE_MODE = 500;

        /// <summary>
        /// Selects which kind of trading module GetModuleName returns a key for.
        /// </summary>
        public enum ModuleType
        { 
            AddEdit,
            Close,
            Cancel
        }

        protected InstrumentsService()
        {
        }

        public static InstrumentTypes PrepareInstrumentType(InstrumentTypes types)
        {
            // Widen plain forex to all currency-like instrument types for the dialogs
            if (types == InstrumentTypes.Forex)
            {
                // Only the exact Forex value is widened. A combined value that merely includes
                // Forex is returned unchanged.
                return InstrumentTypes.VP_AllTypes;
            }
            return types;
        }

        /// <summary>
        /// Checks if instrument is sufficiently initialized.
        /// </summary>
        /// <param name="instrument">Instrument.</param>
        /// <returns>Returns null value or correctly initialized valid instrument.</returns>
        internal static InstrumentData AdjustDefaultInstrument(
            InstrumentData instrument,
            InstrumentInfo instrumentInfoOriginal)
        {
            // Switch to some valid instrument.
            if (instrument != null && instrument.IsValid == false)
            {
                // Each fallback stage starts again from the caller's original info and overrides
                // only the market type and symbol, so any other settings carry over into the
                // lookup.
                InstrumentInfo instrumentInfo = instrumentInfoOriginal;
                instrumentInfo.instrumentMarketType = InstrumentMarketType.Currency;
                instrumentInfo.Symbol = "EURUSD";
                instrument = CreateInstrument(instrumentInfo);
            }

            // The stages run in order: currency, CFD, futures, stocks. Each runs only while the
            // result is still non-null and invalid. A null input is returned as null, and if a
            // lookup returns null the later stages are skipped, so null comes back. The last
            // result is returned even if it is still invalid.
            if (instrument != null && instrument.IsValid == false)
            {
                InstrumentInfo instrumentInfo = instrumentInfoOriginal;
                instrumentInfo.instrumentMarketType = InstrumentMarketType.CFD;
                instrumentInfo.Symbol = "DJI.I";
                instrument = CreateInstrument(instrumentInfo);
            }

            if (instrument != null && instrument.IsValid == false)
            {
                InstrumentInfo instrumentInfo = instrumentInfoOriginal;
                instrumentInfo.instrumentMarketType = InstrumentMarketType.Futures;
                instrumentInfo.Symbol = "LCOc1";
                instrument = CreateInstrument(instrumentInfo);
            }

            if (instrument != null && instrument.IsValid == false)
            {
                InstrumentInfo instrumentInfo = instrumentInfoOriginal;
                instrumentInfo.instrumentMarketType = InstrumentMarketType.Stocks;
                instrumentInfo.Symbol = "MSFT:xnas";
                instrument = CreateInstrument(instrumentInfo);
            }

            return instrument;
        }

        public static string GetModuleName(
            InstrumentInfo instrument,
            ModuleType moduleType)
        {
            string result;

            // Cancel returns a single module for all instruments before the instrument is read.
            if (moduleType == ModuleType.Cancel)
            {
                return "Trade.All.CancelOrders";
            }

            if (moduleType == ModuleType.AddEdit)
            {
                // Commodity and CFD share one module. Community and any unlisted market type yield
                // an empty string, which callers get back as "no module".
                switch (instrument.instrumentMarketType)
                {
                    case InstrumentMarketType.Currency:
                        result = "Trade.Forex.Orders";
                        break;
                    case InstrumentMarketType.Futures:
                        result = "Trade.Futures.Orders";
                        break;
                    case InstrumentMarketType.Stocks:
                        result = "Trade.Shares.Orders";
                        break;
                    case InstrumentMarketType.Commodity:
                    case InstrumentMarketType.CFD:
                        result = "Trade.CFDs.Orders";
                        break;
                    case InstrumentMarketType.Community:
                        result = "";
                        break;
                    default:
                        result = "";
                        break;
                }
            }
            else
            {
                // Every value other than AddEdit and Cancel lands here, so it handles Close.
                switch (instrument.instrumentMarketType)
                {
                    case InstrumentMarketType.Currency:
                        result = "Trade.Forex.Close";
                        break;
                    case InstrumentMarketType.Futures:
                        result = "Trade.Futures.Close";
                        break;
                    case InstrumentMarketType.Stocks:
                        result = "Trade.Shares.Close";
                        break;
                    case InstrumentMarketType.Commodity:
                    case InstrumentMarketType.CFD:
                        result = "Trade.CFDs.Close";
                        break;
                    case InstrumentMarketType.Community:
                        result = "";
                        break;
                    default:
                        result = "";
                        break;
                }
            }

            return result;
        }

        public static string GetInstrumentType(
            InstrumentMarketType instrumentMarketType,
            InstrumentTypes instrumentTypes)
        {
            string result;

            // For a combined flags value, enum formatting joins the member names with commas, e.g.
            // "Forex, CFD". A comma therefore marks a multi-type value, while a single named
            // member formats without one.
            string instrumentTypesString = instrumentTypes.ToString();

            if (instrumentTypesString.Contains(","))
            {
                // Not a single instrument type. Set to hard coded string if forex type is involved.
                if ((instrumentTypes & InstrumentTypes.Forex) == InstrumentTypes.Forex)
                {
                    result = StringHelper.GetString(InstrumentTypes.Forex);
                }
                else
                {
                    result = instrumentTypes.ToString();
                }

                return Strings.GetString(result);
            }

            // Else instrument type is singular.
            result = StringHelper.GetString(instrumentTypes);
            return result;
        }

        public static string GetModuleName(
            InstrumentData instrument,
            ModuleType moduleName)
        {
            string result = "";

            // Unlike the InstrumentInfo overload, this overload handles Cancel in the close branch
            // below, because only AddEdit is tested.
            if (moduleName == ModuleType.AddEdit)
            {
                // The forex-like group, including the VP_AllTypes value produced by
                // PrepareInstrumentType, all share the forex order module. Index gives an empty
                // string, and unlisted types such as Bond return an empty string straight away.
                switch (instrument.Type)
                {
                    case InstrumentTypes.Forex:
                    case InstrumentTypes.NonAdjustedForex:
                    case InstrumentTypes.MACurrencyIndex:
                    case InstrumentTypes.Virtual:
                    case InstrumentTypes.Nugget:
                    case InstrumentTypes.FXBasket:
                    case InstrumentTypes.ElliottOscillator:
                    case InstrumentTypes.Obsolete:
                    case InstrumentTypes.VP_AllTypes:
                        result = "Trade.Forex.Orders";
                        break;
                    case InstrumentTypes.CFD:
                    case InstrumentTypes.IndexCFD:
                    case InstrumentTypes.TrueCommodity:
                        result = "Trade.CFDs.Orders";
                        break;
                    case InstrumentTypes.Future:
                        result = "Trade.Futures.Orders";
                        break;
                    case InstrumentTypes.Stock:
                        result = "Trade.Shares.Orders";
                        break;
                    case InstrumentTypes.Index:
                        result = "";
                        break;
                    default:
                        return "";
                }
            }
            else
            {
                // In the close branch, the forex-like and CFD groups give an empty string. Only
                // Future and Stock map to a close module here.
                switch (instrument.Type)
                {
                    case InstrumentTypes.Forex:
                    case InstrumentTypes.NonAdjustedForex:
                    case InstrumentTypes.MACurrencyIndex:
                    case InstrumentTypes.Virtual:
                    case InstrumentTypes.Nugget:
                    case InstrumentTypes.FXBasket:
                    case InstrumentTypes.ElliottOscillator:
                    case InstrumentTypes.Obsolete:
                    case InstrumentTypes.VP_AllTypes:
                        result = "";
                        break;
                    case InstrumentTypes.CFD:
                    case InstrumentTypes.IndexCFD:
                    case InstrumentTypes.TrueCommodity:
                        result = "";
                        break;
                    case InstrumentTypes.Future:
                        result = "Trade.Futures.Close";
                        break;
                    case InstrumentTypes.Stock:
                        result = "Trade.Shares.Close";
                        break;
                    default:
                        return "";
                }
            }

            return result;
        }

        public static InstrumentInfo CreateInstrumentInfo(
            InstrumentData instrument)
        {
            InstrumentMarketType instrumentMarketType;

            // Many instrument types fold into one market category. Example: NonAdjustedForex
            // becomes Currency, and CreateInstrument turns that back into plain Forex, so a round
            // trip does not always give back the original type.
            switch (instrument.Type)
            {
                case InstrumentTypes.Forex:
                case InstrumentTypes.NonAdjustedForex:
                case InstrumentTypes.MACurrencyIndex:
                case InstrumentTypes.Virtual:
                case InstrumentTypes.Nugget:
                case InstrumentTypes.FXBasket:
                case InstrumentTypes.ElliottOscillator:
                case InstrumentTypes.Obsolete:
                case InstrumentTypes.VP_AllTypes:
                    instrumentMarketType = InstrumentMarketType.Currency;
                    break;
                case InstrumentTypes.CFD:
                case InstrumentTypes.IndexCFD:
                    instrumentMarketType = InstrumentMarketType.CFD;
                    break;
                case InstrumentTypes.Future:
                    instrumentMarketType = InstrumentMarketType.Futures;
                    break;
                case InstrumentTypes.TrueCommodity:
                    instrumentMarketType = InstrumentMarketType.Commodity;
                    break;
                case InstrumentTypes.Stock:
                    instrumentMarketType = InstrumentMarketType.Stocks;
                    break;
                case InstrumentTypes.Index:
                    instrumentMarketType = InstrumentMarketType.Community;
                    break;
                case InstrumentTypes.Bond:
                    instrumentMarketType = InstrumentMarketType.Bonds;
                    break;
                // Types not listed above, for example combined flag values, are treated as
                // Currency.
                default:
                    instrumentMarketType = InstrumentMarketType.Currency;
                    break;
            }

            // The new info always starts with the candle chart type. CreateInstrumentInfoArray may
            // change it afterwards.
            InstrumentInfo info = new InstrumentInfo(
                instrument.Symbol,
                ChartType.Candles,
                instrumentMarketType);

            return info;
        }

        public static InstrumentData CreateInstrument(
           InstrumentInfo instrument)
        {
            // Forex is the starting value, so any market type not matched below looks up the
            // symbol as a forex instrument.
            InstrumentTypes instrumentType = InstrumentTypes.Forex;

            switch (instrument.instrumentMarketType)
            {
                case InstrumentMarketType.Currency:
                    instrumentType = InstrumentTypes.Forex;
                    break;
                case InstrumentMarketType.CFD:
                    instrumentType = InstrumentTypes.CFD;
                    break;
                case InstrumentMarketType.Commodity:
                    instrumentType = InstrumentTypes.TrueCommodity;
                    break;
                case InstrumentMarketType.Futures:
                    instrumentType = InstrumentTypes.Future;
                    break;
                case InstrumentMarketType.Stocks:
                    instrumentType = InstrumentTypes.Stock;
                    break;
                case InstrumentMarketType.Community:
                    instrumentType = InstrumentTypes.Index;
                    break;
                case InstrumentMarketType.Bonds:
                    instrumentType = InstrumentTypes.Bond;
                    break;
                default:
                    break;
            }


            // The instrument comes from the shell's instrument collection by symbol and type.
            // AdjustDefaultInstrument checks the result for null and validity.
            InstrumentData data = ClientStation.Shell.Instruments.GetInstrument(
                instrument.Symbol,
                instrumentType);

            return data;
        }

        internal static string[] ExtractAllInstruments()
        {
            string[] result = null;

            return result;
        }

        public static InstrumentInfo[] CreateInstrumentInfoArray(
            InstrumentDataList instruments,
            int primaryIndex,
            int maximumInstruments = MAXIMUM_INSTRUMENTS_IN_COMPARATIVE_MODE)
        {
            InstrumentInfo[] result = null;

            // The array is sized by the list count, capped at maximumInstruments. An empty list
            // gives length 0 and the method returns null.
            int length = Math.Min(
                instruments.Count,
                maximumInstruments);

            if (length > 0)
            {
                result = new InstrumentInfo[length];

                // The primary instrument always takes slot 0, whatever its position in the list.
                result[0] = CreateInstrumentInfo(instruments[primaryIndex]);

                // A chart with a single instrument uses the LineClosed chart type in place of the
                // default candles.
                if (length == 1)
                {
                    result[0].ChartType = ChartType.LineClosed;
                }

                result[0].IsPrimary = true;

                int count = 0;

                // count walks the source list and steps over primaryIndex, so the primary is not
                // added twice. Example with 4 items and primaryIndex 2: slot 0 gets item 2; slot 1
                // gets item 0; slot 2 gets item 1; at slot 3 count equals 2 and is moved to 3, so
                // slot 3 gets item 3. When the cap is below the list count, the items at the end
                // of the list are left out.
                for (int i = 1; i < length; i++)
                {
                    // A single check is enough because only one index is skipped, and count moves
                    // up by one per slot, so it meets primaryIndex at most once.
                    if (count == primaryIndex)
                    {
                        count++;
                    }

                    result[i] = CreateInstrumentInfo(instruments[count]);
                    // Set explicitly on each secondary entry so that only slot 0 is marked as
                    // primary.
                    result[i].IsPrimary = false;
                    count++;
                }
            }

            return result;
        }
    }
}
