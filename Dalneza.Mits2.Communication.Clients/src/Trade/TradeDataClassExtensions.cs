using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Контейнер методов расширения для <see cref="TradeData" />.
    /// </summary>
    internal static class TradeDataClassExtensions
    {
        /// <summary>
        /// Выполняет создание параметров контракта для тестового сравнения подписки на инструмент.
        /// </summary>
        public static ContractParameters ContractParameters(this TradeData tradeData)
        {
            // Forwards are keyed only by value date; every other contract field is ignored for
            // them.
            if (tradeData.InstrumentType == InstrumentTypes.Forward)
                return new ContractParameters(new ForwardDate(tradeData.ValueDate));
            else if (ForexTrade.IsForexOption(tradeData.InstrumentType))
            {
                // Currency options carry no strategy here; the strategy is always None.
                return new ContractParameters(tradeData.PutCall, tradeData.ExpiryDate, tradeData.Strike,
                        tradeData.ExpirationCut, tradeData.LowerBarrier, tradeData.UpperBarrier, tradeData.ContractId, ForexOptionStrategyTypes.None);
            }

            // Null for any type that is neither a forward nor a currency option, such as mutual
            // funds, so callers must accept a missing contract.
            return null;
        }
    }
}
