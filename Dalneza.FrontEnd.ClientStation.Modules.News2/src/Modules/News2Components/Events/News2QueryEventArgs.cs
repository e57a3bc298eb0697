using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components.Events
{
	/// <summary>
	/// Carries the query a related-news link of a story stands for.
	/// </summary>
	public class News2QueryEventArgs : EventArgs
	{
		public News2Query Query { get; private set; }

		public News2QueryEventArgs(News2Query query)
		{
			Query = query;
		}
	}
}
