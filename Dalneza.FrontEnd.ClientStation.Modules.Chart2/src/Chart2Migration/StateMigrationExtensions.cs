/*
 * Extension methods on SettingsValue that translate old-chart stored values into DravaRia types:
 * chart, display-data, market-type and field enums, packed colours, dash styles and time periods.
 * Most enum converters map case by case and throw ArgumentException on a value with no mapping.
 * ConvertSourceField returns null instead, and ConvertTimePeriod falls back to two hours.
 * MigrateGridLineVisibility also writes three visibility options into the configuration state it
 * is given.
 */
using DravaRia.Common;
using DravaRia.Control.Controls;
using DravaRia.Control.Persisting.StateContainers;
using DravaRia.Control.ViewModel;
using DravaRia.Control.ViewModel.Configuration;
using DravaRia.Control.ViewModel.Configuration.ChartOptions;
using Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Enumerations;
using Dalneza.Mits2.Communication;
using System;
using System.Windows.Media;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration
{
	internal static class StateMigrationExtensions
	{
		/// <summary>
		/// Legacy Forex maps to this combined ForexAll type.
		/// </summary>
		private const InstrumentTypes ForexInstrumentTypes = InstrumentTypes.ForexAll;

		/// <summary>
		/// Only Bid and Ask have a mapping. Any other stored value throws.
		/// </summary>
		public static BidAskMapping ConvertChartDisplayData(this SettingsValue settingsValue)
		{
			switch (settingsValue.AsEnum<Legacy_ChartDisplayData>())
			{
				case Legacy_ChartDisplayData.Bid:
					return BidAskMapping.ToBid;
				case Legacy_ChartDisplayData.Ask:
					return BidAskMapping.ToAsk;
			}

			throw new ArgumentException("Unknown ChartDisplayData enumeration value");
		}

		/// <summary>
		/// Maps ten legacy chart types one to one. Any other value throws.
		/// </summary>
		public static ChartType ConvertChartType(this SettingsValue grid)
		{
			switch (grid.AsEnum<Legacy_ChartType>())
			{
				case Legacy_ChartType.BarHLCChart:
					return ChartType.BarHLCChart;
				case Legacy_ChartType.BarOHLCChart:
					return ChartType.BarOHLCChart;
				case Legacy_ChartType.BidAskChart:
					return ChartType.BidAskChart;
				case Legacy_ChartType.CandleStickChart:
					return ChartType.CandleStickChart;
				case Legacy_ChartType.Comparative:
					return ChartType.Comparative;
				case Legacy_ChartType.DotChart:
					return ChartType.DotChart;
				case Legacy_ChartType.ForestChart:
					return ChartType.ForestChart;
				case Legacy_ChartType.LineChart:
					return ChartType.LineChart;
				case Legacy_ChartType.LineDotChart:
					return ChartType.LineDotChart;
				case Legacy_ChartType.Staircase:
					return ChartType.Staircase;
			}
			throw new ArgumentException("Unknown ChartType enumeration value");
		}

		public static Color ConvertColor(this SettingsValue color)
		{
			// The integer is read as packed ARGB with alpha in the high byte. For example,
			// 0xFF0000FF gives A=255, R=0, G=0, B=255.
			var c = System.Drawing.Color.FromArgb(color.AsInt32());
			// The channels are copied unchanged into a WPF colour.
			return Color.FromArgb(c.A, c.R, c.G, c.B);
		}

		public static DoubleCollection ConvertDashStyle(this SettingsValue style)
		{
			// Dash and Custom both become the simple dashed style, and DashDot and DashDotDot both
			// become DashedStyle. Other values throw.
			switch (style.AsEnum<System.Drawing.Drawing2D.DashStyle>())
			{
				case System.Drawing.Drawing2D.DashStyle.Solid:
					return StrokeDashArraySelector.SolidStyle ;
				case System.Drawing.Drawing2D.DashStyle.Dash:
					return StrokeDashArraySelector.SimpleDashedStyle;
				case System.Drawing.Drawing2D.DashStyle.Custom:
					return StrokeDashArraySelector.SimpleDashedStyle;
				case System.Drawing.Drawing2D.DashStyle.DashDot:
				case System.Drawing.Drawing2D.DashStyle.DashDotDot:
					return StrokeDashArraySelector.DashedStyle;
				case System.Drawing.Drawing2D.DashStyle.Dot:
					return StrokeDashArraySelector.SimpleDottedStyle;
			}

			throw new ArgumentException("Unknown DashStyles enumeration value");
		}

		public static bool MigrateGridLineVisibility(this SettingsValue grid, ChartConfigurationOptionsState newState)
		{
			// Only Grid_Solid counts as visible. Every other legacy value hides all three grid
			// sets.
			var grids = grid.AsEnum<Legacy_Grids>() == Legacy_Grids.Grid_Solid;
			newState.UpdateBooleanValue(ChartConfigurationOptions.XAxisMajorGridLinesVisibleProperty, grids);
			newState.UpdateBooleanValue(ChartConfigurationOptions.XAxisMinorGridLinesVisibleProperty, grids);
			newState.UpdateBooleanValue(ChartConfigurationOptions.YAxisGridLinesVisibleProperty, grids);

			// The result tells the caller whether grid line styles are worth migrating.
			return grids;
		}

		/// <summary>
		/// Returns null for an unmapped field instead of throwing.
		/// </summary>
		public static string ConvertSourceField(this SettingsValue field, DisplaySeriesState sourceState)
		{
			switch (field.AsEnum<Legacy_FieldNames>())
			{
				case Legacy_FieldNames.CHART_CLOSE_ASK_DATA:
					return FieldNames.CloseAsk;
				case Legacy_FieldNames.CHART_CLOSE_DATA:
					return FieldNames.Close;
				case Legacy_FieldNames.CHART_HIGH_ASK_DATA:
					return FieldNames.HighAsk;
				case Legacy_FieldNames.CHART_HIGH_DATA:
					return FieldNames.High;
				case Legacy_FieldNames.CHART_LOW_ASK_DATA:
					return FieldNames.LowAsk;
				case Legacy_FieldNames.CHART_LOW_DATA:
					return FieldNames.Low;
				case Legacy_FieldNames.CHART_OPEN_ASK_DATA:
					return FieldNames.OpenAsk;
				case Legacy_FieldNames.CHART_OPEN_DATA:
					return FieldNames.Open;
				case Legacy_FieldNames.Mid:
					return FieldNames.MidPriceFieldName;
				case Legacy_FieldNames.HLC3:
					return FieldNames.HlcOver3FieldName;
				case Legacy_FieldNames.OC2:
					return FieldNames.OcOver2FieldName;
				case Legacy_FieldNames.OHLC4:
					return FieldNames.OhlcOver4FieldName;
				case Legacy_FieldNames.CHART_VOLUME_DATA:
					return FieldNames.Volume;
				case Legacy_FieldNames.VALUE1:
					// VALUE1 to VALUE5 map to the source series' part names at indexes 0 to 4. A
					// source with fewer parts throws IndexOutOfRangeException.
					return sourceState.DisplaySeriesPartConfigurations[0].PartName;
				case Legacy_FieldNames.VALUE2:
					return sourceState.DisplaySeriesPartConfigurations[1].PartName;
				case Legacy_FieldNames.VALUE3:
					return sourceState.DisplaySeriesPartConfigurations[2].PartName;
				case Legacy_FieldNames.VALUE4:
					return sourceState.DisplaySeriesPartConfigurations[3].PartName;
				case Legacy_FieldNames.VALUE5:
					return sourceState.DisplaySeriesPartConfigurations[4].PartName;
			}

			return null;
		}

		public static InstrumentTypes ConvertInstrumentMarketType(this SettingsValue field)
		{
			switch (field.AsEnum<Legacy_InstrumentMarketType>())
			{
				case Legacy_InstrumentMarketType.CFD:
					return InstrumentTypes.CFD;
				case Legacy_InstrumentMarketType.CfdOnFutures:
					return InstrumentTypes.CFD_ON_FUTURES;
				case Legacy_InstrumentMarketType.Forex:
					return ForexInstrumentTypes;
				case Legacy_InstrumentMarketType.Futures:
					return InstrumentTypes.FUTURES;
				case Legacy_InstrumentMarketType.Indices:
					return InstrumentTypes.INDICES;
				case Legacy_InstrumentMarketType.ManagedFunds:
					return InstrumentTypes.MANAGED_FUNDS;
				case Legacy_InstrumentMarketType.Stocks:
					return InstrumentTypes.STOCKS;
			}

			throw new ArgumentException("Unknown InstrumentMarketType enumeration value");
		}

		public static DravaRia.DataManager.TimePeriod ConvertTimePeriod(this SettingsValue minutes)
		{
			// Linear scan for the first period whose Minutes equals the stored value.
			foreach (var period in DravaRia.DataManager.TimePeriod.AllTimePeriods)
			{
				if (period.Minutes == minutes.AsInt32())
				{
					return period;
				}
			}

			// With no exact match, for example a stored 7 minutes, the result is TwoHours.
			return DravaRia.DataManager.TimePeriod.TwoHours;
		}
	}
}
