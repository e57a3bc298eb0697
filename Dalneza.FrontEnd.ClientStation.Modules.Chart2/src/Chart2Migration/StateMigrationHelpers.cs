/*
 * Converts chart series styling into persisted display-part states for migration. Each static
 * method creates a DisplaySeriesPartConfigurationState named by partName and attaches a new
 * descriptor of one series kind as its CurrentDescriptor. It then fills in colours, converted
 * through PersistUtils.PersistColor, and sizes. Multi-colour kinds keep their colours on the
 * descriptor, while single-colour kinds put theirs in the part state's MainColor. Study
 * configurations such as DC and DMI call these methods and collect the returned states into the
 * arrays they assign to DisplaySeriesPartConfigurations.
 */
using System.Windows.Media;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration {

  /// <summary>
  /// Stateless holder of factory methods; every call returns a fresh part state, so callers can add
  /// results to lists without sharing instances.
  /// </summary>
  internal class StateMigrationHelpers {
    internal static DisplaySeriesPartConfigurationState ConfigureBandSeries(string partName, Color upperLineColor, Color lowerLineColor, double lineStrokeThickness) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var descriptor = new BandDisplaySeriesPartDescriptorState("Band");
      newDisplayPartMapping.CurrentDescriptor = descriptor;

      // The fill is always light gray at opacity 0.3 whatever the caller passes; only the two edge
      // colours and the stroke thickness come from the arguments, and the thickness is stored
      // without clamping.
      descriptor.FillColor = PersistUtils.PersistColor(Colors.LightGray);
      descriptor.FillOpacity = 0.3;
      descriptor.LineStrokeThickness = lineStrokeThickness;
      descriptor.LowerLineColor = PersistUtils.PersistColor(lowerLineColor);
      descriptor.UpperLineColor = PersistUtils.PersistColor(upperLineColor);

      return newDisplayPartMapping;
    }

    /// <summary>
    /// The four colours map one to one onto the descriptor and MainColor is left untouched, because
    /// a candlestick has no single main colour.
    /// </summary>
    internal static DisplaySeriesPartConfigurationState ConfigureCandlestickSeries(string partName, Color fallingFillColor, Color fallingLineColor, Color risingFillColor, Color risingLineColor) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var candlestickDescriptor = new CandlestickDisplaySeriesPartDescriptorState("Candlestick");
      newDisplayPartMapping.CurrentDescriptor = candlestickDescriptor;

      candlestickDescriptor.FallingFillColor = PersistUtils.PersistColor(fallingFillColor);
      candlestickDescriptor.FallingLineColor = PersistUtils.PersistColor(fallingLineColor);
      candlestickDescriptor.RisingFillColor = PersistUtils.PersistColor(risingFillColor);
      candlestickDescriptor.RisingLineColor = PersistUtils.PersistColor(risingLineColor);

      return newDisplayPartMapping;
    }

    internal static DisplaySeriesPartConfigurationState ConfigureComparativeSeries(string partName, Color lineColor, double lineStrokeThickness) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var comparativeDescriptor = new ComparativeDisplaySeriesPartDescriptorState("Comparative");
      newDisplayPartMapping.CurrentDescriptor = comparativeDescriptor;

      // The line colour goes to the part state's MainColor rather than the descriptor, and
      // SeriesFill is set to 1 as in the line and staircase builders.
      newDisplayPartMapping.MainColor = PersistUtils.PersistColor(lineColor);
      comparativeDescriptor.SeriesFill = 1;
      comparativeDescriptor.LineStrokeThickness = lineStrokeThickness;

      return newDisplayPartMapping;
    }

    internal static DisplaySeriesPartConfigurationState ConfigureDotSeries(string partName, Color dotColor, double dotSize) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var dotDescriptor = new PointDisplaySeriesPartDescriptorState("Dot");
      newDisplayPartMapping.CurrentDescriptor = dotDescriptor;

      newDisplayPartMapping.MainColor = PersistUtils.PersistColor(dotColor);

      // Sizes below 3 are raised to 3 (2 becomes 3), but larger sizes pass through unchanged (15
      // stays 15), unlike ConfigurePointSeries which also caps at 10.
      dotDescriptor.PointSize = dotSize < 3 ? 3 : dotSize;
      return newDisplayPartMapping;
    }

    internal static DisplaySeriesPartConfigurationState ConfigureForestSeries(string partName, Color forestColor, double forestThickness) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var descriptor = new ForestDisplaySeriesPartDescriptorState("Forest");
      newDisplayPartMapping.CurrentDescriptor = descriptor;

      newDisplayPartMapping.MainColor = PersistUtils.PersistColor(forestColor);
      descriptor.LineStrokeThickness = forestThickness;

      return newDisplayPartMapping;
    }

    internal static DisplaySeriesPartConfigurationState ConfigureColumnSeries(string partName, Color color) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var descriptor = new ColumnDisplaySeriesPartDescriptorState("Column");
      newDisplayPartMapping.CurrentDescriptor = descriptor;

      newDisplayPartMapping.MainColor = PersistUtils.PersistColor(color);

      return newDisplayPartMapping;
    }

    /// <summary>
    /// Builds the same "Dot" point descriptor as ConfigureDotSeries but bounds the size at both
    /// ends.
    /// </summary>
    internal static DisplaySeriesPartConfigurationState ConfigurePointSeries(string partName, Color color, double pointSize) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var descriptor = new PointDisplaySeriesPartDescriptorState("Dot");
      newDisplayPartMapping.CurrentDescriptor = descriptor;

      newDisplayPartMapping.MainColor = PersistUtils.PersistColor(color);

      // Keeps the point size within 3 to 10: 1.5 becomes 3, 12 becomes 10, and 7 is kept.
      if (pointSize < 3) {
        pointSize = 3;
      } else if (pointSize > 10) {
        pointSize = 10;
      }

      descriptor.PointSize = pointSize;

      return newDisplayPartMapping;
    }

    /// <summary>
    /// Only the falling and rising line colours are written to the "HLC" descriptor, and no
    /// MainColor is set.
    /// </summary>
    internal static DisplaySeriesPartConfigurationState ConfigureHlcSeries(string partName, Color fallingBarColor, Color risingBarColor, double barThickness) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var descriptor = new HlcDisplaySeriesPartDescriptorState("HLC");
      newDisplayPartMapping.CurrentDescriptor = descriptor;

      descriptor.FallingLineColor = PersistUtils.PersistColor(fallingBarColor);
      descriptor.RisingLineColor = PersistUtils.PersistColor(risingBarColor);

      return newDisplayPartMapping;
    }

    internal static DisplaySeriesPartConfigurationState ConfigureLineSeries(string partName, Color lineColor, double lineStrokeThickness) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var descriptor = new LineDisplaySeriesPartDescriptorState("Line");
      newDisplayPartMapping.CurrentDescriptor = descriptor;

      newDisplayPartMapping.MainColor = PersistUtils.PersistColor(lineColor);
      descriptor.SeriesFill = 1;
      // Keeps the stroke within 1 to 5: 0.5 becomes 1, 8 becomes 5, and 3 is kept as is.
      if (lineStrokeThickness < 1) {
        lineStrokeThickness = 1;
      } else if (lineStrokeThickness > 5) {
        lineStrokeThickness = 5;
      }
      descriptor.LineStrokeThickness = lineStrokeThickness;

      return newDisplayPartMapping;
    }

    internal static DisplaySeriesPartConfigurationState ConfigureLineDotSeries(string partName, Color lineColor, double lineStrokeThickness) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var descriptor = new LineDotDisplaySeriesPartDescriptorState("LineDot");
      newDisplayPartMapping.CurrentDescriptor = descriptor;

      newDisplayPartMapping.MainColor = PersistUtils.PersistColor(lineColor);

      // The dot size follows the line width, so thickness 3 gives dots of 5; the thickness is not
      // clamped, so 0 gives dots of 2.
      descriptor.PointSize = lineStrokeThickness + 2;
      descriptor.SeriesFill = 1;
      descriptor.LineStrokeThickness = lineStrokeThickness;

      return newDisplayPartMapping;
    }

    /// <summary>
    /// Mirrors ConfigureHlcSeries but attaches an "HLOC" descriptor, so the open value is drawn as
    /// well.
    /// </summary>
    internal static DisplaySeriesPartConfigurationState ConfigureOhlcSeries(string partName, Color fallingBarColor, Color risingBarColor, double barThickness) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var descriptor = new HlocDisplaySeriesPartDescriptorState("HLOC");
      newDisplayPartMapping.CurrentDescriptor = descriptor;

      descriptor.FallingLineColor = PersistUtils.PersistColor(fallingBarColor);
      descriptor.RisingLineColor = PersistUtils.PersistColor(risingBarColor);

      return newDisplayPartMapping;
    }

    /// <summary>
    /// Same shape as ConfigureLineSeries, except the stroke thickness is stored as given, with no 1
    /// to 5 clamp.
    /// </summary>
    internal static DisplaySeriesPartConfigurationState ConfigureStaircaseSeries(string partName, Color lineColor, double lineStrokeThickness) {
      var newDisplayPartMapping = new DisplaySeriesPartConfigurationState(partName);
      var descriptor = new StaircaseDisplaySeriesPartDescriptorState("Staircase");
      newDisplayPartMapping.CurrentDescriptor = descriptor;

      newDisplayPartMapping.MainColor = PersistUtils.PersistColor(lineColor);
      descriptor.SeriesFill = 1;
      descriptor.LineStrokeThickness = lineStrokeThickness;

      return newDisplayPartMapping;
    }
  }
}
