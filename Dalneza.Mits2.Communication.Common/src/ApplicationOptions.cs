using System;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Specifies the internal special options to used by and/or enabled in clients.
	/// </summary>
	[Serializable]
	[Flags]
	public enum ApplicationOptions
	{
		/// <summary>
		/// No special options.
		/// </summary>
		None = 0,

		/// <summary>
		/// The application supports strict FIFO priority processing.
		/// </summary>
		Fifo = 1,
		/// <summary>
		/// The platform services uses its PlatformOrderId values, when generating new orders.
		/// </summary>
		PlatformIsMaster = 2,
		/// <summary>
		/// The authentication service is enabled for the 
		/// client. This enables use of tokens, MFA and more.
		/// </summary>
		AuthenticationServiceEnabled = 4,
	}
}
