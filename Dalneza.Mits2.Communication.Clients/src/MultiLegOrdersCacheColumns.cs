/*
 * Column-name strings for multi-leg order rows; BuySell holds "MultiLegBuySell", not its member
 * name.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    // ReSharper disable once CheckNamespace
    internal static class MultiLegOrdersCacheColumns
    {
        public const string LinkId = "LinkID";
        public const string Amount = "Amount";
        public const string BuySell = "MultiLegBuySell";
        public const string Price = "Price";
    }
}
