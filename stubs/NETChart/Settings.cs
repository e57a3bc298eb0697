// Stand-in for the NETChart chart library (Dalneza.FrontEnd.NETChart), written from the legacy chart's (Chart) calls: the
// chart's settings. ChartSettings carries them as strings (the module saves its string properties): a
// Base64 SOAP document of the options and one of the panes, with the types and fields named as the new chart's (Chart2)
// migration of saved charts reads them.

using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Linq;
using Dalneza.FrontEnd.NETChart.ChartAnalysis.Interfaces;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Commands;
using Dalneza.FrontEnd.NETChart.ChartControl.Settings;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;

namespace Dalneza.FrontEnd.NETChart.ChartInterfaces
{
	[Serializable]
	public class TimeZoneSettings
	{
		private int _offsetMinutes;

		public TimeSpan TimeZoneOffset
		{
			get { return TimeSpan.FromMinutes(_offsetMinutes); }
			set { _offsetMinutes = (int)value.TotalMinutes; }
		}
	}

	/// <summary>The line at the last price.</summary>
	[Serializable]
	public class AdditionalLine
	{
		private bool _isEnabled = true;
		private Color _color = Color.Red;
		private DashStyle _dashStyle = DashStyle.Dash;

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { _isEnabled = value; }
		}

		public Color Color
		{
			get { return _color; }
			set { _color = value; }
		}

