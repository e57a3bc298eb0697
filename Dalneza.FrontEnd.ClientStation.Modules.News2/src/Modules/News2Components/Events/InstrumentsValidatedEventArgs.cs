using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components.Events
{
	/// <summary>
	/// Raised after the instruments of the advanced search are validated; Result is true when all are valid.
	/// </summary>
	public class InstrumentsValidatedEventArgs : EventArgs
	{
		public bool Result { get; private set; }

		public InstrumentsValidatedEventArgs(bool result)
		{
			Result = result;
		}
	}
}
