using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    ///   Part of a public contract between <see cref = "PriceDisplayModule" /> and its external objects.
    ///   The contract is this interface and <see cref = "IViewModelDisplay" />.
    /// </summary>
    /// <remarks>
    ///   This interface intentionally does not include properties or methods that are
    ///   used for transfer of data from module to display or vice versa.
    ///   The Module debates the need for ffsets in making the display and will then use whatever
    ///   mechanism for transfer of data as it chooses.
    ///   The ViewDisplay's defined events, properties and methods are visible to the Module and,
    ///   as applicable, the parent process of the Module.
    /// </remarks>
    public interface IViewModelDisplayHost
    {
        event EventHandler CurrentInstrumentChanged;

        /// <summary>
        /// Raised through OnCurrentAmountChanged; the event args carry the instrument whose amount
        /// changed.
        /// </summary>
        event EventHandler<InstrumentChangedEventArgs> CurrentAmountChanged;

        event EventHandler<InstrumentChangedEventArgs> CurrentMaxSlippageSetupChanged;

        /// <summary>
        /// Raised whenever the host has something new to persist, so the module knows to save its
        /// state.
        /// </summary>
        event EventHandler PersistenceStateChanged;

        void RefreshInstrument(PriceListInstrument instrument);

        /// <summary>
        /// Overload that refreshes only the listed columns instead of the whole row.
        /// </summary>
        void RefreshInstrument(PriceListInstrument instrument, IList<PriceListGridColumn> updatedColumns);

        InstrumentTypes DragDropInstrumentTypes { get; set; }

        PriceListInstrument GetCurrentInstrument();
        IList<PriceListInstrument> GetSelectedInstruments();
        InstrumentDataList GetSelectedInstrumentDatas();

        void RefreshAllInstruments();

        void SetSelectedInstrument(PriceListInstrument instrument);
        void SetSelectedInstrument(IList<PriceListInstrument> instruments);
        /// <summary>
        /// The third overload also sets which of the selected instruments is current.
        /// </summary>
        void SetSelectedInstrument(IList<PriceListInstrument> instruments, PriceListInstrument currentInstrument);

        void AddInstrumentsToUserGroup(IList<PriceListInstrument> instruments, string groupName);

        void RemoveInstrumentsFromUserGroup(IList<PriceListInstrument> instruments);

        IGridViewModel ViewModel { get; }

        /// <summary>
        /// The On methods let the display raise the host's events; each one pairs with the event of
        /// the same name.
        /// </summary>
        void OnCurrentAmountChanged(PriceListInstrument instrument);

        void OnCurrentMaxSlippageSetupChanged(PriceListInstrument instrument);

        void OnCurrentInstrumentChanged();

        void OnPersistenceStateChanged();

        /// <summary>
        /// The result tells the caller whether the user accepted the disclaimer and the trade may
        /// proceed.
        /// </summary>
        OrderApprovalResult OnShowPreTradeDisclaimer(PriceListInstrument instrument);  
    }
}
