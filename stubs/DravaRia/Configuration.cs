// Stand-in for the DravaRia WPF chart library, written from the new chart's (Chart2) calls: the chart's configuration
// options (colours, lines, switches, chart type), kept as text by name, with the host's defaults.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using DravaRia.Control.ViewModel.Configuration.ChartOptions;

namespace DravaRia.Control.ViewModel.Configuration.ChartOptions
{
	public enum ChartType
	{
		LineChart,
		DotChart,
		LineDotChart,
		ForestChart,
		BarOHLCChart,
		BarHLCChart,
		CandleStickChart,
		BidAskChart,
		Staircase,
		Comparative
	}

	/// <summary>Which prices the bars are built from.</summary>
	public enum BidAskMapping
	{
		ToBid,
		ToAsk
	}

	/// <summary>Dash patterns of lines.</summary>
	public static class StrokeDashArraySelector
	{
		public static readonly DoubleCollection SolidStyle = new DoubleCollection();
		public static readonly DoubleCollection SimpleDashedStyle = new DoubleCollection { 4, 2 };
		public static readonly DoubleCollection DashedStyle = new DoubleCollection { 4, 2, 1, 2 };
		public static readonly DoubleCollection SimpleDottedStyle = new DoubleCollection { 1, 2 };
	}

	/// <summary>The host's store of default settings, by key.</summary>
	public interface ICs2WorkspaceDefaults
	{
		void SetDefault<T>(string key, T value) where T : struct;

		void SetDefault(string key, string value);

		string GetDefault(string key);
	}

	/// <summary>The names of the configuration options.</summary>
	public static class ChartConfigurationOptions
	{
		public const string ChartTypeProperty = "ChartType";
		public const string LockChartTypeProperty = "LockChartType";
		public const string BidAskMappingProperty = "BidAskMapping";
		public const string ChartBackgroundColorProperty = "ChartBackgroundColor";
		public const string AxesBackgroundColorProperty = "AxesBackgroundColor";
		public const string AxesLineColorProperty = "AxesLineColor";
		public const string XAxisMinorBackgroundColorProperty = "XAxisMinorBackgroundColor";
		public const string XAxisTextColorProperty = "XAxisTextColor";
		public const string YAxisTextColorProperty = "YAxisTextColor";
		public const string ShowOpenOrdersProperty = "ShowOpenOrders";
		public const string ShowTradesProperty = "ShowTrades";
		public const string ShowToolbarProperty = "ShowToolbar";
		public const string LogarithmicPricesProperty = "LogarithmicPrices";
		public const string ShowCurrentPriceLineProperty = "ShowCurrentPriceLine";
		public const string InfoBoxVisibleProperty = "InfoBoxVisible";
		public const string SpotPriceLineStyleProperty = "SpotPriceLineStyle";
		public const string XAxisMajorGridLinesVisibleProperty = "XAxisMajorGridLinesVisible";
		public const string XAxisMinorGridLinesVisibleProperty = "XAxisMinorGridLinesVisible";
		public const string YAxisGridLinesVisibleProperty = "YAxisGridLinesVisible";
		public const string XAxisMajorGridLineStyleProperty = "XAxisMajorGridLineStyle";
		public const string XAxisMinorGridLineStyleProperty = "XAxisMinorGridLineStyle";
		public const string YAxisGridLineStyleProperty = "YAxisGridLineStyle";
	}
}

namespace DravaRia.Control.ViewModel.Configuration
{
	/// <summary>One option of a configuration state, read from and written to the host's defaults.</summary>
	public class ChartConfigurationOption
	{
		private readonly ChartConfigurationOptionsState _state;

		internal ChartConfigurationOption(ChartConfigurationOptionsState state)
		{
			_state = state;
		}

		/// <summary>Takes the host's default for the option when it has one.</summary>
		public void ReadFromCS2Settings(string key, ICs2WorkspaceDefaults defaults)
		{
			string value = defaults.GetDefault(key);
			if (value != null)
			{
				_state.Values[key] = value;
			}
		}

		public void WriteToCS2Settings(string key, ICs2WorkspaceDefaults defaults)
		{
			defaults.SetDefault(key, _state.Values[key]);
		}
	}

	/// <summary>
	/// The chart's configuration options by name, as text: switches "True"/"False", enums by name, colours
	/// "#AARRGGBB", lines "colour;weight;dashes".
	/// </summary>
	[DataContract]
	public class ChartConfigurationOptionsState
	{
		[DataMember]
		internal Dictionary<string, string> Values = new Dictionary<string, string>();

		public IEnumerable<string> OptionKeys
		{
			get { return Values.Keys.ToList(); }
		}

		public ChartConfigurationOption this[string key]
		{
			get { return new ChartConfigurationOption(this); }
		}

