/*
 * Margin field identifiers, each a single bit, some with COM alias names. No two members share a
 * bit, so values combine with OR; without a Flags attribute, ToString on a combination prints a
 * number.
 */
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication.Clients
{
    public enum MarginInfoType
    {
        None = 0,

        [ComAliasName("SatField_ClientNetFreeBalance")]
        InitialNetFreeBalance = 0x0800,

        [ComAliasName("SatField_ClientNetFreeBalanceAfterBuy")]
        InitialNetFreeBalanceAfterBuy = 0x020000,

        [ComAliasName("SatField_ClientNetFreeBalanceAfterSell")]
        InitialNetFreeBalanceAfterSell = 0x040000,

        InitialCurrentMarginRequired = 0x800000,

        InitialBuyImpactMarginRequired = 0x2000000,

        InitialSellmpactMarginRequired = 0x8000000,

        MaintenanceCurrentMarginRequired = 0x1000000,

        MaintenanceBuyImpactMarginRequired = 0x4000000,

        MaintenanceSellImpactMarginRequired = 0x10000000,
        /// <summary>
        /// The Type values use the low bits 0x0001 to 0x0100, below every margin field bit, so
        /// TypeEquity | InitialCurrentMarginRequired gives 0x800004 and keeps both parts.
        /// </summary>
        TypeSecurityMargin = 0x0001,
        TypeCfdMargin = 0x0002,
        TypeEquity = 0x0004,
        TypeBuyOverrideAction = 0x0008,
        TypeBuyOverrideDiff = 0x0010,
        TypeBuyOverrideMarkPrice = 0x0020,
        TypeSellOverrideAction = 0x0040,
        TypeSellOverrideDiff = 0x0080,
        TypeSellOverrideMarkPrice = 0x0100
    }
}
