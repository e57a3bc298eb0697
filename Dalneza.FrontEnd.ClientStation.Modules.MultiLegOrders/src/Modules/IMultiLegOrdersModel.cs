using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Modules.OrderLeg;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Restored settings arrive typed as IMultiLegOrdersProperties through the generic base.
    /// </summary>
    public interface IMultiLegOrdersModel : IModuleModel<IMultiLegOrdersProperties>,
        IModuleModel, IDisposable
    {
        /// <summary>
        /// Write-only, so the model cannot be asked which safety flags it was given.
        /// </summary>
        TradingSafetyFlags TradingSafetySettings { set; }

        void PreTradedeDisclaimersChanged(PreTradeDisclaimerRule rule);

        /// <summary>
        /// Write-only, like TradingSafetySettings.
        /// </summary>
        bool IsTradingEnabled { set; }

        bool IsTradeLogicPropertyChangeAllowed { get; }

        event EventHandler<EventArgs<OrderAction>> OrderChanged;
        /// <summary>
        /// Change and place rejections come through separate events, each carrying a RejectReason.
        /// </summary>
        event EventHandler<EventArgs<RejectReason>> ChangeOrderRejected;
        event EventHandler<EventArgs<RejectReason>> PlaceOrderRejected;

        /// <summary>
        /// Carries the same argument type as IModuleShell.ShowOrderApprovalDialog.
        /// </summary>
        event EventHandler<ApproveMultiLegOrderEventArgs> OnApproveOrder;

        #region implements IMultiLegOrdersViewModel

        string AccountId { get; set; }

        /// <summary>
        /// Not among the saved ticket settings.
        /// </summary>
        List<Account> AllocatedAccounts { get; set; }
        /// <summary>
        /// Saved settings keep only AllocationKeyId, so the full key has to be found again from
        /// that id on restore.
        /// </summary>
        AllocationKeyInfo AllocationKey { get; set; }

        /// <summary>
        /// underlying instrument
        /// </summary>
        InstrumentData Instrument { get; set; }

        /// <summary>
        /// Nullable, so consumers must handle a missing tick size.
        /// </summary>
        double? OrderTickSize { get; }
        
        /// <summary>
        /// Similar to Instrument, but where there is no explicit TickSize it points
        /// to a relevant instrument type that has the correct TickSize.
        /// </summary>
        InstrumentData OrderTickSizeInstrument { get; }

        Func<OrderType, bool> OrderTypefilter { get; }

        double OrderAmount { get; set; }

        double OrderAmountFilled { get; set; }

        DurationType OrderDuration { get; set; }
        

        OrderType OrderType { get; set; }

        double OrderPrice { get; set; }

        #endregion

        /// <summary>
        /// Get-only reference; AddLeg and RemoveLeg are the members that take part in leg changes.
        /// </summary>
        IList<IOrderLegModel> Legs { get; }

        bool IsDebit { get; }
        bool IsEditing { get; }
        bool IsInPanic { get; }

        double Cost { get; }
        double MarginImpact { get; }

        string ClientDefaultCurrency { get; }
        double NominalValue { get; }
        double Total { get; }

        #region implements IMultiLegOrdersViewModel

        BuySellType OrderBuySell { get; set; }
        double OrderMaxAmount { get; }

        double NetPositionAmount { get; }

        IPrice OrderAskPrice { get; }

        IPrice OrderBidPrice { get; }

        IPrice OrderMidPrice { get; }

        double OrderPriceMinimum { get; }

        IList<DurationType> ValidOrderDurations { get; }

        IList<OrderType> ValidOrderTypes { get; }

        /// <summary>
        ///     Result of the last trade logic validation check.
        /// </summary>
        IValidationResult ValidationResult { get; }

        #endregion

        #region implements IMultiLegOrdersViewModel

        bool CanAddLeg { get; }
        bool CanPlaceOrder { get; }
        bool CanRefreshMarginManually { get; }

        /// <summary>
        /// Order-level counterparts of the per-leg Greeks Mid values on IOrderLegModel.
        /// </summary>
        double GreeksDeltaMid { get; }
        double GreeksGammaMid { get; }
        double GreeksThetaMid { get; }
        double GreeksVegaMid { get; }
        double GreeksRhoMid { get; }

        /// <summary>
        /// instrument is optional; CanAddLeg and IsInstrumentSupported can be checked before
        /// calling.
        /// </summary>
        IOrderLegModel AddLeg(InstrumentData instrument = null);

        void RemoveLeg(IOrderLegModel leg);

        /// <summary>
        /// Determines whether the specified instrument is suitable as a leg of a multi-leg order.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <returns><c>true</c> if the specified instrument is supported; <c>false</c> otherwise.</returns>
        bool IsInstrumentSupported(InstrumentData instrument);

        /// <summary>
        /// Running all needed validations and placing the selected trade logic.
        /// </summary>
        void ExecuteOrders();
        #endregion
        /// <summary>
        /// Reports margin failures as a RejectReason, which IModuleShell.GetRejectReasonText can
        /// turn into text.
        /// </summary>
        event EventHandler<EventArgs<RejectReason>> MarginError;
        /// <summary>
        /// Pair with CanRefreshMarginManually when offering this from the UI.
        /// </summary>
        void RefreshMargin();
    }
}
