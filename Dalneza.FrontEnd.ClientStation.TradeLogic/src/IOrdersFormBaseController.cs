/*
 * Declares a form controller whose parameterless events signal button enabling, filling or
 * clearing fields, summary and UI updates and termination, plus typed events for a chosen
 * instrument or allocation key; it holds the IOrderTradeLogic as Items.
 */
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication.Clients;
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IOrdersFormBaseController
    {
        //Events
        event EventHandler EnableActionButton;
        event EventHandler DisableActionButton;
        event EventHandler EnableEnableActionButton;
        event EventHandler DisableEnableActionButton;
        event EventHandler PopulateFields;
        event EventHandler ClearFields;
        event EventHandler PopulateInfoFields;
        event EventHandler Terminate;
        event EventHandler UpdateTradeSummary;
        event EventHandler UpdateUI;

        event EventHandler<EventArgs<InstrumentData>> InstrumentSelected;
        event EventHandler<EventArgs<AllocationKeyInfo>> AllocationKeySelected;
        //Properties
        IOrderTradeLogic Items { get; }
        bool CancelInProgress { get; set; }

        OrderFormInitializationState InitializationState { get; set; }

        //Methods
        void DoClearFields();
        void DoPopulateFields();
        void SelectInstrument(InstrumentData instrument);
        void Dispose();

        void BeginInitialization();
        void EndInitialization();
        /// <summary>
        /// Takes the state to end in, whereas EndInitialization takes none; the states run from
        /// Uninitialized through two waiting states to Ready and Working.
        /// </summary>
        void EndInitialize(OrderFormInitializationState initializationState);
    }
}
