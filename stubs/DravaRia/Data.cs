// Stand-in for the DravaRia WPF chart library, written from the new chart's (Chart2) calls: the chart's data feed. The
// data manager asks the chart server for the bars of an instrument with an HTTP GET of
// {BaseUri}/bars?symbol=..&market=..&minutes=..&count=..&side=Bid&user=..&site=..&app=..&rg=.. (market an
// InstrumentType name) and gets a JSON array of bars, oldest first:
// [{"time":"2024-05-02T09:00:00Z","open":1.0712,"high":1.0730,"low":1.0701,"close":1.0725,"volume":0},...]

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows.Threading;
using DravaRia.Common;
using DravaRia.DataManager;
using DravaRia.JsonDataFeed;

namespace DravaRia.Common
{
	/// <summary>Runs callbacks where the chart wants them (on its UI thread).</summary>
	public interface IInvoker
	{
		void Invoke(Action action);
	}
}

namespace DravaRia.Control.ViewModel.Common
{
	/// <summary>Runs callbacks on a WPF dispatcher.</summary>
	public class DispatcherInvoker : IInvoker
	{
		private readonly Dispatcher _dispatcher;

		public DispatcherInvoker(Dispatcher dispatcher)
		{
			_dispatcher = dispatcher;
		}

		public void Invoke(Action action)
		{
			_dispatcher.BeginInvoke(action);
		}
	}

	/// <summary>How long the chart waits for data before it gives up.</summary>
	public class DispatcherTimeoutTimer
	{
		public DispatcherTimeoutTimer()
		{
			Timeout = TimeSpan.FromSeconds(30);
		}

		public TimeSpan Timeout { get; set; }
	}
}

namespace DravaRia.DataManager
{
	/// <summary>A bar length of the chart.</summary>
	public class TimePeriod
	{
		public static readonly TimePeriod OneMinute = new TimePeriod(1, "1 Minute");
		public static readonly TimePeriod FiveMinutes = new TimePeriod(5, "5 Minutes");
		public static readonly TimePeriod TenMinutes = new TimePeriod(10, "10 Minutes");
		public static readonly TimePeriod FifteenMinutes = new TimePeriod(15, "15 Minutes");
		public static readonly TimePeriod ThirtyMinutes = new TimePeriod(30, "30 Minutes");
		public static readonly TimePeriod OneHour = new TimePeriod(60, "1 Hour");
		public static readonly TimePeriod TwoHours = new TimePeriod(120, "2 Hours");
		public static readonly TimePeriod FourHours = new TimePeriod(240, "4 Hours");
		public static readonly TimePeriod EightHours = new TimePeriod(480, "8 Hours");
		public static readonly TimePeriod Daily = new TimePeriod(1440, "Daily");
		public static readonly TimePeriod Weekly = new TimePeriod(10080, "Weekly");
		public static readonly TimePeriod Monthly = new TimePeriod(43200, "Monthly");

		public static readonly IEnumerable<TimePeriod> AllTimePeriods = new[]
		{
			OneMinute, FiveMinutes, TenMinutes, FifteenMinutes, ThirtyMinutes, OneHour, TwoHours, FourHours, EightHours, Daily, Weekly, Monthly
		};

		private TimePeriod(int minutes, string name)
		{
			Minutes = minutes;
			Name = name;
		}

		public int Minutes { get; private set; }

		public string Name { get; private set; }

		public int AsMinutes()
		{
			return Minutes;
		}
	}

	[DataContract]
	public class Bar
	{
		[DataMember(Name = "time")]
		private string _time;

		[DataMember(Name = "open")]
		public double Open { get; private set; }

		[DataMember(Name = "high")]
		public double High { get; private set; }

		[DataMember(Name = "low")]
		public double Low { get; private set; }

		[DataMember(Name = "close")]
		public double Close { get; private set; }

		[DataMember(Name = "volume")]
		public double Volume { get; private set; }

		/// <summary>When the bar opened, in UTC.</summary>
		public DateTime Time
		{
			get { return DateTime.Parse(_time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal); }
		}
	}

	/// <summary>The bars of an instrument on the chart.</summary>
	public class InstrumentTimeSeries
	{
		internal InstrumentTimeSeries(Instrument instrument)
		{
			Instrument = instrument;
			Bars = new List<Bar>();
		}

		public Instrument Instrument { get; private set; }

		public IList<Bar> Bars { get; internal set; }
	}

	public interface IChartDataManager
	{
		/// <summary>Asks for the last bars of an instrument; completed gets them (or the error) through the manager's invoker.</summary>
		void RequestBars(Instrument instrument, TimePeriod period, int count, Action<IList<Bar>, Exception> completed);

