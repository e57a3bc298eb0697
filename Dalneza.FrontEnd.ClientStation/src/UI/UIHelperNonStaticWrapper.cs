/*
 * Exposes the static UIHelper methods through the IUIHelper interface, so code holding an
 * IUIHelper reaches the static helper. Each method forwards its arguments unchanged and returns
 * what the helper returns; LaunchModule is the one exception and adds two fixed arguments.
 */
namespace Dalneza.FrontEnd.ClientStation.UI
{
    public class UIHelperNonStaticWrapper : IUIHelper
    {

        public bool GetInstrumentsFromDataObject(System.Windows.Forms.IDataObject data, Dalneza.Mits2.Communication.InstrumentTypes types, Dalneza.Mits2.Communication.Clients.InstrumentOptions options, int maxNoOfInstruments, Dalneza.Mits2.Communication.ForexOptionStrategyTypes strategyTypes, out Dalneza.Mits2.Communication.Clients.InstrumentDataList droppedInstruments)
        {

            // Both the helper's return value and its droppedInstruments out value are passed
            // straight back to the caller.
            return UIHelper.GetInstrumentsFromDataObject(data, types, options, maxNoOfInstruments, strategyTypes, out droppedInstruments);
        }


        public void InitializeValidationProvider(Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider validationProvider)
        {
            UIHelper.InitializeValidationProvider(validationProvider);
        }


        public void SetAmountLabel(System.Windows.Forms.Control control, Dalneza.Mits2.Communication.Clients.InstrumentData instrument, string fallback, bool useFallbackAsDefault)
        {
            UIHelper.SetAmountLabel(control, instrument, fallback, useFallbackAsDefault);
        }


        /// <summary>
        /// The interface does not expose the static method's amount input format or the double that
        /// follows it. They are filled with AmountInputFormat.Unknown and double.NaN before
        /// clientId, and stats and callerLocation default to null when the caller leaves them out.
        /// </summary>
        public void LaunchModule(System.Windows.Forms.ToolStripMenuItem menuItem, System.Collections.Generic.IList<Dalneza.Mits2.Communication.Clients.InstrumentData> instruments, System.Collections.Generic.IList<Dalneza.Mits2.Communication.Clients.ContractParameters> contractParametersList, Dalneza.Mits2.Communication.Clients.AllocationKeyInfo allocationKey, string account, double amount, Dalneza.FrontEnd.ClientStation.Statistics.IStatisticsContext stats = null, ControlLocation callerLocation = null, int clientId = -1)
        {
            UIHelper.LaunchModule(menuItem, instruments, contractParametersList, allocationKey, account, amount, stats, callerLocation, Dalneza.Mits2.Communication.Clients.AmountInputFormat.Unknown, double.NaN, clientId);
        }
    }
}
