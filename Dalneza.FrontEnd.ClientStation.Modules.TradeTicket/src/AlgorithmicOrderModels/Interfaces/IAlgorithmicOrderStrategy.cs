/*
 * Describes one algorithmic order strategy: its identity, broker, exchanges, mandatory parameters
 * and the instrument and account types it supports. A group of Supports flags says which optional
 * features it offers, and a matching group of Default members gives each feature's starting value.
 * Parameter values and enabled flags are keyed by AlgorithmicOrderMetaParameter, and ProcessOrder
 * and Validate act on the strategy as a whole.
 */
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces
{
	/// <summary>
	/// Because this extends IDisposable, whoever creates a strategy owns it and must dispose it.
	/// </summary>
	public interface IAlgorithmicOrderStrategy : IDisposable, IValidator
	{
		void SetTradeInterface(ITradeInterface tradeInterface);
		int ID { get; }
		string Name { get; }
		string Description { get; }
		IAlgorithmicOrderBroker Broker { get; }
		List<string> Exchanges { get; }
		IList<AlgorithmicOrderMetaParameter> MandatoryParameters { get; }
		InstrumentTypes SupportedInstrumentTypes { get; }
		/// <summary>
		/// Nullable, so a strategy may leave the account type unset.
		/// </summary>
		AccountType? SupportedAccountType { get; }
		/// <summary>
		/// Write-only: the allowed order durations are pushed into the strategy from outside and
		/// cannot be read back through this interface.
		/// </summary>
		DurationType[] SupportedOrderDurations { set; }
		/// <summary>
		/// Expressed in US dollars. An order in another currency has to be converted before
		/// comparing, which is why ValidateOrderQuantity takes an exchange rate along with a USD
		/// minimum.
		/// </summary>
		double MinimumOrderValueUSD { get; }

		bool IsActive { get; set; }
		/// <summary>
		/// Generic so each meta parameter can take a value of its own type. Callers get back a bool
		/// result.
		/// </summary>
		bool SetParameterValue<T>(AlgorithmicOrderMetaParameter parameter, T value);
		void SetParameterEnabled(AlgorithmicOrderMetaParameter parameter, bool value);
		/// <summary>
		/// Sets enabled state from a whole list in one call, while SetParameterEnabled changes a
		/// single parameter with an explicit flag.
		/// </summary>
		void SetParametersEnabled(List<AlgorithmicOrderMetaParameter> parameters);
		bool IsParameterEnabled(AlgorithmicOrderMetaParameter parameter);
		void ApplyConstValuesForRequiredProperties();
		Boolean ProcessOrder();
		void Validate();

		// General
		bool SupportsUrgency { get; }
		/// <summary>
		/// Dictionaries such as this one list the allowed values of an option, each paired with a
		/// string, and sit beside the bool flag for the same option.
		/// </summary>
		Dictionary<AlgorithmicOrderStrategyUrgency, string> SupportedUrgencyLevels { get; }
		bool SupportsMinimumVolume { get; }
		bool SupportsLimitPrice { get; }
		bool SupportsMinimumQuantity { get; }
		bool SupportsVolumeLimit { get; }
		bool SupportsVolumeReferences { get; }
		Dictionary<VolumeReference, string> SupportedVolumeReferences { get; }
		bool SupportsDarkPosting { get; }
		bool SupportsEffectiveTime { get; }
		bool SupportsExpireTime { get; }
		bool SupportsAuctionExclusion { get; }
		Dictionary<AlgorithmicOrderStrategyExcludedAuction, string> SupportedExcludedAuctions { get; }
		bool SupportsAuctionInclusion { get; }
		Dictionary<string, string> SupportedIncludedAuctions { get; }
		bool SupportsTargetSchedule { get; }
		bool SupportsDisplayQuantityShares { get; }
		bool SupportsDispayQuantityAverageDepth { get; }
		bool SupportsIWouldLevel { get; }
		bool SupportsDarkBlockCross { get; }
		bool SupportsDarkBlockPosting { get; }
		bool SupportsDarkBlockLimitPrice { get; }
		bool SupportsNighthawkAllocationRate { get; }
		bool SupportsExecutionStyle { get; }
		Dictionary<string, string> SupportedExecutionStyles { get; }

		string VolumeLimitText { get; }
		// Initial
		AlgorithmicOrderStrategyUrgency DefaultUrgency { get; }
		/// <summary>
		/// DefaultStartTime and DefaultEndTime, further down, are plain ints rather than DateTime
		/// values.
		/// </summary>
		double DefaultMinimumVolume { get; }
		double DefaultMinimumQuantity { get; }
		double DefaultVolumeLimit { get; }
		VolumeReference DefaultVolumeReference { get; }
		DarkPostingStrategy DefaultDarkPostingStrategy { get; }
		int DefaultStartTime { get; }
		int DefaultEndTime { get; }
		List<AlgorithmicOrderStrategyExcludedAuction> DefaultExcludedAuctions { get; }
		string DefaultIncludedAuctions { get; }
		string DefaultExecutionStyle { get; }
		bool DefautUseTargetSchedule { get; }
		DisplayQuantityMode DefaultDisplayQuantityMode { get; }
		double DefaultDisplayQuantityShares { get; }
		double DefaultDisplayQuantityAverageDepth { get; }
		double DefaultIWouldLevel { get; }
		bool DefaultUseDarkBlockCross { get; }
		bool DefaultUseDarkBlockPosting { get; }
		double DefaultNighthawkAllocationRate { get; }
	}
}
