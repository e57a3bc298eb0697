/*
 * Declares what a connection needs from each object attached to it: a settable integer handle, a
 * flag for whether message handling must run on a synchronized thread, a stored IAsyncResult, and
 * hooks for an incoming MitsMessage, for login completion and for disconnection.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Extends IDisposable, and IConnectionBase.SubObjectDisposed takes this type together with an
	/// ISynchronizeInvoke, so a sub-object's disposal can be reported to its connection.
	/// </summary>
	public interface IConnectionSubObject : IDisposable
	{
		/// <summary>
		/// Gets or sets a value indicating whether [ignore dispose].
		/// </summary>
		/// <value><c>true</c> if [ignore dispose]; otherwise, <c>false</c>.</value>
		bool IgnoreDispose { get; set; }
		
		/// <summary>
		/// Gets or sets the sub object handle.
		/// </summary>
		/// <value>The handle.</value>
		int SubObjectHandle { get; set; }

		/// <summary>
		/// Gets a value indicating whether [require thread sync for treat message].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [require thread sync for treat message]; otherwise, <c>false</c>.
		/// </value>
		bool RequireThreadSyncForTreatMessage { get; }

		/// <summary>
		/// Gets or sets the async result.
		/// </summary>
		/// <value>The async result.</value>
		IAsyncResult AsyncResult { get; set; }

		/// <summary>
		/// Treats the message.
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		bool TreatMessage(MitsMessage message);

		/// <summary>
		/// Treat log in completed message
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "LogIn")]
		void TreatLogInCompleted();

		/// <summary>
		/// Treat disconnection
		/// </summary>
		void TreatDisconnected();
	}
}
