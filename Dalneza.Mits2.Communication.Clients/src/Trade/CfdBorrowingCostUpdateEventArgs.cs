using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// Defines event args posted for a borrowing cost update event.
	/// </summary>
	[Serializable]
    public class CfdBorrowingCostUpdateEventArgs : EventArgs
    {
		/// <summary>
		/// Initializes a new instance of an <see cref="CfdBorrowingCostUpdateEventArgs"/> object.
		/// </summary>
		/// <param name="instrument">The financed instrument for which the borrowing cost applies.</param>
		/// <param name="oneDayBorrowingCost">The one day long borrowing cost.</param>
		public CfdBorrowingCostUpdateEventArgs(Instrument instrument, double oneDayBorrowingCost)
        {
            // The event carries no account or currency, only the instrument and its one-day cost,
            // stored as given.
            Instrument = instrument;
            OneDayBorrowingCost = oneDayBorrowingCost;
        }

		/// <summary>
		/// The financed instrument for which the borrowing cost applies.
		/// </summary>
		public Instrument Instrument { get; }

		/// <summary>
		/// The one day long borrowing cost.
		/// </summary>
		public double OneDayBorrowingCost { get; }
	}
}
