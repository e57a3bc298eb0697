using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// Defines event args posted for an interest rate update event.
	/// </summary>
	[Serializable]
    public class CfdInterestRateUpdateEventArgs : EventArgs
    {
		/// <summary>
		/// Initializes a new instance of an <see cref="CfdInterestRateUpdateEventArgs"/> object.
		/// </summary>
		/// <param name="currency">The currency for which interest rates apply.</param>
		/// <param name="account">The account the interest rates refer to.</param>
		/// <param name="oneDayBuyInterestRate">One day long buy interest rate.</param>
		/// <param name="oneDaySellInterestRate">One day long sell interest rate.</param>
		/// <param name="decimals">The number of decimals to round the interest rates to.</param>
		/// <param name="oneDayBuyHardToFinanceRate">One day buy hard to finance rate.</param>
		public CfdInterestRateUpdateEventArgs(string currency, string account, double oneDayBuyInterestRate, double oneDaySellInterestRate, int decimals, double oneDayBuyHardToFinanceRate)
        {
            // The rates are stored as given. Decimals is only carried along, and nothing here
            // rounds with it. For example, with Decimals 4 the value 0.012345 rounds to 0.0123.
            Currency = currency;
            Account = account;
            // The buy and sell rates are adjacent doubles, and the hard-to-finance rate comes
            // last, after decimals, rather than next to the buy rate. A swap compiles unnoticed.
            OneDayBuyInterestRate = oneDayBuyInterestRate;
            OneDaySellInterestRate = oneDaySellInterestRate;
            Decimals = decimals;
	        OneDayBuyHardToFinanceRate = oneDayBuyHardToFinanceRate;
		}

		/// <summary>
		/// The currency for which interest rates apply.
		/// </summary>
		public string Currency { get; }

		/// <summary>
		/// The account the interest rates refer to.
		/// </summary>
		public string Account { get; }

		/// <summary>
		/// One day long buy interest rate.
		/// </summary>
		public double OneDayBuyInterestRate { get; }

		/// <summary>
		/// One day long sell interest rate.
		/// </summary>
		public double OneDaySellInterestRate { get; }

		/// <summary>
		/// The number of decimals to round the interest rates to.
		/// </summary>
		public int Decimals { get; }

		/// <summary>
		/// One day buy hard to finance rate.
		/// </summary>
		public double OneDayBuyHardToFinanceRate { get; }
	}
}
