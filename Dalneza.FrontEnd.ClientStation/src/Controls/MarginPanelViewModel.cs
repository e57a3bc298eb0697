/*
 * Turns the numeric margin state of an IMarginPanelModel into display strings for MarginPanel and
 * re-raises the model's changes under its own property names. The constructor subscribes to the
 * model's PropertyChanged, and UpdateValues reformats the texts when values change. Each text
 * setter raises PropertyChanged only when its string actually changes. Flags such as IsVisible or
 * CanRefresh are read straight from the model and forwarded. Dispose unhooks from the model and
 * disposes it.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class MarginPanelViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Placeholder shown when no figure is available. The initial margin texts start with it,
        /// while the maintenance and net balance texts start as null.
        /// </summary>
        private const string DefaultText = "-";

        private IMarginPanelModel _model;
        private string _maintenanceMarginChangeBuyText;
        private string _maintenanceMarginChangeSellText;
        private string _initialMarginChangeBuyText = DefaultText;
        private string _initialMarginChangeSellText = DefaultText;
        private string _initialnetFreeBalanceText;

        public MarginPanelViewModel(IMarginPanelModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            _model = model;
            _model.PropertyChanged += ModelPropertyChanged;
        }

        public bool IsMarginInfoValid { get { return _model.IsMarginInfoValid; } }

        public bool IsMarginInfoAvailable { get { return _model.IsMarginInfoAvailable; } }

        public bool IsVisible { get { return _model.IsVisible; } }

        public bool ShowBuyMargin { get { return _model.ShowBuyMargin; } }

        public bool ShowSellMargin { get { return _model.ShowSellMargin; } }

        /// <summary>
        /// The only writable flag. The setter goes straight to the model and raises nothing itself;
        /// a notification arrives only if the model reports IsCollapsed back.
        /// </summary>
        public bool IsCollapsed
        {
            get { return _model.IsCollapsed; }
            set { _model.IsCollapsed = value; }
        }

        public bool CanRefresh { get { return _model.CanRefresh; } }

        /// <summary>
        /// Each text setter compares by string value and raises PropertyChanged under its own name
        /// only on a real change, so reformatting to the same string causes no panel rebuild.
        /// </summary>
        public string InitialMarginChangeBuyText
        {
            get { return _initialMarginChangeBuyText; }
            private set
            {
                if (_initialMarginChangeBuyText != value)
                {
                    _initialMarginChangeBuyText = value;
                    OnPropertyChanged("InitialMarginChangeBuyText");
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
                    OnPropertyChanged("InitialMarginChangeSellText");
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
                    OnPropertyChanged("MaintenanceMarginChangeBuyText");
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
                    OnPropertyChanged("MaintenanceMarginChangeSellText");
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
                    OnPropertyChanged("InitialNetFreeBalanceText");
                }
            }
        }

        /// <summary>
        /// Formats all texts from the model. While margin info is available, buy texts follow the
        /// bid validity and sell texts the ask validity, and an invalid price gives the
        /// invalid-price string instead of the amount. A NaN maintenance value gives null, checked
        /// before validity, and MarginPanel treats that as no maintenance row. When info is
        /// unavailable, every text becomes the placeholder, including the maintenance texts.
        /// </summary>
        private void UpdateValues()
        {
            if (_model.IsMarginInfoAvailable)
            {
                // True when the base currency has no decimals; passed to every FormatCurrency call
                // below.
                var popUpperDecimalDigits = !CurrencyHelper.CurrencyHasDecimals(_model.BaseCurrency);

                InitialMarginChangeBuyText = (_model.MarginBidPriceValidity != PriceValidity.Valid) ?
                    Formatting.GetInvalidPriceString(_model.MarginBidPriceValidity) :
                    Formatting.FormatCurrency(_model.InitialMarginChangeBuy, _model.BaseCurrency, popUpperDecimalDigits);

                InitialMarginChangeSellText = (_model.MarginAskPriceValidity != PriceValidity.Valid) ?
                    Formatting.GetInvalidPriceString(_model.MarginAskPriceValidity) :
                    Formatting.FormatCurrency(_model.InitialMarginChangeSell, _model.BaseCurrency, popUpperDecimalDigits);

                MaintenanceMarginChangeBuyText = double.IsNaN(_model.MaintenanceMarginChangeBuy) ?
                    null :
                    (_model.MarginBidPriceValidity != PriceValidity.Valid) ?
                        Formatting.GetInvalidPriceString(_model.MarginBidPriceValidity) :
                        Formatting.FormatCurrency(_model.MaintenanceMarginChangeBuy, _model.BaseCurrency, popUpperDecimalDigits);

                MaintenanceMarginChangeSellText = double.IsNaN(_model.MaintenanceMarginChangeSell) ?
                    null :
                    (_model.MarginAskPriceValidity != PriceValidity.Valid) ?
                        Formatting.GetInvalidPriceString(_model.MarginAskPriceValidity) :
                        Formatting.FormatCurrency(_model.MaintenanceMarginChangeSell, _model.BaseCurrency, popUpperDecimalDigits);

                InitialNetFreeBalanceText = (double.IsNaN(_model.InitialNetFreeBalance)) ?
                    DefaultText :
                    Formatting.FormatCurrency(_model.InitialNetFreeBalance, _model.BaseCurrency, popUpperDecimalDigits);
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

        /// <summary>
        /// Value and currency changes reformat the texts only while margin info is available. For
        /// an availability change, the texts are updated first and IsMarginInfoAvailable is raised
        /// afterwards, so the panel's rebuild on that event reads the new texts. Other flags are
        /// forwarded unchanged.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "InitialMarginChangeBuy":
                case "InitialMarginChangeSell":
                case "MaintenanceMarginChangeBuy":
                case "MaintenanceMarginChangeSell":
                case "InitialNetFreeBalance":
                case "BaseCurrency":
                    if (_model.IsMarginInfoAvailable)
                        UpdateValues();
                    break;
                case "IsMarginInfoAvailable":
                    UpdateValues();
                    OnPropertyChanged("IsMarginInfoAvailable");
                    break;
                case "IsMarginInfoValid":
                    OnPropertyChanged("IsMarginInfoValid");
                    break;
                case "IsVisible":
                    OnPropertyChanged("IsVisible");
                    break;
                case "CanRefresh":
                    OnPropertyChanged("CanRefresh");
                    break;
                case "ShowBuyMargin":
                    OnPropertyChanged("ShowBuyMargin");
                    break;
                case "ShowSellMargin":
                    OnPropertyChanged("ShowSellMargin");
                    break;
                case "IsCollapsed":
                    OnPropertyChanged("IsCollapsed");
                    break;
            }
        }

        /// <summary>
        /// Passes the refresh request straight to the model; new figures come back through the
        /// model's property notifications.
        /// </summary>
        public void RequestUpdateMargin()
        {
            _model.RequestUpdateMargin();
        }

        /// <summary>
        /// A second call does nothing, because the model reference is cleared after it is unhooked
        /// and disposed.
        /// </summary>
        public void Dispose()
        {
            if (_model != null)
            {
                _model.PropertyChanged -= ModelPropertyChanged;
                _model.Dispose();
                _model = null;
            }
        }
    }
}
