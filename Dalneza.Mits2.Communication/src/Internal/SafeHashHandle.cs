/*
 * Wraps a CryptoAPI hash handle, owned through base(true), so that disposing or finalizing the
 * SafeHandle destroys the hash with CryptDestroyHash.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace Dalneza.Mits2.Communication.Internal
{
	#region SafeHashHandle

	[DebuggerDisplay("{handle} Closed={IsClosed}")]
	internal sealed class SafeHashHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		#region SafeHashHandle Ctor

		/// <summary>
		/// Prevents a default instance of the <see cref="T:SafeHashHandle"/> class from being created.
		/// </summary>
		private SafeHashHandle()
			: base(true) { }

		#endregion SafeHashHandle Ctor

		/// <summary>
		/// When overridden in a derived class, executes the code required to free the handle.
		/// </summary>
		/// <returns>
		/// true if the handle is released successfully; otherwise, in the event of a catastrophic failure, false. In this case, it generates a ReleaseHandleFailed Managed Debugging Assistant.
		/// </returns>
		protected override bool ReleaseHandle()
		{
			return CryptoHelper.NativeMethods.CryptDestroyHash(handle);
		}

		/// <summary>
		/// Each read allocates a fresh instance whose handle is zero, which
		/// SafeHandleZeroOrMinusOneIsInvalid treats as invalid; while the handle stays zero,
		/// releasing the object calls no native function.
		/// </summary>
		public static SafeHashHandle Zero
		{
            get { return new SafeHashHandle(); }
		}
	}
	#endregion SafeHashHandle
}
