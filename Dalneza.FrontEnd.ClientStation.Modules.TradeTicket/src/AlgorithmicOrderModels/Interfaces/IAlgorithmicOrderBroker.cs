/*
 * A named broker that implementations must make equatable to other brokers.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces
{
	public interface IAlgorithmicOrderBroker : IEquatable<IAlgorithmicOrderBroker>
	{
		string Name { get; }
	}
}
