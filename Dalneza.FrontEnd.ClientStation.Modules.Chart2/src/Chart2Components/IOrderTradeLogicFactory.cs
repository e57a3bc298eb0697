/*
 * Declares how to build an IOrderTradeLogic for one instrument from shell methods, the
 * positions-and-orders cache and a synchronizing invoker.
 */
using Dalneza.Mits2.Communication.Clients;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
	public interface IOrderTradeLogicFactory
	{
        IOrderTradeLogic Create(InstrumentData instrument, IShellMethods shellMethods, IPositionsAndOrdersCache positionsAndOrderCache, ISynchronizeInvoke synchronizeInvoke);
	}

}
