/*
 * Read-only view over the given disclaimer list; it wraps without copying, so changes to that list
 * show through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalneza.FrontEnd.ClientStation
{
	public sealed class PreTradeDisclaimerList  : ReadOnlyCollection<IPreTradeDisclaimer>
	{
		public PreTradeDisclaimerList(IList<IPreTradeDisclaimer> collection)
			: base(collection)
		{
		}
	}
}
