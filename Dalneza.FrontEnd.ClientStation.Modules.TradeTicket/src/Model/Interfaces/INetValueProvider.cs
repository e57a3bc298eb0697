/*
 * Exposes a model's net position and net orders details, read-only; the information and Greeks
 * model contracts both extend it.
 */
using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface INetValueProvider
	{
		NetPosition NetPosition { get; }

		NetOrdersDetails NetOrdersInfo { get; }
	}
}
