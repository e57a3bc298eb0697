// Stand-in for the DravaRia WPF chart library, written from the new chart's (Chart2) calls: the chart's view model. It
// holds the instruments shown (asking the data manager for their bars), the panels, the accounts and
// providers of the host, and the chart's commands; it draws nothing.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DravaRia.Common;
using DravaRia.Control.Providers;
using DravaRia.Control.ViewModel.Common;
using DravaRia.Control.ViewModel.Configuration;
using DravaRia.DataManager;

namespace DravaRia.Control.ViewModel
{
	public enum DisplaySeriesType
	{
		Instrument,
		Study
	}

	public enum CursorMode
	{
		Locked,
		FreeForm
	}

	/// <summary>The range of time shown; AutoAdjust follows the data.</summary>
	public class TimeRange
	{
		public static readonly TimeRange AutoAdjust = new TimeRange("AutoAdjust");

		private TimeRange(string persistId)
		{
			PersistId = persistId;
		}

		public string PersistId { get; private set; }

		/// <summary>The range saved under the id; AutoAdjust for ids of ranges the chart does not know.</summary>
		internal static TimeRange FromPersistId(string persistId)
		{
			return AutoAdjust;
		}
	}

	public class ChartErrorEventArgs : EventArgs
	{
		public ChartErrorEventArgs(string message)
		{
			Message = message;
		}

		public string Message { get; private set; }
	}

	/// <summary>Tells what kind of state changed: what is saved with the workspace, or only positions.</summary>
	public class ChartStateEventArgs : EventArgs
	{
		public ChartStateEventArgs(bool isPersistable, bool isPositional)
		{
			IsPersistable = isPersistable;
			IsPositional = isPositional;
		}

		public bool IsPersistable { get; private set; }
		public bool IsPositional { get; private set; }
	}

	/// <summary>A series shown on a panel; AdaptedSeries is the data behind it (an InstrumentTimeSeries for instruments).</summary>
	public class DisplaySeries
	{
		internal DisplaySeries(DisplaySeriesType displaySeriesType, object adaptedSeries, PanelViewModel panel)
		{
			DisplaySeriesType = displaySeriesType;
			AdaptedSeries = adaptedSeries;
			Panel = panel;
		}

		public DisplaySeriesType DisplaySeriesType { get; private set; }
		public object AdaptedSeries { get; private set; }
		public PanelViewModel Panel { get; private set; }
	}

	public class DisplaySeriesCollection
	{
		internal readonly List<DisplaySeries> Series = new List<DisplaySeries>();

		public IEnumerable<DisplaySeries> AllSeries
		{
			get { return Series.ToList(); }
		}
	}

	public class PanelViewModel
	{
		internal PanelViewModel(ChartViewModel chart)
		{
			Chart = chart;
		}

		internal ChartViewModel Chart { get; private set; }

		/// <summary>The first instrument series on the panel.</summary>
		public DisplaySeries PrimaryInstrumentSeries
		{
			get { return Chart.DisplaySeriesCollection.Series.FirstOrDefault(series => series.Panel == this && series.DisplaySeriesType == DisplaySeriesType.Instrument); }
		}
	}

	public class PanelViewModelCollection
	{
		internal PanelViewModelCollection(ChartViewModel chart)
		{
			DefaultPanel = new PanelViewModel(chart);
		}

		public PanelViewModel DefaultPanel { get; private set; }
	}

	/// <summary>The host's accounts the chart trades with; the valid ones can trade the primary instrument.</summary>
	public class AccountsViewModel
	{
		public AccountsViewModel()
		{
			Accounts = new ReadOnlyCollection<Account>(new List<Account>());
			ValidAccounts = Accounts;
		}

		public ReadOnlyCollection<Account> Accounts { get; internal set; }
		public IEnumerable<Account> ValidAccounts { get; internal set; }
		public Account SelectedAccount { get; set; }
	}

	internal class RelayCommand : ICommand
	{
		private readonly Action<object> _execute;
		private readonly Func<bool> _canExecute;

		internal RelayCommand(Action<object> execute, Func<bool> canExecute)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add { }
			remove { }
		}

		public bool CanExecute(object parameter)
		{
			return _canExecute();
		}

