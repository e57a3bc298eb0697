using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	/// <summary>
	/// The tick size scheme of an option expiry, which changes as the expiry comes closer: of the
	/// option root's mappings (sorted by time to expiry), the one with the longest time to expiry
	/// still left applies, else the shortest.
	/// </summary>
	internal class DynamicTickSizeScheme : ITickSizeScheme
	{
		private readonly IList<ExpiryToTickSizeSchemeMapping> _mappings;
		private readonly DateTime _expiry;
		private readonly IDictionary<int, TickSizeScheme> _schemes;

		public DynamicTickSizeScheme(IList<ExpiryToTickSizeSchemeMapping> mappings, DateTime expiry, IDictionary<int, TickSizeScheme> schemes)
		{
			_mappings = mappings;
			_expiry = expiry;
			_schemes = schemes;
		}

		private TickSizeScheme CurrentScheme
		{
			get
			{
				ExpiryToTickSizeSchemeMapping current = _mappings[0];
				foreach (ExpiryToTickSizeSchemeMapping mapping in _mappings)
				{
					if (mapping.AddTimeToExpiry(DateTime.Today) <= _expiry)
					{
						current = mapping;
					}
				}
				TickSizeScheme scheme;
				_schemes.TryGetValue(current.SchemeId, out scheme);
				return scheme;
			}
		}

		public double GetTickSize(double price)
		{
			return GetTickSize(price, PriceDirection.None);
		}

		public double GetTickSize(double price, PriceDirection direction)
		{
			double lowPrice, highPrice;
			return GetTickSizeRange(price, direction, out lowPrice, out highPrice);
		}

		/// <summary>
		/// Without a known scheme the whole price range has tick size 0.
		/// </summary>
		public double GetTickSizeRange(double price, PriceDirection direction, out double lowPrice, out double highPrice)
		{
			TickSizeScheme scheme = CurrentScheme;
			if (scheme == null)
			{
				lowPrice = 0;
				highPrice = double.MaxValue;
				return 0;
			}
			return scheme.GetTickSizeRange(price, direction, out lowPrice, out highPrice);
		}
	}
}
