/*
 * Keeps an exchange rate from the current instrument's currency to USD for whichever trade logic
 * it is attached to. The constructor takes the exchange rate feed from the shell's services, and
 * SetTradeLogic attaches a trade logic. After that, changes to the instrument, account or
 * suspension state re-run the subscription. Incoming feed updates are accepted only if they match
 * the current currency pair and account, and the offer price becomes USDExchangeRate. Dispose
 * detaches from both sources and disposes the feed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.ExchangeRates;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    public class ExchangeRateProvider : NotifyPropertyChangedBase, IExchangeRateProvider
    {
        private ITradeLogic _tradeLogic;
        private IExchangeRateFeed _exchangeRateFeed;
        private double _exchangeRate;

        private const string MinimumQuantityCurrency = "USD";

        public ExchangeRateProvider(IShell shell)
        {
            if (shell == null)
            {
                throw new ArgumentNullException(nameof(shell));
            }

            // With no connection the feed stays null, so every later subscription call returns at
            // once and the rate keeps its default of 0 rather than NaN.
            if (shell.Connection != null)
            {
                _exchangeRateFeed = shell.Services.GetService<IExchangeRateFeed>();
                if (_exchangeRateFeed != null)
                {
                    _exchangeRateFeed.ExchangeRateFeedUpdate += ExchangeRateFeedUpdated;
                }
            }

            SubscribeToExchangeRate();
        }

        public void SetTradeLogic(ITradeLogic tradeLogic)
        {
            // The handler is detached from the previous logic so that a replaced logic no longer
            // triggers resubscription.
            if (_tradeLogic != null)
            {
                _tradeLogic.PropertyChanged -= TradeLogicPropertyChanged;
            }

            _tradeLogic = tradeLogic;

            SubscribeToExchangeRate();

            if (_tradeLogic != null)
            {
                _tradeLogic.PropertyChanged += TradeLogicPropertyChanged;
            }
        }

        private void TradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Instrument":
                case "Account":
                case "IsSuspended":
                    SubscribeToExchangeRate();
                    break;
            }
        }

        /// <summary>
        /// The rate is reset to NaN first, so no value from the previous instrument survives while
        /// the new subscription waits for data.
        /// </summary>
        private void SubscribeToExchangeRate()
        {
            if (_exchangeRateFeed == null)
            {
                return;
            }

            USDExchangeRate = double.NaN;

            if (_tradeLogic == null)
            {
                return;
            }

            // No subscription is needed without an instrument or account, when trading is
            // suspended, or when the instrument is already priced in USD.
            if (_tradeLogic.Instrument == null
                || _tradeLogic.Account == null
                || _tradeLogic.Instrument.Currency == MinimumQuantityCurrency
                || _tradeLogic.IsSuspended)
            {
                _exchangeRateFeed.Unsubscribe();
                return;
            }

            // For example, an instrument in EUR gives the pair EUR to USD for the current account.
            var currencyPair = new CurrencyPair(_tradeLogic.Instrument.Currency, MinimumQuantityCurrency);
            _exchangeRateFeed.SetSubscription(_tradeLogic.Account, currencyPair, default(IEnumerable<TradeFeedField>));
        }

        private void ExchangeRateFeedUpdated(object sender, ExchangeRateFeedUpdateEventArgs e)
        {
            // Late updates for a previous pair or account are ignored, because each check compares
            // against the trade logic's current state.
            if (e.CurrencyPair == null || _tradeLogic == null || _tradeLogic.Instrument == null || e.CurrencyPair.FromCurrency != _tradeLogic.Instrument.Currency || e.CurrencyPair.ToCurrency != MinimumQuantityCurrency || e.AccountId != _tradeLogic.Account)
            {
                return;
            }

            foreach (var item in e.UpdatedFields)
            {
                // Only the first OfferPrice field in the update is used; updates without one leave
                // the rate unchanged.
                if (item.Field == TradeFeedField.OfferPrice)
                {
                    USDExchangeRate = item.Value;
                    break;
                }
            }
        }

        public double USDExchangeRate
        {
            get => _exchangeRate;
            private set
            {
                // NaN never equals itself, so assigning NaN while the value is already NaN still
                // passes this check and raises a notification again.
                if (_exchangeRate != value)
                {
                    _exchangeRate = value;
                    OnPropertyChanged("ExchangeRate");
                }
            }
        }

        public void Dispose()
        {
            if (_tradeLogic != null)
            {
                _tradeLogic.PropertyChanged -= TradeLogicPropertyChanged;
                _tradeLogic = null;
            }

            // The feed subscription is cancelled before the handler is detached and the feed is
            // disposed.
            if (_exchangeRateFeed != null)
            {
                _exchangeRateFeed.Unsubscribe();
                _exchangeRateFeed.ExchangeRateFeedUpdate -= ExchangeRateFeedUpdated;
                _exchangeRateFeed.Dispose();
                _exchangeRateFeed = null;
            }
        }
    }
}
