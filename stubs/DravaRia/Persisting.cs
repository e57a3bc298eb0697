// Stand-in for the DravaRia WPF chart library, written from the new chart's (Chart2) calls: the chart's state as it is
// saved with a workspace (instruments, studies, panels, options) and its XML serializer.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using DravaRia.Common;
using DravaRia.Control.Providers;
using DravaRia.Control.ViewModel;
using DravaRia.Control.ViewModel.Configuration;
using DravaRia.DataManager;

namespace DravaRia.Control.Persisting
{
	/// <summary>Reads and writes states as XML (data contracts); knownTypes are the host's types inside them.</summary>
	public class XmlSerializer<T>
	{
		private readonly DataContractSerializer _serializer;

		public XmlSerializer(IEnumerable<Type> knownTypes)
		{
			_serializer = new DataContractSerializer(typeof(T), knownTypes);
		}

		public T ReadObject(Stream stream)
		{
			return (T)_serializer.ReadObject(stream);
		}

		public void WriteObject(Stream stream, T value)
		{
			_serializer.WriteObject(stream, value);
		}
	}
}

namespace DravaRia.Control.Persisting.StateContainers
{
	/// <summary>Values of states as text.</summary>
	public static class PersistUtils
	{
		public static string PersistColor(Color color)
		{
			return color.ToString(CultureInfo.InvariantCulture);
		}

		public static string PersistPoint(Point point)
		{
			return point.ToString(CultureInfo.InvariantCulture);
		}
	}

	[DataContract]
	public class PanelViewModelState
	{
		[DataMember]
		public int PanelId { get; set; }

		[DataMember]
		public double Height { get; set; }

		/// <summary>Where the panel's info box is (PersistUtils.PersistPoint).</summary>
		[DataMember]
		public string InfoBoxPos { get; set; }
	}

	/// <summary>An annotation drawn on the chart.</summary>
	[DataContract]
	public class AnnotationInformationState
	{
		[DataMember]
		public int PanelId { get; set; }
	}

	[DataContract]
	[KnownType(typeof(BandDisplaySeriesPartDescriptorState))]
	[KnownType(typeof(CandlestickDisplaySeriesPartDescriptorState))]
	[KnownType(typeof(ComparativeDisplaySeriesPartDescriptorState))]
	[KnownType(typeof(PointDisplaySeriesPartDescriptorState))]
	[KnownType(typeof(ForestDisplaySeriesPartDescriptorState))]
	[KnownType(typeof(ColumnDisplaySeriesPartDescriptorState))]
	[KnownType(typeof(HlcDisplaySeriesPartDescriptorState))]
	[KnownType(typeof(HlocDisplaySeriesPartDescriptorState))]
	[KnownType(typeof(LineDisplaySeriesPartDescriptorState))]
	[KnownType(typeof(LineDotDisplaySeriesPartDescriptorState))]
	[KnownType(typeof(StaircaseDisplaySeriesPartDescriptorState))]
	public class DisplaySeriesPartDescriptorState
	{
		public DisplaySeriesPartDescriptorState(string name)
		{
			Name = name;
		}

		[DataMember]
		public string Name { get; private set; }
	}

