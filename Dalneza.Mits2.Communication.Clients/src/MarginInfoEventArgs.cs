/*
 * Event arguments that carry a client id and an account id, set once in the constructor and
 * exposed only through getters.
 */
namespace Dalneza.Mits2.Communication.Clients
{
	public class MarginInfoEventArgs : System.EventArgs
	{
		private readonly int _clientId;
		private readonly string _accountId;

		public MarginInfoEventArgs(int clientId, string accountId)
		{
			_clientId = clientId;
			_accountId = accountId;
		}

		public int ClientId
		{
			get { return _clientId; }
		}

		public string AccountId
		{
			get { return _accountId; }
		}
	}
}
