// Stand-in for the chart server: GET {ChartServer Url}/bars?symbol=..&minutes=..&count=..[&end=..]&side=..
// answers the instrument's bars as JSON, oldest first (the protocol in the README). The bars end at the
// instrument's current price and walk back from it by a step fixed by symbol and bar time, within the
// bounds of the price walk (20% from its seed).
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Dalneza.Mits2.Server
{
	public static class ChartServer
	{
		/// <summary>Answers a request for bars; false when the request is not the chart server's.</summary>
		public static bool Answer(ServerData data, HttpListenerContext context)
		{
			string url = (string)data.Root.Elements("ChartServer").Attributes("Url").FirstOrDefault();
			if (url == null || context.Request.Url.AbsolutePath != new Uri(url).AbsolutePath.TrimEnd('/') + "/bars")
				return false;
			var query = context.Request.QueryString;
			InstrumentData instrument = data.FindInstrument(query["symbol"]);
			string json = instrument == null ? "[]" : Bars(data, instrument, int.Parse(query["minutes"] ?? "60"), int.Parse(query["count"] ?? "100"),
				query["end"] == null ? DateTime.UtcNow : DateTime.Parse(query["end"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal), query["side"]);
			byte[] body = Encoding.UTF8.GetBytes(json);
			context.Response.StatusCode = instrument == null ? 404 : 200;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
			return true;
		}

		private static string Bars(ServerData data, InstrumentData instrument, int minutes, int count, DateTime end, string side)
		{
			double close;
			lock (data)
				close = side == "Ask" ? ServerData.Ask(instrument) : ServerData.Bid(instrument);
			long barTicks = TimeSpan.FromMinutes(Math.Max(1, minutes)).Ticks;
			var time = new DateTime(end.Ticks / barTicks * barTicks, DateTimeKind.Utc);
			double range = instrument.Seed * 0.0005 * Math.Sqrt(Math.Max(1, minutes));
			var bars = new string[Math.Max(0, count)];
			for (int n = bars.Length - 1; n >= 0; n--)
			{
				var random = new Random(instrument.Symbol.GetHashCode() ^ time.GetHashCode());
				double open = Bound(instrument, close - range * (random.NextDouble() * 2 - 1));
				double high = Math.Max(open, close) + range * random.NextDouble() / 2;
				double low = Math.Min(open, close) - range * random.NextDouble() / 2;
				bars[n] = string.Format(CultureInfo.InvariantCulture, "{{\"time\":\"{0:yyyy-MM-ddTHH:mm:ssZ}\",\"open\":{1},\"high\":{2},\"low\":{3},\"close\":{4},\"volume\":{5}}}",
					time, open, Math.Round(high, instrument.Decimals), Math.Round(low, instrument.Decimals), close, random.Next(100, 1000));
				close = open;
				time = time.AddTicks(-barTicks);
			}
			return "[" + string.Join(",", bars) + "]";
		}

		private static double Bound(InstrumentData instrument, double price)
		{
			return Math.Round(Math.Max(instrument.Seed * 0.8, Math.Min(instrument.Seed * 1.2, price)), instrument.Decimals);
		}
	}
}
