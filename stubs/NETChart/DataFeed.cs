// Stand-in for the NETChart chart library (Dalneza.FrontEnd.NETChart), written from the legacy chart's (Chart) calls: the
// connection to the chart server and the bars it serves.
//
// Bars are asked for with an HTTP GET of {url}/bars?symbol=..&market=..&minutes=..&count=..&side=Bid|Ask
// [&end=yyyy-MM-ddTHH:mm:ssZ]&user=..&site=..&app=..&rg=.. (market is an InstrumentMarketType name, end
// the close of the last bar wanted, default now) and come back as a JSON array, oldest first:
// [{"time":"2024-05-02T09:00:00Z","open":1.0712,"high":1.0730,"low":1.0701,"close":1.0725,"volume":0},...]

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Dalneza.FrontEnd.NETChart.ChartControl.Exceptions;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;

namespace Dalneza.FrontEnd.NETChart.ChartInterfaces.DataFeed
{
	/// <summary>Data of an instrument kept by a caller.</summary>
	public interface IInstrumentData
	{
	}

	/// <summary>A range of bars: from StartDate to EndDate, or the last ValueCount bars up to EndDate.</summary>
	public class DataRequest
	{
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public int ValueCount { get; set; }
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartDataFeed
{
	/// <summary>Where and as whom the chart asks for bars; kept in SharedStorage under ConnectionInfo.</summary>
	public class ConnectionInfo
	{
		public ConnectionInfo(string url, string userId, string site, string computerName, string application, int check, int dcAccessGroupId)
		{
			Url = url;
			UserId = userId;
			Site = site;
			ComputerName = computerName;
			Application = application;
			Check = check;
			DcAccessGroupId = dcAccessGroupId;
		}

		public string Url { get; private set; }
		public string UserId { get; private set; }
		public string Site { get; private set; }
		public string ComputerName { get; private set; }
		public string Application { get; private set; }
		public int Check { get; private set; }
		public int DcAccessGroupId { get; private set; }
	}

	public static class SettingsFactory
	{
		/// <summary>The connection from the application's settings: ChartServerBaseUrl, ChartUserId and ChartSite.</summary>
		public static void CreateSettingsByAppConfig()
		{
			NameValueCollection settings = ConfigurationManager.AppSettings;
			string url = settings["ChartServerBaseUrl"];
			if (!string.IsNullOrEmpty(url))
			{
				ConnectionInfo connectionInfo = new ConnectionInfo(url, settings["ChartUserId"] ?? Environment.UserName, settings["ChartSite"] ?? "",
					Environment.MachineName, "ClientStation2", 90, 0);
				SharedStorage.SetData(SharedStorage.SharedStorageKey.ConnectionInfo, connectionInfo);
			}
		}
	}

	/// <summary>A URI whose query parameters can be read and removed.</summary>
	public class URIBuilder
	{
		private readonly Uri _uri;

		public URIBuilder(string uri)
		{
			_uri = new Uri(uri);
			QueryNameValues = new QueryNameValueCollection();
			foreach (string pair in _uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = pair.Split(new[] { '=' }, 2);
				QueryNameValues.Add(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "");
			}
		}

		public QueryNameValueCollection QueryNameValues { get; private set; }

		/// <summary>The URI with the parameters now held.</summary>
		public Uri Uri
		{
			get
			{
				UriBuilder builder = new UriBuilder(_uri);
				builder.Query = string.Join("&", QueryNameValues.AllKeys.Select(key => Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(QueryNameValues[key])));
				return builder.Uri;
			}
		}
	}

	public class QueryNameValueCollection : NameValueCollection
	{
		public string QueryParameter(string name)
		{
			return this[name];
		}

		public void RemoveParameters()
		{
			Clear();
		}
	}

	[DataContract]
	internal class Bar
	{
		[DataMember(Name = "time")]
		private string _time;
		[DataMember(Name = "open")]
		internal double Open;
		[DataMember(Name = "high")]
		internal double High;
		[DataMember(Name = "low")]
		internal double Low;
		[DataMember(Name = "close")]
		internal double Close;
		[DataMember(Name = "volume")]
		internal double Volume;

		internal DateTime Time;

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			Time = DateTime.Parse(_time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		}
	}

	/// <summary>Asks the chart server for bars.</summary>
	internal static class BarFeed
	{
		internal static List<Bar> Request(InstrumentInfo instrument, int minutes, int count, DateTime endUtc, ChartDisplayData side)
		{
			ConnectionInfo connection = SharedStorage.GetData(SharedStorage.SharedStorageKey.ConnectionInfo) as ConnectionInfo;
			if (connection == null)
			{
				throw new ChartException(Strings.GetString("NoConnection"));
			}
			string url = connection.Url.TrimEnd('/') + "/bars?symbol=" + Uri.EscapeDataString(instrument.Symbol)
				+ "&market=" + instrument.instrumentMarketType + "&minutes=" + minutes + "&count=" + count + "&side=" + side
				+ (endUtc == DateTime.MaxValue ? "" : "&end=" + endUtc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture))
				+ "&user=" + Uri.EscapeDataString(connection.UserId ?? "") + "&site=" + Uri.EscapeDataString(connection.Site ?? "")
				+ "&app=" + Uri.EscapeDataString(connection.Application ?? "") + "&rg=" + connection.DcAccessGroupId;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Timeout = 15000;
			IWebProxy proxy = Proxy();
			if (proxy != null)
			{
				request.Proxy = proxy;
			}
			try
			{
				using (WebResponse response = request.GetResponse())
				{
					return ((Bar[])new DataContractJsonSerializer(typeof(Bar[])).ReadObject(response.GetResponseStream())).ToList();
				}
			}
			catch (Exception ex)
			{
				throw new ChartException("The chart server did not answer (" + url + "): " + ex.Message, ex);
			}
		}

		/// <summary>The proxy in SharedStorage: a web proxy, or an object with Host and Port.</summary>
		private static IWebProxy Proxy()
		{
			object proxyInfo = SharedStorage.GetData(SharedStorage.SharedStorageKey.ProxyInfo);
			if (proxyInfo == null || proxyInfo is IWebProxy)
			{
				return (IWebProxy)proxyInfo;
			}
			object host = proxyInfo.GetType().GetProperty("Host")?.GetValue(proxyInfo, null);
			object port = proxyInfo.GetType().GetProperty("Port")?.GetValue(proxyInfo, null);
			return string.IsNullOrEmpty(host as string) ? null : new WebProxy((string)host, Convert.ToInt32(port));
		}
	}
}
