// Stand-in for the NETChart chart library (Dalneza.FrontEnd.NETChart), written from the legacy chart's (Chart) calls: the
// instrument description, the events the chart raises to its module, the module's requests to the chart and
// the storage the chart and its module share.

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Dalneza.FrontEnd.NETChart.ChartControl.BlackBox;
using Dalneza.FrontEnd.NETChart.ChartControl.Pictures;
using Dalneza.FrontEnd.NETChart.ChartDrawingToolkit.Figures;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.DataFeed;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenOrders;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenPositions;

namespace Dalneza.FrontEnd.NETChart.ChartInterfaces
{
	/// <summary>Market of a charted instrument. Saved settings keep the numbers (0 to 5 as in earlier versions).</summary>
	public enum InstrumentMarketType
	{
		Currency = 0,
		Stocks = 1,
		CFD = 2,
		Futures = 3,
		Community = 4,
		Fund = 5,
		Spot = 7,
		Commodity = 8,
		Bonds = 9,
		CdsSingleName = 10,
		CdsIndex = 11
	}

	/// <summary>How a series is drawn. Saved settings keep the numbers (line 0, OHLC bars 4, candles 6, bid/ask 7).</summary>
	public enum ChartType
	{
		LineClosed = 0,
		Bars = 4,
		Candles = 6,
		BBA = 7,
		BBA_History = 10
	}

	/// <summary>Which side of the market the bars are built from.</summary>
	public enum ChartDisplayData
	{
		Bid,
		Ask
	}

	/// <summary>Bar length in minutes; Custom takes its minutes from the custom time scale.</summary>
	public enum TimeScales
	{
		Minutes = 1,
		FiveMinutes = 5,
		FifteenMinutes = 15,
		ThirtyMinutes = 30,
		Hours = 60,
		FourHours = 240,
		Daily = 1440,
		Weekly = 10080,
		Custom = -1
	}

	/// <summary>Visibility of the chart's menu and toolbar panel (the first three) and what it shows (the last two).</summary>
	[Flags]
	public enum PanelModes
	{
		AutoHidden = 1,
		AlwaysVisible = 2,
		AlwaysHidden = 4,
		ShowBarMenu = 8,
		ShowBarToolbar = 16
	}

	public enum MessageIcon
	{
		None,
		Information,
		Warning,
		Error
	}

	public enum ChartModuleEventType
	{
		InfoBar,
		UserMessage,
		DisplayMessage,
		SetCaption,
		DataChanged,
		Setting,
		ShowPriceAlerterDetails,
		TreePopup,
		TreePopupAdd,
		ShowComparativeDialog,
		QuickSelectionApply,
		QuickSelectionSetEnabled,
		SetMinimumSize,
		PrintNow,
		PrintPreview,
		CloneMe,
		ReplaceAll,
		TimeScaleChange,
		AddInstrumentAll,
		ChangeChartTypeAll,
		ShowHistory,
		CreateContextMenu,
		EnableDalnezaMenu,
		EditLimitOrderEvent,
		EditClosePositionEvent,
		CloseLimitOrderEvent,
		CancelOpenOrderAllEvent,
		ClosePositionEvent,
		AssociateOpenOrderEditIcon,
		AssociateClosePositionIcon,
		ShowForm,
		CopyCommand,
		PasteCommand,
		SetGroup,
		NewInstrumentBreak,
		RemoveInstrumentBreak,
		ChangeChartTypeBreak,
		TimeScaleShortcut,
		ChangeIntervalShortcut,
		HistoryUpShortcut,
		HistoryDownShortcut,
		DeleteAnnotationShortcut
	}

	/// <summary>An instrument on the chart. Its fields are named as the saved settings name them.</summary>
	[Serializable]
	public class InstrumentInfo
	{
		private string _symbol;
		private InstrumentMarketType _instrumentMarketType;
		private ChartType _chartType;
		private bool _isPrimary;

