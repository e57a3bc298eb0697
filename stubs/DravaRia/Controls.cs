// Stand-in for the DravaRia WPF chart library, written from the new chart's (Chart2) calls: the WPF controls a chart is
// made of. They can be placed and bound to a view model; the chart view shows the instruments and their
// last price as text rather than drawing them.

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DravaRia.Control.ViewModel;
using DravaRia.DataManager;

namespace DravaRia.Control.Controls
{
	/// <summary>The chart's toolbar: the host's items first, then the chart's (ChartControl.InitializeToolBar).</summary>
	public class ToolBar : System.Windows.Controls.ToolBar
	{
	}

	/// <summary>Chooses the period of the bars of the chart bound as DataContext.</summary>
	public class PeriodAndRangeSelector : ComboBox
	{
		public PeriodAndRangeSelector()
		{
			ItemsSource = TimePeriod.AllTimePeriods.ToList();
			DisplayMemberPath = "Name";
			SelectionChanged += (sender, e) =>
			{
				ChartViewModel viewModel = DataContext as ChartViewModel;
				if (viewModel != null && SelectedItem != null)
				{
					viewModel.CurrentTimePeriod = (TimePeriod)SelectedItem;
				}
			};
		}
	}

	/// <summary>Shown while data loads; its cancel button raises CancelRequested.</summary>
	public class WaitingProcessInteractionControl : ContentControl
	{
		public WaitingProcessInteractionControl()
		{
			Button cancel = new Button { Content = "Cancel", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
			cancel.Click += (sender, e) =>
			{
				EventHandler handler = CancelRequested;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			};
			Content = cancel;
			Visibility = Visibility.Collapsed;
		}

		public event EventHandler CancelRequested;
	}
}

namespace DravaRia.Control.View
{
	/// <summary>The chart's pane: it lists the chart's instruments with their last price (the host's, else the last close) and the time of their last bar.</summary>
	public class ChartView : ContentControl, IDisposable
	{
		private readonly TextBlock _text = new TextBlock { Margin = new Thickness(8) };
		private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
		private ChartViewModel _viewModel;

		public ChartView()
		{
			Content = _text;
			Focusable = true;
			_timer.Tick += (sender, e) => Refresh();
		}

		public void Initialize(ChartViewModel viewModel)
		{
			_viewModel = viewModel;
			_timer.Start();
			Refresh();
		}

		/// <summary>Called by the host for each key while the chart has the focus; the view shows the latest state.</summary>
		public void HandleKeyEvent()
		{
			Refresh();
		}

		public void Dispose()
		{
			_timer.Stop();
		}

		private void Refresh()
		{
			if (_viewModel != null)
			{
				_text.Text = _viewModel.Title + Environment.NewLine + string.Join(Environment.NewLine, _viewModel.DisplaySeriesCollection.AllSeries
					.Select(series => series.AdaptedSeries).OfType<InstrumentTimeSeries>()
					.Select(series => series.Instrument.Symbol + "  " + (series.Bars.Count > 0 ? LastPrice(series).ToString("G6") + "  " + LastBarTime(series) : "...")));
			}
		}

		private double LastPrice(InstrumentTimeSeries series)
		{
			double price = _viewModel.PricesProvider != null ? _viewModel.PricesProvider.GetLastPrice(series.Instrument) : double.NaN;
			return double.IsNaN(price) ? series.Bars[series.Bars.Count - 1].Close : price;
		}

		/// <summary>In the host's time zone, else in UTC.</summary>
		private static string LastBarTime(InstrumentTimeSeries series)
		{
			TimeZoneInfo zone = TimeZoneProvider.Provider != null ? TimeZoneProvider.Provider.TimeZone : TimeZoneInfo.Utc;
			return TimeZoneInfo.ConvertTimeFromUtc(series.Bars[series.Bars.Count - 1].Time, zone).ToString("g");
		}
	}
}
