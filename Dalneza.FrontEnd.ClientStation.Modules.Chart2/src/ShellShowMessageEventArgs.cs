using System;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// A message for the shell to show with an icon; Delay is how many milliseconds to wait before
	/// showing it (0 shows it at once).
	/// </summary>
	public class ShellShowMessageEventArgs : EventArgs
	{
		public ShellShowMessageEventArgs(string message, int iconId, int delay)
		{
			Message = message;
			IconId = iconId;
			Delay = delay;
		}

		public string Message { get; private set; }

		public int IconId { get; private set; }

		public int Delay { get; private set; }
	}
}
