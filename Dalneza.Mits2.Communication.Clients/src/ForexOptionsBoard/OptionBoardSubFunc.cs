/*
 * Codes for option board sub-functions. Values 1 to 13 are distinct, and the last five names are
 * aliases that share values with earlier members.
 */
using System;
namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
    #region Public Enumerations

    [Serializable]
    internal enum OptionBoardSubFunc
    {
        SchemaSubscribe = 1,
        SchemaUpdate = 2,
        SchemaUnsubscribe = 3,
        PriceResubscribe = 4,
        PriceSubscribe = 5,
        PriceUpdateFull = 6,
        MidPriceUpdate = 7,
        PriceUpdateFailure = 8,
        PriceUnsubscribe = 9,
        Suspend = 10,
        Resume = 11,
        Close = 12,
        Trade = 13,

        // Names of the requests the feed sends
        Activate = SchemaSubscribe,
        /// <summary>
        /// Aliases resolve to the same numbers; Dectivate equals 3, for example, so ToString on 3
        /// may give either name.
        /// </summary>
        Dectivate = SchemaUnsubscribe,
        ChangeWindow = PriceResubscribe,
        Subscribe = PriceSubscribe,
        Unsubscribe = PriceUnsubscribe
    }

    #endregion
}
