/*
 * Serializable log kinds with sparse explicit values, some carrying COM alias names.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable] public enum LogType
    {
        /// <summary>
        /// Both names are 0, the value an unset field of this type holds.
        /// </summary>
        None = 0,
        NoLog = None,

        [ComAliasName("ClmTradeActivity")]      TradeActivity = 1,

        [ComAliasName("ClmChatFromClient")]     ChatFromClient = 48,
        /// <summary>
        /// ChatFromDealer is 47 though listed after 48; each value is explicit, so declaration
        /// order sets none of them.
        /// </summary>
        [ComAliasName("ClmChatFromDealer")]     ChatFromDealer = 47,

        [ComAliasName("ClmChatWLPToRenmebex")]      ChatWlpToRenmebex = 52,
        [ComAliasName("ClmChatRenmebexToWLP")]      ChatRenmebexToWlp = 53,

                                                PriceAlertNotificationConfirmed = 8024,
                                                PriceAlerterAlertTriggered = PriceAlertNotificationConfirmed
    }
}
