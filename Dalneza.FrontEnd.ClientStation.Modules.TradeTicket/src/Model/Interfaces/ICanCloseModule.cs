/*
 * Raises CloseModule when the implementer wants its module closed.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface ICanCloseModule
	{
		event EventHandler CloseModule;
	}
}
