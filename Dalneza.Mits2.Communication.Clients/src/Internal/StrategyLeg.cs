using System;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// Represents an individual leg of a strategy
    /// </summary>
    public sealed class StrategyLeg : IStrategyLeg, IComparable
    {
        /// <summary>Construct StrategyLeg object</summary>
        /// <param name="number">A number from 0 to 31, representing a strategy leg. Leg number can not be greater than 31.</param>
        /// <param name="uic">A number representing the instrument's universal identification code</param>
        /// <param name="type">A value indicating the instrument type.</param>
        /// <param name="quantity">A number representing the amount to be traded</param>
        /// <param name="buySell">A value, representing the buy or sell direction of the strategy.(0, 1, 2)</param>
        /// <param name="openCloseType">A value representing an order's effect on a position. (0,1,2)</param>
        public StrategyLeg(int number, int uic, InstrumentTypes type, int quantity, string buySell, OpenCloseType openCloseType)
            : this(number, uic, String.Empty, type, quantity, openCloseType)
        {
            // The match is case-insensitive, so "b" and "s" are accepted. Any other text gives
            // Undefined, and a null buySell throws on ToUpperInvariant.
            string bs = buySell.ToUpperInvariant();
            if (bs == "B")
                this.BuySellType = BuySellType.Buy;
            else if (bs == "S")
                this.BuySellType = BuySellType.Sell;
            else
                this.BuySellType = BuySellType.Undefined;
        }

        /// <summary>Construct StrategyLeg object</summary>
        /// <param name="number">A number from 0 to 31, representing a strategy leg. Leg number can not be greater than 31.</param>
        /// <param name="uic">A number representing the instrument's universal identification code</param>
        /// <param name="type">A value indicating the instrument type.</param>
        /// <param name="quantity">A number representing the amount to be traded</param>
        /// <param name="buySell">A value, representing the buy or sell direction of the strategy.(0, 1, 2)</param>
        /// <param name="openCloseType">A value representing an order's effect on a position. (0,1,2)</param>
        /// <param name="orderId">An integer representing the broker's ID of the order.</param>
        public StrategyLeg(int number, int uic, string symbol, InstrumentTypes type, int quantity, BuySellType buySell, OpenCloseType openCloseType , int orderId)
            : this(number, uic, symbol, type, quantity, openCloseType)
        {
            this.BuySellType = buySell;
            this.OrderId = orderId;
        }

        /// <summary>
        /// Legs built by the string-based constructor keep an empty Symbol and an OrderId of 0.
        /// </summary>
        private StrategyLeg(int number, int uic, string symbol, InstrumentTypes type, int quantity, OpenCloseType openCloseType)
        {
            Number = number;
            Uic = uic;
            Symbol = symbol;
            InstrumentType = type;
            Quantity = quantity;
            OpenCloseType = openCloseType;
        }

        /// <summary>
        /// Gets an integer representing the broker's ID of the order.
        /// </summary>
        public int OrderId { get; private set; }

        /// <summary>
        /// A number from 0 to 31, representing a strategy leg. Leg number can not be greater than 31.
        /// </summary>
        public int Number { get; private set; }

        /// <summary>
        /// Gets a number representing the instrument's universal identification code
        /// </summary>
        public int Uic { get; private set; }

        /// <summary>
        /// Gets the symbol of the instrument if known.
        /// </summary>
        public string Symbol { get; private set; }

        /// <summary>
        /// Gets a value indicating the instrument type.
        /// </summary>
        public InstrumentTypes InstrumentType { get; private set; }

        /// <summary>
        /// Gets a number representing the amount to be traded
        /// </summary>
        public int Quantity { get; private set; }

        /// <summary>
        /// Gets a value, representing the buy or sell direction of the strategy.
        /// </summary>
        public BuySellType BuySellType { get; private set; }

        /// <summary>
        /// Gets a value representing an order's effect on a position.
        /// </summary>
        public OpenCloseType OpenCloseType { get; private set; }

        /// <summary>
        /// Takes a <see cref="BuySellType"/> value representing whether the strategy
        /// is to be bought or sold and calculates the BuySell value that needs to be
        /// used for that specific leg.
        /// </summary>
        public BuySellType GetResultingBuySellType(BuySellType strategyBuySellType)
        {
            // A Buy or Undefined strategy direction keeps the leg's own side. A Sell strategy
            // flips each leg, so a Buy leg becomes Sell.
            if (strategyBuySellType == BuySellType.Undefined || strategyBuySellType == BuySellType.Buy)
                return this.BuySellType;
            return TradeHelper.OppositeBuySell(this.BuySellType);
        }

        public int CompareTo(object obj)
        {
            StrategyLeg strategyLeg = obj as StrategyLeg;
            // Anything that is not a StrategyLeg, including null, sorts before this leg.
            if (strategyLeg == null)
                return -1;
            // Subtraction orders legs by Number. For example, leg 3 against leg 5 gives -2. With
            // numbers limited to 0..31 this cannot overflow.
            return (this.Number - strategyLeg.Number);
        }
    }
}
