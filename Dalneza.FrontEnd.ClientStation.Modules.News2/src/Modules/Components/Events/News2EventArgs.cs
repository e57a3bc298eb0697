using System;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components.Events
{
	/// <summary>
	/// Names the headline a grid event is about (the selected one, or the one to open).
	/// </summary>
	public class News2EventArgs : EventArgs
	{
		public News2HeadlineModelItem NewsHeadline { get; private set; }

		public News2EventArgs(News2HeadlineModelItem newsHeadline)
		{
			NewsHeadline = newsHeadline;
		}
	}
}
