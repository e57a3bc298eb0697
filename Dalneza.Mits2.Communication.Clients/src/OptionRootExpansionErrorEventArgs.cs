using System;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Names the option root whose series could not be loaded.
	/// </summary>
	[Serializable]
	public class OptionRootExpansionErrorEventArgs : EventArgs
	{
		public OptionRootExpansionErrorEventArgs(int optionRootId)
		{
			OptionRootId = optionRootId;
		}

		public int OptionRootId { get; private set; }
	}
}
