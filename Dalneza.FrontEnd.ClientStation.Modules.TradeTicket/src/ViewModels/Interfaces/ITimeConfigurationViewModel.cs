using System;
using System.Collections.Generic;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;


namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    /// <summary>
    /// View model for the time tab of an algorithmic order: start and end times, auction exclusion
    /// and inclusion, and the target schedule.
    /// </summary>
    public interface ITimeConfigurationViewModel: IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance's User Interface [Time tab] is Collapsed.
        /// </summary>
        /// <value><c>true</c> if this instance is collapsed; otherwise, <c>false</c>.</value>
        bool IsCollapsed { get; set; }
        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        bool IsVisible { get; }
        /// <summary>
        /// Gets a value indicating whether this instance [supports time bounds].
        /// </summary>
        /// <value><c>true</c> if this instance [supports time bounds]; otherwise, <c>false</c>.</value>
        bool SupportsTimeBounds { get; }
        /// <summary>
        /// Gets a value indicating whether this instance [supports effective time].
        /// </summary>
        /// <value><c>true</c> if this instance [supports effective time]; otherwise, <c>false</c>.</value>
        bool SupportsEffectiveTime { get; }
        /// <summary>
        /// Gets a value indicating whether this instance [supports expire time].
        /// </summary>
        /// <value><c>true</c> if this instance [supports expire time]; otherwise, <c>false</c>.</value>
        bool SupportsExpireTime { get; }
        /// <summary>
        /// Gets or sets a value indicating whether [use default start time].
        /// </summary>
        /// <value><c>true</c> if [use default start time]; otherwise, <c>false</c>.</value>
        bool UseDefaultStartTime { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [use default end time].
        /// </summary>
        /// <value><c>true</c> if [use default end time]; otherwise, <c>false</c>.</value>
        bool UseDefaultEndTime { get; set; }
        /// <summary>
        /// Gets or sets the custom start time.
        /// </summary>
        /// <value>The custom start time.</value>
        DateTime CustomStartTime { get; set; }
        /// <summary>
        /// Gets or sets the custom end time.
        /// </summary>
        /// <value>The custom end time.</value>
        DateTime CustomEndTime { get; set; }
        /// <summary>
        /// Gets the trading schedule start time.
        /// </summary>
        /// <value>The trading schedule start time.</value>
        DateTime TradingScheduleStartTime { get; }
        /// <summary>
        /// Gets the trading schedule end time.
        /// </summary>
        /// <value>The trading schedule end time.</value>
        DateTime TradingScheduleEndTime { get; }
        /// <summary>
        /// Gets a value indicating whether this instance supports auction exclusion.
        /// </summary>
        /// <value><c>true</c> if this instance supports auction exclusion; otherwise, <c>false</c>.</value>
        bool SupportsAuctionExclusion { get; }
        /// <summary>
        /// Gets a value indicating whether this instance supports auction inclusion.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance supports auction inclusion; otherwise, <c>false</c>.
        /// </value>
        bool SupportsAuctionInclusion { get; }
        /// <summary>
        /// Gets the available excluded auctions.
        /// </summary>
        /// <value>The available excluded auctions.</value>
        Dictionary<AlgorithmicOrderStrategyExcludedAuction, string> AvailableExcludedAuctions { get; }
        /// <summary>
        /// Gets or sets the excluded auctions.
        /// </summary>
        /// <value>The excluded auctions.</value>
        IList<AlgorithmicOrderStrategyExcludedAuction> ExcludedAuctions { get; set; }
        /// <summary>
        /// Gets the available included auctions.
        /// </summary>
        /// <value>The available included auctions.</value>
        Dictionary<string, string> AvailableIncludedAuctions { get; }
        /// <summary>
        /// Gets or sets the included auctions.
        /// </summary>
        /// <value>The included auctions.</value>
        string IncludedAuctions { get; set; }
        /// <summary>
        /// Gets a value indicating whether this instance is included auctions mandatory.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is included auctions mandatory; otherwise, <c>false</c>.
        /// </value>
        bool IsIncludedAuctionsMandatory { get; }
        /// <summary>
        /// Gets or sets a value indicating whether [use included auctions].
        /// </summary>
        /// <value><c>true</c> if [use included auctions]; otherwise, <c>false</c>.</value>
        bool UseIncludedAuctions { get; set; }
        /// <summary>
        /// Gets the timezone description.
        /// </summary>
        /// <value>The timezone description.</value>
        string TimezoneDescription { get; }
        /// <summary>
        /// Gets a value indicating whether this instance supports target schedule.
        /// </summary>
        /// <value><c>true</c> if this instance supports target schedule; otherwise, <c>false</c>.</value>
        bool SupportsTargetSchedule { get; }
        /// <summary>
        /// Gets or sets a value indicating whether [use target schedule].
        /// </summary>
        /// <value><c>true</c> if [use target schedule]; otherwise, <c>false</c>.</value>
        bool UseTargetSchedule { get; set; }
    }
}
