/*
 * Defines the trading contract an order model works against, supplied through
 * IOrderModel.SetTradeInterface. Besides validation, change notification and disposal, it covers
 * option instruments, a factory for order trade logic over a positions and orders cache, order
 * cancellation with an OrderCancelled event, and a long set of Supports flags.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Modules.Enums;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	
	public interface IOrderTradeInterface : ITradeInterface, IValidator, INotifyPropertyChanged, IDisposable
	{
		event EventHandler<OrderCanceledEventArgs> OrderCancelled;

		InstrumentData OptionRootInstrument { get; }

		InstrumentData InitialSpecificOptionInstrument { get; }

		/// <summary>
		/// Follows the Try pattern, so its bool result reports whether the specific option was
		/// taken.
		/// </summary>
		bool TrySetInstrument(InstrumentData specificOption);

		bool NeedsDynamicRestore { get; }
		
		IOrderTradeLogic CreateOrderTradeLogic(IPositionsAndOrdersCache cache);

		/// <summary>
		/// Takes the account and order id explicitly rather than acting on a current order.
		/// </summary>
		void RequestCancelOrder(string account, int orderId);

		/// <summary>
		/// Most of these flags share a subject with a Show flag on IInformationModel, for example
		/// SupportsDayHighBid and ShowDayHighBid, though these declarations do not link the two.
		/// </summary>
		bool SupportsLastTradingDate { get; }
		bool SupportsExpiryDate { get; }
		bool SupportsNoticeDate { get; }
		bool SupportsExerciseStyle { get; }
		bool SupportsSettlementStyle { get; }
		bool SupportsOpenInterest { get; }
		bool SupportsDayHighBid { get; }
		bool SupportsDayLowAsk { get; }
		bool SupportsPercentChange { get; }
		bool SupportsValueDate { get; }
		DateTime ValueDate { get; }

		bool SupportsLotSize { get; }
		bool SupportsLastTraded { get; }
		bool SupportsContractSize { get; }
		bool SupportsUnderlyingInstrument { get; }

		bool SupportsInterest { get; }
		bool SupportsNominalValue { get; }
		bool InterestRatesValid { get; }
		bool SupportsBorrowingCost { get; }
		bool SupportsEstimatedCfdPrice  { get; }

		bool SupportsCosts { get; }

		bool SupportsDualNetPositionFormat { get; }

		bool SupportsRelatedOrders { get; }
		bool SupportsUnderlyingLegs { get; }
        bool SupportsMarketDepth { get; }
    }
}
