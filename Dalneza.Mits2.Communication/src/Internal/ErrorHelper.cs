/*
 * Formats error messages with the current culture so that a bad format string or argument list
 * does not raise a formatting exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dalneza.Mits2.Communication.Internal
{
	/// <summary>
	/// Provides miscellaneous error reporting functions.
	/// </summary>
	internal static class ErrorHelper
	{
		/// <summary>
        /// Formatting the given error message.
		/// </summary>
        /// <param name="format">Format string, can be empty or null.</param>
        /// <param name="args">The args.</param>
        /// <returns></returns>
		public static string Format(string format, params object[] args)
		{
			format = format ?? "";
            var message = "<Error>";
			try
			{
                message = String.Format(CultureInfo.CurrentCulture, format, args);
			}
			catch (Exception e)
			{
				// Critical exceptions, as ExceptionHelper judges them, still propagate; any other
				// failure, such as "{0}" with no arguments, returns the raw format text instead.
				if (ExceptionHelper.IsCriticalException(e)) throw;
                message = format;
			}

            return message;
		}
	}
}
