/*
 * Turns a buy/sell side into long, short or square text for a position row. Assign and Exercise
 * trades get special text. For contract options positions this is the past-tense trade type alone;
 * otherwise the side text is joined to the trade type name. A closed PositionModelItemBase shows
 * square whatever its side.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class LongShortFormatter : PositionPropertyFormatter<BuySellType>
    {
        protected override object FormatValue(BuySellType buySell, IPositionModelItem modelItem)
        {
            // A null row is treated as a new order, so it gets plain side text.
            var tradeType = modelItem != null ? modelItem.TradeType : TradeType.NewOrder;

            if (tradeType == TradeType.Assign || tradeType == TradeType.Exercise)
            {
                return FormatExercise(tradeType, buySell, modelItem);
            }

            return FormatBuySell(buySell, modelItem);
        }

        private string FormatBuySell(BuySellType buySell, IPositionModelItem modelItem)
        {
            // Sides other than Buy, Sell and None leave the text empty.
            var text = "";

            switch (buySell)
            {
                case BuySellType.Buy:
                    text = Strings.Long;
                    break;

                case BuySellType.Sell:
                    text = Strings.Short;
                    break;

                case BuySellType.None:
                    text = Strings.Square;
                    break;
            }

            if (modelItem != null)
            {
                // Closing overrides the side; e.g. a closed Buy position shows square rather than
                // long.
                if (modelItem is PositionModelItemBase && modelItem.Status == PositionStatus.Closed)
                {
                    text = Strings.Square;
                }
            }

            return text;
        }

        private string FormatExercise(TradeType tradeType, BuySellType buySell, IPositionModelItem modelItem)
        {
            if (modelItem.IsContractOptionsPosition)
            {
                return StringHelper.GetStringPastTense(tradeType);
            }

            return $"{FormatBuySell(buySell, modelItem)} - {StringHelper.GetString(tradeType)}";
        }
    }
}
