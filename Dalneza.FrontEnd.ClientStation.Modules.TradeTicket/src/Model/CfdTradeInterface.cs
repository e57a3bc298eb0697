/*
 * Adapts a CFD trade logic to the trade ticket's common interface. Initialize builds the CFD logic
 * through the factory, hands it to the base class, keeps a typed reference and wires its trade and
 * logic events to the inherited handlers. Most properties either forward to that typed logic or
 * answer a fixed capability flag for the CFD ticket. Dispose detaches the same event set and
 * disposes the logic, so Initialize must run before any forwarding property is read.
 */
using System;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    public class CfdTradeInterface : TradeInterfaceBase
    {
        /// <summary>
        /// Typed view of the inherited TradeLogic, set in Initialize after the type check and
        /// cleared in Dispose.
        /// </summary>
        private ICfdTradeLogic _typedTradeLogic;

        /// <summary>
        /// Every argument except tradeInterfaceType is null-checked before anything is created, so
        /// a failed check leaves no partial state.
        /// </summary>
        public override void Initialize(ITradeLogicFactory tradeLogicFactory, TradeInterfaceType tradeInterfaceType, IShell shell, IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronize)
        {
            if (shell == null)
            {
                throw new ArgumentNullException(nameof(shell));
            }

            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            if (synchronize == null)
            {
                throw new ArgumentNullException(nameof(synchronize));
            }

            if (tradeLogicFactory == null)
            {
                throw new ArgumentNullException(nameof(tradeLogicFactory));
            }

            // TradeLogic is assigned before base.Initialize so the CFD logic is already in place
            // when the base class runs its own setup.
            TradeLogic = tradeLogicFactory.CreateCfdTradeLogic(serviceProvider, synchronize);

            base.Initialize(tradeLogicFactory, tradeInterfaceType, shell, serviceProvider, synchronize);

            // The cast runs after base.Initialize, so a factory that returns null or a non-CFD
            // logic still throws here, but only once the base setup has completed.
            var typedTradeLogic = TradeLogic as ICfdTradeLogic;

            if (typedTradeLogic == null)
            {
                throw new ArgumentException("TradeLogic is null or unexpected type");
            }

            _typedTradeLogic = typedTradeLogic;

            // Subscribe to events

            if (_typedTradeLogic.TradeObject != null)
            {
                // Trade-object events are wired only if a trade object exists at this moment;
                // Dispose applies the same null check when detaching them.
                _typedTradeLogic.TradeObject.TradeExecuted += TradeObjectTradeExecuted;
                _typedTradeLogic.TradeObject.OrderCanceled += TradeObjectOrderCanceled;
                _typedTradeLogic.TradeObject.OrderPlaced += TradeObjectOrderPlaced;
            }
            _typedTradeLogic.TradeDataUpdated += TradeLogicTradeDataUpdated;
            _typedTradeLogic.TradeStateUpdated += TradeLogicTradeStateUpdated;
            _typedTradeLogic.PropertyChanged += TradeLogicOnPropertyChanged;
            _typedTradeLogic.ApproveOrderTrade += TradeLogicApproveOrderTrade;
            _typedTradeLogic.ShowPreTradeDisclaimer += TradeLogicShowPreTradeDisclaimer;
            _typedTradeLogic.TradeFeedUpdate += TradeLogicTradeFeedUpdate;
            _typedTradeLogic.UserMessage += TradeLogicUserMessage;
            _typedTradeLogic.ValidationResultChanged += TradeLogicValidationResultChanged;
        }

        /// <summary>
        /// True when the order relation types for the current sub-type include either Oco or
        /// PositionOco. For example, flags containing only PositionOco still give a non-zero mask
        /// and return true.
        /// </summary>
        public override bool SupportsExternalRelatedOrdersModule => Instrument != null && (Instrument.GetOrderRelationTypes(TradeSubType) & (OrderRelationTypes.Oco | OrderRelationTypes.PositionOco)) != 0;
        public override bool CanLaunchExternalRelatedOrders => SupportsExternalRelatedOrdersModule;
        public override bool IsDirtyPrice => _typedTradeLogic.IsDirtyPrice;

        public override bool SupportsBorrowingCost => IsBorrowingEnabled();

        /// <summary>
        /// Flag test rather than equality, so an instrument type carrying either the Cfd or the
        /// Index bit qualifies.
        /// </summary>
        public override bool SupportsInterest => _typedTradeLogic.Instrument != null && ((_typedTradeLogic.Instrument.Type & (InstrumentTypes.Cfd | InstrumentTypes.Index)) != 0);
        /// <summary>
        /// Value date is offered only on the buy side; a sell selection hides it.
        /// </summary>
        public override bool SupportsValueDate => _typedTradeLogic.BuySell == BuySellType.Buy;
        public override bool SupportsCosts => true;
        public override bool SupportsNominalValue => true;
        public override bool SupportsEstimatedCfdPrice => true;
        public override bool UseEstimatedCfdPrice => _typedTradeLogic.UseEstimatedCfdPrice;

        public override double EstimatedCfdPrice => _typedTradeLogic.EstimatedCfdPrice;
        public override bool InterestRatesValid => _typedTradeLogic.IsInterestRatesValid;
        public override double CostBuy => _typedTradeLogic.CostBuy;
        public override double CostSell => _typedTradeLogic.CostSell;
        public override double BuyInterest => _typedTradeLogic.BuyInterest;
        public override double SellInterest => _typedTradeLogic.SellInterest;
        public override double SellTradeBorrowingCost => _typedTradeLogic.SellBorrowingCost;
        public override double OrderBorrowingCost => _typedTradeLogic.OrderBorrowingCost;
        public override int OneDayInterestDecimals => _typedTradeLogic.OneDayInterestDecimals;
        public override DateTime ValueDate => _typedTradeLogic.ValueDate;
        public override bool SupportsDayHighBid => true;
        public override bool SupportsDayLowAsk => true;
        /// <summary>
        /// Exact equality: a type value with any other bit set alongside Cfd does not count as Cfd
        /// here.
        /// </summary>
        public override bool SupportsLastTraded => _typedTradeLogic.Instrument != null && _typedTradeLogic.Instrument.Type == InstrumentTypes.Cfd;

        public override bool SupportsPercentChange => true;
        public override bool SupportsExpiryDate => _typedTradeLogic.Instrument != null && _typedTradeLogic.Instrument.Type == InstrumentTypes.CentralBalance;
        /// <summary>
        /// Ask price is shown only when a quick buy is possible, and the bid price only when a
        /// quick sell is possible.
        /// </summary>
        public override bool PriceAskVisible => _typedTradeLogic.CanQuickTrade(BuySellType.Buy);
        public override bool PriceBidVisible => _typedTradeLogic.CanQuickTrade(BuySellType.Sell);
        public override bool SupportsAllocation => true;
        public override bool SupportsPositionBuildUp => true;
        public override bool SupportsMargin => true;

        public override bool RequestTrade(BuySellType type)
        {
            return _typedTradeLogic.RequestQuickTrade(type);
        }

        /// <summary>
        /// Does nothing when the logic has no trade object, so a cancel request can be dropped
        /// silently.
        /// </summary>
        public override void RequestCancelOrder(string account, int orderId)
        {
            if (_typedTradeLogic.TradeObject != null)
            {
                _typedTradeLogic.TradeObject.RequestCancelOrder(account, orderId, true);
            }
        }

        /// <summary>
        /// A null cache returns null and leaves the existing OrderTradeLogic unchanged; otherwise
        /// the new CFD order logic is stored and also returned.
        /// </summary>
        public override IOrderTradeLogic CreateOrderTradeLogic(IPositionsAndOrdersCache cache)
        {
            if (cache == null)
            {
                return null;
            }

            return OrderTradeLogic = new CfdOrderTradeLogic(ServiceProvider, cache, _typedTradeLogic);
        }

        /// <summary>
        /// All six conditions must hold: valid borrowing cost, a CFD instrument that allows short
        /// trades, and an account with borrowing cost enabled. A null instrument or account
        /// short-circuits to false before any member is read.
        /// </summary>
        private bool IsBorrowingEnabled()
        {
            return _typedTradeLogic.IsBorrowingCostValid
                   && _typedTradeLogic.Instrument != null
                   && _typedTradeLogic.Instrument.Type == InstrumentTypes.Cfd
                   && !_typedTradeLogic.Instrument.IsShortTradeDisabled
                   && _typedTradeLogic.AccountObject != null
                   && _typedTradeLogic.AccountObject.IsBorrowingCostEnabled;
        }

        /// <summary>
        /// The base class is disposed first, then the handlers added in Initialize are removed. The
        /// null guard makes a repeated call skip this part, because the field is cleared at the
        /// end.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (_typedTradeLogic != null)
            {
                if (_typedTradeLogic.TradeObject != null)
                {
                    _typedTradeLogic.TradeObject.TradeExecuted -= TradeObjectTradeExecuted;
                    _typedTradeLogic.TradeObject.OrderCanceled -= TradeObjectOrderCanceled;
                    _typedTradeLogic.TradeObject.OrderPlaced -= TradeObjectOrderPlaced;
                }

                _typedTradeLogic.TradeDataUpdated -= TradeLogicTradeDataUpdated;
                _typedTradeLogic.TradeStateUpdated -= TradeLogicTradeStateUpdated;
                _typedTradeLogic.PropertyChanged -= TradeLogicOnPropertyChanged;
                _typedTradeLogic.ApproveOrderTrade -= TradeLogicApproveOrderTrade;
                _typedTradeLogic.ShowPreTradeDisclaimer -= TradeLogicShowPreTradeDisclaimer;
                _typedTradeLogic.TradeFeedUpdate -= TradeLogicTradeFeedUpdate;
                _typedTradeLogic.UserMessage -= TradeLogicUserMessage;
                _typedTradeLogic.ValidationResultChanged -= TradeLogicValidationResultChanged;

                _typedTradeLogic.Dispose();
                _typedTradeLogic = null;
            }
        }

        /// <summary>
        /// Reads the base Instrument rather than the typed logic's instrument, and needs the type
        /// to equal exactly Cfd.
        /// </summary>
        public override bool SupportsMarketDepth => Instrument != null && Instrument.Type == InstrumentTypes.Cfd;
    }
}