		public static ChartConfigurationOptionsState CreateDefaultState()
		{
			ChartConfigurationOptionsState state = new ChartConfigurationOptionsState();
			state.UpdateEnumValue(ChartConfigurationOptions.ChartTypeProperty, ChartType.CandleStickChart);
			state.UpdateBooleanValue(ChartConfigurationOptions.LockChartTypeProperty, false);
			state.UpdateEnumValue(ChartConfigurationOptions.BidAskMappingProperty, BidAskMapping.ToBid);
			state.Values[ChartConfigurationOptions.ChartBackgroundColorProperty] = "#FFFFFFFF";
			state.Values[ChartConfigurationOptions.AxesBackgroundColorProperty] = "#FFF5F5F5";
			state.Values[ChartConfigurationOptions.AxesLineColorProperty] = "#FF808080";
			state.Values[ChartConfigurationOptions.XAxisMinorBackgroundColorProperty] = "#FFF5F5F5";
			state.Values[ChartConfigurationOptions.XAxisTextColorProperty] = "#FF000000";
			state.Values[ChartConfigurationOptions.YAxisTextColorProperty] = "#FF000000";
			foreach (string key in new[] { ChartConfigurationOptions.ShowOpenOrdersProperty, ChartConfigurationOptions.ShowTradesProperty, ChartConfigurationOptions.ShowToolbarProperty,
				ChartConfigurationOptions.ShowCurrentPriceLineProperty, ChartConfigurationOptions.InfoBoxVisibleProperty, ChartConfigurationOptions.XAxisMajorGridLinesVisibleProperty,
				ChartConfigurationOptions.XAxisMinorGridLinesVisibleProperty, ChartConfigurationOptions.YAxisGridLinesVisibleProperty })
			{
				state.UpdateBooleanValue(key, true);
			}
			state.UpdateBooleanValue(ChartConfigurationOptions.LogarithmicPricesProperty, false);
			state.Values[ChartConfigurationOptions.SpotPriceLineStyleProperty] = "#FFFF0000;1;4 2";
			foreach (string key in new[] { ChartConfigurationOptions.XAxisMajorGridLineStyleProperty, ChartConfigurationOptions.XAxisMinorGridLineStyleProperty, ChartConfigurationOptions.YAxisGridLineStyleProperty })
			{
				state.Values[key] = "#FFDCDCDC;1;";
			}
			return state;
		}

		public void UpdateEnumValue<T>(string key, T value) where T : struct
		{
			Values[key] = value.ToString();
		}

		public T GetEnumValue<T>(string key) where T : struct
		{
			return (T)Enum.Parse(typeof(T), Values[key]);
		}

		public void UpdateBooleanValue(string key, bool value)
		{
			Values[key] = value.ToString();
		}

		internal bool GetBooleanValue(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) && bool.Parse(value);
		}

	}

	/// <summary>The WPF-typed updates of a configuration state (apart, so that the state itself needs no WPF to be read or written).</summary>
	public static class ChartConfigurationOptionsStateColors
	{
		public static void UpdateColorValue(this ChartConfigurationOptionsState state, string key, Color color)
		{
			state.Values[key] = color.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>A line's colour, weight (kept when null) and dashes (kept when null).</summary>
		public static void UpdateLineValue(this ChartConfigurationOptionsState state, string key, Color color, int? weight, DoubleCollection dashArray)
		{
			string[] old = state.Values.ContainsKey(key) ? state.Values[key].Split(';') : new[] { "", "1", "" };
			state.Values[key] = color.ToString(CultureInfo.InvariantCulture) + ";" + (weight.HasValue ? weight.Value.ToString(CultureInfo.InvariantCulture) : old[1])
				+ ";" + (dashArray != null ? string.Join(" ", dashArray.Select(dash => dash.ToString(CultureInfo.InvariantCulture))) : old[2]);
		}
	}

	/// <summary>The switches of a chart's configuration, with change notification by option name.</summary>
	public class ConfigurationPropertyEventProxy : INotifyPropertyChanged
	{
		public const string ShowToolbarProperty = ChartConfigurationOptions.ShowToolbarProperty;

		internal ConfigurationPropertyEventProxy(ChartConfigurationOptionsState state)
		{
			State = state;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		internal ChartConfigurationOptionsState State { get; set; }

		public bool ShowToolbar
		{
			get { return Get(ChartConfigurationOptions.ShowToolbarProperty); }
			set { Set(ChartConfigurationOptions.ShowToolbarProperty, value); }
		}

		public bool ShowTrades
		{
			get { return Get(ChartConfigurationOptions.ShowTradesProperty); }
			set { Set(ChartConfigurationOptions.ShowTradesProperty, value); }
		}

		public bool ShowOpenOrders
		{
			get { return Get(ChartConfigurationOptions.ShowOpenOrdersProperty); }
			set { Set(ChartConfigurationOptions.ShowOpenOrdersProperty, value); }
		}

		public bool ShowCurrentPriceLine
		{
			get { return Get(ChartConfigurationOptions.ShowCurrentPriceLineProperty); }
			set { Set(ChartConfigurationOptions.ShowCurrentPriceLineProperty, value); }
		}

		public bool LogarithmicPrices
		{
			get { return Get(ChartConfigurationOptions.LogarithmicPricesProperty); }
			set { Set(ChartConfigurationOptions.LogarithmicPricesProperty, value); }
		}

		public bool InfoBoxVisible
		{
			get { return Get(ChartConfigurationOptions.InfoBoxVisibleProperty); }
			set { Set(ChartConfigurationOptions.InfoBoxVisibleProperty, value); }
		}

		private bool Get(string key)
		{
			return State.GetBooleanValue(key);
		}

		private void Set(string key, bool value)
		{
			State.UpdateBooleanValue(key, value);
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(key));
			}
		}
	}
}
