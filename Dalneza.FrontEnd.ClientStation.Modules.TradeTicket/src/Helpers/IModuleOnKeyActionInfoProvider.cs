/*
 * Exposes the trade ticket state that key actions read and change. This covers whether trading and
 * the trade buttons are enabled, the selected account, the instrument, the amount field and direct
 * trading. Several setters return a bool, so callers can tell whether the change took effect.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    public interface IModuleOnKeyActionInfoProvider
    {
        bool AreTradeButtonsEnabled();
        void SwapTradingKeyboardArming();
        bool SetSelectedAccountId(string account);
        string GetSelectedAccountId();
        IList<string> GetAccountIds();
        IDictionary<string, InstrumentTypes> GetAccountLegalInstrumentTypes();
        void SelectInstrument(InstrumentData instrument, bool resetProperties);
        void ModuleShowWarning(string message);
        void FocusAmountField();
        bool IsValidInstrument();
        double GetAmountValue();
        AmountInputFormat GetAmountValueFormat();
        /// <summary>
        /// There are two amount setters: one takes a formatted amount and the other a raw amount,
        /// and both return success as a bool.
        /// </summary>
        bool TrySetFormattedAmount(double amount);
        bool TrySetRawAmount(double amount);
        AmountData GetAmountData();
        InstrumentData GetInstrument();
        double GetMaxAmount();
        bool GetPriceAskVisible();
        bool IsDirectTradeAvailable();
        bool DirectTradeProcessLink();
        bool DirectTradeProcessTrade(BuySellType buySellType);
        bool GetIsTradingEnabled();
        /// <summary>
        /// onlyValidIfExists narrows the lookup made from persisted instrument data.
        /// </summary>
        InstrumentData GetInstrumentFromPersistData(InstrumentPersistData ipd, bool onlyValidIfExists);
        void EnsureTradingEnabled();
        bool IsInstrumentTradableAgainstSelectedAccount();
        void DisplayLastInstrumentError();
        bool IsEditingOrder();
    }
}
