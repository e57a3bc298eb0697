/*
 * Holds the outcome of a balance request for one calculation entity, as either a balance
 * dictionary or an error code, depending on which constructor is used.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication
{
	public class BalanceRequestEventArgs : EventArgs
	{
		public string CalculationEntityId { get; private set; }
		public BalanceRequestErrorCode ErrorCode { get; private set; }
		public Dictionary<string, double> BalanceData { get; private set; }

		/// <summary>
		/// ErrorCode keeps its default, OK, when balance data is given.
		/// </summary>
		public BalanceRequestEventArgs(string calculationEntityId, Dictionary<string, double> balanceData)
		{
			CalculationEntityId = calculationEntityId;
			BalanceData = balanceData;
		}

		/// <summary>
		/// BalanceData stays null when only an error code is given.
		/// </summary>
		public BalanceRequestEventArgs(string calculationEntityId, BalanceRequestErrorCode errorCode)
		{
			CalculationEntityId = calculationEntityId;
			ErrorCode = errorCode;
		}
	}
}
