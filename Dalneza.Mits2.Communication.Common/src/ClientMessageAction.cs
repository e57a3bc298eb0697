using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Enumerated type for let the client.
	/// </summary>
	[Serializable]
	public enum ClientMessageAction
	{
		/// <summary>
		/// No action.
		/// </summary>
		None = 0,

		/// <summary>
		/// Confirm that the message has been seen.
		/// </summary>
		[ComAliasName("ClmClientSeen")]
		Seen = 1,

		/// <summary>
		/// Confirms that the message has been accepted.
		/// </summary>
		[ComAliasName("ClmClientAccepted")]
		Accepted = 2,

		/// <summary>
		/// Confirms that the message has been rejected.
		/// </summary>
		[ComAliasName("ClmClientRejected")]
		Rejected = 3,
		View = Seen,
		Acknowledgement = Accepted,
		TimeoutOccurred = 4,
	}
}
