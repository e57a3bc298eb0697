/*
 * Creates the futures variant of the order trade logic, passing the service provider, the
 * positions and orders cache and the synchronizing control straight to it.
 */
using System.ComponentModel;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	public class FuturesOrderTradeLogicFactory : OrderTradeLogicFactory
	{
		public override OrderTradeLogic CreateOrderTradeLogic(IServiceProviderExt serviceProvider,
			IPositionsAndOrdersCache positionsAndOrdersCache, ISynchronizeInvoke control)
		{
			return new FuturesOrderTradeLogic(serviceProvider, positionsAndOrdersCache, control);
		}
	}
}
