/*
 * Owns a CryptoAPI key handle through base(true), so that disposing or finalizing the SafeHandle
 * frees the key with CryptDestroyKey.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace Dalneza.Mits2.Communication.Internal
{
	#region SafeKeyHandle

	[DebuggerDisplay("{handle} Closed={IsClosed}")]
	internal sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		#region SafeKeyHandle Ctor

		/// <summary>
		/// Prevents a default instance of the <see cref="T:SafeKeyHandle"/> class from being created.
		/// </summary>
		private SafeKeyHandle()
			: base(true) { }

		#endregion SafeKeyHandle Ctor

		/// <summary>
		/// When overridden in a derived class, executes the code required to free the handle.
		/// </summary>
		/// <returns>
		/// true if the handle is released successfully; otherwise, in the event of a catastrophic failure, false. In this case, it generates a ReleaseHandleFailed Managed Debugging Assistant.
		/// </returns>
		protected override bool ReleaseHandle()
		{
			return CryptoHelper.NativeMethods.CryptDestroyKey(handle);
		}

		/// <summary>
		/// Returns a new object on every read, holding a zero handle that the base class counts as
		/// invalid, so disposing it makes no native call while the handle stays zero.
		/// </summary>
		public static SafeKeyHandle Zero
		{
			get { return new SafeKeyHandle(); }
		}
	}
	#endregion SafeKeyHandle
}
