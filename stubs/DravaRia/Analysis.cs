// Stand-in for the DravaRia WPF chart library, written from the new chart's (Chart2) calls: the studies' names, the
// names of their properties, sources and output parts, and their fixed value lines (the ids a study
// configuration is made of).

using System.Collections.ObjectModel;
using System.Windows.Media;

namespace DravaRia.Analysis.Metadata
{
	/// <summary>A horizontal line a study draws at a fixed level (e.g. 30 and 70 for RSI).</summary>
	public class FixedValueLineMetadata
	{
		public FixedValueLineMetadata(string lineId, bool isDefault, double level, Color lineColor, double lineWidth)
		{
			LineId = lineId;
			IsDefault = isDefault;
			Level = level;
			LineColor = lineColor;
			LineWidth = lineWidth;
		}

		public string LineId { get; private set; }
		public bool IsDefault { get; private set; }
		public double Level { get; private set; }
		public Color LineColor { get; private set; }
		public double LineWidth { get; private set; }
	}

	/// <summary>What a study describes of itself: its fixed value lines (under the names the studies use for them).</summary>
	public class StudyMetadata
	{
		internal StudyMetadata(params double[] levels)
		{
			FixedValueLineMetadata[] lines = new FixedValueLineMetadata[levels.Length];
			for (int i = 0; i < levels.Length; i++)
			{
				lines[i] = new FixedValueLineMetadata("Level" + (i + 1), true, levels[i], Colors.Gray, 1);
			}
			FixedValueLines = new ReadOnlyCollection<FixedValueLineMetadata>(lines);
		}

		public ReadOnlyCollection<FixedValueLineMetadata> FixedValueLines { get; private set; }

		public ReadOnlyCollection<FixedValueLineMetadata> LineValues
		{
			get { return FixedValueLines; }
		}

		public ReadOnlyCollection<FixedValueLineMetadata> FixedLines
		{
			get { return FixedValueLines; }
		}

		public ReadOnlyCollection<FixedValueLineMetadata> DefaultFixedVariables
		{
			get { return FixedValueLines; }
		}
	}

	/// <summary>A study: the names of its sources and its metadata.</summary>
	public abstract class StudyBase
	{
		public const string DefaultSourceField = "Source";
		public const string OpenSourceField = "OpenSource";
		public const string HighSourceField = "HighSource";
		public const string LowSourceField = "LowSource";
		public const string CloseSourceField = "CloseSource";
		public const string VolumeSourceField = "VolumeSource";
		public const string ValueDataField = "Value";

		protected StudyBase(params double[] fixedLevels)
		{
			Metadata = new StudyMetadata(fixedLevels);
		}

		public StudyMetadata Metadata { get; private set; }
	}

	/// <summary>A study over a period of bars.</summary>
	public abstract class PeriodicStudyMetadataBase : StudyBase
	{
		public const string PeriodPropertyId = "Period";

		protected PeriodicStudyMetadataBase(params double[] fixedLevels)
			: base(fixedLevels)
		{
		}
	}

	public abstract class CHLOHLCStudyMetadata : StudyBase
	{
		public const string KPeriodPropertyId = "KPeriod";
		public const string DPeriodPropertyId = "DPeriod";

		protected CHLOHLCStudyMetadata(params double[] fixedLevels)
			: base(fixedLevels)
		{
		}
	}

	public class RSI : PeriodicStudyMetadataBase
	{
		public RSI()
			: base(30, 70)
		{
		}
	}

	public class RMI : PeriodicStudyMetadataBase
	{
		public RMI()
			: base(30, 70)
		{
		}
	}

	public class RNG : PeriodicStudyMetadataBase
	{
		public RNG()
			: base(0)
		{
		}
	}

	public class CCI : PeriodicStudyMetadataBase
	{
		public CCI()
			: base(-100, 0, 100)
		{
		}
	}

	public class CPI : PeriodicStudyMetadataBase
	{
		public const string FastPeriodPropertyId = "FastPeriod";
		public const string SlowPeriodPropertyId = "SlowPeriod";
	}

	public class BOLL : PeriodicStudyMetadataBase
	{
		public const string StandardDeviationPropertyId = "StandardDeviation";
	}

	public class DSMA : StudyBase
	{
		public const string ShortPeriodPropertyId = "ShortPeriod";
		public const string LongPeriodPropertyId = "LongPeriod";

		public static class Parts
		{
			public const string ShortPeriod = "ShortPeriod";
			public const string LongPeriod = "LongPeriod";
		}
	}

	public class DSSBL : StudyBase
	{
		public const string FirstSmoothingFactorPropertyId = "FirstSmoothingFactor";
		public const string SecondSmoothingFactorPropertyId = "SecondSmoothingFactor";

		public DSSBL()
			: base(20, 80)
		{
		}

		public static class Parts
		{
			public const string PercentK = "PercentK";
			public const string PercentD = "PercentD";
		}
	}

	public class DSSBR : StudyBase
	{
		public const string SmoothingFactorPropertyId = "SmoothingFactor";

		public DSSBR()
			: base(20, 80)
		{
		}

