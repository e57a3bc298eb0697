/*
 * Declares a trade ticket tab view in two layers. The non-generic interface carries the events,
 * tooltip, context menu items, height, and the amount and price fields. The generic interface
 * binds a typed view model T and a tab model M, and its Initialize receives the model, a view
 * model factory, the shell and a validation provider.
 */
using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces
{
    public interface ITradeTicketTabView
    {
        event EventHandler ForwardDateChanged;
        event EventHandler ContractOptionsInstrumentChanged;
        event EventHandler UserChangedTradeData;
        event EventHandler<ModuleLaunchEventArgs> ModuleLaunchRequired;
        event EventHandler SizeChanged;

        ToolTip Tooltip { get; set; }
        ITradeTicketTabViewModel ViewModel { get; }
        int GetHeight();
        ToolStripItem[] GetContextMenuItems();

        void FocusAmountField();
        AmountSelector AmountField { get; }
        PriceUpDown PriceField { get; }

        /// <summary>
        /// Both amount setters return a bool; one takes a formatted amount and the other a raw
        /// amount.
        /// </summary>
        bool TrySetFormattedAmount(double amount);
        bool TrySetRawAmount(double amount);
    }

    public interface ITradeTicketTabView<T, M> : IDisposable, ITradeTicketTabView
        where T : ITradeTicketTabViewModel
        where M : ITabModel
    {
        void Initialize(M model, IViewModelFactory factory, IShell shell, ValidationProvider validationProvider);
        T TypedViewModel { get; }
        IValidator Validator { get; }
    }
}
