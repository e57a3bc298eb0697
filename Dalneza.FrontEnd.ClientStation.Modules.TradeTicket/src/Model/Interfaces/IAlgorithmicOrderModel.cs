/*
 * Brings together the algorithmic order ticket's parts: time configuration, display quantity, dark
 * block posting, allocation and information models, along with the chosen strategy and the user's
 * parameter values. A trade interface is attached with SetTradeInterface, and Initialize sets the
 * model up, with Initialized reporting whether that happened. Order type and duration changes
 * carry a userInteraction flag. Approval and pre-trade disclaimer prompts are raised as events.
 */
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface IAlgorithmicOrderModel : IStrategyProvider,
		INotifyPropertyChanged,
		ITimeConfigurationModel,
		IInstrumentProvider,
		IDisposable,
		IDisplayQuantityModel,
		IDarkBlockPostingModel,
		ITabModel,
		IAccountProvider,
		IAllocationModel,
		IInformationModel,
        INetValueProvider
	{
		IAlgorithmicOrderStrategy Strategy { get; }
		IStrategyBrokerModel StrategyBrokerModel { get; }
		/// <summary>
		/// Takes the algorithmic-order trade interface specifically, unlike
		/// IAlgorithmicOrderStrategy.SetTradeInterface, which takes the general ITradeInterface.
		/// </summary>
		void SetTradeInterface(IAlgorithmicOrderTradeInterface tradeInterface);

		BuySellType BuySell { get; }
		void SetBuySell(BuySellType buySellType);
		void Initialize();
		bool Initialized { get; }

		double MinimumValidOrderQuantity { get; }
		AlgorithmicOrderStrategyUrgency Urgency { get; set; }
		double MinimumVolume { get; set; }
		double Price { get; set; }
		double MinimumQuantity { get; set; }
		double VolumeLimit { get; set; }
		VolumeReference VolumeReference { get; set; }
		double IWouldLevel { get; set; }
		DarkPostingStrategy DarkPostingStrategy { get; set; }
		String ExecutionStyle { get; set; }
		/// <summary>
		/// CanPlaceOrder, CanEnablePlaceOrder, EnableBeforeOrder and EnablePlaceOrder share their
		/// names with members of IAlgorithmicOrderTradeInterface.
		/// </summary>
		Boolean CanPlaceOrder { get; }
		bool Enabled { get; set; }

		void UpdateShowAlgorithmicOrderTab(bool needRefresh);
		bool ShowAlgorithmicOrderTab { get; }
		bool IsMandatory(AlgorithmicOrderMetaParameter param);
		bool IsParameterEnabled(AlgorithmicOrderMetaParameter param);
		bool ProcessOrder();
		event EventHandler<ApproveOrderTradeEventArgs> ApproveOrders;
		event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;
		event EventHandler ShowAlgorithmicOrderTabChanged;

		OrderDuration OrderDuration { get; set; }

		bool IsOrderDurationSetByUser { get; set; }

		DurationType[] SupportedOrderDurations { get; }

		Dictionary<DurationPeriod, DateTime> SupportedOrderDurationPeriodEndDates { get; }

		/// <summary>
		/// userInteraction tells the model whether the change came from the user; it sits beside
		/// the settable IsOrderDurationSetByUser flag.
		/// </summary>
		void SetOrderDuration(DurationType type, DateTime date, DurationPeriod period, bool userInteraction);

		OrderType OrderType { get; }

		void SetOrderType(OrderType type, bool userInteraction);

		OrderType[] SupportedOrderTypes { get; }

		bool LimitPriceEnabled { get; }

		bool CanEnablePlaceOrder { get; }
		bool EnableBeforeOrder { get; }
		bool EnablePlaceOrder();
	}
}
