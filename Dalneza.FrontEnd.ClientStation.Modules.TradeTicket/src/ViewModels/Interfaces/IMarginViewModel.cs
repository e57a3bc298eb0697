/*
 * Declares the margin panel contract. Initial and maintenance margin changes for buy and sell and
 * the net free balance are read-only text. RequestUpdateMargin is paired with a CanRefresh flag.
 * Validity, availability, disclaimer and per-side flags sit alongside.
 */
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IMarginViewModel : INotifyPropertyChanged, IDisposable
    {
        bool IsMarginInfoValid { get; }
        bool IsMarginInfoAvailable { get; }
        bool IsCollapsed { get; set; }
        bool IsVisible { get; }
       
        bool ShowDisclaimer { get; }
        bool CanRefresh { get; }

        string InitialMarginChangeBuyText { get; }
        string InitialMarginChangeSellText { get; }
        string MaintenanceMarginChangeBuyText { get; }
        string MaintenanceMarginChangeSellText { get; }
        string InitialNetFreeBalanceText { get; }
        
        void RequestUpdateMargin();

        bool ShowBuyMargin { get; }

        bool ShowSellMargin { get; }
    }
}
