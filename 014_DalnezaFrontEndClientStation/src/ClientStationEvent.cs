namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The types of events that can occur in the client station.
    /// </summary>
    public enum ClientStationEvent
    {
        /// <summary>
        /// Members have no explicit values, so each name's number is its position; inserting or
        /// reordering shifts every later value for anything that stores or compares them as
        /// numbers.
        /// </summary>
        None,
        Refresh,
        Disconnected,
        Reconnected,
        LoadFailed,
        LoadSucceeded,
        SettingsChanged,
        ChatReceived,
        ChatDisplayed,
        TradeConfirmationSeen,
        BroadcastReceived,
        BroadcastDisplayed,
        MarginCallReceived,
        MarginCallSeen,
        TradeConfirmationsReceived,
        PositionChanged,
        OrderChanged,
        InstrumentSelected,
        ModuleStateChanged,
        BrowserWorking,
        BrowserDone,
        Home,
        Backward,
        Forward,
        TradingEnabledChanged,
        FavoritesUpdated,
        RecentlyTradedInstrumentsUpdated,
        InstrumentHandlerUpdated,
        AmountDataUpdated,
        InstrumentDisplayModeChanged,
        AmountUseClassicChanged,
        TradingSafetySettingsChanged,
        ChartEvent,
        RecommendationUpdated,
        PriceAlertNotification,
        PriceDistanceDataUpdated,
        AllocationDataChanged,
        ModuleDefaultSettingsChanged,
        DialogueShellModuleClosed,
        AppropriatenessTestTaken,
        ClassificationsTestTaken,
        ReloadInternalWebPages,
        PlaySound,
        DynamicTradePropertyUpdate,
        KeybindingsChanged,
        AccountSelected,
        AllocationKeySelected,
        AmountSelected,
        ModuleLinkingChanged,
        ModuleModuleLinkingChanged,
        NettingModeChanged,
        PreTradedeDisclaimersChanged,
        PreTradeDisclaimerTradeSignal,
        PreTradeDisclaimerErrorOccured,

        /// <summary>
        /// The blank line sets this apart from the rest, but it is still numbered by position,
        /// right after the disclaimer events.
        /// </summary>
        SwitchAccount,
    }
}
