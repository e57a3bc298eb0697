/*
 * Implements IProvideDefaultAmounts by passing every call straight through to
 * ClientStation.Shell.Instruments. It holds no state of its own and does not validate or transform
 * the input or the result.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class ProvideDefaultAmounts : IProvideDefaultAmounts
    {
        #region IProvideDefaultAmounts Members

        /// <summary>
        /// Uses the shell's amount settings for this particular instrument.
        /// </summary>
        public AmountData GetAmountData(InstrumentData instrument)
        {
            return ClientStation.Shell.Instruments.GetAmountData(instrument);
        }

        /// <summary>
        /// Uses the default settings for a whole instrument type when no specific instrument is
        /// available.
        /// </summary>
        public AmountData GetDefaultAmountData(InstrumentTypes instrumentType)
        {
            return ClientStation.Shell.Instruments.GetDefaultAmountData(instrumentType);
        }

        public double GetDefaultAmount(InstrumentData instrument)
        {
            return ClientStation.Shell.Instruments.GetDefaultAmount(instrument);
        }

        public double GetDefaultAmount(InstrumentTypes instrumentType)
        {
            return ClientStation.Shell.Instruments.GetDefaultAmount(instrumentType);
        }

        #endregion
    }
}