		public InstrumentInfo(string symbol, ChartType chartType, InstrumentMarketType marketType)
		{
			_symbol = symbol;
			_chartType = chartType;
			_instrumentMarketType = marketType;
		}

		public string Symbol
		{
			get { return _symbol; }
			set { _symbol = value; }
		}

		public string Name
		{
			get { return _symbol; }
		}

		/// <summary>Symbol and market: the same instrument has the same ID on every chart.</summary>
		public string ID
		{
			get { return _symbol + "/" + _instrumentMarketType; }
		}

		public InstrumentMarketType instrumentMarketType
		{
			get { return _instrumentMarketType; }
			set { _instrumentMarketType = value; }
		}

		public ChartType ChartType
		{
			get { return _chartType; }
			set { _chartType = value; }
		}

		public bool IsPrimary
		{
			get { return _isPrimary; }
			set { _isPrimary = value; }
		}

		internal InstrumentInfo Clone()
		{
			return (InstrumentInfo)MemberwiseClone();
		}
	}

	/// <summary>What the chart tells its module; which properties are set depends on the event type.</summary>
	public class ChartModuleEventArgs : EventArgs
	{
		public ChartModuleEventArgs(ChartModuleEventType chartModuleEventType)
		{
			ChartModuleEventType = chartModuleEventType;
		}

		public ChartModuleEventArgs(ChartModuleEventType chartModuleEventType, string message)
			: this(chartModuleEventType)
		{
			Message = message;
		}

		/// <summary>A message for the module's info bar.</summary>
		public ChartModuleEventArgs(string message, MessageIcon messageIcon)
			: this(ChartModuleEventType.InfoBar, message)
		{
			MessageIcon = messageIcon;
		}

		/// <summary>A change of the chart's data: whether it changed now, and whether it had unsaved changes before.</summary>
		public ChartModuleEventArgs(ChartModuleEventType chartModuleEventType, bool changed, bool hadChanges)
			: this(chartModuleEventType)
		{
			Changed = changed;
			HadChanges = hadChanges;
		}

		public ChartModuleEventType ChartModuleEventType { get; private set; }
		public string Message { get; set; }
		public MessageIcon MessageIcon { get; set; }
		public bool IsInfoBar { get; set; }
		public bool Changed { get; private set; }
		public bool HadChanges { get; private set; }
		public bool EnablingQuickSelection { get; set; }
		public Keys Key { get; set; }
		public Keys Modifiers { get; set; }
		public Size MinimumSize { get; set; }
		public InstrumentInfo InstrumentInfo { get; set; }
		public InstrumentInfo[] InstrumentInfos { get; set; }
		public ChartModuleParameters Parameters { get; set; }
		/// <summary>The time scale's caption for SetCaption, its TimeScales name for TimeScaleChange.</summary>
		public string TimeScale { get; set; }
		/// <summary>Minutes of a custom time scale.</summary>
		public int CustomTimeScale { get; set; }
		public ChartType ChartType { get; set; }
		public OpenOrder OpenOrder { get; set; }
		public OpenPosition OpenPosition { get; set; }
		public ToolStripMenuItem ToolStripMenuItem { get; set; }
		public Form Form { get; set; }
	}

	/// <summary>A request of the module to the chart (ChartControl.OnChartModuleAction).</summary>
	public class ChartModuleParameters
	{
		internal enum Actions
		{
			Add,
			Replace,
			ReplacePrimary,
			HideIntegerData
		}

		private ChartModuleParameters(Actions action, InstrumentInfo[] instruments, DateTime comparativePointTime)
		{
			Action = action;
			InstrumentInfoCollection = instruments ?? new InstrumentInfo[0];
			ComparativePointTime = comparativePointTime;
		}

		internal Actions Action { get; private set; }

		public InstrumentInfo[] InstrumentInfoCollection { get; private set; }

