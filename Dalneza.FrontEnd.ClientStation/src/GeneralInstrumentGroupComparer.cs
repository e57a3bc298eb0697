/*
 * Orders the elements of a dynamic store tree. Branches come before single elements, and
 * instrument group branches come before other branches. Single elements are grouped by the text of
 * their series' continuous instrument, with the continuous instrument ahead of its futures and the
 * futures ordered by expiry. Group branches are ranked first by whether they carry a sector or
 * exchange id, where int.MinValue means none. They are then ranked by a sector table and, for
 * groups with neither id, by a type and subtype table. Any comparison that reaches no decision
 * falls back to a case-insensitive invariant text compare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.FrontEnd.ClientStation
{
	public class GeneralInstrumentGroupComparer : IComparer<DynamicStoreTreeElement>
	{
		/// <summary>
		/// Key that pairs an instrument type with an optional subtype. As a struct it compares by
		/// field values, so dictionary lookups match on Type and SubType together, and a key whose
		/// SubType is null is a separate entry from any key that has a subtype.
		/// </summary>
		private struct InstrumentExtendedType
		{
			public InstrumentTypes Type;
			public InstrumentSubTypes? SubType;
		}

		/// <summary>
		/// Groups of these types with neither sector nor exchange sort after groups that have
		/// either one. An entry with no SubType matches every subtype of its type.
		/// </summary>
		private static readonly List<InstrumentExtendedType> s_subBranchDisplayedLast = new List<InstrumentExtendedType>
		{
			new InstrumentExtendedType
			{
				Type = InstrumentTypes.Spot
			},
			new InstrumentExtendedType
			{
				Type = InstrumentTypes.Fx
			}
		};

		/// <summary>
		/// Rank for groups with neither sector nor exchange, lower first. Ranks are shared between
		/// entries, so Future and Spot are both 1 and compare as equal. A type-only entry is the
		/// fallback for subtypes that are not listed.
		/// </summary>
		private static readonly Dictionary<InstrumentExtendedType, int> s_subBranchSortingOrders = new Dictionary<InstrumentExtendedType, int> {
			{ new InstrumentExtendedType { Type = InstrumentTypes.Future }, 1 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Index, SubType = InstrumentSubTypes.Exchange }, 2 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Cds }, 3 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Index, SubType = InstrumentSubTypes.Sponsored }, 4 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Index, SubType = InstrumentSubTypes.Exchange_Calculated }, 5 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Index, SubType = InstrumentSubTypes.Own }, 6 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Cds, SubType = InstrumentSubTypes.Inflation }, 7 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Cds, SubType = InstrumentSubTypes.Cpi }, 7 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Cds, SubType = InstrumentSubTypes.Libor }, 7 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Spot }, 1 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Fx }, 2 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Vol }, 1 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Cfd }, 2 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Cfd, SubType = InstrumentSubTypes.Inflation }, 7 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Cfd, SubType = InstrumentSubTypes.Cpi }, 7 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Cfd, SubType = InstrumentSubTypes.Libor }, 7 },
			{new InstrumentExtendedType { Type = InstrumentTypes.Dividend }, 1 }
		};

		/// <summary>
		/// Rank of sector groups, keyed by the int sector id. A sector that is not listed ranks 0
		/// and so sorts before the listed ones.
		/// </summary>
		private static readonly Dictionary<int, int> s_sectorBranchSortingOrders = new Dictionary<int, int> {
			{(int)InstrumentSectors.GovernmentBonds, 1},
			{(int)InstrumentSectors.CorporateBonds, 2},
			{(int)InstrumentSectors.CashAssets, 3},
		};

		public int Compare(DynamicStoreTreeElement x, DynamicStoreTreeElement y)
		{
			// Anything that is not a branch is a single element. The series and future rules apply
			// only when both elements are single.
			var xBranch = x as DynamicStoreBranchElement;
			var yBranch = y as DynamicStoreBranchElement;
			//if we deal with instruments, need to check future, if it is - place it directly after the instument with the same ContinuousInstrumentUic
			if (xBranch == null && yBranch == null)
			{
				var extendedTreeBranchX = x as DynamicStoreInstrumentTreeElement;
				var extendedTreeBranchY = y as DynamicStoreInstrumentTreeElement;
				// Left null unless both are instrument elements, which turns off the future
				// ordering below while the series compare still applies.
				InstrumentData instrumentX = null;
				InstrumentData instrumentY = null;
				//instruments
				if (extendedTreeBranchX != null && extendedTreeBranchY != null)
				{
					instrumentX = extendedTreeBranchX.Instrument;
					instrumentY = extendedTreeBranchY.Instrument;
				}
				// Single elements go first by the text of their series' continuous instrument, so a
				// series stays together at that instrument's place and the order is the same from
				// any start.
				int seriesResult = String.Compare(GetSeriesText(x), GetSeriesText(y), StringComparison.InvariantCultureIgnoreCase);
				if (seriesResult != 0)
					return seriesResult;
				//check if futures go right after related real instruments
				if (instrumentX != null && instrumentY != null && instrumentX.ContinuousInstrumentUic != -1 && instrumentX.ContinuousInstrumentUic == instrumentY.ContinuousInstrumentUic)
				{
					// If both Uic values are equal, neither early return fires, and the expiry
					// compare gives 0 for equal dates.
					if (instrumentX.Uic == instrumentX.ContinuousInstrumentUic && instrumentX.Uic != instrumentY.Uic)
						return -1; //instrument X goes first if it is continuous
					if (instrumentY.Uic == instrumentY.ContinuousInstrumentUic && instrumentX.Uic != instrumentY.Uic)
						return 1; //instrument Y goes first if it is continuous
					//if both futures - compare by expiry
					return DateTime.Compare(instrumentX.ExpiryDate, instrumentY.ExpiryDate);

				}
			}
			// Single elements that reach this point undecided skip both branch blocks and end at
			// the text compare.
			if (xBranch != null && yBranch == null)
				return -1;
			if (xBranch == null && yBranch != null)
				return 1;
			var instrumentGroupX = x as DynamicStoreInstrumentGroupBranchElement;
			var instrumentGroupY = y as DynamicStoreInstrumentGroupBranchElement;
			if (xBranch != null)
			{
				if (instrumentGroupX != null && instrumentGroupY == null)
					return -1;
				if (instrumentGroupX == null && instrumentGroupY != null)
					return 1;
				if (instrumentGroupX != null && instrumentGroupY != null)
				{
					// Example: a Spot group with neither id, compared with a group that has a
					// sector, returns 1 here and goes after it. A Future group with neither id is
					// not in the displayed-last list, so it goes first at the sector check below.
					if (instrumentGroupX.InstrumentGroup.SectorId == int.MinValue && instrumentGroupX.InstrumentGroup.ExchangeId == int.MinValue)
					{
						if (instrumentGroupY.InstrumentGroup.SectorId != int.MinValue || instrumentGroupY.InstrumentGroup.ExchangeId != int.MinValue)
						{
							var type = instrumentGroupX.InstrumentGroup.Type;
							var subType = instrumentGroupX.InstrumentGroup.SubType;
							if (IsSubBranchsDisplayedLast(type, subType))
								return 1;
						}
					}
					if (instrumentGroupY.InstrumentGroup.SectorId == int.MinValue && instrumentGroupY.InstrumentGroup.ExchangeId == int.MinValue)
					{
						if (instrumentGroupX.InstrumentGroup.SectorId != int.MinValue || instrumentGroupX.InstrumentGroup.ExchangeId != int.MinValue)
						{
							var type = instrumentGroupY.InstrumentGroup.Type;
							var subType = instrumentGroupY.InstrumentGroup.SubType;
							if (IsSubBranchsDisplayedLast(type, subType))
								return -1;
						}
					}
					// Groups without a sector go before groups with one.
					if (instrumentGroupX.InstrumentGroup.SectorId == int.MinValue && instrumentGroupY.InstrumentGroup.SectorId != int.MinValue)
						return -1;
					if (instrumentGroupX.InstrumentGroup.SectorId != int.MinValue && instrumentGroupY.InstrumentGroup.SectorId == int.MinValue)
						return 1;
					if (instrumentGroupX.InstrumentGroup.SectorId != int.MinValue && instrumentGroupY.InstrumentGroup.SectorId != int.MinValue)
					{
						// A missing key yields the default pair, whose Value is 0. The ranks are
						// small, so the difference cannot overflow. Example: GovernmentBonds (1)
						// against CashAssets (3) gives -2.
						var result = s_sectorBranchSortingOrders.FirstOrDefault(sb => sb.Key == instrumentGroupX.InstrumentGroup.SectorId).Value - s_sectorBranchSortingOrders.FirstOrDefault(sb => sb.Key == instrumentGroupY.InstrumentGroup.SectorId).Value;
						if (result != 0)
							return result;
					}
					// Reached when both sectors are absent or have equal rank. A group without an
					// exchange goes before one with an exchange.
					if (instrumentGroupX.InstrumentGroup.ExchangeId == int.MinValue && instrumentGroupY.InstrumentGroup.ExchangeId != int.MinValue)
						return -1;
					if (instrumentGroupX.InstrumentGroup.ExchangeId != int.MinValue && instrumentGroupY.InstrumentGroup.ExchangeId == int.MinValue)
						return 1;
					// Only groups with neither id are ranked by type. This result is returned even
					// when it is 0, so such groups of equal rank are not ordered by text. Groups
					// with an exchange, or with sectors of equal rank, fall through to the text
					// compare.
					if (instrumentGroupX.InstrumentGroup.SectorId == int.MinValue && instrumentGroupY.InstrumentGroup.SectorId == int.MinValue
						&& instrumentGroupX.InstrumentGroup.ExchangeId == int.MinValue && instrumentGroupY.InstrumentGroup.ExchangeId == int.MinValue)
					{
						var xType = instrumentGroupX.InstrumentGroup.Type;
						var xSubType = instrumentGroupX.InstrumentGroup.SubType;
						var yType = instrumentGroupY.InstrumentGroup.Type;
						var ySubType = instrumentGroupY.InstrumentGroup.SubType;
						return CompareSubBranches(xType, xSubType, yType, ySubType);
					}
				}
			}
			return String.Compare(x.Text, y.Text, StringComparison.InvariantCultureIgnoreCase);
		}

		public static int CompareSubBranches(InstrumentTypes xInstrumentGroupType, InstrumentSubTypes xInstrumentGroupSubType, InstrumentTypes yInstrumentGroupType, InstrumentSubTypes yInstrumentGroupSubType)
		{
			// Difference of ranks. Example: Future (1) against plain Cds (3) gives -2, so the
			// Future group comes first. A type with no entry ranks 0 and goes before all ranked
			// ones.
			var result = GetSubBranchSortOrder(xInstrumentGroupType, xInstrumentGroupSubType) - GetSubBranchSortOrder(yInstrumentGroupType, yInstrumentGroupSubType);
			return result;
		}

		private static int GetSubBranchSortOrder(InstrumentTypes branchInstrumentGroupType, InstrumentSubTypes branchInstrumentGroupSubType)
		{
			int result;
			// The Pegged flag is cleared before the exact lookup, so a pegged subtype ranks like
			// its unpegged one. For example, Cds with Libor plus Pegged finds the Cds/Libor entry,
			// rank 7.
			if (s_subBranchSortingOrders.TryGetValue(new InstrumentExtendedType { Type = branchInstrumentGroupType, SubType = branchInstrumentGroupSubType & ~InstrumentSubTypes.Pegged }, out result))
				return result;
			// Type-only fallback: Cds with an unlisted subtype ranks 3. Index has no type-only
			// entry, so an unlisted Index subtype ranks 0.
			if (!s_subBranchSortingOrders.TryGetValue(new InstrumentExtendedType { Type = branchInstrumentGroupType }, out result))
				result = 0;
			return result;
		}

		/// <summary>
		/// The text of the continuous instrument of a future's series, found by its continuous Uic;
		/// any other element, or a future whose continuous instrument is not found, has its own text.
		/// </summary>
		private static string GetSeriesText(DynamicStoreTreeElement element)
		{
			var instrumentElement = element as DynamicStoreInstrumentTreeElement;
			InstrumentData instrument = instrumentElement != null ? instrumentElement.Instrument : null;
			// Without a shell there is no instrument store to search, so the element's own text is
			// used.
			if (instrument == null || instrument.ContinuousInstrumentUic == -1 || instrument.Uic == instrument.ContinuousInstrumentUic || ClientStation.Shell == null)
				return element.Text;
			InstrumentData continuous = ClientStation.Shell.Instruments.GetInstrument(instrument.ContinuousInstrumentUic, instrument.Type);
			return continuous != null && continuous.IsValid ? InstrumentHelper.GetInstrumentText(continuous) : element.Text;
		}

		private static bool IsSubBranchsDisplayedLast(InstrumentTypes branchInstrumentGroupType, InstrumentSubTypes branchInstrumentGroupSubType)
		{
			// Takes the first list entry of the same type whose subtype, if it has one, equals the
			// given subtype with Pegged cleared. The Type of the result is then compared with the
			// given type to tell a match from no match.
			return s_subBranchDisplayedLast.FirstOrDefault(sb => {
				if (sb.Type == branchInstrumentGroupType)
				{
					if (sb.SubType.HasValue)
						return sb.SubType == (branchInstrumentGroupSubType & ~InstrumentSubTypes.Pegged);
					return true;
				}
				return false;
			}).Type == branchInstrumentGroupType;
		}
	}
}
