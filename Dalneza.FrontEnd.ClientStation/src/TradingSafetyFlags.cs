using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// ApproveOrderInteractions is 7, the three approval bits. Bits 3, 5 to 7 and above 14 are
    /// unused.
    /// </summary>
    [Flags]
    public enum TradingSafetyFlags
    {
        /// <summary>
        /// None means no approvals and no quick trade.
        /// </summary>
        None = 0,
        ApproveOrder = 1,
        ApproveOrderChange = 2,
        ApproveOrderCancel = 4,
        ApproveOrderInteractions = ApproveOrder | ApproveOrderChange | ApproveOrderCancel,
        EnableQuickTrade = 16,
        ResetAfterTrade = 256,
        UseZeroAsDefaultAmount = 512,
        EnableOrderInteractions = 1024,
        TradingHaltsAllTrading = 2048,
        TradingReleasesAllTrading = 4096,
        LargeOrderAccessOnly = 8192,
        ClearOrderSizeAfterFail = 16384,

        // Names the callers use for the settings above.
        ConfirmOrder = ApproveOrder,
        AskForApprovalBeforeOrder = ApproveOrder,
        ConfirmExercise = ApproveOrder,
        ConfirmOrderChange = ApproveOrderChange,
        AskForApprovalBeforeModifyingAnyWorkingOrder = ApproveOrderChange,
        ApproveLimitOrdersAboveMinSize = ApproveOrderInteractions,
        EnableBeforeQuickTrade = EnableQuickTrade,
        AskBeforeQuickTrade = EnableQuickTrade,
        ResetAmountAfterTrade = ResetAfterTrade,
        DisableAmountsAfterOrder = ResetAfterTrade,
        ClearAmountAfterTradeMarket = ResetAfterTrade,
        ClearAmountAfterTradePending = ResetAfterTrade,
        ClearAmountAfterTradeStopOrLimit = ResetAfterTrade,
        ResetAmountToZero = UseZeroAsDefaultAmount,
        EnableOrders = EnableOrderInteractions,
        EnableBeforeOrder = EnableOrderInteractions,
        ConfirmAllTrades = ApproveOrder,
        OrderConfirmation = ApproveOrder,
        OrderSignOff = ApproveOrderChange,
        ClearOrderSizeAfterOK = ResetAfterTrade,
        SuppressPrefilledAmount = UseZeroAsDefaultAmount,
        // The default ticket amount is zero and cannot be edited.
        DefaultTicket = UseZeroAsDefaultAmount,
        NoBuySell = EnableQuickTrade,
        NoBuySellAtMarket = EnableQuickTrade,
        NoBuySellAtLimit = EnableOrderInteractions,

        /// <summary>
        /// The settings the order windows pass on to their trade logic: all but the approvals and
        /// the amount reset, which the order windows handle themselves.
        /// </summary>
        SafeActivationForGtc = EnableQuickTrade | UseZeroAsDefaultAmount | EnableOrderInteractions,

        /// <summary>
        /// Every safety setting on: the default.
        /// </summary>
        TradingSafetySettingAll = ApproveOrderInteractions | EnableQuickTrade | ResetAfterTrade | UseZeroAsDefaultAmount | EnableOrderInteractions
    }
}
