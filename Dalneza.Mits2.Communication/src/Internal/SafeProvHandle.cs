/*
 * Owns a CryptoAPI provider context handle through base(true); disposing or finalizing the
 * SafeHandle releases the context with CryptReleaseContext.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace Dalneza.Mits2.Communication.Internal
{
	#region SafeProvHandle

	[DebuggerDisplay("{handle} Closed={IsClosed}")]
	internal sealed class SafeProvHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		#region SafeProvHandle Ctor

		/// <summary>
		/// Prevents a default instance of the <see cref="T:SafeProvHandle"/> class from being created.
		/// </summary>
		private SafeProvHandle()
			: base(true) { }

		#endregion SafeProvHandle Ctor

		/// <summary>
		/// When overridden in a derived class, executes the code required to free the handle.
		/// </summary>
		/// <returns>
		/// true if the handle is released successfully; otherwise, in the event of a catastrophic failure, false. In this case, it generates a ReleaseHandleFailed Managed Debugging Assistant.
		/// </returns>
		protected override bool ReleaseHandle()
		{
            // The second argument, the flags, is zero.
            return CryptoHelper.NativeMethods.CryptReleaseContext(handle, 0);
		}

		/// <summary>
		/// Each access builds a separate instance with a zero handle, which the base class reports
		/// through IsInvalid, so disposing it releases no native context while the handle stays
		/// zero.
		/// </summary>
		public static SafeProvHandle Zero
		{
			get { return new SafeProvHandle(); }
		}
	}
	#endregion SafeProvHandle
}
