/*
 * Turns one legacy chart's drawing settings into display-series state. Each Configure*Chart method
 * reads colour and weight entries from ChartSettings.DrawingInfo and passes them, with partName,
 * to the matching StateMigrationHelpers.Configure*Series helper. It then stores the single
 * resulting part configuration on the supplied DisplayInstrumentSeriesState. The methods share no
 * state and can run in any order. A missing DrawingInfo key makes the dictionary indexer throw
 * KeyNotFoundException before the state is changed.
 */
using DravaRia.Control.Persisting.StateContainers;


namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration
{
    static class Charts
    {
        /// <summary>
        /// The band helper receives _secondLineColor as its first colour and _firstLineColor as its
        /// second, in that order.
        /// </summary>
        public static void ConfigureBidAskChart(Settings.ChartSettings settings, DisplayInstrumentSeriesState state, string partName)
        {
            // AsInt32 truncates the stored number toward zero, so a weight of "2.7" typed
            // xsd:double becomes 2; a value not typed as a number yields 0.
            var partСonfigurationState = StateMigrationHelpers.ConfigureBandSeries(partName,
                settings.DrawingInfo["_secondLineColor"].ConvertColor(),
                settings.DrawingInfo["_firstLineColor"].ConvertColor(),
                settings.DrawingInfo["_weight"].AsInt32());
            // Assigning a new one-element array replaces, rather than extends, any part
            // configurations the state already held.
            state.DisplaySeriesPartConfigurations = new[] { partСonfigurationState };
        }

        /// <summary>
        /// The candlestick style takes four colours, down shadow and outline before up shadow and
        /// outline, and no line weight.
        /// </summary>
        public static void ConfigureCandlestickChart(Settings.ChartSettings settings, DisplayInstrumentSeriesState state, string partName)
        {
            var partСonfigurationState = StateMigrationHelpers.ConfigureCandlestickSeries(partName,
                settings.DrawingInfo["_downShadowColor"].ConvertColor(),
                settings.DrawingInfo["_downOutlineColor"].ConvertColor(),
                settings.DrawingInfo["_upShadowColor"].ConvertColor(),
                settings.DrawingInfo["_upOutlineColor"].ConvertColor());
            state.DisplaySeriesPartConfigurations = new[] { partСonfigurationState };
        }


        /// <summary>
        /// Comparative charts use only the first line colour and the weight.
        /// </summary>
        public static void ConfigureComparativeChart(Settings.ChartSettings settings, DisplayInstrumentSeriesState state, string partName)
        {
            var partСonfigurationState = StateMigrationHelpers.ConfigureComparativeSeries(partName,
                settings.DrawingInfo["_firstLineColor"].ConvertColor(),
                settings.DrawingInfo["_weight"].AsInt32());
            state.DisplaySeriesPartConfigurations = new[] { partСonfigurationState };

        }
        /// <summary>
        /// Same two inputs as the comparative and line variants; only the helper that builds the
        /// part differs.
        /// </summary>
        public static void ConfigureDotChart(Settings.ChartSettings settings, DisplayInstrumentSeriesState state, string partName)
        {
            var partСonfigurationState = StateMigrationHelpers.ConfigureDotSeries(partName,
                settings.DrawingInfo["_firstLineColor"].ConvertColor(),
                settings.DrawingInfo["_weight"].AsInt32());
            state.DisplaySeriesPartConfigurations = new[] { partСonfigurationState };

        }


        public static void ConfigureForestChart(Settings.ChartSettings settings, DisplayInstrumentSeriesState state, string partName)
        {

            var partСonfigurationState = StateMigrationHelpers.ConfigureForestSeries(partName,
                settings.DrawingInfo["_firstLineColor"].ConvertColor(),
                settings.DrawingInfo["_weight"].AsInt32());
            state.DisplaySeriesPartConfigurations = new[] { partСonfigurationState };

        }

        /// <summary>
        /// _firstLineColor is read twice, so both colour parameters of the HLC helper receive the
        /// same value.
        /// </summary>
        public static void ConfigureHlcChart(Settings.ChartSettings settings, DisplayInstrumentSeriesState state, string partName)
        {
            var partСonfigurationState = StateMigrationHelpers.ConfigureHlcSeries(partName,
                settings.DrawingInfo["_firstLineColor"].ConvertColor(),
                settings.DrawingInfo["_firstLineColor"].ConvertColor(),
                settings.DrawingInfo["_weight"].AsInt32());
            state.DisplaySeriesPartConfigurations = new[] { partСonfigurationState };

        }


        public static void ConfigureLineChart(Settings.ChartSettings settings, DisplayInstrumentSeriesState state, string partName)
        {
            var partСonfigurationState = StateMigrationHelpers.ConfigureLineSeries(partName,
              settings.DrawingInfo["_firstLineColor"].ConvertColor(),
              settings.DrawingInfo["_weight"].AsInt32());
            state.DisplaySeriesPartConfigurations = new[] { partСonfigurationState };

        }

        public static void ConfigureLineDotChart(Settings.ChartSettings settings, DisplayInstrumentSeriesState state, string partName)
        {
            var partСonfigurationState = StateMigrationHelpers.ConfigureLineDotSeries(partName,
                settings.DrawingInfo["_firstLineColor"].ConvertColor(),
                settings.DrawingInfo["_weight"].AsInt32());
            state.DisplaySeriesPartConfigurations = new[] { partСonfigurationState };

        }


        /// <summary>
        /// As with HLC, both colour arguments come from _firstLineColor, and the weight is
        /// truncated to an integer.
        /// </summary>
        public static void ConfigureOhlcChart(Settings.ChartSettings settings, DisplayInstrumentSeriesState state, string partName)
        {
            var partСonfigurationState = StateMigrationHelpers.ConfigureOhlcSeries(partName,
              settings.DrawingInfo["_firstLineColor"].ConvertColor(),
              settings.DrawingInfo["_firstLineColor"].ConvertColor(),
              settings.DrawingInfo["_weight"].AsInt32());
            state.DisplaySeriesPartConfigurations = new[] { partСonfigurationState };

        }
        /// <summary>
        /// Staircase charts take the first line colour and weight, like the line and dot variants.
        /// </summary>
        public static void ConfigureStaircaseChart(Settings.ChartSettings settings, DisplayInstrumentSeriesState state, string partName)
        {
            var partСonfigurationState = StateMigrationHelpers.ConfigureStaircaseSeries(partName,
              settings.DrawingInfo["_firstLineColor"].ConvertColor(),
              settings.DrawingInfo["_weight"].AsInt32());
            state.DisplaySeriesPartConfigurations = new[] { partСonfigurationState };

        }



    }
}
