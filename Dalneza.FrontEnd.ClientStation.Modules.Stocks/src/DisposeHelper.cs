using System;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	internal static class DisposeHelper
	{
		/// <summary>
		/// Disposes the object the field holds, if any, and clears the field.
		/// </summary>
		public static void Dispose<T>(ref T disposable) where T : class, IDisposable
		{
			if (disposable != null)
			{
				disposable.Dispose();
				disposable = null;
			}
		}
	}
}
