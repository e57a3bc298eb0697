// Stand-in for the NETChart chart library (Dalneza.FrontEnd.NETChart), written from the legacy chart's (Chart) calls: the
// WinForms chart control. It asks the chart server for the bars of its instruments (see ChartDataFeed),
// draws them with GDI+ (ChartControl.Paint.cs) and tells its module what the user does through the
// handler given to it.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dalneza.FrontEnd.NETChart.ChartAnalysis.Interfaces;
using Dalneza.FrontEnd.NETChart.ChartControl.ConfigurationDialog.Controls;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Commands;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Commands.Parameters;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Menus;
using Dalneza.FrontEnd.NETChart.ChartControl.Pictures;
using Dalneza.FrontEnd.NETChart.ChartControl.Settings;
using Dalneza.FrontEnd.NETChart.ChartDataFeed;
using Dalneza.FrontEnd.NETChart.ChartDrawingToolkit.Figures;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenOrders;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenPositions;
using Timer = System.Windows.Forms.Timer;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Dalneza.Tests")]

namespace Dalneza.FrontEnd.NETChart.ChartControl.Exceptions
{
	[Serializable]
	public class ChartException : Exception
	{
		public ChartException(string message)
			: base(message)
		{
		}

		public ChartException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected ChartException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartControl.BlackBox
{
	public enum ChartBatchStates
	{
		Idle,
		Executing,
		Broken
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartControl
{
	public static class ChartControlDelegates
	{
		public delegate void InitializeMenuDelegate(ToolStrip toolStrip);
		public delegate void DeInitMenuDelegate(ToolStrip toolStrip);
		public delegate void InitializeCustomToolbarDelegate(ToolStripPanel toolStripPanel);
		public delegate void DeInitCustomToolbarDelegate(ToolStripPanel toolStripPanel);
	}

	internal class ChartManager : IChartManager
	{
		private readonly ChartControl _chart;

		internal ChartManager(ChartControl chart, DrawingFacadeBase drawingFacade, DataSourceFacade dataSourceFacade)
		{
			_chart = chart;
			DrawingFacade = drawingFacade;
			DataSourceFacade = dataSourceFacade;
		}

		public InstrumentInfo[] AllInstrumentsInfos
		{
			get { return _chart.Instruments; }
		}

		public DrawingFacadeBase DrawingFacade { get; private set; }

		public DataSourceFacade DataSourceFacade { get; private set; }
	}

	/// <summary>
	/// The chart: a menu and tool bar on top (the module's instrument selector in the tool bar) and the
	/// pane below, showing the primary instrument, its comparatives, studies, open orders, positions and
	/// annotations. Bars are refreshed every few seconds while the chart is not suspended.
	/// </summary>
	public partial class ChartControl : UserControl, IChartControl
	{
		private const int RefreshSeconds = 10;
		private const int MaximumInstruments = 500;

		private ChartSettings _settings;
		private readonly IChartManager.ChartModuleEventHandler _handler;
		private readonly DrawingFacadeBase.GetPriceString _priceString;
		private readonly DrawingFacadeBase.GetInstrumentDisplayText _displayText;
		private readonly DrawingFacadeBase.GetInstrumentPip _pip;
		private readonly DrawingFacadeBase.GetInstrumentImage _image;
		private readonly ChartManager _chartManager;
		private readonly Dictionary<string, InstrumentView> _views = new Dictionary<string, InstrumentView>();
		private readonly ToolStripPanel _panel = new ToolStripPanel { Dock = DockStyle.Top };
		private readonly MenuStrip _menuStrip = new MenuStrip();
		private readonly ToolStrip _toolStrip = new ToolStrip();
		private readonly ContextMenuStrip _paneContextMenu = new ContextMenuStrip();
		private readonly PlotArea _plot;
		private readonly Timer _refreshTimer = new Timer { Interval = RefreshSeconds * 1000 };
		private readonly ToolTip _toolTip = new ToolTip();
		private ToolStripMenuItem _chartTypeMenu;
		private ToolStripMenuItem _studiesMenu;
		private ToolStripMenuItem _gridMenu;
		private ToolStripMenuItem _pointsMenu;
		private ToolStripMenuItem _compareItem;
		private ToolStripMenuItem _groupItem;
		private int _pointsCount = 100;
		private int _scroll;
		private int _generation;
		private int _pending;
		private DateTime _endUtc = DateTime.MaxValue;
		private bool _suspended;
		private bool _disconnected;
		private bool _blocked;
		private bool _hidden;
		private bool _hoverTop;
		private bool _showCompDialogEnabled = true;
		private string _message;
		private Point? _mouse;
		private Point? _dragStart;
		private int _dragScroll;

		/// <param name="chartSettings">The settings to show; the chart keeps them up to date.</param>
		/// <param name="instrumentSelector">The module's instrument selector, shown in the tool bar.</param>
		/// <param name="keepCurrentView">Whether the first change of instruments keeps the bars in view.</param>
		/// <param name="instruments">Instruments to show instead of those of the settings; null for the settings' own.</param>
		public ChartControl(ChartSettings chartSettings, UserControl instrumentSelector, bool keepCurrentView, InstrumentInfo[] instruments,
			IChartManager.ChartModuleEventHandler chartModuleEventHandler, DrawingFacadeBase.GetPriceString priceString,
			DrawingFacadeBase.GetInstrumentDisplayText instrumentDisplayText, DrawingFacadeBase.GetInstrumentPip instrumentPip,
			DrawingFacadeBase.GetInstrumentImage instrumentImage)
		{
			_settings = chartSettings;
			_handler = chartModuleEventHandler;
			_priceString = priceString;
			_displayText = instrumentDisplayText;
			_pip = instrumentPip;
			_image = instrumentImage;
			KeepViewState = keepCurrentView;
			if (instruments != null && instruments.Length > 0)
			{
				_settings.AddInstruments(instruments, DateTime.MinValue);
			}
			else if (_settings.Pane.Instruments.Length == 0)
			{
				_settings.AddInstruments(new[] { _settings.GetFirstPaneInstrument() }, DateTime.MinValue);
			}
			_chartManager = new ChartManager(this, new DrawingFacadeBase(() => _settings.Pane, OnUserChange), new DataSourceFacade(RedrawFromAnyThread));
			CCB = new ChartControlBatch(this);
			ChartShell = new ChartShell(this);
			_plot = new PlotArea(this) { Dock = DockStyle.Fill, ContextMenuStrip = _paneContextMenu };
			BuildMenus(instrumentSelector);
			Controls.Add(_plot);
			Controls.Add(_panel);
			Controls.Add(_toolStrip);
			Controls.Add(_menuStrip);
			_paneContextMenu.Opening += PaneContextMenu_Opening;
			_paneContextMenu.Closed += (sender, e) => BeginInvokeIfCreated(() => { if (DALNEZAMenu != null) DALNEZAMenu.TakeBack(); });
			_refreshTimer.Tick += (sender, e) => LoadAll(false);
			_pointsCount = _settings.options.InitialPointsNumber;
			ApplySettings();
			Raise(new ChartModuleEventArgs(ChartModuleEventType.EnableDalnezaMenu));
		}

		#region Properties

		public ChartControlBatch CCB { get; private set; }

		public IChartManager ChartManager
		{
			get { return _chartManager; }
		}

		public ChartShell ChartShell { get; private set; }

		public ChartFileMenu ChartFileMenu { get; private set; }

		public ChartViewMenu ChartViewMenu { get; private set; }

		public ChartTimeScaleMenu ChartTimeScaleMenu { get; private set; }

		/// <summary>The module's menu, whose items join the pane's context menu.</summary>
		public DALNEZAMenu DALNEZAMenu { get; set; }

		public ContextMenuStrip PaneContextMenu
		{
			get { return _paneContextMenu; }
		}

		public ImageList ImagesForEdit
		{
			get { return PictureManager.Instance.ImagesForEdit; }
		}

		public ImageList ImagesForSettings
		{
			get { return PictureManager.Instance.ImagesForSettings; }
		}

		public bool IsUnderRenmebexTraider { get; set; }

		/// <summary>Whether the next change of instruments keeps the bars in view; it is reset by that change.</summary>
		public bool KeepViewState { get; set; }

		/// <summary>Set by the module while its instrument selector takes the keys typed on the chart.</summary>
		public bool QuickSelection { get; set; }

		/// <summary>Whether the chart offers its Compare command.</summary>
		public bool ShowCompDialogEnabled
		{
			get { return _showCompDialogEnabled; }
			set
			{
				_showCompDialogEnabled = value;
				_compareItem.Enabled = value;
			}
		}

		/// <summary>A blocked instrument is not asked for: the chart says it cannot be charted.</summary>
		public bool BlockedInstrument
		{
			get { return _blocked; }
			set
			{
				if (_blocked != value)
				{
					_blocked = value;
					LoadAll(false);
				}
			}
		}

		internal InstrumentInfo[] Instruments
		{
			get { return _settings.Pane.Instruments; }
		}

		internal InstrumentInfo Primary
		{
			get { return Instruments.FirstOrDefault(); }
		}

		internal Mark[] Marks { get; set; }

		private GeneralSettings Settings
		{
			get { return _settings.options.GeneralSettings; }
		}

		private MenuCommandBatch Commands
		{
			get { return Settings.MenuCommandBatch; }
		}

		private int TimeScale
		{
			get { return Settings._timeScale; }
		}

		#endregion

		#region Module's requests

		public void InitMenu(ChartControlDelegates.InitializeMenuDelegate initializeMenu)
		{
			initializeMenu(_menuStrip);
			initializeMenu(_toolStrip);
			initializeMenu(_paneContextMenu);
		}

		public void DeInitMenu(ChartControlDelegates.DeInitMenuDelegate deInitMenu)
		{
			_refreshTimer.Stop();
			if (DALNEZAMenu != null)
			{
				DALNEZAMenu.TakeBack();
			}
			deInitMenu(_menuStrip);
			deInitMenu(_toolStrip);
			deInitMenu(_paneContextMenu);
		}

		/// <summary>The panel under the tool bar for custom tool bars (the stand-in makes none).</summary>
		public void InitCustomToolbar(ChartControlDelegates.InitializeCustomToolbarDelegate initializeCustomToolbar)
		{
			initializeCustomToolbar(_panel);
		}

		public void DeInitCustomToolbar(ChartControlDelegates.DeInitCustomToolbarDelegate deInitCustomToolbar)
		{
			deInitCustomToolbar(_panel);
		}

		/// <summary>Brings the menus up to date with the settings and the module's images.</summary>
		public void RebuildMenu()
		{
			foreach (ToolStripMenuItem item in _chartTypeMenu.DropDownItems)
			{
				item.Image = PictureManager.Get(PictureManager.Instance.ImagesForChartTypes, (ChartType)item.Tag);
			}
			foreach (ToolStripMenuItem item in _studiesMenu.DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Tag is Studies))
			{
				item.Image = PictureManager.Get(PictureManager.Instance.ImagesForStudies, (Studies)item.Tag);
			}
			foreach (ToolStripMenuItem item in ChartViewMenu.DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Tag is ViewMenuCommands))
			{
				item.Image = PictureManager.Get(PictureManager.Instance.ImagesForView, (ViewMenuCommands)item.Tag);
			}
			SynchronizeMenus();
		}

		/// <summary>Writes the chart's state into the settings' strings, for the module to save.</summary>
		public void SaveChartSettings(ChartSettings chartSettings)
		{
			chartSettings.options = _settings.options;
			chartSettings.Pane = _settings.Pane;
			chartSettings.Save();
		}

		public void OnChartModuleAction(ChartModuleParameters parameters)
		{
			InstrumentInfo[] requested = parameters.InstrumentInfoCollection;
			switch (parameters.Action)
			{
				case ChartModuleParameters.Actions.HideIntegerData:
					_hidden = true;
					_plot.Invalidate();
					return;
				case ChartModuleParameters.Actions.Add:
					SetInstruments(Instruments.Concat(requested), _settings.Pane.ComparativePointTime);
					Raise(new ChartModuleEventArgs(ChartModuleEventType.NewInstrumentBreak) { InstrumentInfos = requested });
					return;
				case ChartModuleParameters.Actions.ReplacePrimary:
					SetInstruments(requested.Concat(Instruments.Skip(1)), _settings.Pane.ComparativePointTime);
					break;
				default:
					SetInstruments(requested.Where(i => i.IsPrimary).Concat(requested.Where(i => !i.IsPrimary)), parameters.ComparativePointTime);
					break;
			}
			Raise(new ChartModuleEventArgs(ChartModuleEventType.ReplaceAll)
			{
				InstrumentInfo = Primary,
				Parameters = ChartModuleParameters.OnReplace(Instruments, _settings.Pane.ComparativePointTime)
			});
		}

		/// <summary>The module's settings changed: the settings are applied again and the bars asked for again.</summary>
		public void OnChartModuleAction()
		{
			ApplySettings();
			LoadAll(false);
		}

		public void OnSettingsUpdate(Option option)
		{
			ApplySettings();
		}

		public void InitializePanel(PanelModes panelModes)
		{
			Settings.PanelMode = panelModes;
			UpdatePanel();
		}

		public void SetTimeScale(int timeScale)
		{
			if (timeScale != 0 && timeScale != TimeScale)
			{
				Settings._timeScale = timeScale;
				ChartTimeScaleMenu.TimeScale = timeScale;
				LoadAll(false);
				RaiseCaption();
			}
		}

		public void ChangeChartType(ChartType chartType)
		{
			Settings._chartType = chartType;
			foreach (InstrumentInfo instrument in Instruments)
			{
				instrument.ChartType = instrument.IsPrimary ? chartType : ChartType.LineClosed;
			}
			SynchronizeMenus();
			_plot.Invalidate();
		}

		public void AddStudyToChart(Studies study)
		{
			if (Primary != null)
			{
				int count = _settings.Pane._chartItemSettings.Cast<ChartItemSettings>().Count(item => item._baseInfo is StudyInfo && ((StudyInfo)item._baseInfo).Study == study);
				_settings.Pane._chartItemSettings.Add(ChartItemSettingsFactory.CreateStudy(study, Primary, count));
				OnUserChange();
			}
		}

		public bool IsSuspended()
		{
			return _suspended;
		}

		public void Suspend()
		{
			_suspended = true;
			_refreshTimer.Stop();
		}

		public void Resume()
		{
			_suspended = false;
			LoadAll(false);
		}

		public void Disconnect()
		{
			_disconnected = true;
			_refreshTimer.Stop();
			ShowMessage(Strings.GetString("Disconnected"), MessageIcon.Warning);
		}

		public void Reconnect()
		{
			_disconnected = false;
			LoadAll(false);
		}

		public int GetPointsCount()
		{
			return _pointsCount;
		}

		public void SetInitialPointsNumber()
		{
			SetInitialPointsNumber(Math.Max(20, (_plot.Width - AxisWidth) / 8));
		}

		public void SetInitialPointsNumber(int pointsNumber)
		{
			_pointsCount = Math.Max(2, pointsNumber);
			if (PrimaryView.Bars.Count < _pointsCount + _scroll)
			{
				LoadAll(false);
			}
			_plot.Invalidate();
		}

		/// <summary>Now in the chart's time zone.</summary>
		public DateTime ConvertNowTime()
		{
			return DateTime.UtcNow + _settings.options.TimeZone.TimeZoneOffset;
		}

		public void SetFocus()
		{
			_plot.Focus();
		}

		public void Print(string caption)
		{
			using (PrintDocument document = CreatePrintDocument(caption))
			{
				try
				{
					document.Print();
				}
				catch (Exception ex)
				{
					ShowMessage(ex.Message, MessageIcon.Error);
				}
			}
		}

		public void PrintPreview(string caption)
		{
			using (PrintDocument document = CreatePrintDocument(caption))
			using (PrintPreviewDialog dialog = new PrintPreviewDialog { Document = document })
			{
				dialog.ShowDialog(FindForm());
			}
		}

		#endregion

		#region Commands

		internal void ExecuteViewCommand(ViewCommandParameters parameters)
		{
			if (parameters.ViewCommand == ViewMenuCommands.Period || parameters.ViewCommand == ViewMenuCommands.AutoSizePeriod)
			{
				Settings.AutoSize = false;
				SetInitialPointsNumber(parameters.Period);
			}
			else
			{
				parameters.IsChecked = !parameters.IsChecked;
			}
			UpdatePanel();
			OnUserChange();
		}

		/// <summary>Shows the bars that many bars back from the last one.</summary>
		internal void ScrollBack(int bars)
		{
			_scroll = Math.Max(0, bars);
			if (PrimaryView.Bars.Count < _pointsCount + _scroll)
			{
				LoadAll(false);
			}
			_plot.Invalidate();
		}

		internal void SetLeftEdge(DateTime time)
		{
			List<Bar> bars = PrimaryView.Bars;
			int index = bars.FindIndex(bar => bar.Time + _settings.options.TimeZone.TimeZoneOffset >= time);
			if (index >= 0)
			{
				ScrollBack(bars.Count - index - _pointsCount);
			}
		}

		/// <summary>Shows an instrument (null: the primary stays) at a time scale (0: it stays), the bars up to endUtc (MaxValue: now, refreshed).</summary>
		internal Task ShowData(InstrumentInfo instrument, int timeScale, DateTime endUtc, int count, bool wait)
		{
			if (instrument != null && (Primary == null || Primary.ID != instrument.ID))
			{
				SetInstruments(new[] { instrument }.Concat(Instruments.Skip(1)), _settings.Pane.ComparativePointTime);
			}
			if (timeScale != 0)
			{
				Settings._timeScale = timeScale;
				ChartTimeScaleMenu.TimeScale = timeScale;
			}
			if (count > 0)
			{
				_pointsCount = Math.Min(count, 5000);
			}
			_endUtc = endUtc;
			RaiseCaption();
			return LoadAll(wait);
		}

		/// <summary>Stops the answers still awaited from being shown; true when there were any.</summary>
		internal bool CancelRequests()
		{
			_generation++;
			return Interlocked.Exchange(ref _pending, 0) > 0;
		}

		private void SetInstruments(IEnumerable<InstrumentInfo> instruments, DateTime comparativePointTime)
		{
			InstrumentInfo[] distinct = instruments.GroupBy(i => i.ID).Select(g => g.First()).Take(MaximumInstruments).ToArray();
			_settings.AddInstruments(distinct, comparativePointTime);
			ChangeChartType(Settings._chartType);
			_settings.RefreshOptions(Primary, false);
			if (!KeepViewState)
			{
				_scroll = 0;
			}
			KeepViewState = false;
			_endUtc = DateTime.MaxValue;
			LoadAll(false);
			RaiseCaption();
			RaiseCreateContextMenu();
		}

		private void RemoveComparatives()
		{
			SetInstruments(Instruments.Take(1), DateTime.MinValue);
			Raise(new ChartModuleEventArgs(ChartModuleEventType.RemoveInstrumentBreak) { InstrumentInfo = Primary });
			OnUserChange();
		}

		private void OnTimeScaleClicked(int timeScale)
		{
			SetTimeScale(timeScale);
			Raise(new ChartModuleEventArgs(ChartModuleEventType.TimeScaleChange)
			{
				TimeScale = Enum.IsDefined(typeof(TimeScales), timeScale) ? ((TimeScales)timeScale).ToString() : TimeScales.Custom.ToString(),
				CustomTimeScale = timeScale
			});
			OnUserChange();
		}

		private void OnChartTypeClicked(ChartType chartType)
		{
			ChangeChartType(chartType);
			Raise(new ChartModuleEventArgs(ChartModuleEventType.ChangeChartTypeBreak) { ChartType = chartType });
			OnUserChange();
		}

		private void RemoveStudies()
		{
			_settings.Pane._chartItemSettings = new System.Collections.ArrayList(_settings.Pane._chartItemSettings.Cast<ChartItemSettings>().Where(item => item._baseInfo is InstrumentInfo).ToList());
			OnUserChange();
		}

		#endregion

		#region Events to the module

		private void Raise(ChartModuleEventArgs args)
		{
			if (_handler != null)
			{
				_handler(this, args);
			}
		}

		private void Raise(ChartModuleEventType type)
		{
			Raise(new ChartModuleEventArgs(type));
		}

		/// <summary>A change by the user: the module marks its settings as changed.</summary>
		private void OnUserChange()
		{
			SynchronizeMenus();
			_plot.Invalidate();
			Raise(new ChartModuleEventArgs(ChartModuleEventType.DataChanged, true, Settings.HasChanged));
		}

		private void RaiseCaption()
		{
			if (Primary != null)
			{
				Raise(new ChartModuleEventArgs(ChartModuleEventType.SetCaption) { InstrumentInfo = Primary, TimeScale = TimeScaleCaption(TimeScale) });
			}
		}

		private void RaiseCreateContextMenu()
		{
			InstrumentInfo[] instruments = Instruments;
			Raise(instruments.Length > 1
				? new ChartModuleEventArgs(ChartModuleEventType.CreateContextMenu) { InstrumentInfos = instruments }
				: new ChartModuleEventArgs(ChartModuleEventType.CreateContextMenu) { InstrumentInfo = Primary });
		}

		/// <summary>Shows a message in the module's info bar; null takes it away.</summary>
		private void ShowMessage(string message, MessageIcon icon)
		{
			if (message != _message)
			{
				_message = message;
				Raise(new ChartModuleEventArgs(message ?? "", message == null ? MessageIcon.None : icon));
				_plot.Invalidate();
			}
		}

		private static string TimeScaleCaption(int minutes)
		{
			if (minutes % 10080 == 0)
			{
				return minutes == 10080 ? "Weekly" : minutes / 10080 + " Weeks";
			}
			if (minutes % 1440 == 0)
			{
				return minutes == 1440 ? "Daily" : minutes / 1440 + " Days";
			}
			if (minutes % 60 == 0)
			{
				return minutes / 60 + (minutes == 60 ? " Hour" : " Hours");
			}
			return minutes + (minutes == 1 ? " Minute" : " Minutes");
		}

		#endregion

		#region Data

		internal InstrumentView PrimaryView
		{
			get { return ChartManager.DataSourceFacade.PrimaryInstrumentView; }
		}

		internal InstrumentView View(InstrumentInfo instrument)
		{
			InstrumentView view;
			if (!_views.TryGetValue(instrument.ID, out view))
			{
				view = new InstrumentView(instrument);
				_views[instrument.ID] = view;
			}
			return view;
		}

		/// <summary>Asks for the bars of every instrument; with wait the answer is awaited on this thread.</summary>
		private Task LoadAll(bool wait)
		{
			int generation = ++_generation;
			TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
			if (_blocked || _suspended || _disconnected || !IsHandleCreated && !wait)
			{
				if (_blocked)
				{
					ShowMessage(Strings.GetString("Blocked"), MessageIcon.Warning);
				}
				done.SetResult(false);
				return done.Task;
			}
			InstrumentInfo[] instruments = Instruments;
			int minutes = TimeScale;
			int count = Math.Max(_pointsCount + _scroll, 100) + 50;
			DateTime endUtc = _endUtc;
			ChartDisplayData side = Settings._chartDisplayData;
			if (PrimaryView.Bars.Count == 0)
			{
				ShowMessage(Strings.GetString("Loading"), MessageIcon.Information);
			}
			Interlocked.Increment(ref _pending);
			WaitCallback fetch = state =>
			{
				Dictionary<InstrumentInfo, List<Bar>> results = new Dictionary<InstrumentInfo, List<Bar>>();
				Exception error = null;
				foreach (InstrumentInfo instrument in instruments)
				{
					try
					{
						results[instrument] = BarFeed.Request(instrument, minutes, count, endUtc, side);
					}
					catch (Exception ex)
					{
						error = ex;
					}
				}
				Action apply = () =>
				{
					Apply(generation, minutes, results, error);
					done.TrySetResult(error == null);
				};
				if (wait)
				{
					apply();
				}
				else if (!BeginInvokeIfCreated(apply))
				{
					done.TrySetResult(false);
				}
			};
			if (wait)
			{
				fetch(null);
			}
			else
			{
				ThreadPool.QueueUserWorkItem(fetch);
			}
			return done.Task;
		}

		private void Apply(int generation, int minutes, Dictionary<InstrumentInfo, List<Bar>> results, Exception error)
		{
			Interlocked.Decrement(ref _pending);
			if (generation != _generation || IsDisposed)
			{
				return;
			}
			_hidden = false;
			foreach (string id in _views.Keys.Except(Instruments.Select(i => i.ID)).ToList())
			{
				_views.Remove(id);
			}
			foreach (KeyValuePair<InstrumentInfo, List<Bar>> result in results)
			{
				InstrumentView view = View(result.Key);
				view.Bars = result.Value;
				view.EOD = minutes >= 1440;
			}
			if (Primary != null)
			{
				ChartManager.DataSourceFacade.PrimaryInstrumentView = View(Primary);
			}
			if (error != null)
			{
				ShowMessage(error.Message, MessageIcon.Error);
				Raise(new ChartModuleEventArgs(ChartModuleEventType.DisplayMessage, error.ToString()));
			}
			else
			{
				ShowMessage(PrimaryView.Bars.Count == 0 ? Strings.GetString("NoData") : null, MessageIcon.Warning);
			}
			if (!_suspended && !_disconnected)
			{
				_refreshTimer.Start();
			}
			_plot.Invalidate();
		}

		private void RedrawFromAnyThread()
		{
			BeginInvokeIfCreated(() => _plot.Invalidate());
		}

		private bool BeginInvokeIfCreated(Action action)
		{
			if (!IsHandleCreated || IsDisposed)
			{
				return false;
			}
			try
			{
				BeginInvoke(action);
				return true;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		#endregion

		#region Look

		private void ApplySettings()
		{
			_toolTip.InitialDelay = Math.Max(0, Settings.CursorInformationDelay);
			UpdatePanel();
			SynchronizeMenus();
			ChartTimeScaleMenu.TimeScale = TimeScale;
			if (Settings.AutoSize && _plot.Width > AxisWidth)
			{
				SetInitialPointsNumber();
			}
			_plot.Invalidate();
		}

		/// <summary>Shows the menu and tool bar as the panel modes say; in full screen and auto hidden mode only while the mouse is at the top.</summary>
		private void UpdatePanel()
		{
			PanelModes modes = Settings.PanelMode;
			bool fullScreen = Commands.IsChecked(ViewMenuCommands.Fullscreen);
			bool visible = (modes & PanelModes.AlwaysHidden) == 0 && ((modes & PanelModes.AlwaysVisible) != 0 && !fullScreen || _hoverTop);
			_menuStrip.Visible = visible && (modes & PanelModes.ShowBarMenu) != 0;
			_toolStrip.Visible = visible && (modes & PanelModes.ShowBarToolbar) != 0;
		}

		private void SynchronizeMenus()
		{
			foreach (ToolStripMenuItem item in ChartViewMenu.DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Tag is ViewMenuCommands))
			{
				item.Checked = Commands.IsChecked((ViewMenuCommands)item.Tag);
			}
			foreach (ToolStripMenuItem item in _gridMenu.DropDownItems)
			{
				item.Checked = (Grids)item.Tag == Commands.Grid;
			}
			foreach (ToolStripMenuItem item in _pointsMenu.DropDownItems)
			{
				item.Checked = (int)item.Tag == 0 ? Settings.AutoSize : !Settings.AutoSize && (int)item.Tag == _pointsCount;
			}
			foreach (ToolStripMenuItem item in _chartTypeMenu.DropDownItems)
			{
				item.Checked = (ChartType)item.Tag == Settings._chartType;
			}
		}

		private ToolStripMenuItem MenuItem(string key, Action click)
		{
			return new ToolStripMenuItem(Strings.GetString(key), null, (sender, e) => click());
		}

		private void BuildMenus(UserControl instrumentSelector)
		{
			ChartFileMenu = new ChartFileMenu(Strings.GetString("File"));
			ChartFileMenu.DropDownItems.AddRange(new ToolStripItem[]
			{
				MenuItem("Print", () => Raise(ChartModuleEventType.PrintNow)),
				MenuItem("Print_preview", () => Raise(ChartModuleEventType.PrintPreview)),
				MenuItem("Clone", () => Raise(ChartModuleEventType.CloneMe)),
				MenuItem("Settings", () => Raise(ChartModuleEventType.Setting)),
				new ToolStripSeparator()
			});
			_compareItem = MenuItem("Compare", () => Raise(ChartModuleEventType.ShowComparativeDialog));
			_groupItem = MenuItem("Group_with_charts_in_view", () =>
			{
				_groupItem.Checked = !_groupItem.Checked;
				Raise(ChartModuleEventType.SetGroup);
			});
			ToolStripMenuItem instrumentMenu = new ToolStripMenuItem(Strings.GetString("Instrument"), null,
				MenuItem("Replace_instrument", () => Raise(ChartModuleEventType.TreePopup)),
				MenuItem("Add_comparative", () => Raise(ChartModuleEventType.TreePopupAdd)),
				_compareItem,
				MenuItem("Remove_comparatives", RemoveComparatives),
				MenuItem("Price_alert", () => Raise(ChartModuleEventType.ShowPriceAlerterDetails)),
				_groupItem);

			ChartViewMenu = new ChartViewMenu(Strings.GetString("View"));
			foreach (ViewMenuCommands command in new[] { ViewMenuCommands.View_ShowOpenOrders, ViewMenuCommands.View_ShowTrades, ViewMenuCommands.View_LogarithmicPrices, ViewMenuCommands.View_StaticInformation, ViewMenuCommands.View_FreeFormCrosshairs })
			{
				ViewMenuCommands viewCommand = command;
				ToolStripMenuItem item = MenuItem(command.ToString().Substring(5), () => ExecuteViewCommand((ViewCommandParameters)Commands.GetViewCommand(viewCommand)));
				item.Tag = command;
				ChartViewMenu.DropDownItems.Add(item);
			}
			_gridMenu = new ToolStripMenuItem(Strings.GetString("Grid"));
			foreach (Grids grid in Enum.GetValues(typeof(Grids)))
			{
				Grids value = grid;
				_gridMenu.DropDownItems.Add(new ToolStripMenuItem(Strings.GetString(grid.ToString().Replace("1", "")), null, (sender, e) => { Commands.Grid = value; OnUserChange(); }) { Tag = grid });
			}
			_pointsMenu = new ToolStripMenuItem(Strings.GetString("Bars_in_view"));
			foreach (int points in new[] { 0, 50, 100, 200 })
			{
				int value = points;
				_pointsMenu.DropDownItems.Add(new ToolStripMenuItem(points == 0 ? Strings.GetString("Fit_to_width") : points.ToString(), null, (sender, e) => SetPointsFromMenu(value)) { Tag = points });
			}
			ChartViewMenu.FullScreen.Click += (sender, e) => ExecuteViewCommand((ViewCommandParameters)Commands.GetViewCommand(ViewMenuCommands.Fullscreen));
			ChartViewMenu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(), _gridMenu, _pointsMenu, ChartViewMenu.FullScreen });

			ChartTimeScaleMenu = new ChartTimeScaleMenu(Strings.GetString("Period"));
			foreach (TimeScales timeScale in Enum.GetValues(typeof(TimeScales)))
			{
				int minutes = (int)timeScale;
				if (minutes > 0)
				{
					ChartTimeScaleMenu.DropDownItems.Add(new ToolStripMenuItem(TimeScaleCaption(minutes), null, (sender, e) => OnTimeScaleClicked(minutes)) { Tag = minutes });
				}
			}

			_chartTypeMenu = new ToolStripMenuItem(Strings.GetString("Chart_type"));
			foreach (ChartType chartType in new[] { ChartType.LineClosed, ChartType.Bars, ChartType.Candles })
			{
				ChartType value = chartType;
				_chartTypeMenu.DropDownItems.Add(new ToolStripMenuItem(Strings.GetString(chartType == ChartType.LineClosed ? "Line" : chartType.ToString()), null, (sender, e) => OnChartTypeClicked(value)) { Tag = chartType });
			}

			_studiesMenu = new ToolStripMenuItem(Strings.GetString("Studies"));
			foreach (Studies study in Enum.GetValues(typeof(Studies)))
			{
				Studies value = study;
				_studiesMenu.DropDownItems.Add(new ToolStripMenuItem(study == Studies.MA ? "Moving average (MA)" : "Bollinger bands (BOLL)", null, (sender, e) => AddStudyToChart(value)) { Tag = study });
			}
			_studiesMenu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(), MenuItem("Remove_studies", RemoveStudies) });

