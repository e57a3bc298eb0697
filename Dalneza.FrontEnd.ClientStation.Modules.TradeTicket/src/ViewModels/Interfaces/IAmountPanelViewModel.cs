/*
 * Declares the amount panel contract. It holds an entered amount with a selectable input format,
 * nominal values for the order and each side, and position figures. It is an instrument provider
 * that raises property changes and is disposable.
 */
using System;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces; 
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IAmountPanelViewModel : IInstrumentProvider, INotifyPropertyChanged, IDisposable
    {
        double Amount { get; }
        /// <summary>
        /// AmountValue and AmountValueFormat are the settable input pair, while Amount is exposed
        /// separately as read-only.
        /// </summary>
        double AmountValue { get; set; }
        AmountInputFormat AmountValueFormat { get; set; }
        AmountInputFormat[] SupportedAmountValueFormats { get; }

        double OrderNominalValue { get; }
        double NominalValueBuy { get; }
        double NominalValueSell { get; }

        double CurrencyPerTickValue { get; }
        bool ShowBidAskNominalValues { get; set; }
        bool IsVisibleSummary { get; }
        double NetPosition { get; }
        double ToCover { get; }
        AdvancedAmountSelectorMode AdvancedAmountSelectorMode { get; set; }

        bool IsSupportedOrderType(OrderType orderType);

    }
}
