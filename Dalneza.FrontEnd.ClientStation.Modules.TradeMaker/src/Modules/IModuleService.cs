/*
 * Declares the module display-mode states and a callback that receives an exception.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public enum ModuleState
	{
		Unknown,
		ModuleMode,
		DialogMode,
		DialogModeRequested
	}

    public delegate void HandleExceptionCallback(Exception exc);

}