	[DataContract]
	public class BandDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public BandDisplaySeriesPartDescriptorState(string name) : base(name) { }
		[DataMember] public string FillColor { get; set; }
		[DataMember] public double FillOpacity { get; set; }
		[DataMember] public double LineStrokeThickness { get; set; }
		[DataMember] public string LowerLineColor { get; set; }
		[DataMember] public string UpperLineColor { get; set; }
	}

	[DataContract]
	public class CandlestickDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public CandlestickDisplaySeriesPartDescriptorState(string name) : base(name) { }
		[DataMember] public string FallingFillColor { get; set; }
		[DataMember] public string FallingLineColor { get; set; }
		[DataMember] public string RisingFillColor { get; set; }
		[DataMember] public string RisingLineColor { get; set; }
	}

	[DataContract]
	public class ComparativeDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public ComparativeDisplaySeriesPartDescriptorState(string name) : base(name) { }
		[DataMember] public double SeriesFill { get; set; }
		[DataMember] public double LineStrokeThickness { get; set; }
	}

	[DataContract]
	public class PointDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public PointDisplaySeriesPartDescriptorState(string name) : base(name) { }
		[DataMember] public double PointSize { get; set; }
	}

	[DataContract]
	public class ForestDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public ForestDisplaySeriesPartDescriptorState(string name) : base(name) { }
		[DataMember] public double LineStrokeThickness { get; set; }
	}

	[DataContract]
	public class ColumnDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public ColumnDisplaySeriesPartDescriptorState(string name) : base(name) { }
	}

	[DataContract]
	public class HlcDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public HlcDisplaySeriesPartDescriptorState(string name) : base(name) { }
		[DataMember] public string FallingLineColor { get; set; }
		[DataMember] public string RisingLineColor { get; set; }
	}

	[DataContract]
	public class HlocDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public HlocDisplaySeriesPartDescriptorState(string name) : base(name) { }
		[DataMember] public string FallingLineColor { get; set; }
		[DataMember] public string RisingLineColor { get; set; }
	}

	[DataContract]
	public class LineDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public LineDisplaySeriesPartDescriptorState(string name) : base(name) { }
		[DataMember] public double SeriesFill { get; set; }
		[DataMember] public double LineStrokeThickness { get; set; }
	}

	[DataContract]
	public class LineDotDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public LineDotDisplaySeriesPartDescriptorState(string name) : base(name) { }
		[DataMember] public double PointSize { get; set; }
		[DataMember] public double SeriesFill { get; set; }
		[DataMember] public double LineStrokeThickness { get; set; }
	}

	[DataContract]
	public class StaircaseDisplaySeriesPartDescriptorState : DisplaySeriesPartDescriptorState
	{
		public StaircaseDisplaySeriesPartDescriptorState(string name) : base(name) { }
		[DataMember] public double SeriesFill { get; set; }
		[DataMember] public double LineStrokeThickness { get; set; }
	}

	/// <summary>How one part of a series (a line, a band) is drawn.</summary>
	[DataContract]
	public class DisplaySeriesPartConfigurationState
	{
		public DisplaySeriesPartConfigurationState(string partName)
		{
			PartName = partName;
		}

		[DataMember] public string PartName { get; private set; }
		[DataMember] public string MainColor { get; set; }
		[DataMember] public DisplaySeriesPartDescriptorState CurrentDescriptor { get; set; }
	}

	[DataContract]
	[KnownType(typeof(DisplayInstrumentSeriesState))]
	[KnownType(typeof(DisplayStudySeriesState))]
	public class DisplaySeriesState
	{
		public DisplaySeriesState()
		{
			DisplaySeriesPartConfigurations = new DisplaySeriesPartConfigurationState[0];
		}

		[DataMember] public int PanelId { get; set; }
		[DataMember] public int SeriesId { get; set; }
		[DataMember] public DisplaySeriesPartConfigurationState[] DisplaySeriesPartConfigurations { get; set; }
	}

	/// <summary>An instrument series; Instrument is what the host saves for the instrument (IInstrumentPersisting).</summary>
	[DataContract]
	public class DisplayInstrumentSeriesState : DisplaySeriesState
	{
		[DataMember] public object Instrument { get; set; }
	}

	/// <summary>A study series computed from the series SourceId.</summary>
	[DataContract]
	public class DisplayStudySeriesState : DisplaySeriesState
	{
		[DataMember] public int SourceId { get; set; }
		[DataMember] public StudyConfigurationState Configuration { get; set; }
	}

	[DataContract]
	public class StudyPropertyNameValue
	{
		public StudyPropertyNameValue(string name, object value)
		{
			Name = name;
			Value = value;
		}

		[DataMember] public string Name { get; private set; }
		[DataMember] public object Value { get; private set; }
	}

	/// <summary>Which field of the source (FieldNames) feeds a source of the study (StudyBase.*SourceField).</summary>
	[DataContract]
	public class StudyFieldNameValue
	{
		public StudyFieldNameValue(string name, string fieldName)
		{
			Name = name;
			FieldName = fieldName;
		}

		[DataMember] public string Name { get; private set; }
		[DataMember] public string FieldName { get; private set; }
	}

	[DataContract]
	public class StudyFixedValueLine
	{
		public StudyFixedValueLine(string id, bool isEnabled, double value, Color lineColor, double lineWidth)
		{
			Id = id;
			IsEnabled = isEnabled;
			Value = value;
			LineColor = PersistUtils.PersistColor(lineColor);
			LineWidth = lineWidth;
		}

		[DataMember] public string Id { get; private set; }
		[DataMember] public bool IsEnabled { get; private set; }
		/// <summary>The level the line is drawn at.</summary>
		[DataMember] public double Value { get; set; }
		[DataMember] public string LineColor { get; private set; }
		[DataMember] public double LineWidth { get; private set; }
	}

	[DataContract]
	public class StudyConfigurationState
	{
		public StudyConfigurationState(string studyName)
		{
			StudyName = studyName;
			PropertyValues = new StudyPropertyNameValue[0];
			SourceFields = new StudyFieldNameValue[0];
			FixedValueLines = new StudyFixedValueLine[0];
		}

		[DataMember] public string StudyName { get; private set; }
		[DataMember] public StudyPropertyNameValue[] PropertyValues { get; set; }
		[DataMember] public StudyFieldNameValue[] SourceFields { get; set; }
		[DataMember] public StudyFixedValueLine[] FixedValueLines { get; set; }
		[DataMember] public int Offset { get; set; }
	}

	/// <summary>The part of a chart's state saved with the workspace: options, panels, series, period.</summary>
	[DataContract]
	public class ChartViewModelPersistableState
	{
		private const int DefaultPanelId = 1000;

		public ChartViewModelPersistableState()
		{
			PanelViewModelStates = new PanelViewModelState[0];
			SeriesStates = new DisplaySeriesState[0];
			AnnotationInformationStates = new AnnotationInformationState[0];
			CurrentTimeRangeId = TimeRange.AutoAdjust.PersistId;
			CurrentTimePeriodMinutes = TimePeriod.OneHour.Minutes;
		}

		/// <summary>The state of the chart: its instruments (as the host saves them) and the studies it holds.</summary>
		public ChartViewModelPersistableState(ChartViewModel viewModel, IInstrumentPersisting instrumentPersisting)
			: this()
		{
			int seriesId = 1;
			List<DisplaySeriesState> series = new List<DisplaySeriesState>();
			foreach (DisplaySeries displaySeries in viewModel.DisplaySeriesCollection.AllSeries)
			{
				InstrumentTimeSeries instrumentSeries = displaySeries.AdaptedSeries as InstrumentTimeSeries;
				DisplaySeriesState state = instrumentSeries != null
					? new DisplayInstrumentSeriesState { Instrument = instrumentPersisting.Persist(instrumentSeries.Instrument) }
					: (DisplaySeriesState)displaySeries.AdaptedSeries;
				state.PanelId = DefaultPanelId;
				state.SeriesId = seriesId++;
				series.Add(state);
			}
			SeriesStates = series.ToArray();
			PanelViewModelStates = new[] { new PanelViewModelState { PanelId = DefaultPanelId, Height = double.MaxValue, InfoBoxPos = PersistUtils.PersistPoint(new Point(0, 0)) } };
			CurrentTimePeriodMinutes = viewModel.CurrentTimePeriod.Minutes;
			CurrentTimeRangeId = viewModel.CurrentTimeRange.PersistId;
			CursorMode = viewModel.CursorMode;
			ConfigurationOptionsState = viewModel.ChartConfigurationOptionsEventProxy.State;
		}

		/// <summary>Set on states made from a chart of the earlier chart module.</summary>
		[DataMember] public bool IsMigratingFromOldChart { get; set; }
		[DataMember] public CursorMode CursorMode { get; set; }
		[DataMember] public ChartConfigurationOptionsState ConfigurationOptionsState { get; set; }
		[DataMember] public PanelViewModelState[] PanelViewModelStates { get; set; }
		[DataMember] public DisplaySeriesState[] SeriesStates { get; set; }
		[DataMember] public AnnotationInformationState[] AnnotationInformationStates { get; set; }
		[DataMember] public int CurrentTimePeriodMinutes { get; set; }
		[DataMember] public string CurrentTimeRangeId { get; set; }

		/// <summary>Shows the saved instruments (and keeps the saved studies) on the chart, with the saved period and options.</summary>
		public void RestoreObject(ChartViewModel viewModel, IInstrumentPersisting instrumentPersisting)
		{
			viewModel.CurrentTimePeriod = TimePeriod.AllTimePeriods.FirstOrDefault(period => period.Minutes == CurrentTimePeriodMinutes) ?? viewModel.CurrentTimePeriod;
			viewModel.CurrentTimeRange = TimeRange.FromPersistId(CurrentTimeRangeId);
			viewModel.CursorMode = CursorMode;
			if (ConfigurationOptionsState != null)
			{
				viewModel.ChartConfigurationOptionsEventProxy.State = ConfigurationOptionsState;
			}
			bool first = true;
			foreach (DisplaySeriesState state in SeriesStates)
			{
				DisplayInstrumentSeriesState instrumentState = state as DisplayInstrumentSeriesState;
				Instrument instrument = instrumentState != null ? instrumentPersisting.Restore(instrumentState.Instrument) : null;
				if (instrument != null && first)
				{
					viewModel.ReplaceInstrument(instrument, viewModel.PanelViewModelCollection.DefaultPanel, false);
					first = false;
				}
				else if (instrument != null)
				{
					viewModel.AddInstrument(instrument, viewModel.PanelViewModelCollection.DefaultPanel);
				}
				else if (state is DisplayStudySeriesState)
				{
					viewModel.AddStudy((DisplayStudySeriesState)state);
				}
			}
		}

		/// <summary>The title the chart will have: its instruments and period.</summary>
		public string RestoreTitle(IInstrumentPersisting instrumentPersisting)
		{
			string symbols = string.Join(", ", SeriesStates.OfType<DisplayInstrumentSeriesState>()
				.Select(state => instrumentPersisting.Restore(state.Instrument)).Where(instrument => instrument != null).Select(instrument => instrument.Symbol));
			TimePeriod period = TimePeriod.AllTimePeriods.FirstOrDefault(p => p.Minutes == CurrentTimePeriodMinutes);
			return symbols.Length == 0 || period == null ? symbols : symbols + " - " + period.Name;
		}
	}

	/// <summary>The part of a chart's state that only holds with its instruments: the range of time shown.</summary>
	[DataContract]
	public class ChartViewModelPositionalState
	{
		public ChartViewModelPositionalState(ChartViewModel viewModel)
		{
			TimeRangeId = viewModel.CurrentTimeRange.PersistId;
		}

		[DataMember] public string TimeRangeId { get; set; }

		public void RestoreObject(ChartViewModel viewModel)
		{
			viewModel.CurrentTimeRange = TimeRange.FromPersistId(TimeRangeId);
		}
	}
}
