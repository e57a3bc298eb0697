using System.Collections.Generic;
using News.Common;

namespace News.Feed.Common
{
	/// <summary>
	/// What the client knows of its news server connection: address and port, how it logs in
	/// (credentials or the trading session's token) and the session ids. AMConnectionSettings are
	/// made from it at each connect, so a changed session cookie is used on the next reconnect.
	/// </summary>
	public class AMConnectionInfo
	{
		public string ServerAddress { get; set; }
		public string Port { get; set; }
		public SessionTokenAuthType AuthenticationType { get; set; }
		public List<AMCredential> Credentials { get; set; }
		public string UserId { get; set; }
		public string SessionCookie { get; set; }
	}
}