		public DashStyle DashStyle
		{
			get { return _dashStyle; }
			set { _dashStyle = value; }
		}
	}

	/// <summary>The chart's look and behaviour; the fields without a property are the chart's own.</summary>
	[Serializable]
	public class GeneralSettings
	{
		internal int _timeScale = (int)TimeScales.Hours;
		internal ChartType _chartType = ChartType.Candles;
		internal ChartDisplayData _chartDisplayData = ChartDisplayData.Bid;
		private Color _backColor;
		internal Color _axisBg;
		internal Color _axisTextColor;
		internal Color _axisLineColor;
		private Color _gridColor;
		private float _gridWeight = 1;
		private DashStyle _typeLine = DashStyle.Dot;
		private Color _textColor;
		private string _textFontName = "Tahoma";
		private float _textFontSize = 8.25f;
		private FontStyle _textFontStyle = FontStyle.Regular;
		[NonSerialized]
		private Font _textFont;
		private Color _lastPriceBg;
		private AdditionalLine _additionalLine = new AdditionalLine();
		private bool _isDisplayInfo = true;
		private int _cursorInformationDelay = 500;
		private PanelModes _panelMode = PanelModes.AlwaysVisible | PanelModes.ShowBarMenu | PanelModes.ShowBarToolbar;
		private bool _autoSize = true;
		private bool _isDefaultInstrument = true;
		private MenuCommandBatch _menuCommandBatch = new MenuCommandBatch();
		private Color _chartLineColor = Color.Blue;
		private int _weight = 1;
		private bool _hasChanged;

		internal GeneralSettings(bool isDarkTheme)
		{
			_backColor = isDarkTheme ? Color.FromArgb(30, 30, 30) : Color.White;
			_axisBg = isDarkTheme ? Color.FromArgb(45, 45, 45) : Color.WhiteSmoke;
			_axisTextColor = isDarkTheme ? Color.Gainsboro : Color.Black;
			_axisLineColor = Color.Gray;
			_gridColor = isDarkTheme ? Color.FromArgb(70, 70, 70) : Color.Gainsboro;
			_textColor = _axisTextColor;
			_lastPriceBg = isDarkTheme ? Color.DarkGoldenrod : Color.Khaki;
		}

		public bool IsDefaultInstrument
		{
			get { return _isDefaultInstrument; }
			set { _isDefaultInstrument = value; }
		}

		public MenuCommandBatch MenuCommandBatch
		{
			get { return _menuCommandBatch; }
		}

		public PanelModes PanelMode
		{
			get { return _panelMode; }
			set { _panelMode = value; }
		}

		/// <summary>Whether the number of bars in view follows the chart's width.</summary>
		public bool AutoSize
		{
			get { return _autoSize; }
			set { _autoSize = value; }
		}

		/// <summary>Whether the chart shows the bar under the cursor in its corner.</summary>
		public bool IsDisplayInfo
		{
			get { return _isDisplayInfo; }
			set { _isDisplayInfo = value; }
		}

		/// <summary>Milliseconds before the cursor information shows.</summary>
		public int CursorInformationDelay
		{
			get { return _cursorInformationDelay; }
			set { _cursorInformationDelay = value; }
		}

		public AdditionalLine AdditionalLine
		{
			get { return _additionalLine; }
		}

		/// <summary>Background of the last price's label.</summary>
		public Color LastPriceBg
		{
			get { return _lastPriceBg; }
			set { _lastPriceBg = value; }
		}

		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}

		public Color TextColor
		{
			get { return _textColor; }
			set { _textColor = value; }
		}

		/// <summary>The font of the chart's texts; saved as name, size and style.</summary>
		public Font TextFont
		{
			get { return _textFont ?? (_textFont = new Font(_textFontName, _textFontSize, _textFontStyle)); }
			set
			{
				if (value != null)
				{
					_textFont = value;
					_textFontName = value.Name;
					_textFontSize = value.SizeInPoints;
					_textFontStyle = value.Style;
				}
			}
		}

		public Color GridColor
		{
			get { return _gridColor; }
			set { _gridColor = value; }
		}

		public DashStyle TypeLine
		{
			get { return _typeLine; }
			set { _typeLine = value; }
		}

		public float GridWeight
		{
			get { return _gridWeight; }
			set { _gridWeight = value; }
		}

		/// <summary>Colour of new annotations.</summary>
		public Color ChartLineColor
		{
			get { return _chartLineColor; }
			set { _chartLineColor = value; }
		}

		/// <summary>Line weight of new annotations.</summary>
		public int Weight
		{
			get { return _weight; }
			set { _weight = value; }
		}

		public bool HasChanged
		{
			get { return _hasChanged; }
			set { _hasChanged = value; }
		}
	}

	[Serializable]
	public class Options
	{
		private GeneralSettings _generalSettings;
		private string _instrument = "EURUSD";
		private InstrumentMarketType _instrumentMarketType = InstrumentMarketType.Currency;
		private TimeZoneSettings _timeZone = new TimeZoneSettings();
		private Color _highlightColor;
		private int _initialPointsNumber = 100;

		internal Options(Color highlightColor, bool isDarkTheme)
		{
			_generalSettings = new GeneralSettings(isDarkTheme);
			_highlightColor = highlightColor;
		}

		public GeneralSettings GeneralSettings
		{
			get { return _generalSettings; }
		}

		/// <summary>The default instrument: the chart's primary when it was last set.</summary>
		public string Instrument
		{
			get { return _instrument; }
			set { _instrument = value; }
		}

		public InstrumentMarketType InstrumentMarketType
		{
			get { return _instrumentMarketType; }
			set { _instrumentMarketType = value; }
		}

		public TimeZoneSettings TimeZone
		{
			get { return _timeZone; }
		}

		public Color HighlightColor
		{
			get { return _highlightColor; }
			set { _highlightColor = value; }
		}

		/// <summary>Bars in view when AutoSize is off.</summary>
		public int InitialPointsNumber
		{
			get { return _initialPointsNumber; }
			set { _initialPointsNumber = value; }
		}
	}

	/// <summary>Colours and weight of a series.</summary>
	[Serializable]
	public class DrawingInfo
	{
		internal string _description;
		internal Color _mainColor;
		internal Color _firstLineColor;
		internal Color _secondLineColor;
		internal Color _upOutlineColor = Color.ForestGreen;
		internal Color _downOutlineColor = Color.Firebrick;
		internal Color _upShadowColor = Color.ForestGreen;
		internal Color _downShadowColor = Color.Firebrick;
		internal int _weight = 1;
	}

	/// <summary>A study on a series: its abbreviation (a Studies name), period and source.</summary>
	[Serializable]
	public class StudyInfo
	{
		internal string _abbreviation;
		internal int _period;
		internal int _average;
		internal double _deviation;
		internal int _shift;
		internal int _offset;
		internal ArrayList _sourceData = new ArrayList { "CHART_CLOSE_DATA" };
		internal InstrumentInfo _parentInfo;

		internal Studies Study
		{
			get { return (Studies)Enum.Parse(typeof(Studies), _abbreviation); }
		}
	}

	/// <summary>A series on a pane: an instrument (InstrumentInfo) or a study (StudyInfo), and how it is drawn.</summary>
	[Serializable]
	public class ChartItemSettings
	{
		internal object _baseInfo;
		internal DrawingInfo _drawingInfo;
	}

	[Serializable]
	public class PaneSettings
	{
		internal double _screenRectanglePercent = 100;
		internal ArrayList _chartItemSettings = new ArrayList();
		internal ArrayList _annotations = new ArrayList();
		internal long _comparativePointTime;

		/// <summary>Where comparatives start together (kept as ticks: the settings' reader takes no dates).</summary>
		internal DateTime ComparativePointTime
		{
			get { return new DateTime(_comparativePointTime); }
			set { _comparativePointTime = value.Ticks; }
		}

		internal InstrumentInfo[] Instruments
		{
			get { return _chartItemSettings.Cast<ChartItemSettings>().Select(item => item._baseInfo).OfType<InstrumentInfo>().ToArray(); }
		}
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartControl
{
	/// <summary>
	/// The chart's settings as a module keeps them. The module saves and restores the public properties by
	/// name, so every property here is a string, int or bool; the options and panes themselves are fields.
	/// </summary>
	public class ChartSettings
	{
		public Options options;
		private string _optionsSettings;
		private string _paneSettings;
		internal PaneSettings Pane = new PaneSettings();

		public ChartSettings(Color highlightColor, bool isDarkTheme)
		{
			options = new Options(highlightColor, isDarkTheme);
		}

		/// <summary>Settings showing the instrument, with the given options (default options when null).</summary>
		public ChartSettings(InstrumentInfo instrument, Options options, Color highlightColor)
		{
			this.options = options ?? new Options(highlightColor, false);
			this.options.HighlightColor = highlightColor;
			AddInstruments(new[] { instrument }, DateTime.MinValue);
		}

		public int FormatVersion { get; set; }

		/// <summary>The options as a Base64 SOAP document; setting it restores them.</summary>
		public string OptionsSettings
		{
			get { return _optionsSettings = SettingsSerializer.Write(options); }
			set
			{
				_optionsSettings = value;
				options = SettingsSerializer.Read(value, options);
			}
		}

		/// <summary>The panes (instruments and studies) as a Base64 SOAP document of a PaneSettings array.</summary>
		public string PaneSettings
		{
			get { return _paneSettings; }
			set
			{
				_paneSettings = value;
				PaneSettings[] panes = SettingsSerializer.Read<PaneSettings[]>(value, null);
				if (panes != null && panes.Length > 0)
				{
					Pane = panes[0];
				}
			}
		}

		/// <summary>The primary instrument, or the options' default instrument when no pane holds one.</summary>
		public InstrumentInfo GetFirstPaneInstrument()
		{
			InstrumentInfo primary = Pane.Instruments.FirstOrDefault();
			return primary != null
				? primary.Clone()
				: new InstrumentInfo(options.Instrument, options.GeneralSettings._chartType, options.InstrumentMarketType) { IsPrimary = true };
		}

		/// <summary>Makes the given instrument the options' default; with replacePrimary it also becomes the chart's primary.</summary>
		public void RefreshOptions(InstrumentInfo primary, bool replacePrimary)
		{
			if (primary == null)
			{
				return;
			}
			options.Instrument = primary.Symbol;
			options.InstrumentMarketType = primary.instrumentMarketType;
			InstrumentInfo current = Pane.Instruments.FirstOrDefault();
			if (replacePrimary && (current == null || current.ID != primary.ID))
			{
				InstrumentInfo[] instruments = Pane.Instruments;
				if (instruments.Length == 0)
				{
					instruments = new InstrumentInfo[1];
				}
				instruments[0] = primary.Clone();
				AddInstruments(instruments, Pane.ComparativePointTime);
			}
		}

		/// <summary>Sets the chart's instruments: the first is the primary, the others its comparatives. Studies of instruments that stay are kept.</summary>
		public void AddInstruments(InstrumentInfo[] instruments, DateTime comparativePointTime)
		{
			ArrayList items = new ArrayList();
			for (int i = 0; i < instruments.Length; i++)
			{
				InstrumentInfo instrument = instruments[i].Clone();
				instrument.IsPrimary = i == 0;
				ChartItemSettings existing = Pane._chartItemSettings.Cast<ChartItemSettings>()
					.FirstOrDefault(item => item._baseInfo is InstrumentInfo && ((InstrumentInfo)item._baseInfo).ID == instrument.ID);
				items.Add(ChartItemSettingsFactory.CreateInstrument(instrument, i, existing));
			}
			foreach (ChartItemSettings study in Pane._chartItemSettings)
			{
				StudyInfo studyInfo = study._baseInfo as StudyInfo;
				if (studyInfo != null && instruments.Any(instrument => instrument.ID == studyInfo._parentInfo.ID))
				{
					studyInfo._parentInfo = items.Cast<ChartItemSettings>().Select(item => (InstrumentInfo)item._baseInfo).First(instrument => instrument.ID == studyInfo._parentInfo.ID);
					items.Add(study);
				}
			}
			Pane._chartItemSettings = items;
			Pane.ComparativePointTime = comparativePointTime;
			if (instruments.Length > 0)
			{
				options.GeneralSettings.IsDefaultInstrument = false;
			}
		}

		internal void Save()
		{
			_optionsSettings = SettingsSerializer.Write(options);
			_paneSettings = SettingsSerializer.Write(new[] { Pane });
		}
	}

	/// <summary>
	/// SOAP documents of the settings. Every plain field gets its xsi:type and enums are written as numbers, as
	/// readers of saved charts expect; instrument descriptions are written in the data feed's namespace.
	/// </summary>
	internal static class SettingsSerializer
	{
		private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
		private const string ClrNamespace = "http://schemas.microsoft.com/clr/nsassem/";

		private sealed class LibraryBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				return typeName.StartsWith("Dalneza.FrontEnd.NETChart.", StringComparison.Ordinal) ? typeof(ChartSettings).Assembly.GetType(typeName) : null;
			}
		}

		internal static string Write(object settings)
		{
			MemoryStream stream = new MemoryStream();
			new SoapFormatter { AssemblyFormat = FormatterAssemblyStyle.Simple }.Serialize(stream, settings);
			stream.Position = 0;
			XDocument document = XDocument.Load(stream);
			foreach (XElement element in document.Root.Elements().First().Elements())
			{
				Type type = element.Name.NamespaceName.StartsWith(ClrNamespace + "Dalneza.FrontEnd.NETChart.", StringComparison.Ordinal)
					? typeof(ChartSettings).Assembly.GetType(element.Name.NamespaceName.Split('/')[5] + "." + element.Name.LocalName)
					: null;
				if (type == null || type.Namespace.EndsWith(".Commands", StringComparison.Ordinal) || type.Namespace.EndsWith(".Parameters", StringComparison.Ordinal))
				{
					continue;
				}
				foreach (XElement child in element.Elements().Where(child => child.Attribute("href") == null && child.Attribute(Xsi + "type") == null))
				{
					FieldInfo field = type.GetField(child.Name.LocalName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					Type fieldType = field == null ? null : field.FieldType;
					if (fieldType != null && fieldType.IsEnum)
					{
						child.Value = Convert.ToInt32(Enum.Parse(fieldType, child.Value)).ToString();
						fieldType = typeof(int);
					}
					string xsiType = fieldType == typeof(int) ? "xsd:int" : fieldType == typeof(double) ? "xsd:double" : fieldType == typeof(float) ? "xsd:float"
						: fieldType == typeof(bool) ? "xsd:boolean" : fieldType == typeof(string) ? "SOAP-ENC:string" : null;
					if (fieldType == typeof(Color))
					{
						child.SetAttributeValue(XNamespace.Xmlns + "sd", ClrNamespace + "System.Drawing/System.Drawing");
						xsiType = "sd:Color";
					}
					if (xsiType == null && child.Attribute(Xsi + "null") != null)
					{
						xsiType = "xsd:anyType";
					}
					if (xsiType != null)
					{
						child.SetAttributeValue(Xsi + "type", xsiType);
					}
				}
				if (type == typeof(InstrumentInfo))
				{
					XNamespace feed = ClrNamespace + type.Namespace + "/ChartDataFeed";
					element.SetAttributeValue(XNamespace.Xmlns + "df", feed.NamespaceName);
					element.Name = feed + element.Name.LocalName;
				}
			}
			stream = new MemoryStream();
			document.Save(stream);
			return Convert.ToBase64String(stream.ToArray());
		}

		/// <summary>Reads a document; a missing one gives the fallback, a broken one too, with a ChartException in SharedStorage.</summary>
		internal static T Read<T>(string base64, T fallback) where T : class
		{
			if (string.IsNullOrEmpty(base64))
			{
				return fallback;
			}
			try
			{
				return (T)new SoapFormatter { Binder = new LibraryBinder() }.Deserialize(new MemoryStream(Convert.FromBase64String(base64)));
			}
			catch (Exception ex)
			{
				SharedStorage.SetData(SharedStorage.SharedStorageKey.InternalException, new Exceptions.ChartException("The saved chart settings could not be read; defaults are used.", ex));
				return fallback;
			}
		}
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartControl.Settings
{
	/// <summary>Panel modes that change one part at a time: the panel's visibility or the bars it shows.</summary>
	public class PanelFlags
	{
		private const PanelModes Visibility = PanelModes.AutoHidden | PanelModes.AlwaysVisible | PanelModes.AlwaysHidden;
		private PanelModes _panelModes;

		public PanelFlags(PanelModes panelModes)
		{
			_panelModes = panelModes;
		}

		/// <summary>Setting a visibility keeps the bars shown; setting bars keeps the visibility.</summary>
		public PanelModes PanelModes
		{
			get { return _panelModes; }
			set { _panelModes = (value & Visibility) != 0 ? (_panelModes & ~Visibility) | value : (_panelModes & Visibility) | value; }
		}
	}

	/// <summary>Makes the settings of new chart items: instrument series, studies and annotations.</summary>
	public static class ChartItemSettingsFactory
	{
		private static readonly Color[] s_lineColors = { Color.RoyalBlue, Color.DarkOrange, Color.SeaGreen, Color.Crimson, Color.MediumPurple, Color.Teal };

		internal static Color AnnotationColor = Color.Blue;
		internal static int AnnotationWeight = 1;

		public static void OnAnnotationColorUpade(Color color)
		{
			AnnotationColor = color;
		}

		public static void OnAnnotationWeightUpade(int weight)
		{
			AnnotationWeight = weight;
		}

		/// <summary>The series of an instrument; an existing series of it keeps its colours.</summary>
		internal static ChartItemSettings CreateInstrument(InstrumentInfo instrument, int index, ChartItemSettings existing)
		{
			DrawingInfo drawing = existing != null ? existing._drawingInfo : new DrawingInfo();
			drawing._description = new string(instrument.Symbol.ToCharArray());
			if (existing == null)
			{
				drawing._mainColor = drawing._firstLineColor = s_lineColors[index % s_lineColors.Length];
				drawing._secondLineColor = Color.Gray;
			}
			return new ChartItemSettings { _baseInfo = instrument, _drawingInfo = drawing };
		}

		internal static ChartItemSettings CreateStudy(Studies study, InstrumentInfo parent, int count)
		{
			StudyInfo info = new StudyInfo { _abbreviation = study.ToString(), _parentInfo = parent, _deviation = 2 };
			info._period = info._average = study == Studies.BOLL ? 20 : 14;
			DrawingInfo drawing = new DrawingInfo
			{
				_description = study + "(" + info._period + ") " + parent.Symbol + (count > 0 ? " " + (count + 1) : ""),
				_mainColor = s_lineColors[((int)study + count + 3) % s_lineColors.Length],
				_firstLineColor = Color.DarkGray,
				_secondLineColor = s_lineColors[((int)study + count + 3) % s_lineColors.Length]
			};
			return new ChartItemSettings { _baseInfo = info, _drawingInfo = drawing };
		}
	}
}