		/// <summary>Drops the answers still awaited.</summary>
		void CancelRequests();
	}

	/// <summary>Asks the data feeds for bars on worker threads and hands the answers back through the invoker.</summary>
	public class ChartDataManager : IChartDataManager, IDisposable
	{
		private readonly IInvoker _invoker;
		private readonly IInstrumentDataFeedFactory _dataFeedFactory;
		private int _generation;

		public ChartDataManager(IInvoker invoker, IInstrumentDataFeedFactory dataFeedFactory)
		{
			_invoker = invoker;
			_dataFeedFactory = dataFeedFactory;
		}

		public void RequestBars(Instrument instrument, TimePeriod period, int count, Action<IList<Bar>, Exception> completed)
		{
			int generation = _generation;
			ThreadPool.QueueUserWorkItem(state =>
			{
				IList<Bar> bars = null;
				Exception error = null;
				try
				{
					bars = _dataFeedFactory.Create(instrument).GetBars(period, count);
				}
				catch (Exception ex)
				{
					error = ex;
				}
				Action done = () =>
				{
					if (generation == _generation)
					{
						completed(bars, error);
					}
				};
				if (_invoker != null)
				{
					_invoker.Invoke(done);
				}
				else
				{
					done();
				}
			});
		}

		public void CancelRequests()
		{
			Interlocked.Increment(ref _generation);
		}

		public void Dispose()
		{
			CancelRequests();
		}
	}
}

namespace DravaRia.JsonDataFeed
{
	/// <summary>Who asks the chart server for data.</summary>
	public enum AppIdType
	{
		MITS
	}

	/// <summary>Where the chart server is and as whom the chart asks it.</summary>
	public class ConnectionInfo
	{
		public string BaseUri { get; set; }
		public AppIdType AppIdType { get; set; }
		public string AppIdDetail { get; set; }
		public string Site { get; set; }
		public string Url { get; set; }
		public string User { get; set; }
		public int RGId { get; set; }
		public IWebProxy Proxy { get; set; }
	}

	public interface IInstrumentDataFeedFactory
	{
		/// <summary>Sets the connection; useBatching asks for bars, last price and market depth in one request where the feed can.</summary>
		void Initialize(ConnectionInfo connectionInfo, IInvoker invoker, bool useBatching);

		InstrumentDataFeed Create(Instrument instrument);
	}

	/// <summary>Makes the JSON data feeds of instruments, on the connection it was initialized with (until disposed).</summary>
	public class InstrumentDataFeedFactory : IInstrumentDataFeedFactory, IDisposable
	{
		private ConnectionInfo _connectionInfo;

		public bool UseBatching { get; private set; }

		public void Initialize(ConnectionInfo connectionInfo, IInvoker invoker, bool useBatching)
		{
			_connectionInfo = connectionInfo;
			UseBatching = useBatching;
		}

		public InstrumentDataFeed Create(Instrument instrument)
		{
			if (_connectionInfo == null)
			{
				throw new InvalidOperationException("The data feed factory was not initialized with a connection.");
			}
			return new InstrumentDataFeed(_connectionInfo, instrument);
		}

		public void Dispose()
		{
			_connectionInfo = null;
		}
	}

	/// <summary>The chart server's data of one instrument.</summary>
	public class InstrumentDataFeed
	{
		private readonly ConnectionInfo _connectionInfo;
		private readonly Instrument _instrument;

		internal InstrumentDataFeed(ConnectionInfo connectionInfo, Instrument instrument)
		{
			_connectionInfo = connectionInfo;
			_instrument = instrument;
		}

		/// <summary>The last count bars of the period, up to now.</summary>
		public IList<Bar> GetBars(TimePeriod period, int count)
		{
			string url = _connectionInfo.BaseUri.TrimEnd('/') + "/bars?symbol=" + Uri.EscapeDataString(_instrument.Symbol)
				+ "&market=" + _instrument.InstrumentType + "&minutes=" + period.Minutes + "&count=" + count + "&side=Bid"
				+ "&user=" + Uri.EscapeDataString(_connectionInfo.User ?? "") + "&site=" + Uri.EscapeDataString(_connectionInfo.Site ?? "")
				+ "&app=" + Uri.EscapeDataString(_connectionInfo.AppIdType + ":" + _connectionInfo.AppIdDetail) + "&rg=" + _connectionInfo.RGId;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Timeout = 15000;
			if (_connectionInfo.Proxy != null)
			{
				request.Proxy = _connectionInfo.Proxy;
			}
			using (WebResponse response = request.GetResponse())
			{
				return ((Bar[])new DataContractJsonSerializer(typeof(Bar[])).ReadObject(response.GetResponseStream())).ToList();
			}
		}
	}
}
