/*
 * A typed ListBase list of InstrumentGroup with a read-only copy method and a static search that
 * picks one group by its type, subtype, sector, exchange and view state.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.Mits2.Communication.Clients
{
	public sealed class InstrumentGroupList : ListBase<InstrumentGroup>
	{
		public InstrumentGroupList()
		{

		}


		public InstrumentGroupList(int capacity) 
			: base(capacity)
		{

		}


		public InstrumentGroupList(IEnumerable<InstrumentGroup> source) 
			: base(source)
		{

		}

		public InstrumentGroupList AsReadOnly()
		{
			// Returns itself when already read-only; otherwise the copy alone is made read-only.
			if (IsReadOnly) return this;
			var result = new InstrumentGroupList(this);
			result.MakeReadOnly();
			return result;
		}

        /// <summary>
        /// Returns the first match in enumeration order, or null when nothing matches or the
        /// sequence is empty; a null sequence makes the foreach throw.
        /// </summary>
        public static InstrumentGroup GetInstrumentGroup(IEnumerable<InstrumentGroup> instrumentGroups, InstrumentTypes type,
            InstrumentSubTypes subType, int sectorId, int exchangeId, InstrumentGroupViewState viewState)
		{
			foreach (var grp in instrumentGroups)
			{
				// InstrumentTypes.Unknown acts as a wildcard for the type only, so every group
				// passes this test; the other four fields must still match exactly.
				if (type == InstrumentTypes.Unknown || type == grp.InstrumentTypes)
				{
					if (subType == grp.SubType && viewState == grp.ViewState && sectorId == grp.SectorId && exchangeId == grp.ExchangeId)
					{
						return grp;
					}
				}
			}

			return null;
		}
	}
}
