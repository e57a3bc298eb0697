using System;
using DravaRia.Common;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
	/// <summary>
	/// Writes what the chart library logs to the client's log.
	/// </summary>
	internal class ChartLogger : ILogger
	{
		public void Debug(string message)
		{
			ClientStation.Log.Debug(message);
		}

		public void Error(string message, Exception exception)
		{
			ClientStation.Log.Error(message, exception);
		}
	}
}
