/*
 * Adapts a contract options trade logic to the common trade ticket interface and adds two
 * option-specific selections, the option root and an initially chosen specific option. Capability
 * flags are mostly fixed to true. Trading, cancelling and order-logic creation are forwarded to
 * the typed logic. TrySetInstrument moves the chosen option into the logic and drops the initial
 * selection once a real instrument is set.
 */
using System;

using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    public class ContractOptionsTradeInterface : TradeInterfaceBase
    {
        private ContractOptionsTradeLogic _typedTradeLogic;
        private InstrumentData _optionRootInstrument;
        private InstrumentData _initialSpecificOption;

        public override InstrumentData OptionRootInstrument => _optionRootInstrument;
        public override InstrumentData InitialSpecificOptionInstrument => _initialSpecificOption;

        public override bool SupportsOpenCloseType => true;
        public override bool NeedsDynamicRestore => true;

        public override bool SupportsBoxedPrice => true;
        public override double BoxedPrice => _typedTradeLogic.BoxedPrice;

        public override bool SupportsCosts => true;
        public override bool SupportsNominalValue => true;
        public override bool SupportsDualNetPositionFormat => true;

        public override bool SupportsLastTradingDate => true;
        public override bool SupportsExpiryDate => true;
        public override bool SupportsOpenInterest => true;
        public override bool SupportsExerciseStyle => true;
        public override bool SupportsSettlementStyle => true;
        public override bool SupportsContractSize => true;
        public override bool SupportsUnderlyingInstrument => Instrument != null && Instrument.Type == InstrumentTypes.Future;
        public override bool SupportsAllocation => true;

        public override bool SupportsMargin => true;
        public override bool SupportsVolatilityAndGreeks => true;

        /// <summary>
        /// Raises a change notification only when a different reference is assigned; setting the
        /// same object again is silent.
        /// </summary>
        public void SetOptionRootInstrument(InstrumentData optionRoot)
        {
            if (_optionRootInstrument != optionRoot)
            {
                _optionRootInstrument = optionRoot;
                OnPropertyChanged("OptionRootInstrument");
            }
        }

        public void SetSpecificOptionInstrument(InstrumentData specificOption)
        {
            if (_initialSpecificOption != specificOption)
            {
                _initialSpecificOption = specificOption;
                OnPropertyChanged("SpecificOptionInstrument");
            }
        }

        public override bool RequestTrade(BuySellType type)
        {
            return _typedTradeLogic.RequestQuickTrade(type);
        }

        /// <summary>
        /// A null argument is accepted and clears the instrument, but a non-null option that is not
        /// tradable is rejected. Returns true only when the logic's instrument actually changes.
        /// </summary>
        public override bool TrySetInstrument(InstrumentData specificOption)
        {
            if (specificOption != null && !specificOption.IsTradable)
            {
                return false;
            }

            if (_typedTradeLogic.Instrument != specificOption)
            {
                _typedTradeLogic.Instrument = specificOption;
                // The initial selection is discarded once an instrument is applied, and no
                // property-change notification is raised for this.
                _initialSpecificOption = null;

                return true;
            }

            return false;
        }

        public override void RequestCancelOrder(string account, int orderId)
        {
            if (_typedTradeLogic.TradeObject != null)
            {
                _typedTradeLogic.TradeObject.RequestCancelOrder(account, orderId, true);
            }
        }

        /// <summary>
        /// A null cache yields null without replacing OrderTradeLogic; otherwise the created order
        /// logic is stored and returned.
        /// </summary>
        public override IOrderTradeLogic CreateOrderTradeLogic(IPositionsAndOrdersCache cache)
        {
            if (cache == null)
            {
                return null;
            }

            return OrderTradeLogic = new ContractOptionsOrderTradeLogic(ServiceProvider, cache, _typedTradeLogic);
        }
    }
}
