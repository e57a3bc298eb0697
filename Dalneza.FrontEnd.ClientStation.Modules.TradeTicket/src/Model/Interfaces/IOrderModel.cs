/*
 * Describes the main order ticket model, which extends the information, margin, related orders,
 * contract options, market depth, Greeks, allocation and other contracts in one type. It receives
 * a trade interface and an order list through setters. It exposes setters for the primary order's
 * type, side, open/close, duration and trailing step, and processes edits and cancellations. It
 * raises ApproveOrders and ShowPreTradeDisclaimer.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	/// <summary>
	/// Because it extends IMarginProvider, IRelatedOrdersProvider, IContractOptionsProvider and
	/// IAaopInfoProvider, one order model can be passed to each matching panel method on
	/// IModelFactory.
	/// </summary>
	public interface IOrderModel : INotifyPropertyChanged, IDisposable, IInformationModel, ITabModel,
		IAccountProvider, IInstrumentProvider, INetValueProvider, IAllocationModel, IMarginProvider,
		ICanCloseModule, IRelatedOrdersProvider, IContractOptionsProvider, ITradeMakerModel,
        IUnderlyingLegsModel,
        IAaopInfoProvider, IMarketDepthModel, IGreeksModel
	{
		event EventHandler<ApproveOrdersEventArgs> ApproveOrders;
		event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

		
		void SetTradeInterface(IOrderTradeInterface tradeInterface);

		
		void SetOrderList(OrderInfoList list);

		
		void ProcessEditOrder();

		
		void ProcessCancelOrder();

		
		/// <summary>
		/// SetPrimaryOrderType and SetPrimaryOrderDuration take a userInteraction flag and
		/// SetPrimaryOrderTrailingStep a setByUser flag, so each caller must state whether the
		/// change came from the user.
		/// </summary>
		void SetPrimaryOrderType(OrderType type, bool userInteraction);

		void SetPrimaryOrderBuySellOpenCloseType(BuySellType buySell, OpenCloseType openClose);

		
		void SetPrimaryOrderDuration(DurationType type, DateTime date, DurationPeriod period, bool userInteraction);

		void SetPrimaryOrderTrailingStep(double price, bool setByUser);

		bool Enabled { get; }
		double OrderId { get; }

		bool CanPlaceOrder { get; }
	    bool SupportsUnderlyingLegs { get; }
        bool ShowMarketDepth { get; }

	    /// <summary>
	    /// CanEnablePlaceOrder pairs with EnablePlaceOrder, while CanPlaceOrder is a separate
	    /// read-only flag.
	    /// </summary>
	    bool CanEnablePlaceOrder { get; }
		bool EnableBeforeOrder { get; }

		bool EnablePlaceOrder();
    }
}
