using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines the different types for activity.
    /// </summary>
    [Serializable]
    [Flags]
    public enum ActivityTypes : int
    {
        /// <summary>
        /// Represent "undefined" activity type.
        /// </summary>
        None = 0,

        /// <summary>
        /// Represent all activity types.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmActivityTypeAllTypes")]
        All = -1,

        /// <summary>
        /// Represent the subscription for both placing and activity on orders and trades.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmActivityTypeOrdersTrading")]
        OrdersTrading = 0x00000001,

        /// <summary>
        /// Represent the subscription for activity on orders and trades, but not for placing orders and trades.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmActivityTypeOrdersActivity")]
        OrdersActivity = 0x00000002,

        /// <summary>
        /// Bit flags. All is -1, which sets every bit, including bits that have no member yet.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmActivityTypeChat")]
        Chat = 0x00000004,

        /// <summary>
        /// Each member takes one bit, so subscriptions can be OR-ed together.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmActivityTypeSecurity")]
        Security = 0x00000008,

        /// <summary>
        /// Represent the subscription for placing only and not for any activities.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmActivityTypeOpenOrdersPlacing")]
        OpenOrdersPlacing = 0x00000010,

        /// <summary>
        /// Represent the subscription for only activities.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmActivityTypeOpenOrdersActivity")]
        OpenOrdersActivity = 0x00000020,

        /// <summary>
        /// A new member must use the next free bit, 0x100.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmActivityTypeCorrections")]
        Corrections = 0x00000040,

        /// <summary>
        /// System is the highest assigned bit, 0x80.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"ClmActivityTypeSystem")]
        System = 0x00000080,
    }
}
