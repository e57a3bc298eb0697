using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	/// <summary>
	/// A tick size scheme: price bands, each with its tick size, up to the band's high price. The
	/// first band starts at 0; prices above the last band use its tick size.
	/// </summary>
	internal class TickSizeScheme : ITickSizeScheme
	{
		private readonly TickSizeSchemeBaseData[] _steps;

		/// <summary>
		/// Takes the steps of the given scheme id from all steps read.
		/// </summary>
		public TickSizeScheme(int id, IEnumerable<TickSizeSchemeBaseData> steps)
		{
			Id = id;
			_steps = steps.Where(s => s.SchemeId == id).OrderBy(s => s.HighPrice).ToArray();
		}

		public int Id { get; private set; }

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
		/// A price on a band's high price belongs to that band, except when moving up from it,
		/// which enters the next band.
		/// </summary>
		public double GetTickSizeRange(double price, PriceDirection direction, out double lowPrice, out double highPrice)
		{
			lowPrice = 0;
			highPrice = double.MaxValue;
			foreach (TickSizeSchemeBaseData step in _steps)
			{
				if (price < step.HighPrice || (price == step.HighPrice && direction != PriceDirection.Up))
				{
					highPrice = step.HighPrice;
					return step.TickSize;
				}
				lowPrice = step.HighPrice;
			}
			return _steps.Length == 0 ? 0 : _steps[_steps.Length - 1].TickSize;
		}
	}
}
