/*
 * Looks up culture-specific instrument text: a description by uic and trading units by key.
 */
using System.Globalization;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    public interface ISharedInstrumentInfo
    {
        string GetDescription(int uic, CultureInfo cultureInfo);
        string GetTradingUnits(string key, CultureInfo cultureInfo);
    }
}
