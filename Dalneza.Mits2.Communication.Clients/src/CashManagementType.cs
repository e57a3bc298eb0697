using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines constants for cash management types.
    /// </summary>
    [System.Serializable]
    public enum CashManagementType : int
    {
        /// <summary>
        /// Indicates that the cash management type is undefined.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates that the cash management type is credit card payment.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmCMTCcp")]
        CreditCardPayment = 1,

        /// <summary>
        /// Indicates that the cash management type is swift.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmCMTSwift")]
        Swift = 2,

        /// <summary>
        /// Indicates that the cash management type is inter account.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmCMTInterAccount")]
        InterAccount = 3,
    }
}