		/// <summary>Where comparative lines start together; DateTime.MinValue for the first bar shown.</summary>
		public DateTime ComparativePointTime { get; private set; }

		/// <summary>Adds comparatives to the chart.</summary>
		public static ChartModuleParameters OnAdd(params InstrumentInfo[] instruments)
		{
			return new ChartModuleParameters(Actions.Add, instruments, DateTime.MinValue);
		}

		/// <summary>Replaces the primary instrument and keeps the comparatives.</summary>
		public static ChartModuleParameters OnReplace(InstrumentInfo instrument)
		{
			return new ChartModuleParameters(Actions.ReplacePrimary, new[] { instrument }, DateTime.MinValue);
		}

		/// <summary>Replaces all instruments; the one marked IsPrimary (else the first) is the primary.</summary>
		public static ChartModuleParameters OnReplace(InstrumentInfo[] instruments)
		{
			return new ChartModuleParameters(Actions.Replace, instruments, DateTime.MinValue);
		}

		public static ChartModuleParameters OnReplace(InstrumentInfo[] instruments, DateTime comparativePointTime)
		{
			return new ChartModuleParameters(Actions.Replace, instruments, comparativePointTime);
		}

		/// <summary>Hides the bars shown until the next data arrives.</summary>
		public static ChartModuleParameters OnHideIntegerData()
		{
			return new ChartModuleParameters(Actions.HideIntegerData, null, DateTime.MinValue);
		}
	}

	public interface IChartManager
	{
		delegate void ChartModuleEventHandler(object sender, ChartModuleEventArgs ea);

		/// <summary>The primary instrument first, then the comparatives.</summary>
		InstrumentInfo[] AllInstrumentsInfos { get; }

		DrawingFacadeBase DrawingFacade { get; }

		DataSourceFacade DataSourceFacade { get; }
	}

	public interface IChartControl
	{
		IChartManager ChartManager { get; }

		bool IsSuspended();

		/// <summary>Number of bars in view.</summary>
		int GetPointsCount();

		/// <summary>Fits the number of bars in view to the chart's width.</summary>
		void SetInitialPointsNumber();

		void SetInitialPointsNumber(int pointsNumber);
	}

