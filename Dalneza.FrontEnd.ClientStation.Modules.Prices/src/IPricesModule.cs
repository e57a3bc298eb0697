using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    ///   Prices module's interface for the main view display (which is either a grid or a board).
    /// </summary>
    /// <remarks>
    ///   The function of this interface is to decouple the target of a "pull" operation from the initiator,
    ///   in accordance with good design practices (as opposed to allowing module and display parts to communicate
    ///   directly with each other, in both directions).
    ///   The implementor of the interface can either be a view or a controller object that extracts data
    ///   from the module on behalf of the display part.
    ///   Do not include methods for "pushing" new data to the display. Use events instead.
    /// </remarks>
    public interface IPricesModule
    {
        void AddNewInstruments();

        void DissolveCurrentInstrumentGroup();

        void CopySelectionToClipboard();

        /// <summary>
        /// Called when a cell is clicked; the column tells the module which action applies to the
        /// instrument.
        /// </summary>
        void HandleClick(PriceListGridColumn column, PriceListInstrument instrument);

        bool IsDisconnected { get; }

        bool IsTradingEnabled { get; }

        void MoveFocus(bool forward);

        void PasteInstrumentsFromClipboard();

        void RemoveInstruments(IList<PriceListInstrument> instruments);

        void ReplaceInstrument(PriceListInstrument oldInstrument, PriceListInstrument newInstrument);

        /// <summary>
        /// Trade and RequestPlaceOrder take the same arguments and differ only in the action the
        /// module runs.
        /// </summary>
        void Trade(PriceListInstrument instrument, BuySellType buySell);
        void RequestPlaceOrder(PriceListInstrument instrument, BuySellType buySell);

        /// <summary>
        /// The location tells the module where to place the ticket relative to the control that
        /// opened it.
        /// </summary>
        void LaunchTradeTicket(PriceListInstrument instrument, BuySellType buySell, ControlLocation controlLocation);

        void BuildContextMenu(object sender, ContextMenuStrip menu);

        /// <summary>
        /// Returns the instruments created from dropped or pasted data, so the caller can select
        /// them.
        /// </summary>
        IList<PriceListInstrument> AddInstrumentsFromDataObject(IDataObject data);

        IShellMethods Shell { get; }
        IServiceProviderExt ServiceProvider { get; }
        /// <summary>
        /// Check this before adding an instrument, so that rejected instruments are never added to
        /// the list.
        /// </summary>
        bool IsValidToAdd(InstrumentData instrument);

        bool IsModuleLinked();
    }
}
