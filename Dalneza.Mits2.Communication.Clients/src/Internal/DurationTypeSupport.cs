/*
 * Stores, for each instrument category and trade subtype, the list of allowed duration types;
 * SetDurationTypes fills a slot from a text value and GetDurationTypes reads it. Both methods test
 * the InstrumentTypes flags in the same fixed order and act on the first category whose bits are
 * all present, so a value carrying several category flags maps to the earliest one. A null slot
 * means no list is known; Reset clears every slot, and the copy constructor shares the source's
 * arrays. For RTC trades on index CFDs and on CFDs on futures, a missing specific list is derived
 * from the general list plus Day.
 */
using System.Linq;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// A class that stores information about supported durations for most possible combinations of InstrumentTypes
    /// and (<see cref="TradeSubTypes"/>. <see cref="GetDurationTypes"/> method can provide valid value for a given combination.
    /// <b>Note:</b> The object of this class is mutable and not thread-safe.
    /// </summary>
    public sealed class DurationTypeSupport
    {
        /// <summary>
        /// This is a shared zero-length instance; GetDurationTypes returns null, not this array,
        /// when a slot is unset.
        /// </summary>
        public static readonly DurationType[] EmptyDurationTypes = new DurationType[0];

        /// <summary>
        /// Each slot is null until a non-empty list is set for that category and subtype, or again
        /// after an empty value or Reset.
        /// </summary>
        private DurationType[] _forexSpotDurationTypes;
        private DurationType[] _forexSpotDmaDurationTypes;
        private DurationType[] _forexForwardDurationTypes;
        private DurationType[] _forexForwardDmaDurationTypes;
        private DurationType[] _stockDurationTypes;
        private DurationType[] _cfdDurationTypes;
        private DurationType[] _indexCfdRtcDurationTypes;
        private DurationType[] _futuresDurationTypes;
        private DurationType[] _futuresStrategiesDurationTypes;
        private DurationType[] _mutualFundsDurationTypes;
        private DurationType[] _bondsDurationTypes;
        private DurationType[] _cfdOnFuturesDurationTypes;
        private DurationType[] _cfdOnFuturesRtcDurationTypes;
        private DurationType[] _futuresOptionsDurationTypes;
        private DurationType[] _stockIndexOptionsDurationTypes;
        private DurationType[] _stockOptionsDurationTypes;

        public DurationTypeSupport() {}

        /// <summary>
        /// Array references are copied, so both instances share the same arrays; a later
        /// SetDurationTypes on either instance replaces only its own slot and leaves the other
        /// instance unchanged.
        /// </summary>
        public DurationTypeSupport(DurationTypeSupport source)
        {
            _forexSpotDurationTypes = source._forexSpotDurationTypes;
            _forexSpotDmaDurationTypes = source._forexSpotDmaDurationTypes;
            _forexForwardDurationTypes = source._forexForwardDurationTypes;
            _forexForwardDmaDurationTypes = source._forexForwardDmaDurationTypes;
            _stockDurationTypes = source._stockDurationTypes;
            _cfdDurationTypes = source._cfdDurationTypes;
            _indexCfdRtcDurationTypes = source._indexCfdRtcDurationTypes;
            _futuresDurationTypes = source._futuresDurationTypes;
            _futuresStrategiesDurationTypes = source._futuresStrategiesDurationTypes;
            _mutualFundsDurationTypes = source._mutualFundsDurationTypes;
            _bondsDurationTypes = source._bondsDurationTypes;
            _cfdOnFuturesDurationTypes = source._cfdOnFuturesDurationTypes;
            _cfdOnFuturesRtcDurationTypes = source._cfdOnFuturesRtcDurationTypes;
            _futuresOptionsDurationTypes = source._futuresOptionsDurationTypes;
            _stockIndexOptionsDurationTypes = source._stockIndexOptionsDurationTypes;
            _stockOptionsDurationTypes = source._stockOptionsDurationTypes;
        }

        /// <summary>
        /// After Reset, every GetDurationTypes call returns null until slots are set again.
        /// </summary>
        public void Reset()
        {
            _forexSpotDurationTypes = null;
            _forexSpotDmaDurationTypes = null;
            _forexForwardDurationTypes = null;
            _forexForwardDmaDurationTypes = null;
            _stockDurationTypes = null;
            _cfdDurationTypes = null;
            _indexCfdRtcDurationTypes = null;
            _futuresDurationTypes = null;
            _futuresStrategiesDurationTypes = null;
            _mutualFundsDurationTypes = null;
            _bondsDurationTypes = null;
            _cfdOnFuturesDurationTypes = null;
            _cfdOnFuturesRtcDurationTypes = null;
            _futuresOptionsDurationTypes = null;
            _stockIndexOptionsDurationTypes = null;
            _stockOptionsDurationTypes = null;
        }

        /// <summary>
        /// tradeSubType defaults to None, so a caller that gives no subtype writes the non-DMA or
        /// non-RTC slot.
        /// </summary>
        public void SetDurationTypes(string durationTypeValue, InstrumentTypes instrumentType, TradeSubTypes tradeSubType = TradeSubTypes.None)
        {
            DurationType[] durationTypes = null;
            // A null or empty string skips parsing and leaves durationTypes null, which clears the
            // selected slot.
            if (!string.IsNullOrEmpty(durationTypeValue))
            {
                durationTypes = ParseHelper.ParseToEnumArray<DurationType>(durationTypeValue);
            }

            // An empty parse result is also turned into null, so stored lists are either null or
            // non-empty.
            if (durationTypes != null && durationTypes.Length == 0)
                durationTypes = null;

            // The branch order must match GetDurationTypes exactly; otherwise a value could be
            // stored in one slot and read from another.
            if ((instrumentType & InstrumentTypes.ForexSpot) == InstrumentTypes.ForexSpot)
            {
                if (tradeSubType == TradeSubTypes.Dma)
                {
                    _forexSpotDmaDurationTypes = durationTypes;
                }
                else
                {
                    _forexSpotDurationTypes = durationTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.ForexForward) == InstrumentTypes.ForexForward)
            {
                if (tradeSubType == TradeSubTypes.Dma)
                {
                    _forexForwardDmaDurationTypes = durationTypes;
                }
                else
                {
                    _forexForwardDurationTypes = durationTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.Futures) == InstrumentTypes.Futures)
            {
                _futuresDurationTypes = durationTypes;
            }
            else if ((instrumentType & InstrumentTypes.FuturesStrategies) == InstrumentTypes.FuturesStrategies)
            {
                _futuresStrategiesDurationTypes = durationTypes;
            }
            else if ((instrumentType & InstrumentTypes.ContractsForDifference) == InstrumentTypes.ContractsForDifference)
            {
                // Only the exact combination StockIndex | ContractsForDifference with Rtc uses the
                // index RTC slot; any extra flag bit sends the value to the general CFD slot. For
                // example, StockIndex | ContractsForDifference | Stock with Rtc is stored as the
                // general CFD list.
                if (instrumentType == (InstrumentTypes.StockIndex | InstrumentTypes.ContractsForDifference) && tradeSubType == TradeSubTypes.Rtc)
                {
                    _indexCfdRtcDurationTypes = durationTypes;
                }
                else
                {
                    _cfdDurationTypes = durationTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.MutualFund) == InstrumentTypes.MutualFund)
            {
                _mutualFundsDurationTypes = durationTypes;
            }
            else if ((instrumentType & InstrumentTypes.Stock) == InstrumentTypes.Stock)
            {
                _stockDurationTypes = durationTypes;
            }
            else if ((instrumentType & InstrumentTypes.Bond) == InstrumentTypes.Bond)
            {
                _bondsDurationTypes = durationTypes;
            }
            else if ((instrumentType & InstrumentTypes.CfdOnFutures) == InstrumentTypes.CfdOnFutures)
            {
                // Any value that reaches this branch with Rtc uses the RTC slot; unlike the index
                // CFD case, the other bits are not tested for an exact match.
                if (tradeSubType == TradeSubTypes.Rtc)
                {
                    _cfdOnFuturesRtcDurationTypes = durationTypes;
                }
                else
                {
                    _cfdOnFuturesDurationTypes = durationTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.FuturesOption) == InstrumentTypes.FuturesOption)
            {
                _futuresOptionsDurationTypes = durationTypes;
            }
            else if ((instrumentType & InstrumentTypes.StockIndexOption) == InstrumentTypes.StockIndexOption)
            {
                _stockIndexOptionsDurationTypes = durationTypes;
            }
            else if ((instrumentType & InstrumentTypes.StockOption) == InstrumentTypes.StockOption)
            {
                _stockOptionsDurationTypes = durationTypes;
            }
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so a caller that modifies it changes this
        /// object's state; null means no list is known.
        /// </summary>
        public DurationType[] GetDurationTypes(InstrumentTypes instrumentType, TradeSubTypes tradeSubType)
        { 
            DurationType[] retVal = null;

            if ((instrumentType & InstrumentTypes.ForexSpot) == InstrumentTypes.ForexSpot)
            {
                if (tradeSubType == TradeSubTypes.Dma)
                {
                    retVal = _forexSpotDmaDurationTypes;
                }
                else
                {
                    retVal = _forexSpotDurationTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.ForexForward) == InstrumentTypes.ForexForward)
            {
                if (tradeSubType == TradeSubTypes.Dma)
                {
                    retVal = _forexForwardDmaDurationTypes;
                }
                else
                {
                    retVal = _forexForwardDurationTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.Futures) == InstrumentTypes.Futures)
            {
                retVal = _futuresDurationTypes;
            }
            else if ((instrumentType & InstrumentTypes.FuturesStrategies) == InstrumentTypes.FuturesStrategies)
            {
                retVal = _futuresStrategiesDurationTypes;
            }
            else if ((instrumentType & InstrumentTypes.ContractsForDifference) == InstrumentTypes.ContractsForDifference)
            {
                // Example: if no index RTC list is set but a general CFD list is, the result is
                // Algorithms.Union of that list and Day; if the general list is also null, the
                // result is null.
                if (instrumentType == (InstrumentTypes.StockIndex | InstrumentTypes.ContractsForDifference) && tradeSubType == TradeSubTypes.Rtc)
                {
                    retVal = _indexCfdRtcDurationTypes ?? (_cfdDurationTypes != null ? Algorithms.Union<DurationType>(_cfdDurationTypes, new[] { DurationType.Day }) : null);
                }
                else
                {
                    retVal = _cfdDurationTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.MutualFund) == InstrumentTypes.MutualFund)
            {
                retVal = _mutualFundsDurationTypes;
            }
            else if ((instrumentType & InstrumentTypes.Stock) == InstrumentTypes.Stock)
            {
                retVal = _stockDurationTypes;
            }
            else if ((instrumentType & InstrumentTypes.Bond) == InstrumentTypes.Bond)
            {
                retVal = _bondsDurationTypes;
            }
            else if ((instrumentType & InstrumentTypes.CfdOnFutures) == InstrumentTypes.CfdOnFutures)
            {
                if (tradeSubType == TradeSubTypes.Rtc)
                {
                    // This is the same fallback as for index CFDs: a missing RTC list is built
                    // from the general CFD-on-futures list plus Day, and it is computed on each
                    // call rather than stored.
                    retVal = _cfdOnFuturesRtcDurationTypes ?? (_cfdOnFuturesDurationTypes != null ? Algorithms.Union<DurationType>(_cfdOnFuturesDurationTypes, new[] { DurationType.Day }) : null);
                }
                else
                {
                    retVal = _cfdOnFuturesDurationTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.FuturesOption) == InstrumentTypes.FuturesOption)
            {
                retVal = _futuresOptionsDurationTypes;
            }
            else if ((instrumentType & InstrumentTypes.StockIndexOption) == InstrumentTypes.StockIndexOption)
            {
                retVal = _stockIndexOptionsDurationTypes;
            }
            else if ((instrumentType & InstrumentTypes.StockOption) == InstrumentTypes.StockOption)
            {
                retVal = _stockOptionsDurationTypes;
            }

            // An instrument type that matches no branch, such as one with none of the tested
            // flags, yields null.
            return retVal;
        }
    }
}
