/*
 * Turns a forex option's market rates and Greeks from the model into display strings for a trade
 * ticket panel, and decides whether that panel is visible. Three model events feed it.
 * TradeDataUpdated and LocaleChanged rebuild every string. PropertyChanged rebuilds the strings
 * for expiry, presentation or instrument changes, recomputes visibility, or passes on the
 * collapsed state. UpdateValues writes each string through a private setter that notifies only on
 * change, so a full rebuild raises events only for strings that moved. Dispose removes all three
 * handlers.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    public class MarketRatesAndGreeksViewModel : ViewModelBase, IMarketRatesAndGreeksViewModel
    {
        /// <summary>
        /// Greeks get 0 decimals when shown as an amount (Amount × Greek) and 4 when shown as a
        /// bare factor.
        /// </summary>
        private const int GreekAmountDecimals = 0;
        private const int GreekFactorDecimals = 4;

        private readonly IFormatting _formatting;
        private readonly IProvideInstrumentLookUp _instrumentLookUp;

        /// <summary>
        /// Public names raised by the setters below, so listeners can match PropertyChanged
        /// notifications against the same constants.
        /// </summary>
        public const string MidSpotProperty = "MidSpot";
        public const string MidForwardProperty = "MidForward";
        public const string MidVolatilityProperty = "MidVolatility";
        public const string DeltaProperty = "Delta";
        public const string GammaProperty = "Gamma";
        public const string ThetaProperty = "Theta";
        public const string VegaProperty = "Vega";

        private readonly IMarketRatesAndGreeksModel _model;
        private string _midSpot;
        private string _midForward;
        private string _midVolatility;
        private string _delta;
        private string _gamma;
        private string _theta;
        private string _vega;

        /// <summary>
        /// Supplies a default formatting and instrument lookup for callers that pass only the
        /// model.
        /// </summary>
        public MarketRatesAndGreeksViewModel(IMarketRatesAndGreeksModel model)
            : this(model, new FormattingMonoState(), new DefaultInstrumentLookUp())
        {
        }

        public MarketRatesAndGreeksViewModel(IMarketRatesAndGreeksModel model, IFormatting formatting, IProvideInstrumentLookUp instrumentLookUp)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            if (formatting == null)
                throw new ArgumentNullException(nameof(formatting));

            _model = model;
            _formatting = formatting;
            // The lookup is used in UpdateValues to find the spot and synthetic-forward
            // instruments for the model's symbol.
            _instrumentLookUp = instrumentLookUp;

            // No values are computed here, so every string stays null until the first model event
            // arrives.
            _model.TradeDataUpdated += ModelTradeDataUpdated;
            _model.PropertyChanged += ModelPropertyChanged;
            _model.LocaleChanged += ModelLocaleChanged;
        }

        public bool IsCollapsed
        {
            get { return _model.MarketRatesAndGreeksPanelCollapsed; }
            set
            {
                _model.MarketRatesAndGreeksPanelCollapsed = value;
                OnPropertyChanged(nameof(IsCollapsed));
            }
        }

        public string MidSpot
        {
            get { return _midSpot; }
            private set
            {
                if (_midSpot != value)
                {
                    _midSpot = value;
                    OnPropertyChanged(MidSpotProperty);
                }
            }
        }

        public string MidForward
        {
            get { return _midForward; }
            private set
            {
                if (_midForward != value)
                {
                    _midForward = value;
                    OnPropertyChanged(MidForwardProperty);
                }
            }
        }

        public string MidVolatility
        {
            get { return _midVolatility; }
            private set
            {
                if (_midVolatility != value)
                {
                    _midVolatility = value;
                    OnPropertyChanged(MidVolatilityProperty);
                }
            }
        }

        public string Delta
        {
            get { return _delta; }
            private set
            {
                if (_delta != value)
                {
                    _delta = value;
                    OnPropertyChanged(DeltaProperty);
                }
            }
        }

        public string Gamma
        {
            get { return _gamma; }
            private set
            {
                if (_gamma != value)
                {
                    _gamma = value;
                    OnPropertyChanged(GammaProperty);
                }
            }
        }

        public string Theta
        {
            get { return _theta; }
            private set
            {
                if (_theta != value)
                {
                    _theta = value;
                    OnPropertyChanged(ThetaProperty);
                }
            }
        }

        public string Vega
        {
            get { return _vega; }
            private set
            {
                if (_vega != value)
                {
                    _vega = value;
                    OnPropertyChanged(VegaProperty);
                }
            }
        }

        private void UpdateValues()
        {
            // Anything other than a valid forex option with an instrument blanks all seven
            // strings; the chained assignment runs right to left, and each setter notifies only if
            // its old value was not already empty.
            if (!(_model.IsValidForForexOption) || _model.Instrument == null)
            {
                MidSpot = MidForward = MidVolatility = Delta = Gamma = Theta = Vega = string.Empty;
                return;
            }

            // NaN marks a missing figure and is shown as an empty string; the same check repeats
            // for every field below.
            if (double.IsNaN(_model.MidVolatility))
            {
                MidVolatility = string.Empty;
            }
            else
            {
                MidVolatility = _formatting.FormatPercent(_model.MidVolatility, true);
            }

            if (double.IsNaN(_model.MidForward))
            {
                MidForward = string.Empty;
            }
            else
            {
                // The forward is formatted with the synthetic-forward instrument for the same
                // symbol. The lookup is skipped when the model's instrument already is a synthetic
                // forward, and a null or invalid result falls back to the model's instrument.
                Mits2.Communication.Clients.InstrumentData syntheticInstrument = null;
                if (_model.Instrument.Type != Mits2.Communication.InstrumentTypes.SyntheticForward)
                {
                    syntheticInstrument = _instrumentLookUp.InstrumentHandler.GetInstrument(_model.Instrument.Symbol, Mits2.Communication.InstrumentTypes.SyntheticForward);
                }

                if (syntheticInstrument == null || ! syntheticInstrument.IsValid)
                {
                    syntheticInstrument = _model.Instrument;
                }

                MidForward = _formatting.FormatMarketPrice(_model.MidForward, syntheticInstrument);
            }

            if (double.IsNaN(_model.MidSpot))
            {
                MidSpot = string.Empty;
            }
            else
            {
                // Same fallback as for the forward, this time looking up the Spot instrument for
                // the symbol.
                Mits2.Communication.Clients.InstrumentData spotInstrument = null;
                if (_model.Instrument.Type != Mits2.Communication.InstrumentTypes.Spot)
                {
                    spotInstrument = _instrumentLookUp.InstrumentHandler.GetInstrument(_model.Instrument.Symbol, Mits2.Communication.InstrumentTypes.Spot);
                }

                if (spotInstrument == null || ! spotInstrument.IsValid)
                {
                    spotInstrument = _model.Instrument;
                }

                MidSpot = _formatting.FormatMarketPrice(_model.MidSpot, spotInstrument);
            }

            if (double.IsNaN(_model.Delta))
            {
                Delta = string.Empty;
            }
            else
            {
                // Example: Amount 1,000,000 and Delta 0.4523 give 452300, formatted with 0
                // decimals and followed directly by TradeCurrency; in factor mode 0.4523 is
                // formatted with 4 decimals and gets no currency.
                if (_model.GreekPresentationType == GreekPresentation.Amount)
                {
                    Delta = _formatting.FormatPrice(_model.Amount * _model.Delta, GreekAmountDecimals) + _model.TradeCurrency;
                }
                else
                {
                    Delta = _formatting.FormatPrice(_model.Delta, GreekFactorDecimals);
                }
            }
            
            if (double.IsNaN(_model.Gamma))
            {
                Gamma = string.Empty;
            }
            else
            {
                if (_model.GreekPresentationType == GreekPresentation.Amount)
                {
                    Gamma = _formatting.FormatPrice(_model.Amount * _model.Gamma, GreekAmountDecimals) + _model.TradeCurrency;
                }
                else
                {
                    Gamma = _formatting.FormatPrice(_model.Gamma, GreekFactorDecimals);
                }
            }

            if (double.IsNaN(_model.Theta))
            {
                Theta = string.Empty;
            }
            else
            {
                if (_model.GreekPresentationType == GreekPresentation.Amount)
                {
                    // Theta and Vega amounts append Currency, whereas Delta and Gamma append
                    // TradeCurrency.
                    Theta = _formatting.FormatPrice(_model.Amount * _model.Theta, GreekAmountDecimals) + _model.Currency;
                }
                else
                {
                    Theta = _formatting.FormatPrice(_model.Theta, GreekFactorDecimals);
                }
            }

            if (double.IsNaN(_model.Vega))
            {
                Vega = string.Empty;
            }
            else
            {
                if (_model.GreekPresentationType == GreekPresentation.Amount)
                {
                    Vega = _formatting.FormatPrice(_model.Amount * _model.Vega, GreekAmountDecimals) + _model.Currency;
                }
                else
                {
                    Vega = _formatting.FormatPrice(_model.Vega, GreekFactorDecimals);
                }
            }
        }

        /// <summary>
        /// The panel starts visible; only UpdateVisibility changes it afterwards, and the setter
        /// notifies even when the value is unchanged.
        /// </summary>
        private bool _isVisible = true;

        public bool IsVisible
        {
            get { return _isVisible; }
            protected set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }


        /// <summary>
        /// Model property names not listed here are ignored; price figures reach this class through
        /// TradeDataUpdated instead.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ExpiryDate":
                case "GreekPresentationType":
                    UpdateValues();
                    break;
                // An instrument change rebuilds the figures and also recomputes visibility from
                // the model's two panel flags.
                case "Instrument":
                    UpdateValues();
                    UpdateVisibility();
                    break;
                case "MarketRatesAndGreeksPanelEnabledFromSettings":
                    UpdateVisibility();
                    break;

                // nameof yields the plain name "MarketRatesAndGreeksPanelCollapsed", which matches
                // the model's notification text.
                case nameof(_model.MarketRatesAndGreeksPanelCollapsed):
                    OnPropertyChanged(nameof(IsCollapsed));
                    break;
            }
        }

        private void ModelTradeDataUpdated(object sender, EventArgs e)
        {
            UpdateValues();
        }

        /// <summary>
        /// Rebuilding after a locale change sends every string through _formatting again.
        /// </summary>
        private void ModelLocaleChanged(object sender, EventArgs e)
        {
            UpdateValues();
        }

        /// <summary>
        /// Visible only when both the state flag and the settings flag are true; this is recomputed
        /// only from the Instrument and MarketRatesAndGreeksPanelEnabledFromSettings cases.
        /// </summary>
        private void UpdateVisibility()
        {
            IsVisible = _model.MarketRatesAndGreeksPanelEnabledFromState && _model.MarketRatesAndGreeksPanelEnabledFromSettings;
        }

        /// <summary>
        /// Removing the handlers stops the model from calling into this instance; _model is
        /// readonly and stays set afterwards.
        /// </summary>
        public void Dispose()
        {
            if (_model != null)
            {
                _model.TradeDataUpdated -= ModelTradeDataUpdated;
                _model.PropertyChanged -= ModelPropertyChanged;
                _model.LocaleChanged -= ModelLocaleChanged;
            }
        }
    }
}
