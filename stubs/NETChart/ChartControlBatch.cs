// Stand-in for the NETChart chart library (Dalneza.FrontEnd.NETChart), written from the legacy chart's (Chart) calls: the
// batch interface through which a module drives its chart (instrument, time scale, range, orders, images).

using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Dalneza.FrontEnd.NETChart.ChartControl.BlackBox;
using Dalneza.FrontEnd.NETChart.ChartControl.Pictures;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.DataFeed;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenOrders;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenPositions;

namespace Dalneza.FrontEnd.NETChart.ChartControl
{
	/// <summary>
	/// Shows what a module asks for: live data (now, refreshed) or historical data (a range of bars); with
	/// waitResult the call returns once the bars are shown, the IAsyncResult calls complete then.
	/// </summary>
	public class ChartControlBatch
	{
		private const int MaximumBars = 5000;
		private readonly ChartControl _chart;

		internal ChartControlBatch(ChartControl chart)
		{
			_chart = chart;
			CurrentBatchState = ChartBatchStates.Idle;
		}

		public ChartBatchStates CurrentBatchState { get; set; }

		public void ShowImages(Mark[] markCollection)
		{
			_chart.Marks = markCollection;
			_chart.Invalidate(true);
		}

		public void ShowTrades(OpenPositionTable openPositionTable)
		{
			_chart.ChartManager.DataSourceFacade.OpenPositionTable.RefreshData(openPositionTable);
		}

		public void ShowOpenOrders(OpenOrdersTable openOrdersTable)
		{
			_chart.ChartManager.DataSourceFacade.OpenOrderTable.RefreshData(openOrdersTable);
		}

		/// <summary>Takes the rows of any table with the open orders' columns (by name).</summary>
		public void ShowOpenOrders(DataTable openOrdersTable)
		{
			OpenOrdersTable table = new OpenOrdersTable(false);
			TableColumns.Refresh(table, openOrdersTable);
			ShowOpenOrders(table);
		}

		public void ShowLiveData(InstrumentInfo instrument, int timeScale, OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection)
		{
			Show(openOrdersTable, openPositionTable, markCollection);
			_chart.ShowData(instrument, timeScale, DateTime.MaxValue, 0, false);
		}

		public void ReplaceInstrument(InstrumentInfo instrument, int timeScale, bool waitResult)
		{
			_chart.ShowData(instrument, timeScale, DateTime.MaxValue, 0, waitResult);
		}

		/// <summary>Scrolls the bar of the time to the left edge; in a new thread, which is returned (and joined with wait).</summary>
		public Thread SetLeftEdge(DateTime dateTime, bool useNewThread, bool wait)
		{
			if (!useNewThread)
			{
				_chart.SetLeftEdge(dateTime);
				return null;
			}
			Thread thread = new Thread(() => _chart.BeginInvoke(new Action(() => _chart.SetLeftEdge(dateTime)))) { IsBackground = true };
			thread.Start();
			if (wait)
			{
				thread.Join();
			}
			return thread;
		}

		public void ExecuteBatch(InstrumentInfo instrument, int timeScale, DateTime dateTime, OpenOrdersTable openOrdersTable,
			OpenPositionTable openPositionTable, Mark[] markCollection, bool inNewThread)
		{
			CurrentBatchState = ChartBatchStates.Executing;
			Show(openOrdersTable, openPositionTable, markCollection);
			_chart.ShowData(instrument, timeScale, DateTime.MaxValue, 0, !inNewThread).ContinueWith(task =>
			{
				_chart.BeginInvoke(new Action(() =>
				{
					if (CurrentBatchState == ChartBatchStates.Executing)
					{
						_chart.SetLeftEdge(dateTime);
						CurrentBatchState = ChartBatchStates.Idle;
					}
				}));
			});
		}

		public void BreakExecutedBatch()
		{
			CurrentBatchState = ChartBatchStates.Broken;
			_chart.CancelRequests();
		}

		/// <summary>Drops the answers awaited; true when there were any.</summary>
		public bool BreakHistoricalDownload(bool waitResult)
		{
			return _chart.CancelRequests();
		}

		public void ShowHistoricalData(InstrumentInfo instrument, int timeScale, DateTime startDateTime, DateTime endDateTime,
			OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection)
		{
			ShowHistoricalData(instrument, timeScale, startDateTime, endDateTime, openOrdersTable, openPositionTable, markCollection, false);
		}

		public IAsyncResult ShowHistoricalData(InstrumentInfo instrument, int timeScale, DateTime startDateTime, DateTime endDateTime,
			OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection, bool inNewThread)
		{
			Show(openOrdersTable, openPositionTable, markCollection);
			return Range(instrument, timeScale, startDateTime, endDateTime, !inNewThread);
		}

		public void ShowHistoricalData(InstrumentInfo instrument, int timeScale, DataRequest dataRequest,
			OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection)
		{
			ShowHistoricalData(instrument, timeScale, dataRequest, openOrdersTable, openPositionTable, markCollection, false);
		}

		public IAsyncResult ShowHistoricalData(InstrumentInfo instrument, int timeScale, DataRequest dataRequest,
			OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection, bool inNewThread)
		{
			Show(openOrdersTable, openPositionTable, markCollection);
			return Request(instrument, timeScale, dataRequest, !inNewThread);
		}

		public void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DateTime endDate, int valueCount, bool waitResult)
		{
			_chart.ShowData(primaryInfo, timeScale, endDate.ToUniversalTime(), valueCount, waitResult);
		}

		public void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DateTime startDate, DateTime endDate, bool waitResult)
		{
			Range(primaryInfo, timeScale, startDate, endDate, waitResult);
		}

		/// <summary>The range, but at most daysRange days back from its end.</summary>
		public void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DateTime startDate, DateTime endDate, int daysRange, bool waitResult)
		{
			Range(primaryInfo, timeScale, daysRange > 0 && endDate.AddDays(-daysRange) > startDate ? endDate.AddDays(-daysRange) : startDate, endDate, waitResult);
		}

		/// <summary>valueCount bars up to the end, but no more than daysRange days of them.</summary>
		public void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DateTime endDate, int valueCount, int daysRange, bool waitResult)
		{
			int count = daysRange > 0 ? Math.Min(valueCount, daysRange * 1440 / Math.Max(1, timeScale)) : valueCount;
			_chart.ShowData(primaryInfo, timeScale, endDate.ToUniversalTime(), count, waitResult);
		}

		public void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DataRequest dataRequest, bool waitResult)
		{
			Request(primaryInfo, timeScale, dataRequest, waitResult);
		}

		private void Show(OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection)
		{
			if (openOrdersTable != null)
			{
				ShowOpenOrders(openOrdersTable);
			}
			if (openPositionTable != null)
			{
				ShowTrades(openPositionTable);
			}
			ShowImages(markCollection);
		}

		private Task Request(InstrumentInfo instrument, int timeScale, DataRequest dataRequest, bool wait)
		{
			return dataRequest.ValueCount > 0
				? _chart.ShowData(instrument, timeScale, dataRequest.EndDate.ToUniversalTime(), dataRequest.ValueCount, wait)
				: Range(instrument, timeScale, dataRequest.StartDate, dataRequest.EndDate, wait);
		}

		private Task Range(InstrumentInfo instrument, int timeScale, DateTime start, DateTime end, bool wait)
		{
			int count = (int)Math.Min(MaximumBars, Math.Max(1, (end - start).TotalMinutes / Math.Max(1, timeScale) + 1));
			return _chart.ShowData(instrument, timeScale, end.ToUniversalTime(), count, wait);
		}
	}
}
