/*
 * Wraps the time configuration model for the panel. Visibility and the collapsed flag are kept
 * here, and they are derived again whenever the model reports a "Strategy" change; every other
 * value reads or writes the model directly. Each model property change is re-raised under its own
 * name after that local state has been updated, so listeners see the new visibility first. The
 * collapsed flag is also written back to the model, so both sides agree after every change.
 * Dispose detaches the single model handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// View model of the time configuration panel of the algorithmic order tab: start and end
    /// times and the auctions, in the exchange's time zone. Like the display quantity panel, it
    /// shows while the strategy offers it and starts expanded when the strategy has mandatory
    /// time parameters.
    /// </summary>
    public class TimeConfigurationViewModel : NotifyPropertyChangedBase, ITimeConfigurationViewModel
    {
        private readonly ITimeConfigurationModel _model;
        private bool _collapsed;
        /// <summary>
        /// Starts true, so the constructor's assignment raises a change only when the panel is
        /// disabled from state.
        /// </summary>
        private bool _isVisible = true;

        public TimeConfigurationViewModel(ITimeConfigurationModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            _model = model;
            // The handler is attached before the initial values are read. The IsCollapsed write
            // below goes to the model while this handler is already listening.
            _model.PropertyChanged += ModelPropertyChanged;
            IsVisible = _model.IsTimeConfigurationPanelEnabledFromState;
            IsCollapsed = _model.TimeConfigurationPanelCollapsed;
        }

        public bool IsCollapsed
        {
            get { return _collapsed; }
            // There is no equality check: every assignment writes through to the model and raises
            // a notification, even when the value is unchanged.
            set
            {
                _collapsed = value;
                _model.TimeConfigurationPanelCollapsed = value;
                OnPropertyChanged("IsCollapsed");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            // Private because visibility follows only the model: it is set from the constructor
            // and from a strategy change.
            private set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        public bool SupportsTimeBounds { get { return _model.SupportsTimeBounds; } }
        public bool SupportsEffectiveTime { get { return _model.SupportsEffectiveTime; } }
        public bool SupportsExpireTime { get { return _model.SupportsExpireTime; } }

        public bool UseDefaultStartTime
        {
            get { return _model.UseDefaultStartTime; }
            set { _model.UseDefaultStartTime = value; }
        }

        public bool UseDefaultEndTime
        {
            get { return _model.UseDefaultEndTime; }
            set { _model.UseDefaultEndTime = value; }
        }

        public DateTime CustomStartTime
        {
            get { return _model.CustomStartTime; }
            set { _model.CustomStartTime = value; }
        }

        public DateTime CustomEndTime
        {
            get { return _model.CustomEndTime; }
            set { _model.CustomEndTime = value; }
        }

        public DateTime TradingScheduleStartTime { get { return _model.TradingScheduleStartTime; } }
        public DateTime TradingScheduleEndTime { get { return _model.TradingScheduleEndTime; } }
        public bool SupportsAuctionExclusion { get { return _model.SupportsAuctionExclusion; } }
        public bool SupportsAuctionInclusion { get { return _model.SupportsAuctionInclusion; } }
        public Dictionary<AlgorithmicOrderStrategyExcludedAuction, string> AvailableExcludedAuctions { get { return _model.AvailableExcludedAuctions; } }

        public IList<AlgorithmicOrderStrategyExcludedAuction> ExcludedAuctions
        {
            get { return _model.ExcludedAuctions; }
            set { _model.ExcludedAuctions = value; }
        }

        public Dictionary<string, string> AvailableIncludedAuctions { get { return _model.AvailableIncludedAuctions; } }

        public string IncludedAuctions
        {
            get { return _model.IncludedAuctions; }
            set { _model.IncludedAuctions = value; }
        }

        public bool IsIncludedAuctionsMandatory { get { return _model.IsIncludedAuctionsMandatory; } }

        public bool UseIncludedAuctions
        {
            get { return _model.UseIncludedAuctions; }
            set { _model.UseIncludedAuctions = value; }
        }

        /// <summary>
        /// The exchange's time zone, in which the times are entered; empty when it is unknown.
        /// </summary>
        public string TimezoneDescription
        {
            get { return _model.ExchangeTimeZoneInfo == null ? string.Empty : _model.ExchangeTimeZoneInfo.DisplayName; }
        }

        public bool SupportsTargetSchedule { get { return _model.SupportsTargetSchedule; } }

        public bool UseTargetSchedule
        {
            get { return _model.UseTargetSchedule; }
            set { _model.UseTargetSchedule = value; }
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Collapsed only when the panel is enabled and the strategy has no mandatory time
                // parameters. For example, enabled with mandatory parameters gives expanded and
                // visible; disabled gives expanded but hidden.
                case "Strategy":
                    IsCollapsed = _model.IsTimeConfigurationPanelEnabledFromState && !_model.HasMandatoryTimeConfigurationParameters;
                    IsVisible = _model.IsTimeConfigurationPanelEnabledFromState;
                    break;
                case "TimeConfigurationPanelCollapsed":
                    // Keeps the local flag in step when the model's collapsed flag is changed from
                    // elsewhere.
                    IsCollapsed = _model.TimeConfigurationPanelCollapsed;
                    break;
            }
            // Raised for every name, including "Strategy" itself, after the cases above.
            OnPropertyChanged(e.PropertyName);
        }

        public void Dispose()
        {
            _model.PropertyChanged -= ModelPropertyChanged;
        }
    }
}