	/// <summary>What a chart module offers to show on its chart.</summary>
	public interface IShow
	{
		IChartControl ChartControl { get; }
		void ShowImages(Mark[] markCollection);
		void ShowLiveData(InstrumentInfo instrument, int timeScale, OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection);
		void ActivateHistoricalData(IInstrumentData instrumentData);
		void ShowTrades(OpenPositionTable openPositionTable);
		void ShowOpenOrders(OpenOrdersTable openOrdersTable);
		void ShowOpenOrders(DataTable openOrdersTable);
		Thread SetLeftEdge(DateTime dateTime, bool useNewThread, bool wait);
		void ReplaceInstrument(InstrumentInfo instrument, int timeScale, bool waitResult, bool insistOnReplace);
		void ReplaceInstrument(InstrumentInfo instrument, int timeScale, bool waitResult);
		void ExecuteBatch(InstrumentInfo instrument, int timeScale, DateTime dateTime, OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection, bool inNewThread);
		void BreakExecutedBatch();
		bool InstrumentKeeperActive { get; set; }
		bool BreakHistoricalDownload(bool waitResult);
		void ShowHistoricalData(InstrumentInfo instrument, int timeScale, DateTime startDateTime, DateTime endDateTime, OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection);
		IAsyncResult ShowHistoricalData(InstrumentInfo instrument, int timeScale, DateTime startDateTime, DateTime endDateTime, OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection, bool inNewThread);
		void ShowHistoricalData(InstrumentInfo instrument, int timeScale, DataRequest dataRequest, OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection);
		IAsyncResult ShowHistoricalData(InstrumentInfo instrument, int timeScale, DataRequest dataRequest, OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection, bool inNewThread);
		void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DateTime endDate, int valueCount, bool waitResult);
		void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DateTime startDate, DateTime endDate, bool waitResult);
		void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DateTime startDate, DateTime endDate, int daysRange, bool waitResult);
		void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DateTime endDate, int valueCount, int daysRange, bool waitResult);
		void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DataRequest dataRequest, bool waitResult);
		ChartBatchStates CurrentBatchState { get; set; }
	}

	/// <summary>Tells SharedStorage's subscribers which kind of data was stored.</summary>
	public class DALNEZAEventArgs : EventArgs
	{
		public DALNEZAEventArgs(SharedStorage.AvailableTypes type)
		{
			Type = type;
		}

		public SharedStorage.AvailableTypes Type { get; private set; }
	}

	/// <summary>Data the chart library and its modules share: connection, folders, errors.</summary>
	public static class SharedStorage
	{
		public enum SharedStorageKey
		{
			ConnectionInfo,
			ProxyInfo,
			ApplicationDataFolder,
			IndicatorsPath,
			InternalException,
			OrderProfitLossException
		}

		public enum AvailableTypes
		{
			InternalException,
			OpenOrderTable,
			OpenPositionTable
		}

		private static readonly Dictionary<SharedStorageKey, object> s_data = new Dictionary<SharedStorageKey, object>();
		private static Action<DALNEZAEventArgs> s_subscribers;

		/// <summary>Stores the data; storing an internal exception tells the subscribers.</summary>
		public static void SetData(SharedStorageKey key, object data)
		{
			lock (s_data)
			{
				s_data[key] = data;
			}
			Action<DALNEZAEventArgs> subscribers = s_subscribers;
			if (key == SharedStorageKey.InternalException && subscribers != null)
			{
				subscribers(new DALNEZAEventArgs(AvailableTypes.InternalException));
			}
		}

		public static object GetData(SharedStorageKey key)
		{
			lock (s_data)
			{
				object data;
				return s_data.TryGetValue(key, out data) ? data : null;
			}
		}

		public static void ClearData(SharedStorageKey key)
		{
			lock (s_data)
			{
				s_data.Remove(key);
			}
		}

		public static void SubScribe(Action<DALNEZAEventArgs> handler)
		{
			s_subscribers += handler;
		}

		public static void UnSubScribe(Action<DALNEZAEventArgs> handler)
		{
			s_subscribers -= handler;
		}
	}

	/// <summary>The library's texts: a few sentences by key, every other key made readable ("PM_Auto_hidden" gives "Auto hidden").</summary>
	public static class Strings
	{
		public const string Ellipsis = "...";

		private static readonly Dictionary<string, string> s_texts = new Dictionary<string, string>
		{
			{ "ErrorMessage", "The chart reported an error:" },
			{ "Maximum_Message", "The chart cannot show more than 500 instruments." },
			{ "NoConnection", "The chart server is not set up." },
			{ "NoData", "No data for this instrument and period." },
			{ "Loading", "Loading data..." },
			{ "Blocked", "This instrument is not available for charting." },
			{ "Disconnected", "Disconnected from the chart server." }
		};

		public static string GetString(string key)
		{
			string text;
			if (s_texts.TryGetValue(key, out text))
			{
				return text;
			}
			if (key.Length > 3 && key[2] == '_' && char.IsUpper(key[0]) && char.IsUpper(key[1]))
			{
				key = key.Substring(3);
			}
			StringBuilder readable = new StringBuilder();
			foreach (char c in key)
			{
				if (char.IsUpper(c) && readable.Length > 0 && char.IsLower(readable[readable.Length - 1]))
				{
					readable.Append(' ');
				}
				readable.Append(c == '_' ? ' ' : c);
			}
			string lower = readable.ToString().Trim().ToLowerInvariant();
			return lower.Length == 0 ? key : char.ToUpperInvariant(lower[0]) + lower.Substring(1);
		}
	}
}
