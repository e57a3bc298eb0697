/*
 * Defines the byte-valued message type codes as a public serializable enum. Most members are
 * msg-prefixed codes whose values come in runs: an explicit value starts a run, and each following
 * member takes one more. The later members are aliases, each assigned an earlier member, so they
 * add no new values and several names can share one number. Because the underlying type is byte,
 * every value must stay within 0 to 255; the highest here is 153.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace Dalneza.Mits2.Communication
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    [Serializable]
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum MessageTypes : byte
    {
        /// <summary>
        /// Zero is None, so a default-initialized field or array element of this type reads as
        /// None; values 1 to 4 have no name.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Starts the first run: msgPing and msgPublicKey take 6 and 7 implicitly.
        /// </summary>
        msgDisconnect = 5,
        msgPing,
        msgPublicKey,
        /// <summary>
        /// Setting this explicitly restarts the count at 9, leaving 8 unused. msgForceInfo then
        /// takes 10, and the run goes on up to msgAccountList at 22.
        /// </summary>
        msgDisconnectInfo = 9,
        msgForceInfo,
        msgChat,
        msgTrade,
        msgTradeConfirmation,
        msgTradeSupport,
        msgForceInfoExt,
        msgSetLanguage,
        msgClientGenSessionKey,
        msgForceLogClientAction,
        msgRecommendation,
        msgRecommendationList,
        msgClientData,
        msgAccountList,
        /// <summary>
        /// Each explicit value here restarts the count. msgGenUpdateRs follows msgRequestGenList as
        /// 32, and the run ends with msgUserAccessInformation at 39.
        /// </summary>
        msgOpenOrdersList = 27,
        msgRequestGenList = 31,
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "UpdateRs"), SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Rs")]
        msgGenUpdateRs,
        msgRequestModuleList,
        msgRejectReasonsList,
        msgReleaseNotes,
        msgSetCulture,
        msgClientProductAreaData,
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Subscr")]
        msgTradeBlotterSubscr,
        msgUserAccessInformation,
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "STP"), SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Adhoc"), SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Req"), SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Conn"), SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Conn")]
        msgAppCustomizeData = 63,
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Conn")]
        msgRequestMenuStructure = 71,
        [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
        msgPriceSubscribeEx = 73,
        msgGetCashCurrencies = 80,
        msgTradeAllocation = 84,
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
        msgLoginInitiate2 = 86,
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
        msgLoginAccept2,
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Ack"), SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
        msgLoginAck,
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
        msgLoginChallenge2,
        msgMarketDepth,
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Conn")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Dss")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Dss")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Dis")]
        msgCashCheckTransaction = 104,
        msgCashReserveTransaction,
        msgCashExecuteTransaction,
        msgCashGetExchangeRate,
        msgCashGetMaxWithdrawal,
        msgCheckMarginRequirement,
        msgOptionBoard,
        msgNewsAccess,
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Algo"), SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
        msgTradeExt = 130,
        /// <summary>
        /// msgTradableInstruments takes 133 and msgContractOptionExercise 134 by counting on from
        /// here; 131 is unnamed.
        /// </summary>
        msgContractOptionInstruments = 132,
        msgTradableInstruments,
        msgContractOptionExercise,
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Algo")]
        msgAlgoEnabledInstrumentTypes = 139,
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
        msgLoginResponse2,
        msgConnectData = 142,
        /// <summary>
        /// The implicit run continues to 146 with msgAccountData2. After the restart at 148, the
        /// run ends with msgDisclaimerSystem at 153.
        /// </summary>
        msgClientCalculationEntityList = 144,
        msgForexDmaInstruments,
        msgAccountData2,
        msgMultiLegOpenOrders = 148,
        msgCloudSettings,
        msgPositionList,
        msgTrade2,
        msgCheckMarginReqMultiLegOrder,
        msgDisclaimerSystem,
        /// <summary>
        /// From here every member is an alias assigned an existing member, so none starts or
        /// extends a run and no new value appears. Because aliases share numbers, a switch over
        /// MessageTypes cannot list an alias and its target as separate case labels, and
        /// Enum.ToString on a shared value may return either name.
        /// </summary>
        Disconnect = msgDisconnect,
        ConnectData = msgConnectData,
        DisconnectInfo = msgDisconnectInfo,
        ForceInfoMessage = msgForceInfo,
        /// <summary>
        /// ChatReceived and DataCommandExt both equal msgChat (11); the same sharing repeats below
        /// for msgTradeConfirmation, msgForceInfoExt, msgForceLogClientAction,
        /// msgClientProductAreaData and msgTradeBlotterSubscr.
        /// </summary>
        ChatReceived = msgChat,
        DataCommandExt = msgChat,
        Trade = msgTrade,
        TradeConfirmation = msgTradeConfirmation,
        TradeConfirmationRequest = msgTradeConfirmation,
        TradeSupport = msgTradeSupport,
        ForceInfoExtMessage = msgForceInfoExt,
        NotificationMessageRequest = msgForceInfoExt,
        SetLanguageRequest = msgSetLanguage,
        ClientMessage = msgForceLogClientAction,
        ClientMessageResponse = msgForceLogClientAction,
        Recommendation = msgRecommendation,
        RecommendationList = msgRecommendationList,
        OpenOrdersList = msgOpenOrdersList,
        DataCommand = msgRequestGenList,
        ModuleList = msgRequestModuleList,
        RejectReasonList = msgRejectReasonsList,
        ReleaseNotePublish = msgReleaseNotes,
        CultureInfoRequest = msgSetCulture,
        ClientProductAreaData = msgClientProductAreaData,
        ClientProductAreaDataUpdate = msgClientProductAreaData,
        TradeBlotterSubscribe = msgTradeBlotterSubscr,
        OTS_PROGRAM_DATA = msgTradeBlotterSubscr,
        UserAccessInformation = msgUserAccessInformation,
        AppCustomizeData = msgAppCustomizeData,
        MenuStructureUpdate = msgRequestMenuStructure,
        sTmPriceFeed = msgPriceSubscribeEx,
        CashCurrencies = msgGetCashCurrencies,
        CashValidatePayment = msgCashCheckTransaction,
        ExecuteCashExtPayment = msgCashReserveTransaction,
        ExecuteCashIntPayment = msgCashExecuteTransaction,
        CashGetFxRate = msgCashGetExchangeRate,
        CashGetMaxWithdrawal = msgCashGetMaxWithdrawal,
        MarginReqValues = msgCheckMarginRequirement,
        OptionBoard = msgOptionBoard,
        /// <summary>
        /// A few aliases keep the msg prefix, such as msgNewsAccessRights (111) and
        /// msgAlgorithmicOrderEnabledInstrumentTypes (139), so the prefix alone does not tell an
        /// alias from a base code.
        /// </summary>
        msgNewsAccessRights = msgNewsAccess,
        CONTRACT_OPTION_MESSAGE = msgContractOptionInstruments,
        ExerciseRequest = msgContractOptionExercise,
        msgAlgorithmicOrderEnabledInstrumentTypes = msgAlgoEnabledInstrumentTypes,
        ForexDmaInstruments = msgForexDmaInstruments,
        MultiLegOpenOrdersList = msgMultiLegOpenOrders,
        CloudSettings = msgCloudSettings,
        MSG_TR_POSITIONTABLE_REQUEST = msgPositionList,
        MarginReqValuesMultiLeg = msgCheckMarginReqMultiLegOrder,
        /// <summary>
        /// Disclaimers equals msgDisclaimerSystem (153), the largest value, so a new code above it
        /// still fits in a byte up to 255.
        /// </summary>
        Disclaimers = msgDisclaimerSystem,
    }
}
