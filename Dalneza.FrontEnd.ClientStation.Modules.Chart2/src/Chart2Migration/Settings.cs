/*
 * Reads the legacy chart's persisted layout from two base64-encoded SOAP-style XML documents,
 * stored under "OptionsSettings" and "PaneSettings", into string-keyed dictionaries of typed
 * values. Elements point at each other through href="#id" attributes. The parsers resolve a
 * reference either by finding the Body child whose id matches or through a refSettings dictionary
 * that earlier-parsed values fill in. Settings builds the option dictionaries and one
 * PanelSettings per pane. Each pane follows its ArrayList and SOAP array to one ChartSettings per
 * chart item, which gathers drawing, base, source-field and optional-line values. SettingsValue
 * keeps raw text plus a type taken from xsi:type, and its accessors return defaults instead of
 * throwing on a mismatch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;

using System.Xml.Linq;
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration
{
    /// <summary>
    /// Represents the persisted settings of the legacy chart
    /// </summary>
    public class Settings
    {

        /// <summary>
        /// nsOptionsA1 and nsPaneA3 hold the same URI; the two names only separate option lookups
        /// from pane lookups.
        /// </summary>
        static readonly XNamespace nsOptionsA1 = "http://schemas.microsoft.com/clr/nsassem/Dalneza.FrontEnd.NETChart.ChartInterfaces/ChartControl";
        static readonly XNamespace nsPaneA3 = "http://schemas.microsoft.com/clr/nsassem/Dalneza.FrontEnd.NETChart.ChartInterfaces/ChartControl";
        static readonly XNamespace nsPaneA4 = "http://schemas.microsoft.com/clr/ns/System.Collections";
        static readonly XNamespace nsPaneA6 = "http://schemas.microsoft.com/clr/nsassem/Dalneza.FrontEnd.NETChart.ChartInterfaces/ChartDataFeed";
        static readonly XNamespace nsAnalysisDrawingInfo = "http://schemas.microsoft.com/clr/nsassem/Dalneza.FrontEnd.NETChart.ChartControl.DrawingToolkit.AnalysisDrawing.AnalysisDrawingInfo/ChartControl";

        static readonly XNamespace nsSOAPENC = "http://schemas.xmlsoap.org/soap/encoding/";
        static readonly XNamespace nsSOAPENV = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// Keys are element local names with any prefix before the first "__" removed; each
        /// collection stays empty when its persisted key is absent.
        /// </summary>
        public Dictionary<string, SettingsValue> AdditionalLine { get; private set; }
        public Dictionary<string, SettingsValue> Commands { get; private set; }
        public Dictionary<string, SettingsValue> GeneralSettings { get; private set; }
        public Dictionary<string, SettingsValue> Options { get; private set; }
        public List<PanelSettings> PaneSettings { get; private set; }

        /// <summary>
        /// A null value for either key skips that section, malformed base64 throws FormatException,
        /// and a document without exactly one SOAP Body throws from Single.
        /// </summary>
        public Settings(IPersistedDataGetter data)
        {
            AdditionalLine = new Dictionary<string, SettingsValue>();
            Commands = new Dictionary<string, SettingsValue>();
            GeneralSettings = new Dictionary<string, SettingsValue>();
            Options = new Dictionary<string, SettingsValue>();
            PaneSettings = new List<PanelSettings>();

            var val = data.GetValue("OptionsSettings");
            if (val != null)
            {
                // ids are scoped to one XML document, so each document gets its own reference map;
                // within the pane document one map is shared by every panel and chart.
                var refSettings = new Dictionary<string, SettingsValue>();
                var buffer = Convert.FromBase64String(val);
                using (var memory = new MemoryStream(buffer))
                {
                    var root = XDocument.Load(memory).Descendants(nsSOAPENV + "Body").Single();
                    AdditionalLine.ParseElements(refSettings, root, nsOptionsA1 + "AdditionalLine");
                    GeneralSettings.ParseElements(refSettings, root, nsOptionsA1 + "GeneralSettings");
                    Options.ParseElements(refSettings, root, nsOptionsA1 + "Options");
                    // Grid commands run before view commands, and ParseGridCommands always adds
                    // "View_GridLineStyle", so the key exists even when no grid parameters were
                    // persisted.
                    Commands.ParseGridCommands(root);
                    Commands.ParseViewCommands(root);
                }
            }

            val = data.GetValue("PaneSettings");
            if (val != null)
            {
                var refSettings = new Dictionary<string, SettingsValue>();
                var buffer = Convert.FromBase64String(val);
                using (var memory = new MemoryStream(buffer))
                {
                    var root = XDocument.Load(memory).Descendants(nsSOAPENV + "Body").Single();
                    // Only the id is passed on; PanelSettings finds the element again among the
                    // Body's direct children.
                    foreach (var panel in root.Descendants(nsPaneA3 + "PaneSettings"))
                    {
                        var id = panel.Attribute("id").Value;
                        PaneSettings.Add(new PanelSettings(refSettings, id, root));
                    }
                }
            }
        }

        /// <summary>
        /// One chart pane: its height share and the chart items drawn in it.
        /// </summary>
        public class PanelSettings
        {
            /// <summary>
            /// Filled by TryParse with invariant culture, so unparsable text leaves 0.
            /// </summary>
            double _height;

            public List<ChartSettings> ChartSettings { get; private set; }
            public double Height { get { return _height; } }

            internal PanelSettings(Dictionary<string, SettingsValue> refSettings, string paneId, XElement root)
            {
                ChartSettings = new List<ChartSettings>();

                // Single throws if no direct Body child, or more than one, carries this pane id.
                var paneSetting = root.Elements(nsPaneA3 + "PaneSettings").Single(el => el.Attribute("id").Value == paneId);
                double.TryParse(paneSetting.Element("_screenRectanglePercent").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out _height);

                // References are followed in a chain: _chartItemSettings href to an ArrayList, its
                // _items href to a SOAP-ENC Array, whose item children each href a
                // ChartItemSettings.
                var graphsId = paneSetting.Element("_chartItemSettings").AttributeHrefValue();

                var graphsRef = root.Elements(nsPaneA4 + "ArrayList").Single(el => el.Attribute("id").Value == graphsId).Element("_items").AttributeHrefValue();
                var graphs = root.Elements(nsSOAPENC + "Array").Single(el => el.Attribute("id").Value == graphsRef)
                    .Elements("item");

                foreach (var graph in graphs)
                {
                    // Each item's href must match exactly one ChartItemSettings element, or Single
                    // throws.
                    var chartItemSetting = root.Elements(nsPaneA3 + "ChartItemSettings").Single(el => el.Attribute("id").Value == graph.AttributeHrefValue());

                    var drawingInfoId = chartItemSetting.Element("_drawingInfo").AttributeHrefValue();
                    var baseInfoId = chartItemSetting.Element("_baseInfo").AttributeHrefValue();

                    // Charts are added in array order, and all share the pane document's
                    // refSettings.
                    ChartSettings.Add(new ChartSettings(refSettings, drawingInfoId, baseInfoId, root));
                }
                
            }
        }
        /// <summary>
        /// One chart item, split into its base data description and its drawing style.
        /// </summary>
        public class ChartSettings
        {
            public Dictionary<string, SettingsValue> BaseInfo { get; private set; }
            public Dictionary<string, SettingsValue> DrawingInfo { get; private set; }
            public bool IsInstrument { get; private set; }
            public List<SettingsValue> SourceFields { get; private set; }
            public List<Dictionary<string, SettingsValue>> OptionalLines { get; private set; }

            internal ChartSettings(Dictionary<string, SettingsValue> refSettings, string drawingId, string baseId, XElement root)
            {
                BaseInfo = new Dictionary<string, SettingsValue>();
                DrawingInfo = new Dictionary<string, SettingsValue>();
                SourceFields = new List<SettingsValue>();
                OptionalLines = new List<Dictionary<string, SettingsValue>>();

                var rootElements = root.Elements();
                // SingleOrDefault returns null when the id is not found, and the chart is then
                // left with empty collections and IsInstrument false.
                var baseInfo = rootElements.SingleOrDefault(el => el.Attribute("id").Value == baseId);
                var drawingInfo = rootElements.SingleOrDefault(el => el.Attribute("id").Value == drawingId);

                // Parsing needs both halves. A base element in the data-feed namespace marks an
                // instrument rather than a derived graph.
                if (baseInfo != null && drawingInfo != null)
                {
                    //instrument or graph
                    IsInstrument = baseInfo.Name.Namespace == nsPaneA6;

                    DrawingInfo.ParseElements(refSettings, drawingInfo);
                    // Drawing is parsed before base, so ids defined in the drawing can already be
                    // resolved by hrefs in the base. Next, the drawing's _description is
                    // registered under baseId: a missing _description throws KeyNotFoundException,
                    // and a baseId shared by two charts throws ArgumentException.
                    BaseInfo.ParseElements(refSettings, baseInfo);

                    //drawing description is used in comparative graphs
                    refSettings.Add(baseId, DrawingInfo["_description"]);

                    // Derived graphs: volume and open interest only get a synthesized
                    // abbreviation, and every other graph reads its source fields and optional
                    // lines.
                    if (!IsInstrument)
                    {
                        if (drawingInfo.Name != null && drawingInfo.Name.LocalName == "VolumeDrawingInfo")
                        {
                            // Typed xsd:string so that AsString returns the text.
                            BaseInfo.Add("_abbreviation", new SettingsValue("Volume", new XAttribute(SettingsExtensions.NSXSI + "type", "xsd:string")));
                        } 
                        else if(drawingInfo.Name != null && drawingInfo.Name.LocalName == "OpenInterestDrawingInfo")
                        {
                            BaseInfo.Add("_abbreviation", new SettingsValue("OpenInt", new XAttribute(SettingsExtensions.NSXSI + "type", "xsd:string")));
                        } else
                        {
                            // Source fields use the same ArrayList to SOAP-ENC Array chain as the
                            // pane's chart list.
                            var sourceDataId = baseInfo.Element("_sourceData").AttributeHrefValue();
                            var itemsId = root.Elements(nsPaneA4 + "ArrayList").Single(el => el.Attribute("id").Value == sourceDataId).Element("_items").AttributeHrefValue();
                            var items = root.Elements(nsSOAPENC + "Array").Single(el => el.Attribute("id").Value == itemsId);
                            SourceFields.ParseSourceFields(items);
                            ParseOptionalLines(drawingInfo, root);
                        }
                    }

                }
            }

            /// <summary>
            /// Does nothing when _optionalLines is missing or has no href. Otherwise it collects
            /// the OptionalLine elements whose ids appear among the hrefs of the referenced
            /// container.
            /// </summary>
            public void ParseOptionalLines(XElement drawingElement, XElement root)
            {
                var optionalLinesElement = drawingElement.Element("_optionalLines");
                if (optionalLinesElement != null)
                {
                    var itemsId = optionalLinesElement.AttributeHrefValue();
                    if (!string.IsNullOrEmpty(itemsId))
                    {
                        // The container is looked up among all direct Body children, whatever its
                        // element name.
                        var optionalLines = root.Elements().Single(el => el.Attribute("id").Value == itemsId);
                        var optLinesHrefs = optionalLines.Elements().Select(el => el.AttributeHrefValue()).ToList();

                        // get all optionalLines
                        var allOptLines = root.Elements(nsAnalysisDrawingInfo + "OptionalLine").Where(el => optLinesHrefs.Contains(el.Attribute("id").Value));

                        if (allOptLines != null)
                        {
                            // Each optional line is parsed with its own empty reference map, so an
                            // href inside one line resolves only to an id defined earlier in that
                            // same line.
                            OptionalLines.ParseOptionalLines(allOptLines);
                        }
                    }
                }

            }

        }
    }
    
    

    /// <summary>
    /// XML-walking helpers that fill the Settings collections and resolve href/id references.
    /// </summary>
    static class SettingsExtensions
    {
        static readonly XNamespace nsA10 = "http://schemas.microsoft.com/clr/nsassem/Dalneza.FrontEnd.NETChart.ChartControl.Menu.Commands/ChartControl";
        static readonly XNamespace nsA11 = "http://schemas.microsoft.com/clr/nsassem/Dalneza.FrontEnd.NETChart.ChartControl.Menu.Commands.Parameters/ChartControl";

        internal static readonly XNamespace NSXSI = "http://www.w3.org/2001/XMLSchema-instance";


        /// <summary>
        /// Walks only direct children, and the first element of a given normalized name wins.
        /// Elements without href become new values, registered in refSettings when they carry an
        /// id. An href that refSettings does not yet hold is dropped silently, so document order
        /// decides what resolves.
        /// </summary>
        public static Dictionary<string, SettingsValue> ParseElements(
            this Dictionary<string, SettingsValue> values,
            Dictionary<string, SettingsValue> refSettings,
            XElement root)
        {
            if (root != null)
            {
                foreach (var el in root.Elements())
                {
                    var name = el.Name.LocalName;
                    if (name.Contains("__"))
                    {
                        // Keeps one underscore: "x__color" has "__" at index 1, so Substring(2)
                        // yields "_color".
                        name = name.Substring(name.IndexOf("__") + 1);
                    }

                    if (!values.ContainsKey(name))
                    {
                        var href = el.AttributeHrefValue();
                        if (href == null)
                        {
                            //concrete SettingsValue
                            string value = null;
                            XAttribute type = null;

                            // A non-reference child must carry xsi:type, since .Value is read
                            // directly on the attribute.
                            if (el.Attribute(NSXSI + "type").Value.EndsWith(":Color"))
                            {
                                value = el.Element("value").Value;
                                // A zero colour value means the colour is named: a non-zero
                                // knownColor goes through Color.FromKnownColor to ARGB, and both
                                // zero fall back to Black (-16777216).
                                if (value == "0")
                                {
                                    value = el.Element("knownColor").Value;
                                    if (value != "0")
                                    {
                                        var color = System.Drawing.Color.FromKnownColor((System.Drawing.KnownColor)Convert.ToInt32(value));
                                        value = color.ToArgb().ToString();
                                    }
                                    else
                                    {
                                        value = System.Drawing.Color.FromName("Black").ToArgb().ToString();
                                    }
                                }
                                else
                                {
                                    // Parsed as Int64 and narrowed unchecked, so 4294901760
                                    // becomes -65536, the signed ARGB form.
                                    value = ((Int32)Convert.ToInt64(value)).ToString();
                                }
                               
                                // Colours are retyped xsd:int so AsInt32 and AsDouble accept them.
                                type = new XAttribute(NSXSI + "type", "xsd:int");
                               
                            }
                            else
                            {
                                value = el.Value;
                                type = el.Attribute(NSXSI + "type");
                            }


                            var setting = new SettingsValue(value, type);
                            if (el.AttributeIdValue() != null)
                            {
                                // Registering the same instance lets later hrefs share it; an id
                                // already in refSettings makes Add throw.
                                refSettings.Add(el.AttributeIdValue(), setting);
                            }
                            values.Add(name, setting);
                        }
                        else
                        {
                            //reference to another SettingsValue
                            if (refSettings.ContainsKey(href))
                            {
                                values.Add(name, refSettings[href]);
                            }
                        }
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Searches all descendants for the named element. None leaves values unchanged, and more
        /// than one makes SingleOrDefault throw.
        /// </summary>
        public static Dictionary<string, SettingsValue> ParseElements(
            this Dictionary<string, SettingsValue> values,
            Dictionary<string, SettingsValue> refSettings,
            XElement root,
            XName name)
        {
            var el = root.Descendants(name).SingleOrDefault();

            if (el != null)
            {
                ParseElements(values, refSettings, el);
            }
            return values;
        }

        /// <summary>
        /// The default "Grid_Solid" is used without parameters. The null type maps to Unknown, so
        /// the value is reachable only through ToString, not AsString. Calling this twice on one
        /// dictionary throws on the duplicate key.
        /// </summary>
        public static Dictionary<string, SettingsValue> ParseGridCommands(this Dictionary<string, SettingsValue> values,
            XElement root)
        {
            var parameters = root.Elements(nsA10 + "GridCommandParameters").SingleOrDefault();

            string name = "View_GridLineStyle";
            XAttribute type = null;
            string value = "Grid_Solid";
            if (parameters != null)
                value = parameters.Descendants("_gridCommand").Single().Value;
            values.Add(name, new SettingsValue(value, type));

            return values;

        }

        /// <summary>
        /// The a10:FieldNames type maps to Unknown in SettingsValue, so field names are read
        /// through ToString.
        /// </summary>
        public static List<SettingsValue> ParseSourceFields(this List<SettingsValue> values, XElement root)
        {
            foreach (var child in root.Elements())
            {
                var value = child.Value;
                XAttribute type = new XAttribute(NSXSI + "type", "a10:FieldNames");
                values.Add(new SettingsValue(value, type));
            }
            return values;
        }

        /// <summary>
        /// Optional lines of an analysis drawing
        /// </summary>
        public static List<Dictionary<string, SettingsValue>> ParseOptionalLines(
            this List<Dictionary<string, SettingsValue>> values,
            IEnumerable<XElement> optionalLines)
        {
            foreach (var item in optionalLines)
            {
                var optSettings = new Dictionary<string, SettingsValue>();
                var refSettings = new Dictionary<string, SettingsValue>();
                optSettings.ParseElements(refSettings, item);
                values.Add(optSettings);
            }
            return values;
        }

        /// <summary>
        /// Keys come from each _viewCommand text, and the first entry for a command wins.
        /// _isChecked is stored as xsd:boolean so AsBoolean parses it.
        /// </summary>
        public static Dictionary<string, SettingsValue> ParseViewCommands(this Dictionary<string, SettingsValue> values,
            XElement root)
        {

            foreach (var parameters in root.Elements(nsA11 + "ViewCommandParameters"))
            {
                var name = parameters.Descendants("_viewCommand").Single().Value;
                if (!values.ContainsKey(name))
                {

                    var value = parameters.Descendants("_isChecked").Single().Value;
                    XAttribute type = new XAttribute(NSXSI + "type", "xsd:boolean");

                    values.Add(name, new SettingsValue(value, type));
                }
            }

            return values;
        }

        /// <summary>
        /// "#ref-3" becomes "ref-3"; Trim removes '#' from both ends. Returns null without an href,
        /// which callers treat as "not a reference".
        /// </summary>
        public static string AttributeHrefValue(this XElement element)
        {
            var href = element.Attribute("href");
            if (href != null)
            {
                return href.Value.Trim('#');
            }
            return null;
        }

        public static string AttributeIdValue(this XElement element)
        {
            var id = element.Attribute("id");
            if (id != null)
            {
                return id.Value;
            }
            return null;
        }

     

    }
    
    /// <summary>
    /// Raw persisted text plus a type tag that gates which accessor returns real data.
    /// </summary>
    public class SettingsValue
    {
        string _value;
        SettingsType _type;

        internal SettingsValue(string value, XAttribute type)
        {
            _value = value;

            if (type == null)
            {
                _type = SettingsType.Unknown;
                return;
            }

            // Only these exact xsi:type strings are recognized; any other prefix or type maps to
            // Unknown.
            switch (type.Value)
            {
                case "xsd:boolean":
                    _type = SettingsType.Boolean;
                    return;

                case "xsd:dateTime":
                    _type = SettingsType.DateTime;
                    return;

                case "xsd:double":
                    _type = SettingsType.Double;
                    return;

                case "xsd:float":
                    _type = SettingsType.Single;
                    return;

                case "xsd:int":
                    _type = SettingsType.Int32;
                    return;

                case "xsd:long":
                    _type = SettingsType.Int64;
                    return;

                case "xsd:short":
                    _type = SettingsType.Int16;
                    return;

                case "xsd:string":
                case "SOAP-ENC:string":
                    _type = SettingsType.String;
                    return;

                default:
                    _type = SettingsType.Unknown;
                    return;
            }
        }
        /// <summary>
        /// Returns false both for a stored false and for any non-boolean or unparsable value.
        /// </summary>
        public bool AsBoolean()
        {
            bool res;
            if (_type == SettingsType.Boolean && bool.TryParse(_value, out res))
            {
                return res;
            }
            return false;
        }
        /// <summary>
        /// Accepts Double, Single and Int32 only; Int16 and Int64 values return 0. Parsing is
        /// culture-invariant.
        /// </summary>
        public double AsDouble()
        {
            if (_type == SettingsType.Double || _type == SettingsType.Single || _type == SettingsType.Int32)
            {
                double res;
                if (double.TryParse(_value, NumberStyles.Any, CultureInfo.InvariantCulture, out res))
                {
                    return res;
                }
            }
            return 0;
        }
        /// <summary>
        /// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public int AsInt32()
        {
            return (int)AsDouble();
        }
        /// <summary>
        /// Only Int32-typed values convert. Enum.TryParse accepts a numeric string such as "3" even
        /// when no member has that value; every other case returns default(T).
        /// </summary>
        public T AsEnum<T>() where T : struct
        {
            if (!typeof(T).IsEnum)
                throw new System.InvalidCastException("T is not an enum");

            T en;
            if (_type == SettingsType.Int32 && Enum.TryParse<T>(_value, out en))
            {
                return en;
            }
            return default(T);
        }
        /// <summary>
        /// Null for every non-string type, including the Unknown values from grid commands and
        /// source fields.
        /// </summary>
        public string AsString()
        {
            if (_type == SettingsType.String)
            {
                return _value;
            }
            return null;
        }

        /// <summary>
        /// DateTime text is parsed by Convert.ToDateTime and reformatted with the current culture;
        /// every other type returns the raw text unchanged.
        /// </summary>
        public override string ToString()
        {
            if (_type == SettingsType.DateTime)
            {
                return Convert.ToDateTime(_value).ToString(CultureInfo.CurrentCulture);
            }
          return _value;
        }



    }
}
