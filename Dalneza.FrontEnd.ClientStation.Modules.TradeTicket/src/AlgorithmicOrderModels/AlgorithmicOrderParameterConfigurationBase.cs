/*
 * Wraps one algorithmic order parameter by holding its descriptor, its meta-parameter descriptor,
 * the strategy info and a shared dictionary of meta values. Subclasses supply the typed value, its
 * formatting for the order and a reset to a constant default. The rules given to the constructor
 * are asked for a default value, in list order, based on which parameter ids are currently active.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
	public abstract class AlgorithmicOrderParameterConfigurationBase : IAlgorithmicOrderParameterConfiguration
	{
		private readonly AlgorithmicOrderParameterInfo _parameterInfo;

		private readonly AlgorithmicOrderMetaParameterInfo _metaParameterInfo;

		private readonly AlgorithmicOrderMetaParameterStrategyInfo _metaParameterStrategyInfo;

		private readonly Dictionary<string, string> _metaParameterValues;

		/// <summary>
		/// Only parameter is null-checked. DataType and MetaParameter dereference the
		/// meta-parameter info, so reading them needs a non-null metaParameter.
		/// </summary>
		public AlgorithmicOrderParameterConfigurationBase(AlgorithmicOrderParameterInfo parameter, AlgorithmicOrderMetaParameterInfo metaParameter, AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo, IList<IAlgorithmicOrderParameterRule> rules, Dictionary<string, string> metaValues)
		{
			if (parameter == null)
			{
				throw new ArgumentNullException("parameter");
			}
			this._parameterInfo = parameter;
			this._metaParameterInfo = metaParameter;
			this._metaParameterValues = metaValues;
			this._metaParameterStrategyInfo = metaParameterStrategyInfo;
			// A new configuration starts enabled.
			this.Enabled = true;
			this.Rules = rules;
		}

		public string DataType => this._metaParameterInfo.DataType;

		/// <summary>
		/// Returns the first non-null default offered by any rule for this ParameterId, in list
		/// order. It returns null when Rules is null or no rule supplies one. An empty string
		/// counts as a value, because only null is skipped.
		/// </summary>
		protected string GetDefaultValue(IList<int> activeParams)
		{
			if (this.Rules != null)
			{
				foreach (IAlgorithmicOrderParameterRule algorithmicOrderParameterRule in this.Rules)
				{
					string defaultValue = algorithmicOrderParameterRule.GetDefaultValue(activeParams, this.ParameterId);
					if (defaultValue != null)
					{
						return defaultValue;
					}
				}
			}
			return null;
		}

		public AlgorithmicOrderMetaParameterInfo OrderMetaParameterInfo => this._metaParameterInfo;

		public AlgorithmicOrderMetaParameterStrategyInfo OrderMetaParameterStrategyInfo => this._metaParameterStrategyInfo;

		/// <summary>
		/// The numeric meta-parameter id is cast straight to the enum, so ids that the enum does
		/// not define still produce an enum value.
		/// </summary>
		public AlgorithmicOrderMetaParameter MetaParameter => (AlgorithmicOrderMetaParameter)this._metaParameterInfo.MetaParameterId;

		public AlgorithmicOrderParameterInfo OrderParameterInfo => this._parameterInfo;

		public Dictionary<string, string> ParameterValues => this._metaParameterValues;

		public bool Enabled { get; set; }

		public int ParameterId => this._parameterInfo.ParameterId;

		public IList<IAlgorithmicOrderParameterRule> Rules { get; }

		public abstract object Value { get; }

		public abstract object GetFormattedOrderValue(IList<int> activeParams);

		public abstract void SetValueToDefaultConstValue();
	}
}
