using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    /// <summary>
    /// Time settings for an algorithmic order: start and end times, auction lists and target
    /// schedule, tied to the instrument.
    /// </summary>
    public interface ITimeConfigurationModel : IInstrumentProvider, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Enabled state comes from model state, not from the user.
        /// </summary>
        bool IsTimeConfigurationPanelEnabledFromState { get; }
        bool TimeConfigurationPanelCollapsed { get; set; }
        /// <summary>
        /// When true, the order needs the time settings before it can be sent.
        /// </summary>
        bool HasMandatoryTimeConfigurationParameters { get; }
        /// <summary>
        /// The three flags below tell the UI which time fields to show.
        /// </summary>
        bool SupportsTimeBounds { get; }
        bool SupportsEffectiveTime { get; }
        bool SupportsExpireTime { get; }
        // returns a flag indicating that default (exchange defined) start time must be used
        bool UseDefaultStartTime { get; set; }
        // returns a flag indicating that default (exchange defined) end time must be used
        bool UseDefaultEndTime { get; set; }
        // returns a custom specified by a user effective time
        // DateTime.MinValue if UseDefaultStardTime == true
        // if custom start time isn't valid during time validation it's automatically fixed to the available value
        DateTime CustomStartTime { get; set; }
        // returns a custom specified by a user expire time
        // DateTime.MinValue if UseDefaultEndTime == true
        // if custom end time isn't valid during time validation it's automatically fixed to the available value
        DateTime CustomEndTime { get; set; }
        // return an instrument's trading schedule start time
        DateTime TradingScheduleStartTime { get; }
        // return an instrument's trading schedule end time
        DateTime TradingScheduleEndTime { get; }
        // true if exclude auction list has telephone option and any custom option
        bool SupportsAuctionExclusion { get; }
        // true if include auction list has telephone option and any custom option
        bool SupportsAuctionInclusion { get; }
        // returns a two-sided info from which UI can build exclude auction list
        Dictionary<AlgorithmicOrderStrategyExcludedAuction, string> AvailableExcludedAuctions { get; }
        // returns a current exclude auction list
        IList<AlgorithmicOrderStrategyExcludedAuction> ExcludedAuctions { get; set; }
        // returns a two-sided info from which UI can build include auction list
        Dictionary<string, string> AvailableIncludedAuctions { get; }
        // returns a current include auction list
        string IncludedAuctions { get; set; }
        // returns flag indicating that including auction list must be specified to send a valid order
        bool IsIncludedAuctionsMandatory { get; }
        // returns a flag indicating that auction list can't be empty
        bool UseIncludedAuctions { get; set; }
        // gets a flags indicating that UI should support ability to request strategy to follow an exchange target schedule
        bool SupportsTargetSchedule { get; }
        // gets a flag specifying whether to use target schedule or not,
        // if this value is set - algorithm will adjust its participation schedule to a specified exchange target schedule,
        // available only for some instruments and some algorithms
        bool UseTargetSchedule { get; set; }
        // returns timezone info of an exchange where an instrument being traded on
        TimeZoneInfo ExchangeTimeZoneInfo { get; }
    }
}
