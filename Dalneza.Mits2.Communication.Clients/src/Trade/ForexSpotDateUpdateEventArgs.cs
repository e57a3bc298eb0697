using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// Defines event args posted for a spot date update event.
	/// </summary>
	[Serializable]
    public class ForexSpotDateUpdateEventArgs : EventArgs
    {
		/// <summary>
		/// Initializes a new instance of an <see cref="ForexSpotDateUpdateEventArgs"/> object.
		/// </summary>
		/// <param name="instrument">The instrument for which the spot date applies.</param>
		/// <param name="spotDate">The updated spot date.</param>
		public ForexSpotDateUpdateEventArgs(Instrument instrument, DateTime spotDate)
        {
            // The constructor takes instrument first and spotDate second. The assignments run in
            // the opposite order, which has no effect.
            SpotDate = spotDate;
            Instrument = instrument;
        }

		/// <summary>
		/// The updated spot date.
		/// </summary>
		public DateTime SpotDate { get; private set; }

		/// <summary>
		/// The instrument for which the spot date applies.
		/// </summary>
		public Instrument Instrument { get; private set; }
	}
}