			_menuStrip.Items.AddRange(new ToolStripItem[] { ChartFileMenu, instrumentMenu, ChartViewMenu, ChartTimeScaleMenu, _chartTypeMenu, _studiesMenu });
			if (instrumentSelector != null)
			{
				_toolStrip.Items.Add(new ToolStripControlHost(instrumentSelector) { AutoSize = false, Width = 240 });
			}
		}

		private void SetPointsFromMenu(int points)
		{
			Settings.AutoSize = points == 0;
			if (points == 0)
			{
				SetInitialPointsNumber();
			}
			else
			{
				((ViewCommandParameters)Commands.GetViewCommand(ViewMenuCommands.Period)).Period = points;
				((ViewCommandParameters)Commands.GetViewCommand(ViewMenuCommands.AutoSizePeriod)).Period = points;
				SetInitialPointsNumber(points);
			}
			OnUserChange();
		}

		private PrintDocument CreatePrintDocument(string caption)
		{
			PrintDocument document = new PrintDocument { DocumentName = caption };
			document.PrintPage += (sender, e) =>
			{
				Font font = Settings.TextFont ?? Font;
				e.Graphics.DrawString(caption, font, Brushes.Black, e.MarginBounds.Location);
				int top = e.MarginBounds.Top + font.Height * 2;
				Size size = _plot.ClientSize.Width > 0 ? _plot.ClientSize : new Size(800, 500);
				float scale = Math.Min(e.MarginBounds.Width / (float)size.Width, (e.MarginBounds.Bottom - top) / (float)size.Height);
				e.Graphics.TranslateTransform(e.MarginBounds.Left, top);
				e.Graphics.ScaleTransform(scale, scale);
				PaintChart(e.Graphics, size);
			};
			return document;
		}

		#endregion

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			LoadAll(false);
			RaiseCaption();
			RaiseCreateContextMenu();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_generation++;
				_refreshTimer.Dispose();
				_toolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