		public void Execute(object parameter)
		{
			if (CanExecute(parameter))
			{
				_execute(parameter);
			}
		}
	}

	/// <summary>
	/// The chart's state and commands. Instruments added ask the data manager for their bars at the current
	/// time period; printing, saving and copying the picture need the WPF view and are not offered.
	/// </summary>
	public class ChartViewModel : INotifyPropertyChanged, IDisposable
	{
		public const int InstrumentLimit = 20;
		public const int StudyLimit = 20;
		public const string TitleProperty = "Title";
		public const string AddInstrumentOnSelectionProperty = "AddInstrumentOnSelection";
		public const string PrimarySeriesOnDefaultPanelProperty = "PrimarySeriesOnDefaultPanel";

		private bool _addInstrumentOnSelection;
		private bool _suspended;
		private IChartDataManager _dataManager;
		private IPositionsAndOrdersProvider _positionsAndOrdersProvider;

		public ChartViewModel(bool enableOrderManagement)
		{
			EnableOrderManagement = enableOrderManagement;
			PanelViewModelCollection = new PanelViewModelCollection(this);
			DisplaySeriesCollection = new DisplaySeriesCollection();
			Accounts = new AccountsViewModel();
			ChartConfigurationOptionsEventProxy = new ConfigurationPropertyEventProxy(ChartConfigurationOptionsState.CreateDefaultState());
			CurrentTimePeriod = TimePeriod.OneHour;
			CurrentTimeRange = TimeRange.AutoAdjust;
			CursorMode = CursorMode.Locked;
			OpenOrders = Enumerable.Empty<IOpenOrderInfo>();
			Positions = Enumerable.Empty<IPositionInfo>();
			AddInstrumentCommand = new RelayCommand(instrument => SelectInstrument((Instrument)instrument), () => true);
			CloneChartCommand = new RelayCommand(parameter => OnEvent(CloneChart, EventArgs.Empty), () => true);
			PrintChartCommand = new RelayCommand(parameter => { }, () => false);
			PrintPreviewChartCommand = PrintChartCommand;
			SaveChartCommand = PrintChartCommand;
			CopyChartCommand = PrintChartCommand;
			ShowConfigurationWindowCommand = PrintChartCommand;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler<ChartErrorEventArgs> ErrorOccurred;
		public event EventHandler<ChartStateEventArgs> StateChanged;
		public event EventHandler CloneChart;

		public bool EnableOrderManagement { get; private set; }
		public bool SuppressRightClick { get; set; }
		public bool Hidden { get; set; }
		public bool Printing { get; private set; }
		public PanelViewModelCollection PanelViewModelCollection { get; private set; }
		public DisplaySeriesCollection DisplaySeriesCollection { get; private set; }
		public AccountsViewModel Accounts { get; private set; }
		public ConfigurationPropertyEventProxy ChartConfigurationOptionsEventProxy { get; private set; }
		public TimePeriod CurrentTimePeriod { get; set; }
		public TimeRange CurrentTimeRange { get; set; }
		public CursorMode CursorMode { get; set; }
		public IEnumerable<IOpenOrderInfo> OpenOrders { get; private set; }
		public IEnumerable<IPositionInfo> Positions { get; private set; }
		public ICommand AddInstrumentCommand { get; private set; }
		public ICommand CloneChartCommand { get; private set; }
		public ICommand PrintChartCommand { get; private set; }
		public ICommand PrintPreviewChartCommand { get; private set; }
		public ICommand SaveChartCommand { get; private set; }
		public ICommand CopyChartCommand { get; private set; }
		public ICommand ShowConfigurationWindowCommand { get; private set; }
		internal DispatcherTimeoutTimer TimeoutTimer { get; private set; }
		internal IDateTimeFormattingProvider DateTimeFormattingProvider { get; private set; }
		internal IProfileSettingsProvider ProfileSettingsProvider { get; private set; }
		internal IChartDefaultSettingsProvider DefaultSettingsProvider { get; private set; }
		internal IPricesProvider PricesProvider { get; private set; }
		internal IMessagingProvider MessagingProvider { get; private set; }

		/// <summary>Whether picking an instrument adds it (true) or replaces the primary one (false).</summary>
		public bool AddInstrumentOnSelection
		{
			get { return _addInstrumentOnSelection; }
			set
			{
				_addInstrumentOnSelection = value;
				OnPropertyChanged(AddInstrumentOnSelectionProperty);
			}
		}

		public DisplaySeries PrimarySeriesOnDefaultPanel
		{
			get { return PanelViewModelCollection.DefaultPanel.PrimaryInstrumentSeries; }
		}

		/// <summary>The instruments shown and the period, e.g. "EURUSD, GBPUSD - 1 Hour"; empty without instruments.</summary>
		public string Title
		{
			get
			{
				string symbols = string.Join(", ", Instruments.Select(instrument => instrument.Symbol));
				return symbols.Length == 0 ? string.Empty : symbols + " - " + CurrentTimePeriod.Name;
			}
		}

		/// <summary>While suspended no bars are asked for; resuming asks again for every instrument.</summary>
		public bool Suspended
		{
			get { return _suspended; }
			set
			{
				_suspended = value;
				if (!value)
				{
					RequestBars(DisplaySeriesCollection.Series.Select(series => series.AdaptedSeries).OfType<InstrumentTimeSeries>());
				}
			}
		}

		internal IEnumerable<Instrument> Instruments
		{
			get { return DisplaySeriesCollection.Series.Select(series => series.AdaptedSeries).OfType<InstrumentTimeSeries>().Select(series => series.Instrument); }
		}

		public void InitializeDataManager(IChartDataManager dataManager)
		{
			_dataManager = dataManager;
			RequestBars(DisplaySeriesCollection.Series.Select(series => series.AdaptedSeries).OfType<InstrumentTimeSeries>());
		}

		public void SetTimeoutTimer(DispatcherTimeoutTimer timeoutTimer)
		{
			TimeoutTimer = timeoutTimer;
		}

		public void SetDateTimeFormattingProvider(IDateTimeFormattingProvider dateTimeFormattingProvider)
		{
			DateTimeFormattingProvider = dateTimeFormattingProvider;
		}

		public void SetProfileSettingsProvider(IProfileSettingsProvider profileSettingsProvider)
		{
			ProfileSettingsProvider = profileSettingsProvider;
		}

		public void SetDefaultSettingsProvider(IChartDefaultSettingsProvider defaultSettingsProvider)
		{
			DefaultSettingsProvider = defaultSettingsProvider;
		}

		/// <summary>Takes the host's prices and asks for those of the instruments shown.</summary>
		public void SetPricesProvider(IPricesProvider pricesProvider)
		{
			PricesProvider = pricesProvider;
			foreach (Instrument instrument in Instruments.ToList())
			{
				pricesProvider.Subscribe(instrument);
			}
		}

		public void SetMessagingProvider(IMessagingProvider messagingProvider)
		{
			MessagingProvider = messagingProvider;
		}

		/// <summary>Takes the host's orders, positions and accounts, and asks for them.</summary>
		public void SetPositionsAndOrdersProvider(IPositionsAndOrdersProvider positionsAndOrdersProvider)
		{
			_positionsAndOrdersProvider = positionsAndOrdersProvider;
			positionsAndOrdersProvider.OpenOrdersUpdated += (sender, e) => OpenOrders = e.OpenOrders;
			positionsAndOrdersProvider.PositionsUpdated += (sender, e) => Positions = e.Positions;
			positionsAndOrdersProvider.AccountsUpdated += (sender, e) =>
			{
				Accounts.Accounts = e.Accounts;
				Accounts.SelectedAccount = e.DefaultAccount;
				UpdateValidAccounts();
			};
			positionsAndOrdersProvider.RefreshOpenOrders();
			positionsAndOrdersProvider.RefreshPositions();
		}

		/// <summary>Adds an instrument's series to the panel and asks for its bars.</summary>
		public void AddInstrument(Instrument instrument, PanelViewModel panel)
		{
			if (Instruments.Count() >= InstrumentLimit)
			{
				throw new InstrumentLimitExceededException(InstrumentLimit);
			}
			DisplaySeries primary = PrimarySeriesOnDefaultPanel;
			InstrumentTimeSeries series = new InstrumentTimeSeries(instrument);
			DisplaySeriesCollection.Series.Add(new DisplaySeries(DisplaySeriesType.Instrument, series, panel));
			OnInstrumentsChanged(primary, true);
			RequestBars(new[] { series });
			SubscribePrice(instrument);
		}

		public void ReplaceInstrument(Instrument instrument, PanelViewModel panel)
		{
			ReplaceInstrument(instrument, panel, true);
		}

		/// <summary>Replaces the panel's primary instrument (or adds it to an empty panel); notifyStateChanged false keeps it from counting as a change of the saved state.</summary>
		public void ReplaceInstrument(Instrument instrument, PanelViewModel panel, bool notifyStateChanged)
		{
			DisplaySeries primary = PrimarySeriesOnDefaultPanel;
			DisplaySeries old = panel.PrimaryInstrumentSeries;
			InstrumentTimeSeries series = new InstrumentTimeSeries(instrument);
			DisplaySeries replacement = new DisplaySeries(DisplaySeriesType.Instrument, series, panel);
			int index = old == null ? 0 : DisplaySeriesCollection.Series.IndexOf(old);
			if (old != null)
			{
				DisplaySeriesCollection.Series.Remove(old);
			}
			DisplaySeriesCollection.Series.Insert(index, replacement);
			OnInstrumentsChanged(primary, notifyStateChanged);
			RequestBars(new[] { series });
			SubscribePrice(instrument);
		}

		/// <summary>Keeps a study of a saved state (the stand-in computes no studies).</summary>
		internal void AddStudy(Persisting.StateContainers.DisplayStudySeriesState study)
		{
			DisplaySeriesCollection.Series.Add(new DisplaySeries(DisplaySeriesType.Study, study, PanelViewModelCollection.DefaultPanel));
		}

		/// <summary>Stops waiting for the bars asked for.</summary>
		public void CancelDataLoad()
		{
			if (_dataManager != null)
			{
				_dataManager.CancelRequests();
			}
		}

		public void Dispose()
		{
			CancelDataLoad();
			if (_positionsAndOrdersProvider != null)
			{
				_positionsAndOrdersProvider.StopOpenOrdersUpdates();
				_positionsAndOrdersProvider.StopPositionsUpdates();
			}
		}

		internal void OnStateChanged(bool isPersistable)
		{
			OnEvent(StateChanged, new ChartStateEventArgs(isPersistable, !isPersistable));
		}

		private void SelectInstrument(Instrument instrument)
		{
			if (AddInstrumentOnSelection)
			{
				AddInstrument(instrument, PanelViewModelCollection.DefaultPanel);
			}
			else
			{
				ReplaceInstrument(instrument, PanelViewModelCollection.DefaultPanel);
			}
		}

		private void OnInstrumentsChanged(DisplaySeries previousPrimary, bool notifyStateChanged)
		{
			if (PrimarySeriesOnDefaultPanel != previousPrimary)
			{
				OnPropertyChanged(PrimarySeriesOnDefaultPanelProperty);
				UpdateValidAccounts();
			}
			OnPropertyChanged(TitleProperty);
			if (notifyStateChanged)
			{
				OnStateChanged(true);
			}
		}

		private void UpdateValidAccounts()
		{
			InstrumentTimeSeries primary = PrimarySeriesOnDefaultPanel == null ? null : (InstrumentTimeSeries)PrimarySeriesOnDefaultPanel.AdaptedSeries;
			Accounts.ValidAccounts = _positionsAndOrdersProvider != null && primary != null
				? _positionsAndOrdersProvider.GetValidAccounts(primary.Instrument, Accounts.Accounts).ToList()
				: Accounts.Accounts;
		}

		private void SubscribePrice(Instrument instrument)
		{
			if (PricesProvider != null)
			{
				PricesProvider.Subscribe(instrument);
			}
		}

		private void RequestBars(IEnumerable<InstrumentTimeSeries> series)
		{
			if (_dataManager == null || _suspended)
			{
				return;
			}
			foreach (InstrumentTimeSeries instrumentSeries in series.ToList())
			{
				InstrumentTimeSeries target = instrumentSeries;
				_dataManager.RequestBars(target.Instrument, CurrentTimePeriod, 300, (bars, error) =>
				{
					if (error != null)
					{
						OnEvent(ErrorOccurred, new ChartErrorEventArgs(error.Message));
					}
					else
					{
						target.Bars = bars;
					}
				});
			}
		}

		private void OnEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null)
			{
				handler(this, args);
			}
		}

		private void OnEvent(EventHandler handler, EventArgs args)
		{
			if (handler != null)
			{
				handler(this, args);
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
