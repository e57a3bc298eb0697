/*
 * Turns a trade ticket's margin figures into display strings and passes the model's state flags on
 * to the view. The model's PropertyChanged event drives everything. Value and currency changes
 * rebuild the five texts through UpdateValues, while flag changes are raised again under this
 * class's own property names. Texts come from the injected IFormatting in the model's base
 * currency, or fall back to "-" while margin info is unavailable. Dispose detaches from the model,
 * and members that read the model must not be used after that.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    public class MarginViewModel : NotifyPropertyChangedBase, IMarginViewModel
    {
        /// <summary>
        /// Placeholder for every text while margin info is unavailable, and for the net free
        /// balance when its value is NaN.
        /// </summary>
        private const string DefaultText = "-";

        private IMarginModel _model;
        private readonly IFormatting _formatting;

        /// <summary>
        /// The two maintenance texts and the balance text start as null, unlike the initial-margin
        /// texts, and get values only once UpdateValues runs after a model notification.
        /// </summary>
        private string _maintenanceMarginChangeBuyText;
        private string _maintenanceMarginChangeSellText;
        private string _initialnetFreeBalanceText;
        private string _initialMarginChangeBuyText = DefaultText;
        private string _initialMarginChangeSellText = DefaultText;

        public MarginViewModel(IMarginModel model, IFormatting formatting)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            if (formatting == null)
                throw new ArgumentNullException(nameof(formatting));

            _model = model;
            _formatting = formatting;

            // The model holds this handler, and so this instance, until Dispose removes it.
            _model.PropertyChanged += ModelPropertyChanged;
        }

        public bool IsMarginInfoValid => _model.IsMarginInfoValid;

        public bool IsMarginInfoAvailable => _model.IsMarginInfoAvailable;

        public bool IsVisible => _model.IsVisible;

        public bool ShowBuyMargin => _model.ShowBuyMargin;

        public bool ShowSellMargin => _model.ShowSellMargin;

        /// <summary>
        /// The setter writes through to the model and notifies at once; if the model also raises
        /// IsCollapsed, ModelPropertyChanged forwards that notification as well.
        /// </summary>
        public bool IsCollapsed
        {
            get { return _model.IsCollapsed; }
            set
            {
                _model.IsCollapsed = value;
                OnPropertyChanged(nameof(IsCollapsed));
            }
        }

        public bool CanRefresh => _model.CanRefresh;

        /// <summary>
        /// Mirrors the model's BasedOnMarketPrice, which is why that model property name raises
        /// ShowDisclaimer in ModelPropertyChanged.
        /// </summary>
        public bool ShowDisclaimer => _model.BasedOnMarketPrice;

        /// <summary>
        /// Every text setter notifies only when the string differs, so a rebuild that yields the
        /// same text raises no event.
        /// </summary>
        public string InitialMarginChangeBuyText
        {
            get { return _initialMarginChangeBuyText; }
            private set
            {
                if (_initialMarginChangeBuyText != value)
                {
                    _initialMarginChangeBuyText = value;
                    OnPropertyChanged(nameof(InitialMarginChangeBuyText));
                }
            }
        }

        public string InitialMarginChangeSellText
        {
            get { return _initialMarginChangeSellText; }
            private set
            {
                if (_initialMarginChangeSellText != value)
                {
                    _initialMarginChangeSellText = value;
                    OnPropertyChanged(nameof(InitialMarginChangeSellText));
                }
            }
        }

        public string MaintenanceMarginChangeBuyText
        {
            get { return _maintenanceMarginChangeBuyText; }
            private set
            {
                if (_maintenanceMarginChangeBuyText != value)
                {
                    _maintenanceMarginChangeBuyText = value;
                    OnPropertyChanged(nameof(MaintenanceMarginChangeBuyText));
                }
            }
        }

        public string MaintenanceMarginChangeSellText
        {
            get { return _maintenanceMarginChangeSellText; }
            private set
            {
                if (_maintenanceMarginChangeSellText != value)
                {
                    _maintenanceMarginChangeSellText = value;
                    OnPropertyChanged(nameof(MaintenanceMarginChangeSellText));
                }
            }
        }

        public string InitialNetFreeBalanceText
        {
            get { return _initialnetFreeBalanceText; }
            private set
            {
                if (_initialnetFreeBalanceText != value)
                {
                    _initialnetFreeBalanceText = value;
                    OnPropertyChanged(nameof(InitialNetFreeBalanceText));
                }
            }
        }

        /// <summary>
        /// Rebuilds all five texts from the model, or resets each to "-" when margin info is
        /// unavailable.
        /// </summary>
        private void UpdateValues()
        {
            if (_model.IsMarginInfoAvailable)
            {
                // True exactly when CurrencyHelper reports the base currency as having no
                // decimals; the flag goes unchanged into every FormatCurrency call below.
                bool forceDecimals = !CurrencyHelper.CurrencyHasDecimals(_model.BaseCurrency);

                // A bid validity other than Valid replaces the number with that validity's
                // invalid-price string; buy texts follow bid validity and sell texts follow ask
                // validity.
                InitialMarginChangeBuyText = _model.MarginBidPriceValidity != PriceValidity.Valid ?
                    _formatting.GetInvalidPriceString(_model.MarginBidPriceValidity) :
                    _formatting.FormatCurrency(_model.InitialMarginChangeBuy, _model.BaseCurrency, forceDecimals);
                InitialMarginChangeSellText = _model.MarginAskPriceValidity != PriceValidity.Valid ?
                    _formatting.GetInvalidPriceString(_model.MarginAskPriceValidity) :
                    _formatting.FormatCurrency(_model.InitialMarginChangeSell, _model.BaseCurrency, forceDecimals);
                // NaN is checked first, so a NaN maintenance change yields null even when the
                // price is invalid; otherwise the same validity rule as the initial texts applies.
                MaintenanceMarginChangeBuyText = double.IsNaN(_model.MaintenanceMarginChangeBuy) ?
                    null :
                    _model.MarginBidPriceValidity != PriceValidity.Valid ?
                        _formatting.GetInvalidPriceString(_model.MarginBidPriceValidity) :
                        _formatting.FormatCurrency(_model.MaintenanceMarginChangeBuy, _model.BaseCurrency, forceDecimals);
                MaintenanceMarginChangeSellText = double.IsNaN(_model.MaintenanceMarginChangeSell) ?
                    null :
                    _model.MarginAskPriceValidity != PriceValidity.Valid ?
                        _formatting.GetInvalidPriceString(_model.MarginAskPriceValidity) :
                        _formatting.FormatCurrency(_model.MaintenanceMarginChangeSell, _model.BaseCurrency, forceDecimals);
                // A NaN balance shows "-" rather than null, and price validity plays no part here.
                InitialNetFreeBalanceText = double.IsNaN(_model.InitialNetFreeBalance) ? DefaultText : _formatting.FormatCurrency(_model.InitialNetFreeBalance, _model.BaseCurrency, forceDecimals);
            }
            else
            {
                InitialMarginChangeBuyText = DefaultText;
                InitialMarginChangeSellText = DefaultText;
                MaintenanceMarginChangeBuyText = DefaultText;
                MaintenanceMarginChangeSellText = DefaultText;
                InitialNetFreeBalanceText = DefaultText;
            }
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "InitialMarginChangeBuy":
                case "InitialMarginChangeSell":
                case "MaintenanceMarginChangeBuy":
                case "MaintenanceMarginChangeSell":
                case "BaseCurrency":
                case "InitialNetFreeBalance":
                {
                    // Value changes while info is unavailable are skipped; the texts catch up when
                    // IsMarginInfoAvailable itself changes.
                    if (_model.IsMarginInfoAvailable)
                        UpdateValues();
                }
                    break;

                case "IsMarginInfoAvailable":
                    // Texts are rebuilt before the availability notification, so a listener
                    // reacting to IsMarginInfoAvailable already reads matching texts.
                    UpdateValues();
                    OnPropertyChanged(nameof(IsMarginInfoAvailable));
                    break;

                case "IsMarginInfoValid":
                    OnPropertyChanged(nameof(IsMarginInfoValid));
                    break;

                case "IsVisible":
                    OnPropertyChanged(nameof(IsVisible));
                    break;

                case "CanRefresh":
                    OnPropertyChanged(nameof(CanRefresh));
                    break;

                case "ShowBuyMargin":
                    OnPropertyChanged(nameof(ShowBuyMargin));
                    break;

                case "ShowSellMargin":
                    OnPropertyChanged(nameof(ShowSellMargin));
                    break;

                case "BasedOnMarketPrice":
                    OnPropertyChanged(nameof(ShowDisclaimer));
                    break;

                case "IsCollapsed":
                    OnPropertyChanged(nameof(IsCollapsed));
                    break;
            }
        }

        public void RequestUpdateMargin()
        {
            // Results come back later as model property changes handled in ModelPropertyChanged.
            _model.RequestUpdateMargin();
        }

        public void Dispose()
        {
            // The null check makes a second Dispose do nothing; with _model null, getters that
            // delegate to it would throw.
            if (_model != null)
            {
                _model.PropertyChanged -= ModelPropertyChanged;
                _model = null;
            }
         }
    }
}
