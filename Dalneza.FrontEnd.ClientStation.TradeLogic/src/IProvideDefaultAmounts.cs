/*
 * Declares a source of amount data and default amounts, each offered either for one instrument or
 * for a whole instrument type.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IProvideDefaultAmounts
    {
        AmountData GetAmountData(InstrumentData instrument);
        AmountData GetDefaultAmountData(InstrumentTypes instrumentType);
        double GetDefaultAmount(InstrumentData instrument);
        double GetDefaultAmount(InstrumentTypes instrumentType);
    }
}
