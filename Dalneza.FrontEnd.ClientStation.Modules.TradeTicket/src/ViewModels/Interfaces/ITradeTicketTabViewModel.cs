/*
 * Defines a disposable, change-notifying view model for one trade ticket tab, exposing its
 * instrument, account, amount and amount format, buy, sell and order nominal values, dealer bid
 * and ask, net position and validator, with events for locale and trade-state changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface ITradeTicketTabViewModel: IDisposable, INotifyPropertyChanged
    {
        IEnumerable<string> GetContextMenuItems();

        InstrumentData Instrument { get; }

        Account Account { get; }

        double Amount { get; }
        /// <summary>
        /// AmountValue and AmountValueFormat are the only settable properties here, while Amount
        /// itself is read-only.
        /// </summary>
        double AmountValue { get; set; }
        AmountInputFormat AmountValueFormat { get; set; }

        /// <summary>
        /// Offers the formats a caller can pick from when setting AmountValueFormat.
        /// </summary>
        AmountInputFormat[] SupportedAmountValueFormats { get; }


        double NominalValueBuy { get; }
        double NominalValueSell { get; }

        double OrderNominalValue { get; }
        double CurrencyPerTickValue { get; }

        Price DealerBid { get; }
        Price DealerAsk { get; }

        PriceFormatFlags PriceFormatFlags { get; }

        IValidator Validator { get; }

        event EventHandler LocaleChanged;

        event EventHandler TradeStateUpdated;

        NetPosition NetPosition { get; }
        void UpdateShellSettings();
        bool TabIsSelected { get; }
    }
}
