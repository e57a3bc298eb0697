/*
 * Builds a ChartViewModelPersistableState from the old chart's persisted settings. GetState first
 * fills the global configuration options, then walks every pane and every chart entry in it,
 * turning instrument entries into instrument series and other entries into study series. The
 * addedSeries dictionary, keyed by each entry's "_description", is shared across all panes, so a
 * study can only resolve a parent that an earlier entry already produced. ParseInstrument reads
 * the chart type from chartState.ConfigurationOptionsState, so MigrateGeneralSettings must run
 * before the pane loop. Annotations are not carried over: an empty array is set at the end.
 */
using DravaRia.Control.Persisting.StateContainers;
using DravaRia.Control.ViewModel;
using DravaRia.Control.ViewModel.Configuration;
using DravaRia.Control.ViewModel.Configuration.ChartOptions;
using Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations;
using Dalneza.Mits2.Communication;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration
{
	/// <summary>
	/// Provides migration of DravaRia control state. 
	/// </summary>
	public static class StateMigration
	{
		/// <summary>
		/// Migrates state data from the old Chart control into the state data that can then be used by DravaRia.Control.
		/// </summary>
		public static ChartViewModelPersistableState GetState(IPersistedDataGetter data, Func<string, InstrumentTypes, object> GetInstrument)
		{
			// PaneSettings, GeneralSettings, Commands and AdditionalLine are all read from this
			// wrapper over the persisted data.
			var settings = new Settings(data);
			var chartState = new ChartViewModelPersistableState();
			// The flag is set before any migration step and is left on the returned state.
			chartState.IsMigratingFromOldChart = true;

			// Migrate Chart Configuration Information
			MigrateGeneralSettings(chartState, settings);

			// Keys are entry descriptions, and Dictionary.Add throws on a duplicate key, so two
			// entries with the same description stop the migration.
			var addedSeries = new Dictionary<string, DisplaySeriesState>();
			var panels = new List<PanelViewModelState>();
			var series = new List<DisplaySeriesState>();

			// Panel ids start at 1000 and advance once per pane, so three panes give 1000, 1001
			// and 1002. Series ids start at 1 and advance only when an entry produces a series.
			var panelId = 1000;
			var seriesId = 1;
			// Counts only studies that were actually produced. Once it reaches
			// ChartViewModel.StudyLimit, later study entries are not parsed at all, but
			// instruments still are.
			var numberOfStudies = 0;

			for (var i = 0; i < settings.PaneSettings.Count; ++i)
			{
				// With a single pane the height is double.MaxValue. Otherwise each pane keeps its
				// stored height.
				var panelSettings = settings.PaneSettings[i];

				// Migrate Panel Information
				var panel = new PanelViewModelState
				{
					// Panel should be resizeable if more than one panel.
					Height = settings.PaneSettings.Count == 1 ? double.MaxValue : settings.PaneSettings[i].Height,
					InfoBoxPos = PersistUtils.PersistPoint(new System.Windows.Point(0, 0)),
					PanelId = panelId
				};

				// Migrate each chart settings
				foreach (var chart in panelSettings.ChartSettings)
				{
					// Stays null when the instrument lookup fails, when a study has no resolvable
					// parent, or when a study is over the limit.
					DisplaySeriesState displayState = null;

					if (chart.IsInstrument)
					{
						// Depends on chartState.ConfigurationOptionsState, which
						// MigrateGeneralSettings has already filled.
						displayState = ParseInstrument(GetInstrument, chartState, addedSeries, panelId, seriesId, panelSettings, chart);
					}
					else if (numberOfStudies < ChartViewModel.StudyLimit)
					{
						displayState = ParseStudy(addedSeries, panelId, seriesId, chart);
					}

					// Skipped entries do not consume an id, so series ids stay contiguous. For
					// example, a skipped study between series 2 and the next entry lets that entry
					// take id 3.
					if (displayState != null)
					{
						series.Add(displayState);
						seriesId++;

						// Only studies count toward the limit. Instrument series never do.
						if (displayState is DisplayStudySeriesState)
						{
							numberOfStudies++;
						}
					}
				}

				// A pane is added even when none of its entries produced a series.
				panels.Add(panel);
				panelId++;
			}

			// Set panels
			chartState.PanelViewModelStates = panels.ToArray();

			// Set series
			chartState.SeriesStates = series.ToArray();

			// Runs last and overwrites AnnotationInformationStates with an empty array.
			MigrateAnnotations(chartState);

			return chartState;
		}

		/// <summary>
		/// Finds the parent series for a study entry, then builds the study from it. Returns null
		/// when no parent is found or when the study cannot be built.
		/// </summary>
		private static DisplaySeriesState ParseStudy(Dictionary<string, DisplaySeriesState> addedSeries, int panelId, int seriesId, Settings.ChartSettings chartSettings)
		{
			DisplaySeriesState study = null;
			DisplaySeriesState source = null;

			// Parent study
			if (chartSettings.BaseInfo.ContainsKey("_parentInfo"))
			{
				// The indexer throws KeyNotFoundException if the named parent has not been added
				// yet, so a parent must come before its child in pane order.
				source = addedSeries[chartSettings.BaseInfo["_parentInfo"].AsString()];
			}
			// Parent instrument
			else if (chartSettings.BaseInfo.ContainsKey("_abbreviation"))
			{
				var tag = chartSettings.BaseInfo["_abbreviation"].AsString();

				// Only these three abbreviations without "_parentInfo" get a parent. Any other
				// abbreviation leaves source null and produces no study.
				if (tag == "Pivot" || tag == "Volume" || tag == "OpenInt")
				{
					// Takes the first instrument series the dictionary enumerates, from any pane,
					// not necessarily the instrument in this pane.
					var parentInstrument = addedSeries.Where(s => s.Value is DisplayInstrumentSeriesState).FirstOrDefault();
					// FirstOrDefault on KeyValuePair yields a default pair with a null Value when
					// no instrument has been added.
					if (parentInstrument.Value != null)
					{
						source = parentInstrument.Value;
					}
				}
			}

			if (source != null)
			{
				var studyState = MigrateStudy(chartSettings, source, panelId, seriesId);
				// Value is null when no factory exists for the study's abbreviation.
				if (studyState.Value != null)
				{
					// The study is registered under its description so that later studies can name
					// it as their parent.
					addedSeries.Add(studyState.Key, studyState.Value);
					study = studyState.Value;
				}
			}

			return study;
		}

		/// <summary>
		/// Resolves the instrument through the caller's delegate, using the symbol and converted
		/// market type. A null result yields no series. The pane's first chart entry is passed
		/// along for candlestick configuration.
		/// </summary>
		private static DisplaySeriesState ParseInstrument(Func<string, InstrumentTypes, object> GetInstrument, ChartViewModelPersistableState chartState, Dictionary<string, DisplaySeriesState> addedSeries, int panelId, int seriesId, Settings.PanelSettings panelSettings, Settings.ChartSettings chartSettings)
		{
			DisplaySeriesState series = null;

			// Main instrument
			var instrument = GetInstrument(chartSettings.BaseInfo["_symbol"].AsString(), chartSettings.BaseInfo["_instrumentMarketType"].ConvertInstrumentMarketType());

			if (instrument != null)
			{
				// The global chart type comes from the options that MigrateGeneralSettings stored.
				var instrumentState = MigrateInstrument(chartSettings, instrument, panelId, seriesId, chartState.ConfigurationOptionsState.GetEnumValue<ChartType>(ChartConfigurationOptions.ChartTypeProperty), panelSettings.ChartSettings[0]);

				addedSeries.Add(instrumentState.Key, instrumentState.Value);
				series = instrumentState.Value;
			}

			return series;
		}

		/// <summary>
		/// Builds no annotation state; the array assigned is always empty.
		/// </summary>
		private static void MigrateAnnotations(ChartViewModelPersistableState chartState)
		{
			var annotationInfo = new List<AnnotationInformationState>();

			chartState.AnnotationInformationStates = annotationInfo.ToArray();
		}

		/// <summary>
		/// Starts from default configuration options, overwrites the values that have a legacy
		/// counterpart, and assigns the result to the chart state at the end.
		/// </summary>
		private static void MigrateGeneralSettings(ChartViewModelPersistableState chartState, Settings oldSettings)
		{
			// Time Scale
			chartState.CurrentTimePeriodMinutes = oldSettings.GeneralSettings["_timeScale"].AsInt32();
			// The time range is always AutoAdjust, whatever the old chart used.
			chartState.CurrentTimeRangeId = DravaRia.Control.ViewModel.TimeRange.AutoAdjust.PersistId;

			var freeFormCrosshairs = oldSettings.Commands["View_FreeFormCrosshairs"].AsBoolean();
			chartState.CursorMode = freeFormCrosshairs ? CursorMode.FreeForm : CursorMode.Locked;

			// Options that are not overwritten below keep their default values.
			var configurationOptionState = ChartConfigurationOptionsState.CreateDefaultState();

			// Chart Display Data 
			configurationOptionState.UpdateEnumValue(ChartConfigurationOptions.BidAskMappingProperty, oldSettings.GeneralSettings["_chartDisplayData"].ConvertChartDisplayData());

			// Axis
			var axisBackgroundColor = oldSettings.GeneralSettings["_axisBg"].ConvertColor();
			// The same background colour is used for the minor X axis background.
			configurationOptionState.UpdateColorValue(ChartConfigurationOptions.AxesBackgroundColorProperty, axisBackgroundColor);
			configurationOptionState.UpdateColorValue(ChartConfigurationOptions.XAxisMinorBackgroundColorProperty, axisBackgroundColor);

			var axisTextColor = oldSettings.GeneralSettings["_axisTextColor"].ConvertColor();
			configurationOptionState.UpdateColorValue(ChartConfigurationOptions.XAxisTextColorProperty, axisTextColor);
			configurationOptionState.UpdateColorValue(ChartConfigurationOptions.YAxisTextColorProperty, axisTextColor);

			configurationOptionState.UpdateColorValue(ChartConfigurationOptions.AxesLineColorProperty, oldSettings.GeneralSettings["_axisLineColor"].ConvertColor());

			// Fields
			configurationOptionState.UpdateBooleanValue(ChartConfigurationOptions.ShowOpenOrdersProperty, oldSettings.Commands["View_ShowOpenOrders"].AsBoolean());
			configurationOptionState.UpdateBooleanValue(ChartConfigurationOptions.ShowTradesProperty, oldSettings.Commands["View_ShowTrades"].AsBoolean());

			var opt = oldSettings.Commands["View_LogarithmicPrices"].AsBoolean();
			configurationOptionState.UpdateBooleanValue(ChartConfigurationOptions.LogarithmicPricesProperty, opt);

			// Visibility of the current price line follows the additional line's "_isEnabled"
			// flag.
			configurationOptionState.UpdateBooleanValue(ChartConfigurationOptions.ShowCurrentPriceLineProperty, oldSettings.AdditionalLine["_isEnabled"].AsBoolean());
			configurationOptionState.UpdateColorValue(ChartConfigurationOptions.ChartBackgroundColorProperty, oldSettings.GeneralSettings["_backColor"].ConvertColor());

			// Static information
			var infoBoxOpt = freeFormCrosshairs ? oldSettings.Commands["View_StaticInformation"].AsBoolean() : true;
			// With locked crosshairs the info box is always shown. View_StaticInformation is
			// honoured only with free-form crosshairs.
			configurationOptionState.UpdateBooleanValue(ChartConfigurationOptions.InfoBoxVisibleProperty, infoBoxOpt);

			// Ok, lets lock Chart Type in modified charts. It is only migrated for these charts. 
			configurationOptionState.UpdateBooleanValue(ChartConfigurationOptions.LockChartTypeProperty, true);
			// Stored here and read back by ParseInstrument as the global chart type.
			configurationOptionState.UpdateEnumValue(ChartConfigurationOptions.ChartTypeProperty, oldSettings.GeneralSettings["_chartType"].ConvertChartType());

			// Time line
			configurationOptionState.UpdateLineValue(ChartConfigurationOptions.SpotPriceLineStyleProperty,
				oldSettings.AdditionalLine["_color"].ConvertColor(), null, oldSettings.AdditionalLine["_dashStyle"].ConvertDashStyle());

			// Sets visibility on all three grid options. Line styles are copied only when the grid
			// is visible.
			if (oldSettings.Commands["View_GridLineStyle"].MigrateGridLineVisibility(configurationOptionState))
			{
				var gridLineColor = oldSettings.GeneralSettings["_gridColor"].ConvertColor();
				var gridLineWeight = oldSettings.GeneralSettings["_gridWeight"].AsInt32();
				var gridLineDashStyle = oldSettings.GeneralSettings["_typeLine"].ConvertDashStyle();

				// Axis Y
				configurationOptionState.UpdateLineValue(ChartConfigurationOptions.YAxisGridLineStyleProperty, gridLineColor, gridLineWeight, gridLineDashStyle);
				// Axis X
				configurationOptionState.UpdateLineValue(ChartConfigurationOptions.XAxisMinorGridLineStyleProperty, gridLineColor, gridLineWeight, gridLineDashStyle);
				// The major X grid gets the same colour and weight but a null dash style, unlike
				// the Y and minor X grids.
				configurationOptionState.UpdateLineValue(ChartConfigurationOptions.XAxisMajorGridLineStyleProperty, gridLineColor, gridLineWeight, null);
			}

			// Assigned last, and read by ParseInstrument during the pane loop.
			chartState.ConfigurationOptionsState = configurationOptionState;
		}

		/// <summary>
		/// Builds an instrument series and returns it keyed by the entry's description. The series
		/// chart type is decided by the global type first, then by the entry's own type.
		/// </summary>
		private static KeyValuePair<string, DisplayInstrumentSeriesState> MigrateInstrument(Settings.ChartSettings chart, object instrument, int panelId, int seriesId, ChartType globalChartType, Settings.ChartSettings firstChart)
		{
			var settings = new DisplayInstrumentSeriesState();
			settings.Instrument = instrument;
			settings.PanelId = panelId;
			settings.SeriesId = seriesId;
			var chartType = chart.BaseInfo["_chartType"].ConvertChartType();

			// For these four global types the entry's own type is ignored. For example, a global
			// LineChart turns a BidAskChart entry into a line series.
			if (globalChartType == ChartType.CandleStickChart
				|| globalChartType == ChartType.BarHLCChart
				|| globalChartType == ChartType.BarOHLCChart
				|| globalChartType == ChartType.LineChart)
			{
				chartType = globalChartType;
			}

			var symbol = chart.BaseInfo["_symbol"].AsString();
			// Under a Comparative global type, only line and candlestick entries get the
			// comparative configuration, and they return early. Other entry types fall through to
			// the switch with their own type.
			if (globalChartType == ChartType.Comparative && (chartType == ChartType.LineChart || chartType == ChartType.CandleStickChart))
			{
				Charts.ConfigureComparativeChart(chart, settings, symbol);
				return new KeyValuePair<string, DisplayInstrumentSeriesState>(chart.DrawingInfo["_description"].AsString(), settings);
			}

			// A Comparative entry type matches no case here, so its series keeps only instrument,
			// panel and series ids.
			switch (chartType)
			{
				case ChartType.BidAskChart:
					Charts.ConfigureBidAskChart(chart, settings, symbol);
					break;
				case ChartType.CandleStickChart:
					// Candlestick settings come from the pane's first chart entry rather than from
					// this entry.
					Charts.ConfigureCandlestickChart(firstChart, settings, symbol);
					break;
				case ChartType.DotChart:
					Charts.ConfigureDotChart(chart, settings, symbol);
					break;
				case ChartType.BarHLCChart:
					Charts.ConfigureHlcChart(chart, settings, symbol);
					break;
				case ChartType.BarOHLCChart:
					Charts.ConfigureOhlcChart(chart, settings, symbol);
					break;
				case ChartType.ForestChart:
					Charts.ConfigureForestChart(chart, settings, symbol);
					break;
				case ChartType.LineChart:
					Charts.ConfigureLineChart(chart, settings, symbol);
					break;
				case ChartType.LineDotChart:
					Charts.ConfigureLineDotChart(chart, settings, symbol);
					break;
				case ChartType.Staircase:
					Charts.ConfigureStaircaseChart(chart, settings, symbol);
					break;
			}

			return new KeyValuePair<string, DisplayInstrumentSeriesState>(chart.DrawingInfo["_description"].AsString(), settings);
		}

		/// <summary>
		/// Looks up a study factory by the entry's abbreviation. If a factory exists, it creates
		/// the study state, links it to the parent via SourceId and lets the factory configure it.
		/// </summary>
		private static KeyValuePair<string, DisplayStudySeriesState> MigrateStudy(Settings.ChartSettings chart, DisplaySeriesState parentState, int panelId, int seriesId)
		{
			DisplayStudySeriesState studyState = null;
			var legacyStudyName = chart.BaseInfo["_abbreviation"].AsString();
			var legacyStudyFactory = StudyConfigurationFactory.CreateFactory(legacyStudyName);
			if (legacyStudyFactory != null)
			{
				studyState = new DisplayStudySeriesState();
				studyState.PanelId = panelId;
				studyState.SeriesId = seriesId;
				studyState.SourceId = parentState.SeriesId;

				legacyStudyFactory.ConfigureStudy(chart, studyState, parentState);
			}

			// The description key is returned even when studyState is null. ParseStudy checks
			// Value before using it.
			return new KeyValuePair<string, DisplayStudySeriesState>(chart.DrawingInfo["_description"].AsString(), studyState);
		}
	}
}
