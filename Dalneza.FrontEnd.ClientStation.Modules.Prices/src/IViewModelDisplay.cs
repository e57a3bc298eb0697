using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    ///   Part of a public contract between <see cref = "PriceDisplayModule" /> and its external objects.
    ///   The contract is this interface and <see cref = "IViewModelDisplayHost" />.
    ///   OF interest to external objects is the <see cref = "IViewModelDisplay.Initialise()" />
    ///   method (or, depending on external object usage, the <see cref = "IViewModelDisplay.InstrumentStateProvider" /> property)
    /// </summary>
    /// <remarks>
    ///   This interface intentionally does not include properties or methods that are
    ///   used for transfer of data from module to display or vice versa.
    ///   The Module debates the need for ffsets in making the display and will then use whatever
    ///   mechanism for transfer of data as it chooses.
    ///   This interface also does not contain any events: they are all in the display model.
    ///   The ViewModel's defined events, properties and methods are visible only to the module.
    /// </remarks>
    public interface IViewModelDisplay : IDisposable
    {
        IViewModelDisplayHost Host { set; get; }

        IPricesModule PricesModule { set; get; }

        /// <summary>
        /// Write-only: the display only receives the provider and never hands it back.
        /// </summary>
        IInstrumentStateProvider InstrumentStateProvider { set; }

        IInstrumentStateProvider NewsStateProvider { set; }

        PriceListInstrument CurrentInstrument { get; }

        List<PriceListGridColumn> VisibleColumns { get; }

        bool IsDragInProgress { get; }

        ToolTip TooltipProvider { set; get; }

        ContextMenuStrip ContextMenuProvider { set; get; }

        /// <summary>
        /// Call this after Host and PricesModule are set, since the display reaches the module
        /// through them.
        /// </summary>
        void Initialise();

        /// <summary>
        /// Applies settings to the display; SaveSettings writes the display's font and grid state
        /// back into the same object.
        /// </summary>
        void LoadSettings(IPriceDisplayModuleSettings properties);

        void SaveSettings(IPriceDisplayModuleSettings properties);

        /// <summary>
        /// The argument names the settings tab page to open first.
        /// </summary>
        void ShowColumnAndGroupSelector(string settingsTabPage);

        /// <summary>
        /// The module display name is passed so it can appear in the printed output; the bool
        /// reports the outcome.
        /// </summary>
        bool Print(IShell shell, string moduleDisplayName);

        bool PrintPreview(IShell shell, string moduleDisplayName);

        void SetupFilterHighlightControl(FilterAndHighlightControl filterHighlightControl);

        void EditUserGroup(string groupName);

        /// <summary>
        /// Pass moveFocus false to select instruments without taking keyboard focus.
        /// </summary>
        void SelectAndFocusInstruments(IList<PriceListInstrument> instruments, bool moveFocus = true);

        void CopySelectedInstrumentsToClipboard();

        /// <summary>
        /// Clears the display's per-instrument states without changing the instrument list.
        /// </summary>
        void ResetStates();
    }
}
