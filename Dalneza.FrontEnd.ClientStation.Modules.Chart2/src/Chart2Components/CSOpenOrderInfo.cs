/*
 * Wraps a communication-layer order record as chart-facing open-order info. Its values are read
 * live from the wrapped OrderInfo, and its types are mapped through helpers. The flags build on
 * each other. IsCloseable excludes if-done, market and FX-option-algo-correlated orders.
 * IsChangeable adds instrument support for the order type, tradability and a non-algorithmic
 * order. IsEditableOnChart further limits this to GTC, OCO, OCO-cancel, stop-limit and stop-loss
 * orders. Equality and hashing delegate to the wrapped OrderInfo.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
    using DravaRia.Control.Providers;
    using DravaRia.Control.ViewModel.Event;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using BuySellType = DravaRia.Control.Providers.BuySellType;
    using System;

    internal class CSOpenOrderInfo : IOpenOrderInfo, IEventInfo
    {
        public CSOpenOrderInfo(Dalneza.Mits2.Communication.Clients.OrderInfo orderInfo, IShell shell)
        {
            this.OrderInfo = orderInfo;
            // The instrument is resolved once at construction, and IsChangeable later casts it
            // back to CSInstrument.
            this.Instrument = new CSInstrument(shell.Instruments.GetInstrument(orderInfo.Instrument), shell);
        }
        public int OrderId => this.OrderInfo.OrderId;
        public BuySellType BuySell => ChartControlHelper.MapBuySellType(this.OrderInfo.BuySell);
        public IInstrument Instrument { get; private set; }
        public double Price => this.OrderInfo.Price;
        public double Amount => this.OrderInfo.Amount;
        public DateTime RegistrationTime => this.OrderInfo.RegistrationTime;
        public bool IsAlgorithmic => CSPositionsAndOrdersProvider.IsAlgorithmicOrder(this.OrderInfo);

        /// <summary>
        /// Because of short-circuiting, the cast and the order-type support check run only for
        /// closeable orders.
        /// </summary>
        public bool IsChangeable => this.IsCloseable &&
                ((CSInstrument)this.Instrument).InstrumentData.SupportsOrderType(this.InternalOrderType, TradeSubTypes.None) &&
                this.Instrument.IsTradable &&
            ! this.IsAlgorithmic;

        /// <summary>
        /// This is a bitwise test, so any correlation value that carries the FXOptAlgoOrder flag
        /// makes the order not closeable.
        /// </summary>
        public bool IsCloseable => this.InternalOrderType != Dalneza.Mits2.Communication.OrderType.OK_IfDone && this.InternalOrderType != Dalneza.Mits2.Communication.OrderType.OK_Market && (this.OrderInfo.CorrelationType & CorrelationTypes.FXOptAlgoOrder) == 0;

        public bool IsEditableOnChart
        {
            get
            {
                // For example, a GTC order on a tradable instrument that supports GTC, with no
                // algo flag, gives true. The same order on a non-tradable instrument gives false
                // because IsChangeable fails.
                bool orderlogic = this.InternalOrderType == Dalneza.Mits2.Communication.OrderType.OK_GTC || this.InternalOrderType == Dalneza.Mits2.Communication.OrderType.OK_OCO || this.InternalOrderType == Dalneza.Mits2.Communication.OrderType.OK_OCOCancel || this.InternalOrderType == Dalneza.Mits2.Communication.OrderType.OK_StopLimit || this.InternalOrderType == Dalneza.Mits2.Communication.OrderType.OK_StopLoss;
                return this.IsChangeable && orderlogic;
            }
        }
        public bool IsMarketOrder => CSPositionsAndOrdersProvider.IsMarketOrder(this.OrderInfo);
        public OrderInfo OrderInfo { get; private set; }
        public bool IsNonWorkingOrder => CSPositionsAndOrdersProvider.IsNonWorkingOrder(this.OrderInfo);
        /// <summary>
        /// Only the related position id counts here, while HasRelated also counts either related
        /// order id.
        /// </summary>
        public bool IsRelatedToPosition => this.OrderInfo.RelatedPositionId != 0;

        public DravaRia.Control.Providers.OrderType OrderType => ChartControlHelper.CSOrderType2OrderType(this.InternalOrderType);
        private Dalneza.Mits2.Communication.OrderType InternalOrderType => this.OrderInfo.OrderType;

        public string OrderViewName => OrderLogicProvider.GetOrderViewName(this.BuySell, this.OrderType, false);
        /// <summary>
        /// This differs from OrderViewName only in the final flag passed to GetOrderViewName.
        /// </summary>
        public string OrderViewNameWithOrder => OrderLogicProvider.GetOrderViewName(this.BuySell, this.OrderType, true);
        public string AccountId => this.OrderInfo.Account;
        public bool HasRelated => this.OrderInfo.RelatedPositionId != 0 || this.OrderInfo.RelatedOrderId != 0 || this.OrderInfo.RelatedSecondOrderId != 0;
        /// <summary>
        /// The hash comes from the wrapped record, so two wrappers of the same OrderInfo land in
        /// the same bucket, which is consistent with Equals.
        /// </summary>
        public override int GetHashCode() => this.OrderInfo.GetHashCode();
        public override bool Equals(object obj)
        {
            var other = obj as CSOpenOrderInfo;
            return other != null && this.OrderInfo == other.OrderInfo;
        }
    }
}
