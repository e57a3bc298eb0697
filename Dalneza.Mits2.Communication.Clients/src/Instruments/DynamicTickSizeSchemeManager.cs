/*
 * Keeps one table of tick size schemes by id and two separate registries, one for options and one
 * for multi-leg options, each mapping an option root id to its expiry mappings. Register copies
 * the mappings and sorts them with ExpiryTickSizeMappingTimeToExpiryComparer before storing them,
 * and a null or empty list removes the root instead. Get wraps the stored list, the requested
 * expiry and the current scheme table in a new DynamicTickSizeScheme. Every read and write of the
 * three collections happens under the one _syncRoot lock.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	/// <summary>
	/// Keeps the tick size schemes and, per option root, the expiry mappings to them, registered
	/// while the instrument cache is built, and hands out the expiry-dependent scheme of an option
	/// (null when its root has no mappings).
	/// </summary>
	internal class DynamicTickSizeSchemeManager
	{
		private readonly object _syncRoot = new object();
		/// <summary>
		/// Not readonly because RegisterTickSchemeMap replaces the whole table, and it stores the
		/// caller's dictionary itself rather than a copy.
		/// </summary>
		private IDictionary<int, TickSizeScheme> _schemes = new Dictionary<int, TickSizeScheme>();
		private readonly Dictionary<int, List<ExpiryToTickSizeSchemeMapping>> _optionRoots = new Dictionary<int, List<ExpiryToTickSizeSchemeMapping>>();
		private readonly Dictionary<int, List<ExpiryToTickSizeSchemeMapping>> _multiLegOptionRoots = new Dictionary<int, List<ExpiryToTickSizeSchemeMapping>>();

		public void RegisterTickSchemeMap(IDictionary<int, TickSizeScheme> schemes)
		{
			lock (_syncRoot)
			{
				_schemes = schemes;
			}
		}

		public void RegisterOptionRoot(int optionRootId, List<ExpiryToTickSizeSchemeMapping> mappings)
		{
			Register(_optionRoots, optionRootId, mappings);
		}

		public void RegisterMultiLegOptionRoot(int optionRootId, List<ExpiryToTickSizeSchemeMapping> mappings)
		{
			Register(_multiLegOptionRoots, optionRootId, mappings);
		}

		public DynamicTickSizeScheme GetDynamicTickSizeScheme(int optionRootId, DateTime expiry)
		{
			return Get(_optionRoots, optionRootId, expiry);
		}

		public DynamicTickSizeScheme GetDynamicMultiLegTickSizeScheme(int optionRootId, DateTime expiry)
		{
			return Get(_multiLegOptionRoots, optionRootId, expiry);
		}

		private void Register(Dictionary<int, List<ExpiryToTickSizeSchemeMapping>> roots, int optionRootId, List<ExpiryToTickSizeSchemeMapping> mappings)
		{
			lock (_syncRoot)
			{
				if (mappings == null || mappings.Count == 0)
				{
					roots.Remove(optionRootId);
					return;
				}
				// Sorting a copy leaves the caller's list in its original order, and later changes
				// the caller makes to its own list do not reach the stored one.
				var sorted = new List<ExpiryToTickSizeSchemeMapping>(mappings);
				sorted.Sort(new ExpiryTickSizeMappingTimeToExpiryComparer());
				roots[optionRootId] = sorted;
			}
		}

		private DynamicTickSizeScheme Get(Dictionary<int, List<ExpiryToTickSizeSchemeMapping>> roots, int optionRootId, DateTime expiry)
		{
			lock (_syncRoot)
			{
				List<ExpiryToTickSizeSchemeMapping> mappings;
				// An unregistered root gives null. A registered one gets a new
				// DynamicTickSizeScheme on every call, built while the lock is held, with whatever
				// scheme table is current at that moment.
				return roots.TryGetValue(optionRootId, out mappings) ? new DynamicTickSizeScheme(mappings, expiry, _schemes) : null;
			}
		}
	}
}
