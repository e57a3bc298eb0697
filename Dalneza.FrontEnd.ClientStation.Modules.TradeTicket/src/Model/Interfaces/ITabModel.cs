/*
 * Declares the data a trade ticket tab model shares with its view: the amount in several input
 * formats, nominal values, market and dealer prices, contract parameters and a validator. Account
 * and instrument come from its base interfaces. It raises events for shell messages, locale
 * changes and executed trades.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface ITabModel : IAccountProvider, IInstrumentProvider, INotifyPropertyChanged
    {
        double Amount { get; }

        /// <summary>
        /// AmountValue and AmountValueFormat can both be set, and SupportedAmountValueFormats lists
        /// the formats offered for the value. Amount itself is read-only.
        /// </summary>
        double AmountValue { get; set; }
        AmountInputFormat AmountValueFormat { get; set; }
        AmountInputFormat[] SupportedAmountValueFormats { get; }
        
        /// <summary>
        /// Value function total cost or total revenue
        /// </summary>
        double OrderNominalValue { get; }

        double NominalValueBuy { get; }
        double NominalValueSell { get; }

        double CurrencyPerTickValue { get; }
        ContractParameters ContractParameters { get; }
        IClientInformation ClientInformation { get; }

        Price MarketBid { get; }
        Price MarketAsk { get; }
        Price DealerBid { get; }
        Price DealerAsk { get; }
        bool IsDirtyPrice { get; }
        bool IsDmaPrice { get; }

        int ConfigMode { get; }

        IValidator Validator { get; }

        bool TabIsSelected { get; set; }

        void NotifyLocaleChanged();

        event EventHandler<ShellMessageEventArgs> ShellMessageChanged;
        event EventHandler LocaleChanged;
        event EventHandler<TradeExecutedEventArgs> TradeExecuted;
        void OnShellMessage(ShellMessageEventArgs args);
    }
}
