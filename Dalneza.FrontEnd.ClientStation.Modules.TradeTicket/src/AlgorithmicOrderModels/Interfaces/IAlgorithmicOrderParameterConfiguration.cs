/*
 * Describes one configured algorithmic order parameter: its data type, parameter and meta
 * information, enabled flag, values map, the rules tied to it and its current value. A generic
 * form adds a typed value.
 */
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Enums;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces
{
	public interface IAlgorithmicOrderParameterConfiguration
	{
		string DataType { get; }
		AlgorithmicOrderParameterInfo OrderParameterInfo { get; }
		AlgorithmicOrderMetaParameterInfo OrderMetaParameterInfo { get; }
		AlgorithmicOrderMetaParameterStrategyInfo OrderMetaParameterStrategyInfo { get; }
		AlgorithmicOrderMetaParameter MetaParameter { get; }
		bool Enabled { get; set; }
		int ParameterId { get; }
		Dictionary<string, string> ParameterValues { get; }
		IList<IAlgorithmicOrderParameterRule> Rules { get; }
		object Value { get; }
		/// <summary>
		/// Receives the ids of the active parameters as context when the value is formatted for the
		/// order.
		/// </summary>
		object GetFormattedOrderValue(IList<int> activeParams);
		void SetValueToDefaultConstValue();
	}

	/// <summary>
	/// Adds a settable TypedValue next to the untyped, read-only Value of the base interface.
	/// </summary>
	public interface IAlgorithmicOrderParameterConfiguration<T> : IAlgorithmicOrderParameterConfiguration
	{
		T TypedValue { get; set; }
	}
}
