using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components.Events
{
	/// <summary>
	/// Raised when the subscribe link of the advanced search is clicked; SearchSaved tells whether
	/// the search was saved first.
	/// </summary>
	public class SubscribeLinkClickedEventArgs : EventArgs
	{
		public bool SearchSaved { get; private set; }

		public SubscribeLinkClickedEventArgs(bool searchSaved)
		{
			SearchSaved = searchSaved;
		}
	}
}
