/*
 * Collects fixed values shared across the client station: default settings page size, limits and
 * timings, file extensions and file names, HTTP status codes, and two lookup tables that turn
 * event and sound enum values into names. Everything is a compile-time constant except the two
 * dictionaries, which are built once when the class is first used.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    public static class ClientStationConstants
    {
        public const int DefaultSettingsPageHeight = 450;
        public const int DefaultSettingsPageWidth = 440;
        public const int MaximumViewsAllowed = 20;
        public const int TradeManualDelay = 500;
        public const int TradeManualTimeout = 10000;
        public const int AdvancedOrderTradeDelay = 1000;
        public const int FlashTickCounts = 20;
        /// <summary>
        /// Sentinel for an absent id; Price uses the same -1 literal for its display exchange id
        /// when no price is set.
        /// </summary>
        public const int NoId = -1;
        public const string WorkspaceExtension = ".cs2";
        public const string StaticTemplateExtension = ".cst";
        public const string DynamicTemplateExtension = ".cdt";

        /// <summary>
        /// Each backup extension pairs with the extension above it in the same order: workspace,
        /// static template, dynamic template.
        /// </summary>
        public const string BackupWorkspaceExtension = ".bs2";
        public const string BackupStaticTemplateExtension = ".bst";
        public const string BackupDynamicTemplateExtension = ".bdt";

        public const string WorkspaceIconName = "Workspace.ico";
        public const string WorkspaceTemplateIconName = "WorkspaceTemplate.ico";
        public const string ClientStationLogFile = "DalnezaClientStation2.log";
        public const string ClientStationDebugLogFile = "DalnezaClientStation2-dbg.log";
        public const string ClientStationStatisticsFile = "DalnezaClientStation2-stats.xml";
        public const string IsFromClientResponseRequest = "IsFromClientResponseRequest";
        public const int HTTP_STATUS_NOT_CONFIGURED_FOR_CLIENT = 442;
        public const int HTTP_STATUS_SERVER_ERROR = 500;
        public const int HTTP_STATUS_OK = 200;
        public const string CustomPriceAlertNotification = "CustomPriceAlert";

        /// <summary>
        /// Format string with two placeholders; for example string.Format with 1.5 and 2 gives "1.5
        /// / 2".
        /// </summary>
        public const string SlashSeparatedValues2 = "{0} / {1}";

        /// <summary>
        /// Keys are unique but values are not: ChatReceived and ChatDisplayed both map to
        /// "ChatReceived", so a lookup by name cannot tell those two events apart.
        /// </summary>
        public static readonly Dictionary<ClientStationEvent, string> BuiltInNotifications = new Dictionary<ClientStationEvent, string>{
           { ClientStationEvent.BroadcastReceived, "BroadcastMessage"},
            {ClientStationEvent.ChatReceived,"ChatReceived"},
            {ClientStationEvent.ChatDisplayed,"ChatReceived"},
            {ClientStationEvent.MarginCallReceived,"MarginCall"},
            {ClientStationEvent.TradeConfirmationsReceived, "TradeConfirmation"},
            {ClientStationEvent.NotificationEventChildOrderFilled, "ChildOrderFilled"},
            {ClientStationEvent.NotificationEventChildOrderAccepted, "ChildOrderAccepted"},
            {ClientStationEvent.NotificationEventParentOrderDone, "ParentOrderDone"},
            {ClientStationEvent.NotificationEventParentOrderRejected, "ParentOrderRejected"}};

        /// <summary>
        /// The first six strings repeat their enum member names, while four of the rest are names
        /// of ClientStationEvent members also used above: MarginCallReceived,
        /// TradeConfirmationsReceived, ChatReceived and BroadcastReceived.
        /// </summary>
        public static readonly Dictionary<BuiltInOrSystemSound, string> BuiltInAndSystemSounds = new Dictionary<BuiltInOrSystemSound, string>{
            {BuiltInOrSystemSound.None, "None"}, 
            {BuiltInOrSystemSound.Asterisk, "Asterisk"},
            {BuiltInOrSystemSound.Beep, "Beep"},
            {BuiltInOrSystemSound.Exclamation, "Exclamation"},
            {BuiltInOrSystemSound.CriticalStop, "CriticalStop"},
            {BuiltInOrSystemSound.Question, "Question"},
            {BuiltInOrSystemSound.MarginCall, "MarginCallReceived"},
            {BuiltInOrSystemSound.TradeConfirmation, "TradeConfirmationsReceived"},
            {BuiltInOrSystemSound.ChatReceived, "ChatReceived"},
            {BuiltInOrSystemSound.BroadcastMessage, "BroadcastReceived"},
            {BuiltInOrSystemSound.PriceAlert, "PriceAlertNotification"}

        };
    }
}
