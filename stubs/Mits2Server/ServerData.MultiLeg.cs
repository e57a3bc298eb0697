// Stand-in for the trading server: the multi-leg orders themselves (side, amount and price of each
// link), beside the open order kept for each of their legs.
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.Mits2.Server
{
	public sealed partial class ServerData
	{
		private readonly Dictionary<int, OrderData> _multiLegOrders = new Dictionary<int, OrderData>();

		/// <summary>Keeps a multi-leg order under its link id (placed or changed).</summary>
		public void KeepMultiLegOrder(OrderData order)
		{
			lock (this)
				_multiLegOrders[order.LinkId] = order;
		}

		/// <summary>The accounts' multi-leg orders that still have working legs.</summary>
		public List<OrderData> MultiLegOrdersOf(ICollection<string> accounts)
		{
			lock (this)
				return _multiLegOrders.Values.Where(m => accounts.Contains(m.Account) && _orders.Any(o => o.LinkId == m.LinkId)).ToList();
		}
	}
}
