// Stand-in for the trading server: tells the sessions when an account's open orders change (an order
// placed, changed or cancelled), so that each pushes the open-orders server event to its client.
using System;

namespace Dalneza.Mits2.Server
{
	public sealed partial class ServerData
	{
		/// <summary>Raised with the account whose open orders were placed, changed or cancelled.</summary>
		public event Action<string> OrdersChanged;

		private void OnOrdersChanged(string account)
		{
			OrdersChanged?.Invoke(account);
		}
	}
}
