/*
 * Base event data describing one trade action: account, order id, instrument, buy or sell side,
 * amount, price and contract parameters, all fixed at construction.
 */
using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public class TradeActionCompletedEventArgs : EventArgs
    {

        /// <summary>
        /// Protected, so only derived classes can create instances; nothing is validated, so null
        /// or zero values are kept as given.
        /// </summary>
        protected TradeActionCompletedEventArgs(string account, int orderId, Instrument instrument, BuySellType buySell, double amount, double price, ContractParameters contractParameters)
        {
            Account = account;
            OrderId = orderId;
            Instrument = instrument;
            BuySell = buySell;
            Amount = amount;
            Price = price;
            ContractParameters = contractParameters;
        }

        public string Account { get; }
        public int OrderId { get; }
        public Instrument Instrument { get; }
        public BuySellType BuySell { get; }
        public double Amount { get; }
        public double Price { get; }
        public ContractParameters ContractParameters { get; }

    }
}
