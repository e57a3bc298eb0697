using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Tells the exceptions that must not be caught and handled from the others.
	/// </summary>
	public static class ExceptionHelper
	{
		/// <summary>
		/// Returns <see langword="true"/> for an exception after which the process cannot go on
		/// (out of memory, stack overflow, thread abort, access violation).
		/// </summary>
		public static bool IsFatalException(Exception ex)
		{
			return ex is OutOfMemoryException || ex is StackOverflowException
				|| ex is ThreadAbortException || ex is AccessViolationException;
		}

		/// <summary>
		/// Returns <see langword="true"/> for a fatal exception or one that shows the runtime
		/// itself is broken; such exceptions are let through and terminate the application.
		/// </summary>
		public static bool IsCriticalException(Exception ex)
		{
			return IsFatalException(ex) || ex is AppDomainUnloadedException || ex is BadImageFormatException
				|| ex is InvalidProgramException || ex is SEHException;
		}
	}
}
