// Stand-in for the DravaRia WPF chart library, written from the new chart's (Chart2) calls: the library-wide settings
// (providers of texts, formats, icons, time zone, currencies), the chart's operations and the toolbar
// helper.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Media;
using DravaRia.Control.Providers;
using DravaRia.Control.ViewModel;

namespace DravaRia.Control
{
	/// <summary>The chart's texts: the host's text for a key, else the text the caller gives.</summary>
	public static class LocalizedStrings
	{
		private static ILocalizationProvider s_provider;

		public static void SetProvider(ILocalizationProvider provider)
		{
			s_provider = provider;
		}

		/// <summary>The host's text for the property named (e.g. Strings.Title gives key "Title"), else the property's own value.</summary>
		public static string GetString(Expression<Func<string>> text)
		{
			MemberExpression member = text.Body as MemberExpression;
			string localized = s_provider != null && member != null ? s_provider.GetString(member.Member.Name) : null;
			return localized ?? text.Compile()();
		}
	}

	/// <summary>The library's own localization: it has no texts of its own, so callers' texts are used.</summary>
	public class LocalizationProvider : ILocalizationProvider
	{
		public string GetString(string key)
		{
			return null;
		}
	}

	/// <summary>The library's default price formats.</summary>
	public class PriceFormattingProvider : IPriceFormattingProvider
	{
	}

	/// <summary>The library's default date and time formats.</summary>
	public class DateTimeFormattingProvider : IDateTimeFormattingProvider
	{
	}

	/// <summary>Prices and fonts the chart draws with; FormattingChanged tells charts to draw again.</summary>
	public static class FormattingProvider
	{
		public static event EventHandler FormattingChanged;

		public static IPriceFormattingProvider PriceFormattingProvider { get; private set; }
		public static bool AlwaysShowFullDateTime { get; private set; }
		public static double AxesFontSize { get; private set; }
		public static FontFamily AxesFontFamily { get; private set; }
		public static double ContentFontSize { get; private set; }
		public static FontFamily ContentFontFamily { get; private set; }

		public static void SetProvider(IPriceFormattingProvider priceFormattingProvider, bool alwaysShowFullDateTime, double axesFontSize,
			FontFamily axesFontFamily, double contentFontSize, FontFamily contentFontFamily)
		{
			PriceFormattingProvider = priceFormattingProvider;
			AlwaysShowFullDateTime = alwaysShowFullDateTime;
			AxesFontSize = axesFontSize;
			AxesFontFamily = axesFontFamily;
			ContentFontSize = contentFontSize;
			ContentFontFamily = contentFontFamily;
			OnFormattingChanged();
		}

		public static void OnFormattingChanged()
		{
			EventHandler handler = FormattingChanged;
			if (handler != null)
			{
				handler(null, EventArgs.Empty);
			}
		}
	}

	public static class IconsProvider
	{
		public static IIconsProvider Provider { get; private set; }

		public static void SetProvider(IIconsProvider provider)
		{
			Provider = provider;
		}
	}

	public static class TimeZoneProvider
	{
		public static ITimeZoneProvider Provider { get; private set; }

		public static void SetProvider(ITimeZoneProvider provider)
		{
			Provider = provider;
		}
	}

	public static class CurrencyProvider
	{
		/// <summary>Forex pairs offered for conversions when the host finds none.</summary>
		public static readonly IEnumerable<string> DefaultAvailableFx = new[]
		{
			"EURUSD", "GBPUSD", "USDJPY", "USDCHF", "AUDUSD", "USDCAD", "NZDUSD", "EURGBP", "EURJPY", "EURCHF"
		};

		public static ICurrencyProvider Provider { get; private set; }

		public static void SetProvider(ICurrencyProvider provider)
		{
			Provider = provider;
		}
	}

	/// <summary>Thrown when a chart would show more than ChartViewModel.InstrumentLimit instruments.</summary>
	[Serializable]
	public class InstrumentLimitExceededException : Exception
	{
		public InstrumentLimitExceededException(int limit)
			: base("A chart shows at most " + limit + " instruments.")
		{
		}
	}

	/// <summary>Helpers of the chart control.</summary>
	public static class ChartControl
	{
		/// <summary>Adds the chart's commands (clone, print) to a toolbar, after what the host put there.</summary>
		public static void InitializeToolBar(ToolBar toolBar, ChartViewModel viewModel)
		{
			foreach (ViewModel.Operation.ChartOperation operation in new[] { ViewModel.Operation.UIOperations.CloneChart, ViewModel.Operation.UIOperations.PrintChart }
				.Select(ViewModel.Operation.UIOperations.GetChartOperation))
			{
				toolBar.Items.Add(new Button { Content = operation.GetDisplayName(), Command = operation.Command(viewModel) });
			}
		}
	}
}

namespace DravaRia.Control.ViewModel.Operation
{
	/// <summary>An operation of the chart with its name and icon.</summary>
	public class ChartOperation
	{
		internal ChartOperation(string name, string displayName, Func<ChartViewModel, System.Windows.Input.ICommand> command)
		{
			Name = name;
			DisplayName = displayName;
			IconUri = "resources/icons/" + name.ToLowerInvariant() + ".png";
			Command = command ?? (viewModel => null);
		}

		public string Name { get; private set; }

		private string DisplayName { get; set; }

		/// <summary>The icon's name among the library's resources.</summary>
		public string IconUri { get; private set; }

		internal Func<ChartViewModel, System.Windows.Input.ICommand> Command { get; private set; }

		public string GetDisplayName()
		{
			return DisplayName;
		}
	}

	/// <summary>The names of the chart's operations.</summary>
	public static class UIOperations
	{
		public const string ShowTrades = "ShowTrades";
		public const string ShowOpenOrders = "ShowOpenOrders";
		public const string ShowToolbar = "ShowToolbar";
		public const string ShowInfoBox = "ShowInfoBox";
		public const string ShowSpotPrice = "ShowSpotPrice";
		public const string LogarithmicPrices = "LogarithmicPrices";
		public const string ShowConfigurationWindow = "ShowConfigurationWindow";
		public const string SaveChart = "SaveChart";
		public const string CopyChart = "CopyChart";
		public const string PrintChart = "PrintChart";
		public const string PrintPreviewChart = "PrintPreviewChart";
		public const string CloneChart = "CloneChart";

		private static readonly Dictionary<string, ChartOperation> s_operations = new[]
		{
			new ChartOperation(ShowTrades, "Show trades", null),
			new ChartOperation(ShowOpenOrders, "Show open orders", null),
			new ChartOperation(ShowToolbar, "Show toolbar", null),
			new ChartOperation(ShowInfoBox, "Show info box", null),
			new ChartOperation(ShowSpotPrice, "Show spot price", null),
			new ChartOperation(LogarithmicPrices, "Logarithmic prices", null),
			new ChartOperation(ShowConfigurationWindow, "Configuration...", viewModel => viewModel.ShowConfigurationWindowCommand),
			new ChartOperation(SaveChart, "Save chart...", viewModel => viewModel.SaveChartCommand),
			new ChartOperation(CopyChart, "Copy chart", viewModel => viewModel.CopyChartCommand),
			new ChartOperation(PrintChart, "Print...", viewModel => viewModel.PrintChartCommand),
			new ChartOperation(PrintPreviewChart, "Print preview...", viewModel => viewModel.PrintPreviewChartCommand),
			new ChartOperation(CloneChart, "Clone chart", viewModel => viewModel.CloneChartCommand)
		}.ToDictionary(operation => operation.Name);

		public static ChartOperation GetChartOperation(string name)
		{
			return s_operations[name];
		}
	}
}
