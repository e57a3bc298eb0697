/*
 * Carries a query's name, criteria and filter text, which is null when filtering is off, to
 * QueryUpdated handlers. Its values are fixed at construction.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
	internal class QueryEventArgs : EventArgs
	{
		internal News2Query Query { get; private set; }
		internal string QueryName { get; private set; }
		internal string FilterText { get; private set; }

		internal QueryEventArgs(string name, News2Query query, string filterText)
		{
			QueryName = name;
			Query = query;
			FilterText = filterText;
		}
	}
}
