/*
 * Immutable event data for a cache update: a client id, an Account, an int error code and an
 * already-cached flag, all set once in the constructor and exposed read-only.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
public class CacheUpdatedEventArgs : EventArgs
{
		private readonly int _clientId;
		private readonly Account _account;
		private readonly int _errorCode;
		private readonly bool _dataAlreadyCached;

		/// <summary>
		/// Callers that omit the last argument get DataAlreadyCached false.
		/// </summary>
		public CacheUpdatedEventArgs(int clientId, Account account, int errorCode, bool dataAlreadyCached = false)
		{
			_clientId = clientId;
			_account = account;
			_errorCode = errorCode;
			_dataAlreadyCached = dataAlreadyCached;
		}

		public int ClientId { get { return _clientId; } }

		public Account Account { get { return _account; } }

		public int ErrorCode { get { return _errorCode; } }

		public bool DataAlreadyCached { get { return _dataAlreadyCached; } }
}
}
