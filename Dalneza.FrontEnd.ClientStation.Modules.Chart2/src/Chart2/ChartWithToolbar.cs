#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Diagnostics.CodeAnalysis;

using DravaRia.Common;
using DravaRia.Control;
using DravaRia.Control.Controls;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;
using DravaRia.Control.Providers;
using DravaRia.Control.ViewModel;
using DravaRia.Control.ViewModel.Common;
using DravaRia.DataManager;
using DravaRia.JsonDataFeed;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication.Clients;

using System.Collections;
using Font = System.Drawing.Font;
using System.ComponentModel;
using System.Windows;

#endregion

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2
{
	/// <summary>
	/// User control with chart control and toolbar.
	/// </summary>
	public partial class ChartWithToolbar : System.Windows.Controls.UserControl, IDisposable
	{
		#region Constants

		/// <summary>
		/// Ratio between picas and Windows DPI that allows to use font size in points counted on the desktop, not the screen.
		/// </summary>
		private const double PointsToDPI = 4.0 / 3.0;

		#endregion

		#region Private fields

		private readonly ChartViewModel _viewModel;
		private IChartDataManager _chartDataManager;
		private InstrumentSelectorSingle _instrumentSelector;
		private WindowsFormsHost _instrumentSelectorHost;
		private readonly IShellMethods _shell;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes new instance of this class with the given providers for the toolbar items.
		/// </summary>
		/// <param name="localizationProvider">Provides localized strings.</param>
		/// <param name="priceFormattingProvider">Provides formatting rules for prices.</param>
		/// <param name="dateTimeFormattingProvider">Provides date and time formatting rules.</param>
		/// <param name="iconsProvider">Provides icons.</param>
		/// <param name="timeZoneProvider">Provides timezone info.</param>
		/// <param name="fixedFont">Font for axes</param>
		/// <param name="moduleProperties">Module configuration</param>
		/// <param name="shell">Reference to shell</param>
		/// <param name="enableOrderManagement">Flag indicating if position and order management is enabled.</param>
		internal ChartWithToolbar(ILocalizationProvider localizationProvider,
								  IPriceFormattingProvider priceFormattingProvider,
								  IDateTimeFormattingProvider dateTimeFormattingProvider,

								  IIconsProvider iconsProvider,
								  ITimeZoneProvider timeZoneProvider,

								  Font fixedFont,
								  Chart2Module.ModuleProperties moduleProperties,
								  IShellMethods shell
								  , bool enableOrderManagement)
		{
			// Only the providers and shell are checked here. fixedFont and moduleProperties are
			// dereferenced below, so they must be non-null as well.
			if (localizationProvider == null)
			{
				throw new ArgumentNullException("localizationProvider");
			}

			if (priceFormattingProvider == null)
			{
				throw new ArgumentNullException("priceFormattingProvider");
			}

			if (dateTimeFormattingProvider == null)
			{
				throw new ArgumentNullException("dateTimeFormattingProvider");
			}

			if (iconsProvider == null)
			{
				throw new ArgumentNullException("iconsProvider");
			}

			if (timeZoneProvider == null)
			{
				throw new ArgumentNullException("timeZoneProvider");
			}

			if (shell == null)
			{
				throw new ArgumentNullException("shell");
			}

			_shell = shell;

			// set the provider objects
			LocalizedStrings.SetProvider(localizationProvider);
			// Points are 1/72 inch and WPF font sizes are in 1/96-inch units, so multiplying by
			// 4/3 keeps the size on screen. For example, a 9 pt font becomes FontSize 12.
			var axesFontFamily = new System.Windows.Media.FontFamily(fixedFont.FontFamily.Name);
			var axesFontSize = fixedFont.SizeInPoints * PointsToDPI;
			var contentFont = moduleProperties.FontConfiguration.ToFont();
			var contentFontFamily = new System.Windows.Media.FontFamily(contentFont.FontFamily.Name);
			var contentFontSize = contentFont.SizeInPoints * PointsToDPI;
			// The localization, formatting, icons and time zone providers are set on shared types
			// rather than on this instance's view model.
			FormattingProvider.SetProvider(priceFormattingProvider, alwaysShowFullDateTime: false, axesFontSize: axesFontSize, axesFontFamily: axesFontFamily, contentFontSize: contentFontSize, contentFontFamily: contentFontFamily);
			IconsProvider.SetProvider(iconsProvider);
			// Forces left-to-right layout regardless of the inherited flow direction.
			FlowDirection = System.Windows.FlowDirection.LeftToRight;
			TimeZoneProvider.SetProvider(timeZoneProvider);

			// create the chart view model and set it as the data context
			_viewModel = new ChartViewModel(enableOrderManagement)
			{
				SuppressRightClick = false
			};

			// set the timeout timer
			_viewModel.SetTimeoutTimer(new DispatcherTimeoutTimer());

			// Detached again in Dispose.
			_viewModel.PropertyChanged += ChartViewModel_PropertyChanged;

			_viewModel.ChartConfigurationOptionsEventProxy.PropertyChanged += ConfigurationPropertyEventProxy_PropertyChanged;

			// set the date time formatting provider
			_viewModel.SetDateTimeFormattingProvider(dateTimeFormattingProvider);
			DataContext = _viewModel;

			// set resource dictionary for the chart content
#pragma warning disable LAA1003 // Resources used by WPF must be leaked
			Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary { Source = new Uri(@"/ChartControl2;component/Resources/PlatformCommonResources.xaml", UriKind.Relative) });
#pragma warning restore LAA1003 // Resources used by WPF must be leaked

			InitializeComponent();

			// set content font
			SetFont(contentFont);

			// This must run before InitializeToolBar, which inserts _instrumentSelectorHost into
			// the toolbar. It reads _viewModel for the cue text, so the view model must already
			// exist.
			InitializeInstrumentSelector();

			InitializeToolBar();

			// This needs both Toolbar from InitializeComponent and the selector host, so it runs
			// only after both are created.
			ShowToolbar = moduleProperties.ShowToolbar;

			// workaround for a bug in windowsforms host
			_instrumentSelector.Font = fixedFont;
			_instrumentSelector.SelectorFont = fixedFont; //IT is import to set Font before SelectorFont

			chartView.Initialize(_viewModel);
		}

		private void InitializeInstrumentSelector()
		{
			// The host below is given the same 110 by 21 size as its child.
			_instrumentSelector = new InstrumentSelectorSingle { Width = 110, Height = 21 };
			_instrumentSelector.InstrumentSelected += InstrumentSelector_InstrumentSelected;
			_instrumentSelector.Initialize(_shell, null, _shell.Instruments, Chart2Module.SupportedTypes, 0, _shell.InstrumentDisplayMode, null);
			_instrumentSelector.SetShowCurrentItemIcon(false);
			_instrumentSelector.ShowItemDescription = false;
			_instrumentSelector.SetShowDropDownButton(false);
			_instrumentSelector.SetShowButtonsPermanently(true);
			_instrumentSelectorHost = new WindowsFormsHost { Child = _instrumentSelector, Width = 110.0, Height = 21.0 };

			// Init CueText
			SetCueText();
		}

		/// <summary>
		/// Unhooked in Dispose from the first button found under the selector.
		/// </summary>
		private void InstrumentButton_PreviewKeyDown(object s, PreviewKeyDownEventArgs e)
		{
			// Pressing Return on the selector's button opens the selector.
			if (e.KeyCode == Keys.Return)
			{
				_instrumentSelector.ShowSelector();
			}
		}

		/// <summary>
		/// Breadth-first search below root that returns the shallowest control of type T. The root
		/// itself is never tested, and the result is null when nothing matches.
		/// </summary>
		private T GetFirst<T>(System.Windows.Forms.Control root) where T : System.Windows.Forms.Control
		{
			var queue = new Queue<System.Windows.Forms.Control>(root.Controls.Cast<System.Windows.Forms.Control>());
			while (queue.Count > 0)
			{
				var currentInQueue = queue.Dequeue();
				var currentCtrlToReturn = currentInQueue as T;
				if (currentCtrlToReturn != null)
					return currentCtrlToReturn;

				foreach (System.Windows.Forms.Control ctrl in currentInQueue.Controls)
					queue.Enqueue(ctrl);
			}
			return null;
		}

		#endregion

		#region Events

		#region Handling events

		private void InstrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)

		{
			// Nothing is added when the event fires without a selection.
			if (_instrumentSelector.SelectedInstrumentData == null) return;

			try
			{
				var instrument = ChartControlHelper.GetChartInstrument(_instrumentSelector.SelectedInstrumentData, _shell);

				_viewModel.AddInstrumentCommand.Execute(instrument);
				// Clearing the selection leaves the selector empty for the next pick.
				_instrumentSelector.SetSelectedInstrumentData(null);
			}
			catch (Exception ex)
			{
				// Non-critical errors are logged and swallowed so a failed add does not escape the
				// selector's event. The null-conditional covers a selection that is already
				// cleared.
				ClientStation.Log.Debug($"Error adding instrument {_instrumentSelector.SelectedInstrumentData?.Symbol ?? string.Empty}.", ex);
				// Critical exceptions are rethrown unchanged.
				if (Util.IsCriticalException(ex))
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Cancelling from the waiting indicator stops the pending data load.
		/// </summary>
		private void WaitingProcessInteractionControl_CancelRequested(object sender, EventArgs e)

		{
			_viewModel.CancelDataLoad();
		}

		/// <summary>
		/// Keeps the cue text in step with whether a selection adds or sets an instrument.
		/// </summary>
		private void ChartViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == ChartViewModel.AddInstrumentOnSelectionProperty)
			{
				SetCueText();
			}
		}

		/// <summary>
		/// Keeps the toolbar visibility in step with the chart configuration option.
		/// </summary>
		private void ConfigurationPropertyEventProxy_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == DravaRia.Control.ViewModel.Configuration.ConfigurationPropertyEventProxy.ShowToolbarProperty)
			{
				ShowToolbar = _viewModel.ChartConfigurationOptionsEventProxy.ShowToolbar;
			}
		}

		private void SetCueText()

		{
			// Whichever mode is active decides whether the cue text offers to add an instrument or
			// to set one.
			if (_viewModel.AddInstrumentOnSelection)
			{
				_instrumentSelector.CueText = Strings.InstrumentSelector_AddInstrument;
			}
			else
			{
				_instrumentSelector.CueText = Strings.InstrumentSelector_SetInstrument;
			}
		}

		#endregion

		#endregion

		#region Public member

		#region IDisposable implementation

		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The flag is set before any teardown, so a repeated or re-entrant call does nothing.
			if (!IsDisposed & disposing)
			{
				IsDisposed = true;
				chartView.Dispose();

				// Handlers are detached before the view model is disposed, so late notifications
				// no longer reach this control.
				_viewModel.PropertyChanged -= ChartViewModel_PropertyChanged;
				_viewModel.ChartConfigurationOptionsEventProxy.PropertyChanged -= ConfigurationPropertyEventProxy_PropertyChanged;
				_viewModel.Dispose();
				// _chartDataManager stays null until InitializeConnection runs, and the as-cast
				// then skips disposal.
				var disposable = _chartDataManager as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}

				// Unhook the event
				_instrumentSelector.InstrumentSelected -= InstrumentSelector_InstrumentSelected;
				// Only the first button found breadth-first is unhooked.
				var c = GetFirst<System.Windows.Forms.Button>(_instrumentSelector);
				if (c != null)
				{
					c.PreviewKeyDown -= InstrumentButton_PreviewKeyDown;
				}
				_instrumentSelector.Dispose();
				_instrumentSelectorHost.Dispose();

				waitingIndicator.CancelRequested -= WaitingProcessInteractionControl_CancelRequested;
				// The indicator is removed from the visual tree and the field cleared, so nothing
				// is reached through it after disposal.
				LayoutRoot.Children.Remove(waitingIndicator);
				waitingIndicator = null;
			}
		}

		#endregion

		/// <summary>
		/// Initializes To be used for View orders---chart connection
		/// </summary>
		public void InitializeConnection(ConnectionInfo connectionInfo, IInstrumentDataFeedFactory dataFeedFactory, bool useBatching)
		{
			if (connectionInfo == null)
			{
				throw new ArgumentNullException("connectionInfo");
			}

			if (dataFeedFactory == null)
			{
				throw new ArgumentNullException("dataFeedFactory");
			}

			// The same invoker is handed to the feed factory and the data manager, so both marshal
			// callbacks onto this control's dispatcher.
			var marshalledInvoke = new DispatcherInvoker(Dispatcher);

			// The factory is initialized before the data manager is built on top of it.
			dataFeedFactory.Initialize(connectionInfo, marshalledInvoke, useBatching);

			_chartDataManager = new ChartDataManager(marshalledInvoke, dataFeedFactory);

			_viewModel.InitializeDataManager(_chartDataManager);
		}

		/// <summary>
		/// Initializes toolbar and adds toolbar controls to the chart content.
		/// </summary>
		private void InitializeToolBar()
		{
			Toolbar.Items.Insert(0, _instrumentSelectorHost);
			ChartControl.InitializeToolBar(Toolbar, _viewModel);
		}

		/// <summary>
		/// Persists the restorable parts of the state of the chart control for persistent storage.
		/// </summary>
		/// <param name="instrumentPersisting">Persisting information for instruments.</param>
		public ChartViewModelPersistableState PersistPersistableState(IInstrumentPersisting instrumentPersisting)
		{
			// Captures only the persistable parts; the positional state is taken separately by
			// PersistPositionalState.
			return new ChartViewModelPersistableState(_viewModel, instrumentPersisting);
		}

		/// <summary>
		/// Gets a copy of the positional state of the control.
		/// </summary>
		/// <remarks>
		/// The positional state is not persistable since this state cannot be restored if it is not associated to an instrument.
		/// </remarks>
		public ChartViewModelPositionalState PersistPositionalState()
		{
			return new ChartViewModelPositionalState(_viewModel);
		}

		/// <summary>
		/// Restores the state of an earlier persisted control.
		/// </summary>
		/// <param name="state">Persisted state of the control.</param>
		/// <param name="instrumentPersisting">Persisting facility for the instrument.</param>
		/// <exception cref="ArgumentNullException">Thrown if the <paramref name="state"/> argument is null (Nothing in VB).</exception>
		public void RestorePersistableState(ChartViewModelPersistableState state, IInstrumentPersisting instrumentPersisting)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state");
			}

			// The restore is delegated to the state object together with the instrument persisting
			// facility.
			state.RestoreObject(_viewModel, instrumentPersisting);
		}

		/// <summary>
		/// Restores part of the state which has not been possible to restore until after instrument state is kown.
		/// </summary>
		/// <param name="state">State of the <see cref="ChartViewModel"/> instance to restore from.</param>
		/// <exception cref="ArgumentNullException">Thrown if the <paramref name="state"/> argument is null (Nothing in VB).</exception>
		public void RestorePositionalState(ChartViewModelPositionalState state)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state");
			}

			// Meant to run after the instrument state is restored, since positions depend on it.
			state.RestoreObject(_viewModel);
		}

		/// <summary>
		/// Adds the given instruments to the chart view.
		/// </summary>
		/// <param name="instruments">Instruments to add.</param>
		public void AddInstruments(InstrumentDataList instruments)
		{
			// Add mode is turned on when more than one instrument arrives or the default panel
			// already has a primary series. A single instrument on an empty chart therefore leaves
			// the selector in set mode. An empty list adds nothing and only updates the flag.
			if (instruments.Count > 1 || _viewModel.PanelViewModelCollection.DefaultPanel.PrimaryInstrumentSeries != null)
			{
				_viewModel.AddInstrumentOnSelection = true;
			}
			else
			{
				_viewModel.AddInstrumentOnSelection = false;
			}

			foreach (var instrument in instruments)
			{
				_viewModel.AddInstrument(ChartControlHelper.GetChartInstrument(instrument, _shell), _viewModel.PanelViewModelCollection.DefaultPanel);
			}
		}

		/// <summary>
		/// Replaces the current instruments in the chart view with newly given instruments.
		/// </summary>
		public void ReplaceInstruments(InstrumentDataList instruments)
		{
			// Needs at least one instrument, because the first one is read by index. The first
			// instrument replaces the default panel's instrument and the rest are added. For
			// example, three instruments give one replace and two adds, ending in add mode.
			_viewModel.AddInstrumentOnSelection = false;

			_viewModel.ReplaceInstrument(ChartControlHelper.GetChartInstrument(instruments[0], _shell), _viewModel.PanelViewModelCollection.DefaultPanel);

			if (instruments.Count > 1)
			{
				_viewModel.AddInstrumentOnSelection = true;
			}

			for (var i = 1; i < instruments.Count; i++)
			{
				_viewModel.AddInstrument(ChartControlHelper.GetChartInstrument(instruments[i], _shell), _viewModel.PanelViewModelCollection.DefaultPanel);
			}
		}

		public void SetDefaultInstrument(InstrumentData instrument)

		{
			_viewModel.ReplaceInstrument(ChartControlHelper.GetChartInstrument(instrument, _shell), _viewModel.PanelViewModelCollection.DefaultPanel, false);
		}

		public InstrumentData GetDefaultInstrument()

		{
			InstrumentData retval = null;
			// Returns null when the default panel has no primary series or that series does not
			// adapt an InstrumentTimeSeries.
			if (_viewModel.PrimarySeriesOnDefaultPanel != null)
			{
				var instrumentTimeSeries = _viewModel.PrimarySeriesOnDefaultPanel.AdaptedSeries as InstrumentTimeSeries;
				if (instrumentTimeSeries != null)
				{
					retval = ChartControlHelper.GetInstrumentData(_shell, instrumentTimeSeries.Instrument);
				}
			}
			return retval;
		}

		/// <summary>
		/// Returns MITS2 instruments for all active and loaded series.
		/// </summary>
		public List<InstrumentData> GetInstruments()

		{
			var retval = new List<InstrumentData>();
			// Every series of type Instrument is expected to adapt an InstrumentTimeSeries,
			// because the cast result is dereferenced directly.
			foreach (var displaySeries in _viewModel.DisplaySeriesCollection.AllSeries.Where(s => s.DisplaySeriesType == DisplaySeriesType.Instrument))
			{
				var instrumentTimeSeries = displaySeries.AdaptedSeries as InstrumentTimeSeries;
				var instrumentData = ChartControlHelper.GetInstrumentData(_shell, instrumentTimeSeries.Instrument);
				retval.Add(instrumentData);
			}
			return retval;
		}

		/// <summary>
		/// Suspend chartview data processing
		/// </summary>
		public void Suspend()
		{
			// Sets the view model's Suspended flag; Resume clears it again.
			_viewModel.Suspended = true;
		}

		/// <summary>
		/// Resume chartview data processsing
		/// </summary>
		public void Resume()
		{
			_viewModel.Suspended = false;
		}

		/// <summary>
		/// Hide ChartView
		/// </summary>
		public bool Hidden
		{
			get { return _viewModel.Hidden; }
			set
			{
				_viewModel.Hidden = value;
			}
		}

		/// <summary>
		/// Sets the provider that provides access to positions and orders.
		/// </summary>
		/// <param name="positionsAndOrderProvider">The provider for positions and orders.</param>
		internal void SetPositionsAndOrderProvider(IPositionsAndOrdersProvider positionsAndOrderProvider)
		{
			_viewModel.SetPositionsAndOrdersProvider(positionsAndOrderProvider);
		}

		/// <summary>
		/// Sets the profile settings provider.
		/// </summary>
		/// <param name="profileSettingsProvider">The provider for profile settings.</param>
		internal void SetChartProfileSettingsProvider(IProfileSettingsProvider profileSettingsProvider)
		{
			_viewModel.SetProfileSettingsProvider(profileSettingsProvider);
		}

		/// <summary>
		/// Sets the default settings provider.
		/// </summary>
		/// <param name="defaultsProvider">The provider for default settings.</param>
		internal void SetChartDefaultSettingsProvider(IChartDefaultSettingsProvider defaultsProvider)
		{
			_viewModel.SetDefaultSettingsProvider(defaultsProvider);
		}

		/// <summary>
		/// Sets the prices provider for the security names and estimated profit and loss.
		/// </summary>
		/// <param name="pricesProvider">The price provider.</param>
		internal void SetPricesProvider(IPricesProvider pricesProvider)
		{
			_viewModel.SetPricesProvider(pricesProvider);
		}

		internal void SetMessagingProvider(IMessagingProvider messagingProvider)
		{
			_viewModel.SetMessagingProvider(messagingProvider);
		}

		/// <summary>
		/// Sets the currency provider.
		/// </summary>
		/// <param name="currencyProvider">The currency provider.</param>
		internal void SetCurrencyProvider(ICurrencyProvider currencyProvider)
		{
			// Goes to the shared CurrencyProvider rather than to this instance's view model.
			CurrencyProvider.SetProvider(currencyProvider);
		}

		/// <summary>
		/// Sets the provider that gives access to date and time formatting.
		/// </summary>
		internal void SetDateTimeFormattingProvider(IDateTimeFormattingProvider formattingProvider)
		{
			if (formattingProvider == null)
			{
				throw new ArgumentNullException("formattingProvider");
			}

			// Null is rejected here before it reaches the view model.
			_viewModel.SetDateTimeFormattingProvider(formattingProvider);
		}

		/// <summary>
		/// Sets font of the chart control.
		/// </summary>
		/// <param name="font">Font</param>
		public void SetFont(Font font)
		{
			var wpfFontName = new System.Windows.Media.FontFamily(font.FontFamily.Name);
			// Same points-to-WPF-units conversion as in the constructor. For example, 12 pt
			// becomes 16.
			var wpfFontSize = font.SizeInPoints * PointsToDPI;

			FontFamily = wpfFontName;
			FontSize = wpfFontSize;
		}

		/// <summary>
		/// Refreshes view of recently traded instruments.
		/// </summary>
		public void RefreshRecentlyTradedInstruments()
		{
			_instrumentSelector.RefreshRecentlyTradedInstruments();
		}

		/// <summary>
		/// Gets or sets type of instruments displayed by the instrument selector.
		/// </summary>
		public InstrumentDisplayMode InstrumentDisplayMode
		{
			get
			{
				return _instrumentSelector.DisplayMode;
			}
			set
			{
				_instrumentSelector.SetDisplayMode(value);
			}
		}

		/// <summary>
		/// Gets a reference to the view model of the chart control.
		/// </summary>
		public ChartViewModel ViewModel
		{
			get { return _viewModel; }
		}

		internal WindowsFormsHost InstrumentSelectorHost
		{
			get { return _instrumentSelectorHost; }
		}

		public bool ShowToolbar
		{
			// Only the toolbar is read, and the setter keeps the border, toolbar and selector host
			// in the same state.
			get { return Toolbar.Visibility == Visibility.Visible; }
			set
			{
				if (value)
				{
					ToolbarBorder.Visibility = Visibility.Visible;
					Toolbar.Visibility = Visibility.Visible;
					_instrumentSelectorHost.Visibility = Visibility.Visible;
				}
				else
				{
					ToolbarBorder.Visibility = Visibility.Collapsed;
					Toolbar.Visibility = Visibility.Collapsed;
					_instrumentSelectorHost.Visibility = Visibility.Collapsed;
				}
			}
		}

		public bool AddInstrumentOnSelection
		{
			get { return _viewModel.AddInstrumentOnSelection; }
		}

		#endregion

		private void ToolbarBorder_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// A click on the toolbar area moves focus to the chart unless keyboard focus is
			// already inside the toolbar. The event is not marked handled, so the click still
			// reaches the toolbar.
			if (!ToolbarBorder.IsKeyboardFocusWithin)
			{
				chartView.Focus();
			}
		}
	}
}
