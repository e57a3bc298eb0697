/*
 * Defines what a ticket model supplies to a related orders panel: the primary, stop-loss and
 * take-profit order adapters, editing and rejection state, allocation key, position build-up flag,
 * supported order relations and price format flags, along with the panel's collapsed and enabled
 * flags.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IRelatedOrdersProvider : ITabModel, IAccountProvider ,IInstrumentProvider, INotifyPropertyChanged
	{
        bool RelatedOrdersPanelCollapsed { get; set; }
		bool RelatedOrdersPanelEnabledFromSettings { get; set; }
		bool RelatedOrdersPanelEnabledFromState { get; }

		/// <summary>
		/// Asked for each OrderItemType, so blocking can differ between order items.
		/// </summary>
		bool IsOrderBlocked(OrderItemType orderType);      

        IOpenOrderItemAdapter PrimaryOrder { get; }
		IOpenOrderItemAdapter StopLossOrder { get; }
		IOpenOrderItemAdapter TakeProfitOrder { get; }
		
		bool IsEditingOrders { get; }
		bool OrdersWereRejected { get; }

		AllocationKeyInfo AllocationKey { get; }
		bool PositionBuildUp { get; }

		OrderRelationTypes SupportedOrderRelationTypes { get; }

	    PriceFormatFlags PriceFormatFlags { get; }

        /// <summary>
        /// Takes no arguments, unlike IMarginProvider.CreateMarginModel, which needs a
        /// synchronizer.
        /// </summary>
        IRelatedOrdersModel CreateRelatedOrdersModel();
	}
}
