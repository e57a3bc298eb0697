using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// The connection type that is used when connecting to the server.
	/// </summary>
	[Serializable]
	// ReSharper disable once InconsistentNaming
	public enum ConnectionType
	{
		/// <summary>
		/// No or legacy connection type.
		/// </summary>
		None = 0,

		/// <summary>
		/// Direct connection with TLS encryption.
		/// </summary>
		Tls = 3,

		/// <summary>
		/// Connecting with HTTPS via Mits2 Connect Server (WebSockets).
		/// </summary>
		Https = 4,
		Invalid = None,
		SSLTCPIP = Invalid,
		JsonRPC = Invalid,
		TLSTCPIP = Tls,
		Tcp = Tls,
		DirectRPC = Tls,
		HTTPS = Https,
		HttpsBidirectional = Https,
		HttpProxy = Https,
		PushServer = 1,
		AuthenticationService = 2,
	}
}
