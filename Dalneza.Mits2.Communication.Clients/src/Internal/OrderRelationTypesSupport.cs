/*
 * Stores, for each instrument category, a combined value of the allowed order relation types;
 * SetOrderRelationTypes writes it from a text list and GetOrderRelationTypes reads it. Both
 * methods choose the first category whose flag bits are all present in the InstrumentTypes value,
 * testing in a fixed order, so a value with several category flags is handled as the earliest one.
 * Forex forwards and forex options are not stored: the getter answers IfDone for them directly.
 * OrderRelationTypes.None stands for no known relation types; unset slots hold it, and Reset
 * restores it.
 */
using System.Linq;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// A class that stores information about supported order relation types for given <see cref="InstrumentTypes"/>.
    /// <see cref="GetOrderRelationTypes"/> method is used to retrieve valid value for a given combination
    /// of <see cref="InstrumentType"/>.
    /// <b>Note:</b> The object of this class is mutable and not thread-safe.
    /// </summary>
    public sealed class OrderRelationTypesSupport
    {
        /// <summary>
        /// Each slot holds a combined value; None, the default, is what a new instance returns for
        /// every stored category.
        /// </summary>
        private OrderRelationTypes _forexSpotOrderRelationTypes;
        private OrderRelationTypes _stockOrderRelationTypes;
        private OrderRelationTypes _cfdOrderRelationTypes;
        private OrderRelationTypes _futuresOrderRelationTypes;
        private OrderRelationTypes _futuresStrategiesOrderRelationTypes;
        private OrderRelationTypes _mutualFundsOrderRelationTypes;
        private OrderRelationTypes _bondsOrderRelationTypes;
        private OrderRelationTypes _cfdOnFuturesOrderRelationTypes;
        private OrderRelationTypes _futuresOptionsOrderRelationTypes;
        private OrderRelationTypes _stockOptionsOrderRelationTypes;
        private OrderRelationTypes _stockIndexOptionsOrderRelationTypes;

        public OrderRelationTypesSupport() {}

        /// <summary>
        /// Slot values are assigned one by one; later SetOrderRelationTypes calls on either
        /// instance change only that instance's fields.
        /// </summary>
        public OrderRelationTypesSupport(OrderRelationTypesSupport source)
        {
            _forexSpotOrderRelationTypes = source._forexSpotOrderRelationTypes;
            _stockOrderRelationTypes = source._stockOrderRelationTypes;
            _cfdOrderRelationTypes = source._cfdOrderRelationTypes;
            _futuresOrderRelationTypes = source._futuresOrderRelationTypes;
            _futuresStrategiesOrderRelationTypes = source._futuresStrategiesOrderRelationTypes;
            _mutualFundsOrderRelationTypes = source._mutualFundsOrderRelationTypes;
            _bondsOrderRelationTypes = source._bondsOrderRelationTypes;
            _cfdOnFuturesOrderRelationTypes = source._cfdOnFuturesOrderRelationTypes;
            _futuresOptionsOrderRelationTypes = source._futuresOptionsOrderRelationTypes;
            _stockIndexOptionsOrderRelationTypes = source._stockIndexOptionsOrderRelationTypes;
            _stockOptionsOrderRelationTypes = source._stockOptionsOrderRelationTypes;
        }

        /// <summary>
        /// Returns every stored slot to None; the getter's fixed answers for forex forwards and
        /// forex options are unaffected because they are not stored.
        /// </summary>
        public void Reset()
        {
            _forexSpotOrderRelationTypes = OrderRelationTypes.None;
            _stockOrderRelationTypes = OrderRelationTypes.None;
             _cfdOrderRelationTypes = OrderRelationTypes.None;
            _futuresOrderRelationTypes = OrderRelationTypes.None;
            _futuresStrategiesOrderRelationTypes = OrderRelationTypes.None;
            _mutualFundsOrderRelationTypes = OrderRelationTypes.None;
            _bondsOrderRelationTypes = OrderRelationTypes.None;
            _cfdOnFuturesOrderRelationTypes = OrderRelationTypes.None;
            _futuresOptionsOrderRelationTypes = OrderRelationTypes.None;
            _stockIndexOptionsOrderRelationTypes = OrderRelationTypes.None;
            _stockOptionsOrderRelationTypes = OrderRelationTypes.None;
        }

        public void SetOrderRelationTypes(string orderRelationTypesValue, InstrumentTypes instrumentType)
        {
            // The value starts at None, so a null or empty string, or a null parse result, stores
            // None and clears the slot.
            var orderRelationTypes = OrderRelationTypes.None;

            if (!string.IsNullOrEmpty(orderRelationTypesValue))
            {
                var oRepr = ParseHelper.ParseToEnumArray<OrderRelationTypes>(orderRelationTypesValue);

                if (oRepr != null)
                {
                    // The parsed members are OR-ed into one value; for example, members with
                    // values 1 and 4 combine to 5.
                    orderRelationTypes = oRepr.Aggregate((current, relationTypes) => current | relationTypes);
                }
            }

            // There is no ForexForward or forex option branch here, because the getter fixes those
            // answers; otherwise the branch order matches the getter, so a value is read from the
            // slot it was stored in.
            if ((instrumentType & InstrumentTypes.ForexSpot) == InstrumentTypes.ForexSpot)
            {
                _forexSpotOrderRelationTypes = orderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.Futures) == InstrumentTypes.Futures)
            {
                _futuresOrderRelationTypes = orderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.FuturesStrategies) == InstrumentTypes.FuturesStrategies)
            {
                _futuresStrategiesOrderRelationTypes = orderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.ContractsForDifference) == InstrumentTypes.ContractsForDifference)
            {
                _cfdOrderRelationTypes = orderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.MutualFund) == InstrumentTypes.MutualFund)
            {
                _mutualFundsOrderRelationTypes = orderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.Stock) == InstrumentTypes.Stock)
            {
                _stockOrderRelationTypes = orderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.Bond) == InstrumentTypes.Bond)
            {
                _bondsOrderRelationTypes = orderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.CfdOnFutures) == InstrumentTypes.CfdOnFutures)
            {
                _cfdOnFuturesOrderRelationTypes = orderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.FuturesOption) == InstrumentTypes.FuturesOption)
            {
                _futuresOptionsOrderRelationTypes = orderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.StockIndexOption) == InstrumentTypes.StockIndexOption)
            {
                _stockIndexOptionsOrderRelationTypes = orderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.StockOption) == InstrumentTypes.StockOption)
            {
                _stockOptionsOrderRelationTypes = orderRelationTypes;
            }
        }

        /// <summary>
        /// Tests the flags in order and returns the first matching slot; a value that matches no
        /// branch returns None.
        /// </summary>
        public OrderRelationTypes GetOrderRelationTypes(InstrumentTypes instrumentType)
        {
            var retVal = OrderRelationTypes.None;

            if ((instrumentType & InstrumentTypes.ForexSpot) == InstrumentTypes.ForexSpot)
            {
                retVal = _forexSpotOrderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.ForexForward) == InstrumentTypes.ForexForward)
            {
                // This is a fixed answer that SetOrderRelationTypes cannot change.
                retVal = OrderRelationTypes.IfDone;
            }
            else if ((instrumentType &
                      (InstrumentTypes.ForexOption
                       | InstrumentTypes.ForexKnockInOption
                       | InstrumentTypes.ForexKnockOutOption
                       | InstrumentTypes.ForexBinaryOption
                       | InstrumentTypes.ForexOneTouchOption
                       | InstrumentTypes.ForexNoTouchOption)) != InstrumentTypes.None)
            {
                // Unlike the other branches, this one matches when any one of the forex option
                // flags is present rather than all of a group; for example, ForexBinaryOption
                // alone selects IfDone.
                retVal = OrderRelationTypes.IfDone;
            }
            else if ((instrumentType & InstrumentTypes.Futures) == InstrumentTypes.Futures)
            {
                retVal = _futuresOrderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.FuturesStrategies) == InstrumentTypes.FuturesStrategies)
            {
                retVal = _futuresStrategiesOrderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.ContractsForDifference) == InstrumentTypes.ContractsForDifference)
            {
                retVal = _cfdOrderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.MutualFund) == InstrumentTypes.MutualFund)
            {
                retVal = _mutualFundsOrderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.Stock) == InstrumentTypes.Stock)
            {
                retVal = _stockOrderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.Bond) == InstrumentTypes.Bond)
            {
                retVal = _bondsOrderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.CfdOnFutures) == InstrumentTypes.CfdOnFutures)
            {
                retVal = _cfdOnFuturesOrderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.FuturesOption) == InstrumentTypes.FuturesOption)
            {
                retVal = _futuresOptionsOrderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.StockIndexOption) == InstrumentTypes.StockIndexOption)
            {
                retVal = _stockIndexOptionsOrderRelationTypes;
            }
            else if ((instrumentType & InstrumentTypes.StockOption) == InstrumentTypes.StockOption)
            {
                retVal = _stockOptionsOrderRelationTypes;
            }

            return retVal;
        }
    }
}
