/*
 * Declares a disposable service with a services-registration hook and a shell-initialization hook.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
	public interface IClientStationService : IDisposable
	{
		void RegisterServices(IClientStationServices services);

		void Initialize(IShell shell);
	}
}