		public static class Parts
		{
			public const string PercentK = "PercentK";
			public const string PercentD = "PercentD";
		}
	}

	public class EMA : PeriodicStudyMetadataBase
	{
		public static class Outputs
		{
			public const string InputOutputParameterName = "EMA";
		}
	}

	public class ENV : PeriodicStudyMetadataBase
	{
		public const string ShiftPercentPropertyId = "ShiftPercent";
		public const string OutputLabel = "ENV";
	}

	public class IKH : StudyBase
	{
		public const string TenkanPeriodPropertyId = "TenkanPeriod";
		public const string KijunPeriodPropertyId = "KijunPeriod";
		public const string SenkouBPeriodPropertyId = "SenkouBPeriod";
		public const string ChikouPeriodPropertyId = "ChikouPeriod";

		public static class Parts
		{
			public const string TenkanSen = "TenkanSen";
			public const string KijunSen = "KijunSen";
			public const string SenkouSpan = "SenkouSpan";
			public const string ChikouSpan = "ChikouSpan";
		}
	}

	public class KAMA : StudyBase
	{
		public const string FastPeriodPropertyId = "FastPeriod";
		public const string SlowPeriodPropertyId = "SlowPeriod";

		public static class Outputs
		{
			public const string InputOutputParameterName = "KAMA";
		}
	}

	public class KCH : StudyBase
	{
		public const string MiddlePeriodPropertyId = "MiddlePeriod";
		public const string MiddleCalculationMethodPropertyId = "MiddleCalculationMethod";
		public const string ChannelCalculationMethodPropertyId = "ChannelCalculationMethod";
		public const string ChannelWidthFactorPropertyId = "ChannelWidthFactor";
		public const string ChannelPeriodPropertyId = "ChannelPeriod";
		public const string MiddleSourceField = "MiddleSource";
		public const string HighATRSourceField = "HighATRSource";
		public const string LowATRSourceField = "LowATRSource";
		public const string CloseATRSourceField = "CloseATRSource";

		public static class Parts
		{
			public const string Middle = "Middle";
			public const string Channel = "Channel";
		}
	}

	public class KMAMA : StudyBase
	{
		public const string FirstPeriodPropertyId = "FirstPeriod";
		public const string SecondPeriodPropertyId = "SecondPeriod";

		public static class Outputs
		{
			public const string InputOutputParameterName = "KMAMA";
		}
	}

	public class KRI : PeriodicStudyMetadataBase
	{
		public static class Outputs
		{
			public const string InputOutputParameterName = "KRI";
		}
	}

	public class KSTMA : PeriodicStudyMetadataBase
	{
		public static class Outputs
		{
			public const string InputOutputParameterName = "KSTMA";
		}
	}

	public class MACD : StudyBase
	{
		public static class OutputParameters
		{
			public const string InputOutputParameterName = "MACD";
			public const string MACDHistogram = "MACDHistogram";
		}
	}

	public class OpenInt : StudyBase
	{
		public const string InputOutputParameterName = "OpenInt";
	}

	/// <summary>Stochastic oscillators: the names of their lines.</summary>
	public abstract class STOC : CHLOHLCStudyMetadata
	{
		public const string PercentKLineName = "PercentK";
		public const string PercentDLineName = "PercentD";

		protected STOC()
			: base(20, 80)
		{
		}
	}

	public class STOCF : STOC
	{
		public const string DefaultShortName = "STOCF";
	}

	public class STOCS : STOC
	{
		public const string DefaultShortName = "STOCS";
		public const string KSlowingPeriodPropertyId = "KSlowingPeriod";
	}

	public class SUM : PeriodicStudyMetadataBase
	{
		public const string DefaultShortName = "SUM";
	}

	public class TR : StudyBase
	{
		public const string DefaultShortName = "TR";
	}

	public class TRIX : PeriodicStudyMetadataBase
	{
		public const string DefaultShortName = "TRIX";
	}

	public class UOS : StudyBase
	{
		public const string DefaultShortName = "UOS";
		public const string LinePartName = "UOS";
		public const string FirstPeriodPropertyId = "FirstPeriod";
		public const string SecondPeriodPropertyId = "SecondPeriod";
		public const string ThirdPeriodPropertyId = "ThirdPeriod";

		public UOS()
			: base(30, 70)
		{
		}
	}

	public class WMA : PeriodicStudyMetadataBase
	{
		public const string DefaultShortName = "WMA";
	}

	public class WPR : PeriodicStudyMetadataBase
	{
		public const string DefaultShortName = "WPR";
		public const string LinePartName = "WPR";

		public WPR()
			: base(-80, -20)
		{
		}
	}

	public class WTC : StudyBase
	{
		public const string DefaultShortName = "WTC";
		public const string LinePartName = "WTC";
	}
}

namespace DravaRia.Analysis.Metadata.PIV
{
	/// <summary>The period whose high, low and close pivot points are taken from.</summary>
	public enum PivotTimescale
	{
		OneMinute,
		FiveMinutes,
		TenMinutes,
		FifteenMinutes,
		ThirtyMinutes,
		OneHour,
		FourHours,
		EightHours,
		Daily,
		Weekly,
		Monthly
	}
}
