/*
 * A TickSizeScheme list built on ListBase. Its AsReadOnly returns the list itself when it is
 * already read-only, and otherwise a new read-only list made from it.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	/// <summary>
	/// Organize a collection of Tick Size Schemes.
	/// </summary>
	internal class TickSizeSchemeList : ListBase<TickSizeScheme>
	{
		public TickSizeSchemeList()
		{
		}

		public TickSizeSchemeList(IEnumerable<TickSizeScheme> source)
			: base(source)
		{
		}

		public TickSizeSchemeList(int capacity)
			: base(capacity)
		{
		}

		/// <inheritdoc/>
		public new TickSizeSchemeList AsReadOnly()
		{
			if (IsReadOnly)
				return this;
			// MakeReadOnly is applied to the new list, not to this one, so this list stays
			// writable.
			TickSizeSchemeList newList = new TickSizeSchemeList(this);
			newList.MakeReadOnly();
			return newList;
		}
	}
}
