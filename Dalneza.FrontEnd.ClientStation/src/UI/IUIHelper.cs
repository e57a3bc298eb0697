/*
 * Gathers WinForms helpers that read instruments from drag-and-drop data, set up a validation
 * provider, launch a module from a menu item and set an amount label on a control.
 */
namespace Dalneza.FrontEnd.ClientStation.UI
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Dalneza.FrontEnd.ClientStation.Controls;
    using Dalneza.FrontEnd.ClientStation.Statistics;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    public interface IUIHelper
    {
        /// <summary>
        /// Reports through both the bool return and the out list, and takes type, option and
        /// strategy filters plus a maximum instrument count.
        /// </summary>
        bool GetInstrumentsFromDataObject(IDataObject data, InstrumentTypes types, InstrumentOptions options, int maxNoOfInstruments, ForexOptionStrategyTypes strategyTypes, out InstrumentDataList droppedInstruments);

        void InitializeValidationProvider(ValidationProvider validationProvider);
        /// <summary>
        /// Only the trailing three parameters are optional: stats and callerLocation default to
        /// null, and clientId to -1.
        /// </summary>
        void LaunchModule(
            ToolStripMenuItem menuItem,
            IList<InstrumentData> instruments,
            IList<ContractParameters> contractParametersList,
            AllocationKeyInfo allocationKey,
            string account,
            double amount,
            IStatisticsContext stats = null,
            ControlLocation callerLocation = null,
            int clientId = -1);

        void SetAmountLabel(Control control, InstrumentData instrument, string fallback, bool useFallbackAsDefault);
    }
}
