/*
 * Declares the spot trade contract, extending IDirectTradeViewModel. It adds value date selection
 * through forward dates, join bid and offer, related order and margin settings, price requests and
 * maximum slippage configuration. Approvals, disclaimers, price quote updates, executions and
 * cancellations are published as events.
 */
using System;


using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface ISpotTradeViewModel : IDirectTradeViewModel
    {
        event EventHandler<ApproveOrderTradeEventArgs> ApproveOrders;
        event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;
        event EventHandler PriceQuotesUpdated;
        event EventHandler<ModuleLaunchEventArgs> TradeExecuted;
        event EventHandler<OrderCanceledEventArgs> OrderCancelled;

        bool Enabled { get; }

        bool ForwardInfoVisible { get; }

        bool ValueDateSelectorVisible { get; }
        ForwardDate[] SupportedForwardDates { get; }
        ForwardDate ForwardDate { get; }

        bool JoinBidEnabled { get; }
        bool JoinOfferEnabled { get; }

        bool AddRelatedOrdersDialogChecked { get; set; }
        bool SupportsRelatedOrders { get; }
        bool ShowJoinBidOffer { get; set; }

        bool MarginPanelEnabledFromSettings { get; set; }

        /// <summary>
        /// ForwardDate is read-only here, so the value date changes only through SetValueDate,
        /// which also takes a ForwardDateType.
        /// </summary>
        void SetValueDate(ForwardDate forwardDate, ForwardDateType type);

        DateTime SpotValueDate { get; }
        DateTime MinForwardDate { get; }

        void SetIsApprovingOrders(bool approvingOrders);

        bool PriceRequestHasSpecialUi { get; }
        bool RequestPriceEnabled { get; }

        string GetRequestPriceText();

        /// <summary>
        /// MaxSlippageFormat and MaxSlippageValue are settable here, while the base contract only
        /// reads slippage through GetMaxSlippageValue.
        /// </summary>
        bool ShowMaxSlippage { get; }
        DistanceFormat MaxSlippageFormat { get; set; }
        double MaxSlippageValue { get; set; }
        bool SupportsSwitchingUseMaxSlippage {get;}

    }

}
