using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
	/// <summary>
	/// Makes the order trading logic of an instrument's category, as the order windows use it.
	/// </summary>
	public class OrderTradeLogicFactory : IOrderTradeLogicFactory
	{
		public static readonly OrderTradeLogicFactory Instance = new OrderTradeLogicFactory();

		public IOrderTradeLogic Create(InstrumentData instrument, IShellMethods shellMethods, IPositionsAndOrdersCache positionsAndOrderCache, ISynchronizeInvoke synchronizeInvoke)
		{
			return OrderTradeLogicFactoryFactory.CreateTypedOrderTradeLogicFactory(instrument.InstrumentCategory)
				.CreateOrderTradeLogic(shellMethods.Services, positionsAndOrderCache, synchronizeInvoke);
		}
	}
}
