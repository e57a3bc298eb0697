// Stand-in for the trading server: listed option series roll forward. A series in the data file whose
// expiry has passed is listed again on the same month's expiry (its third Friday) in the first year
// where that is today or later; its symbol (root/ddMyy, C or P, strike) takes the new day and year.
using System;
using System.Xml.Linq;

namespace Dalneza.Mits2.Server
{
	public sealed partial class ServerData
	{
		private static XElement RollExpiredSeries(XElement root)
		{
			DateTime today = DateTime.UtcNow.Date;
			foreach (XElement series in root.Elements("OptionSeries").Elements())
			{
				DateTime expiry = ((DateTime)series.Element("ExpiryDate")).ToUniversalTime();
				for (int year = expiry.Year + 1; expiry.Date < today; year++)
				{
					var first = new DateTime(year, expiry.Month, 1, 0, 0, 0, DateTimeKind.Utc);
					expiry = first.AddDays(((int)DayOfWeek.Friday - (int)first.DayOfWeek + 7) % 7 + 14);
				}
				string symbol = (string)series.Element("Symbol");
				int date = symbol.IndexOf('/') + 1;
				series.SetElementValue("ExpiryDate", expiry);
				series.SetElementValue("Symbol", symbol.Substring(0, date) + expiry.ToString("dd") + symbol[date + 2] + expiry.ToString("yy") + symbol.Substring(date + 5));
			}
			return root;
		}
	}
}
