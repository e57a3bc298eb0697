/*
 * Board subscription errors, with None as zero. BestExecutionFallout shares value 8 with
 * PriceSubscriptionFallout, so the two cannot be told apart once set.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
    /// <summary> Specifies the subscription error codes. </summary>
    [Serializable]
    public enum BoardSubscriptionError
    {
        None = 0,
        InvalidSchema = 1,
        InvalidVersion = 2,
        InvalidStrategy = 3,
        InvalidField = 4,
        InvalidAccount = 5,
        InvalidAmount = 6,
        PriceFailure = 7,
        PriceSubscriptionFallout = 8,
        BestExecutionFallout = PriceSubscriptionFallout
    }
}
