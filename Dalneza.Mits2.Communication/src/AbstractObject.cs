namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Root object of the MITS 2 communication framework.
	/// </summary>
	///
	/// <remarks>
	/// This class provides an API helper mechanism, ensuring that other
	/// classes within the communication framework interface with each other
	/// through known interfaces only.  For example, classes that derive from
	/// AbstractObject cannot see private methods and members of those derive
	/// from DisposableObject.
	/// </remarks>
	///
	/// <seealso cref="IDisposableObject"/>
	/// <seealso cref="DisposableObject"/>
	public abstract class AbstractObject : DisposableObject
	{
		/// <summary>
		/// Logger instance.
		/// </summary>
		protected virtual ILog Log { get { return Logger.Log; } }

		/// <summary>
		/// Returns <see langword="true"/> if the specified exception is a
		/// critical exception and the application should be forced to
		/// terminate.
		/// </summary>
		protected static bool IsCriticalException(System.Exception ex)
		{
			// Critical exceptions are those the caller must let propagate and terminate on; the
			// classification itself lives in ExceptionHelper.
			return ExceptionHelper.IsCriticalException(ex);
		}

		/// <summary>
		/// Returns <see langword="true"/> if the specified exception is a
		/// fatal exception.
		/// </summary>
		protected static bool IsFatalException(System.Exception ex)
		{
			// Fatal exceptions are rethrown by the event-raising helpers instead of being routed
			// to the connection's client exception handler.
			return ExceptionHelper.IsFatalException(ex);
		}
	}
}
