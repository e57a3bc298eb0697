using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// Defines event args posted for a ForexOption position cash settled attribute update 
	/// </summary>
	[Serializable]
	public class ForexOptionCashSettledChangeResponseEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of an <see cref="ForexOptionCashSettledChangeResponseEventArgs"/> object.
		/// </summary>
		/// <param name="account">The the account for which the position was opened.</param>
		/// <param name="positionId">The ID of the position for which the CashSettled attribute of the position has been updated.</param>
		/// <param name="rejectReason">The reject reason in case of server did not allow to update the position CashSettled attribute</param>
		public ForexOptionCashSettledChangeResponseEventArgs(int positionId, string account, RejectReason rejectReason)
		{
			// The constructor takes positionId first, then account, then rejectReason, which
			// differs from the order of its parameter notes. RejectReason carries the refusal when
			// the server did not allow the update.
			PositionId = positionId;
			Account = account;
			RejectReason = rejectReason;
		}

		/// <summary>
		/// The ID of the position for which the cash settled attribute was updated.
		/// </summary>
		public int PositionId { get; private set; }
		
		/// <summary>
		/// The account for which the position was opened.
		/// </summary>
		public string Account { get; private set; }

		/// <summary>
		/// In case the reject, gives the reject reason.
		/// </summary>
		public RejectReason RejectReason { get; private set; }
	}
}
