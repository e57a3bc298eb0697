/*
 * Converts module launch parameters between URL query strings, an XML element tree and a
 * ModuleParameters object, and resolves the instruments those parameters describe. Parsing runs
 * from PopulateFromUrlOrQuery or ReadFromXml into ParseParameter, which maps each known name onto
 * a typed property. Writing runs the other way through ParameterToString, which GetUrlPathOrQuery,
 * WriteToXml, AreSerializableEqual and FormatTemplateUrl all call, so a value is formatted the
 * same way on each path. Instrument lookup goes through GetInstrumentsFromModuleParameters and the
 * shell's instrument handler, and its result feeds both the URL writer and ParameterToString.
 * FormatTemplateUrl and AddDefaultUrlParameters also read session, culture and time-zone values
 * from ClientStation.Shell.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Static utility class used to manage serialization and URL handling of
    /// ModuleParameter objects.
    /// </summary>
    public static class ModuleParameterHelper
    {
        /// <summary>
        /// Element and attribute names of the XML layout that WriteToXml produces and ReadFromXml
        /// consumes: a Parameters root holding Parameter children keyed by a Name attribute.
        /// InstrumentPersistData is the Name value that marks a child carrying nested PersistId,
        /// ContinuousUic and OptionRootId elements instead of text. Renaming any of these breaks
        /// reading of XML that was already written. The OptionRootId name is also reused as a URL
        /// key in AddInstrumentUrlParameters.
        /// </summary>
        private const string XmlElementParameters = "Parameters";
        private const string XmlElementParameter = "Parameter";
        private const string XmlAttrName = "Name";
        private const string XmlValueInstrumentPersistData = "InstrumentPersistData";
        private const string XmlElementPersistId = "PersistId";
        private const string XmlElementContinuousUic = "ContinuousUic";
        private const string XmlElementOptionRootId = "OptionRootId";

        #region Internal methods
        /// <summary>
        /// Gathers corrected default amount of instrument
        /// </summary>
        /// <param name="originalInstrument">Original instrument</param>
        /// <param name="mappedInstrument">Instrument after mapping</param>
        /// <returns>true if default amount of instruments differ</returns>
        public static bool MustDefaultAmount(InstrumentData originalInstrument, InstrumentData mappedInstrument)
        {
            // Returns false when both arguments are the same object or either one is null, so no
            // shell lookup runs in those cases. Otherwise it reports whether the two instruments
            // have different default amounts.
            if (originalInstrument == mappedInstrument || originalInstrument == null || mappedInstrument == null)
            {
                return false;
            }

            // Both defaults come from the shell's instrument handler and are compared with exact
            // double inequality. For example, defaults of 1000 and 10000 give true, and two equal
            // defaults give false.
            double originalDefaultAmount = ClientStation.Shell.Instruments.GetDefaultAmount(originalInstrument);
            double mappedDefaultAmount = ClientStation.Shell.Instruments.GetDefaultAmount(mappedInstrument);
            return originalDefaultAmount != mappedDefaultAmount;
        }

        /// <summary>
        /// Factory method for creating a new ModuleParameter object and populates it from the specified url.
        /// </summary>
        /// <param name="urlOrQuery">The url or url query to parse.</param>
        /// <param name="moduleItem">Module configuration.</param>
        /// <returns>ModuleParameters with extracted values</returns>
        public static ModuleParameters CreateModuleParameters(string urlOrQuery, ModuleItem moduleItem)
        {
            // When moduleItem is null, the filter is set to the complement of
            // InstrumentTypes.NoTypes, so the later instrument lookup is not narrowed by a module
            // configuration. The filter has to be set before parsing, because
            // PopulateFromUrlOrQuery uses CompatibleInstrumentsFilter to resolve the instrument.
            ModuleParameters moduleParameters = new ModuleParameters
            {
                CompatibleInstrumentsFilter = moduleItem?.CompatibleInstruments ?? ~InstrumentTypes.NoTypes
            };

            // Population may end early on a parse error, which is logged and not rethrown, so the
            // returned object can hold only part of the URL's values.
            PopulateFromUrlOrQuery(urlOrQuery, moduleParameters, moduleItem);
            return moduleParameters;
        }

        /// <summary>
        /// Factory method for creating a new ModuleParameter object and populates it from the xml reader.
        /// </summary>
        /// <param name="xmlReader">XML reader</param>
        public static ModuleParameters CreateModuleParameters(XmlReader xmlReader)
        {
            // Builds a fresh object and fills it from XML. Parse and XML exceptions from
            // ReadFromXml are not caught here and reach the caller.
            ModuleParameters moduleParameters = new ModuleParameters();
            ReadFromXml(xmlReader, moduleParameters);
            return moduleParameters;
        }

        /// <summary>
        /// Parses the url or url query and populates the module parameters with values found in it. The original content in the module parameter is removed.
        /// </summary>
        /// <param name="urlOrQuery">The url containing the module parameters in the query.</param>
        /// <param name="parameters"></param>
        /// <param name="moduleItem">Module configuration.</param>
        public static void PopulateFromUrlOrQuery(string urlOrQuery, ModuleParameters parameters, ModuleItem moduleItem)
        {
            if (urlOrQuery == null)
            {
                throw new ArgumentNullException("urlOrQuery");
            }
            
            // Reset comes first so that values from an earlier population do not survive. Only a
            // null string is rejected; an empty string passes and simply yields no query
            // parameters.
            parameters.Reset();
            // The dictionary is case-insensitive and keeps the first value of a repeated key. Each
            // entry consumed below is removed from it, and whatever is left at the end becomes the
            // extended parameters.
            Dictionary<string, string> urlParameters = GetUrlQueryParameters(urlOrQuery);
            try
            {
                // First try to extract all the normal module parameters
                foreach (string name in ParameterName.Names)
                {
                    // A known name is removed only when ParseParameter reports it valid. An enum
                    // value that parses but is not defined returns false, so it stays in the
                    // dictionary and ends up among the extended parameters. A value that cannot be
                    // parsed at all throws and ends the whole population in the catch below.
                    if (urlParameters.ContainsKey(name) && ParseParameter(name, urlParameters[name], parameters))
                    {
                        urlParameters.Remove(name);
                    }
                }

                // If the menu item URL is a template URL, extract all the template parameters [...] as module parameters
                if (moduleItem != null && IsTemplateParameterUrl(moduleItem.Url))
                {
                    // Template mapping: when the module's configured URL has key=[Name] and Name
                    // is a template parameter name, the incoming value under that key is parsed as
                    // if it had arrived under Name. For example, a configured value of [Name]
                    // under key q makes an incoming q=42 be parsed as Name=42.
                    var templateParameters = GetUrlQueryParameters(moduleItem.Url);
                    var removeList = new List<string>();
                    foreach (var urlParameter in urlParameters)
                    {
                        string templateParameterDefinition;
                        // A key missing from the template leaves the definition null, which the
                        // null test below treats as no match.
                        templateParameters.TryGetValue(urlParameter.Key, out templateParameterDefinition);
                        string templateParameterName;
                        if (templateParameterDefinition != null &&
                            IsTemplateParameterValue(templateParameterDefinition, out templateParameterName) && 
                            ParameterName.TemplateParameterNames.Contains(templateParameterName) && 
                            ParseParameter(templateParameterName, urlParameter.Value, parameters))
                        {
                            // Keys are collected and removed after the loop, because removing
                            // entries from a Dictionary while it is being enumerated throws
                            // InvalidOperationException.
                            removeList.Add(urlParameter.Key);
                        }
                    }
                    foreach (string key in removeList)
                    {
                        urlParameters.Remove(key);
                    }
                }

                // If an instrument can be resolved from the parameters, add its persist data to the instrument persist data list.
                InstrumentData instrument = ModuleParameterHelper.GetInstrument(parameters, parameters.CompatibleInstrumentsFilter);
                // The resolved instrument's persist data is added to the list, so later lookups
                // through GetInstrumentsFromModuleParameters take the persist-data branch first.
                // An instrument that does not resolve adds nothing.
                if (instrument != null && instrument.IsValid)
                {
                    parameters.InstrumentPersistDataList.Add(instrument.GetPersistData());
                }

                // ParseInstrumentList reads InstrumentList and its two delimiter keys but does not
                // remove them. Those keys therefore stay in urlParameters and are stored as
                // extended parameters along with every other unconsumed key.
                ParseInstrumentList(urlParameters, parameters);
                // Extended parameters are cleared before adding, so the object ends up holding
                // exactly the keys that no earlier step consumed.
                parameters.ClearExtendedParameters();
                parameters.AddExtendedParameters(urlParameters);
                // UrlPath is the input with its query part stripped by Util.RemoveUrlQueryPart,
                // which edits the copy through ref. GetUrlPathOrQuery later uses UrlPath as the
                // base when it rebuilds the URL.
                string urlPath = urlOrQuery;
                Util.RemoveUrlQueryPart(ref urlPath);
                parameters.UrlPath = urlPath;
            }
            catch (ArgumentException ex)
            {
                // Any ArgumentException stops the remaining steps. Extended parameters and UrlPath
                // are then not set, and instrument-list entries parsed before the failure remain
                // on the object. The error is logged as a warning and not rethrown.
                // ArgumentException also covers the ArgumentException that ParseParameter throws
                // in place of a FormatException, and the exceptions Enum.Parse throws for unknown
                // names.
                ClientStation.Log.Warn("ModuleParameters.ExtractUrlParameters() - failed to parse module parameters: '" + urlOrQuery + "'", ex);
            }
        }

        /// <summary>
        /// Reads the module parameters from the XML reader.
        /// </summary>
        /// <param name="xmlReader">XML reader</param>
        /// <param name="parameters">The object to add the parameters into.</param>
        public static void ReadFromXml(XmlReader xmlReader, ModuleParameters parameters)
        {
            // The reader must sit before the Parameters element. Read and MoveToContent skip the
            // declaration and whitespace, and ReadStartElement throws XmlException if the element
            // found is not named Parameters. Exceptions from ParseParameter are not caught here.
            xmlReader.Read();
            xmlReader.MoveToContent();
            // Emptiness is captured before ReadStartElement, because that call moves the reader
            // past the start tag. A self-closing Parameters element has no end tag to consume.
            bool isEmptyElement = xmlReader.IsEmptyElement;
            xmlReader.ReadStartElement(XmlElementParameters);
            if (!isEmptyElement)
            {
                xmlReader.MoveToContent();
                // Each pass consumes one complete Parameter element, then MoveToContent skips
                // whitespace. The loop stops on the closing Parameters tag, which the
                // ReadEndElement after the loop consumes.
                while (xmlReader.NodeType != XmlNodeType.EndElement)
                {
                    // The Name attribute has to be read while the reader is still on the start
                    // tag; after ReadStartElement the reader has moved into the element's content.
                    string name = xmlReader.GetAttribute(XmlAttrName);

                    xmlReader.ReadStartElement(XmlElementParameter);

                    // A persist-data child holds nested elements instead of text, so it takes its
                    // own reader. Persist data that reads as null is skipped.
                    if (name == XmlValueInstrumentPersistData)
                    {
                        InstrumentPersistData instrumentPersistData = ReadInstrumentPersistData(xmlReader);

                        if (instrumentPersistData != null)
                        {
                            parameters.InstrumentPersistDataList.Add(instrumentPersistData);
                        }
                    }
                    else
                    {
                        // Any other name is read as text and passed to ParseParameter. The boolean
                        // result is ignored, so unknown names and undefined enum values leave no
                        // trace on the object.
                        string str = xmlReader.ReadContentAsString();
                        ParseParameter(name, str, parameters);
                    }

                    // Consumes the closing Parameter tag. Each branch above must leave the reader
                    // exactly on that tag, or this call throws XmlException.
                    xmlReader.ReadEndElement();
                    xmlReader.MoveToContent();
                }
                xmlReader.ReadEndElement();
            }
        }

        /// <summary>
        /// Compares two parameter objects using only its serializable members.
        /// </summary>
        /// <param name="one">First parameter.</param>
        /// <param name="two">Seconf parameter.</param>
        /// <returns>True if all parameters has equal serializable members.</returns>
        public static bool AreSerializableEqual(ModuleParameters one, ModuleParameters two)
        {
            // Returns true when both are null and false when only one is null. When neither is
            // null, equality means every name in ParameterName.Names formats to the same string.
            if (one == null || two == null)
            {
                return one == two;
            }

            // ParameterToString returns an empty string for an invalid value and null for a name
            // its switch does not cover, so two unset values compare equal and so do two uncovered
            // names. Instrument-related names trigger an instrument lookup for each object on
            // every comparison.
            foreach (string name in ParameterName.Names)
            {
                string s1 = ParameterToString(one, name);
                string s2 = ParameterToString(two, name);
                if (s1 != s2)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the module parameters to the xml writer.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        /// <param name="parameters">The object containing the parameters to be serialized.</param>
        public static void WriteToXml(XmlWriter writer, ModuleParameters parameters)
        {
            writer.WriteStartElement(XmlElementParameters);
            // Symbol, Instrument, InstrumentType, ContractType, Uic, Isin and the stop-related
            // prices are not in this list. Instrument identity reaches the XML only through the
            // persist-data elements written below, which ReadFromXml turns back into the
            // persist-data list.
            string[] parameterNames = new string[]
            {                        
                ParameterName.Account,
                ParameterName.AccountId,
                ParameterName.AllocationKeyId, 
                ParameterName.PositionBuildUp,
                ParameterName.Amount,
                ParameterName.Price,
                ParameterName.BuySell,
                ParameterName.OpenClose,
                ParameterName.OrderType,
                ParameterName.OrderDuration,
                ParameterName.OrderID,
                ParameterName.PositionID,
                ParameterName.NetPositionID,
                ParameterName.RecommendationID,
                ParameterName.OptionType,
                ParameterName.Strike,
                ParameterName.LowerBarrier,
                ParameterName.UpperBarrier,
                ParameterName.ExpiryDate,
                ParameterName.ExpirationCut,
                ParameterName.ValueDate,
                ParameterName.ContractID,
                ParameterName.ForexOptionStrategyType,
                ParameterName.Cost,
                ParameterName.ClientID,
                ParameterName.ClientId
            };

            foreach (string name in parameterNames)
            {
                string value = ParameterToString(parameters, name);
                // Values that are invalid format as empty strings and are omitted entirely, so
                // ReadFromXml leaves those properties in their default state.
                if (!string.IsNullOrEmpty(value))
                {
                    writer.WriteStartElement(XmlElementParameter);
                    writer.WriteAttributeString(XmlAttrName, name);
                    writer.WriteValue(value);
                    writer.WriteEndElement();
                }
            }

            // Write the instrument persist data objects last as they are delimited by the end element.
            foreach (InstrumentPersistData instrumentPersistData in parameters.InstrumentPersistDataList)
            {
                // The persist data is passed through its IInstrumentPersistDataAccess interface,
                // which exposes the ids the writer serializes.
                IInstrumentPersistDataAccess snooper = instrumentPersistData;
                WriteInstrumentPersistData(writer, snooper);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Add all used module parameters to the URL in the Module item.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>A url or query containing the module parameters.</returns>
        public static string GetUrlPathOrQuery(ModuleParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Parameter order in the built URL is fixed: UrlPath, then account and allocation
            // values, then instrument identity, then order and contract values, and finally the
            // extended parameters. Values that format empty are skipped, so a default object
            // yields just UrlPath followed by its extended parameters.
            IShell shell = ClientStation.Shell;
            string url = parameters.UrlPath;

            AddUrlParameterIfValid(ref url, parameters, ParameterName.Account);
            AddUrlParameterIfValid(ref url, parameters, ParameterName.AccountId);
            AddUrlParameterIfValid(ref url, parameters, ParameterName.AllocationKeyId);
            AddUrlParameterIfValid(ref url, parameters, ParameterName.PositionBuildUp);
            
            // Instrument keys come from the resolved instrument when one is found, and otherwise
            // from the raw symbol, type and contract fields.
            url = AddInstrumentUrlParameters(shell, parameters, url);

            // Extract module parameters that are not instruments.
            string[] parameterNames = new string[]
            {                        
                ParameterName.Amount,
                ParameterName.Price,
                ParameterName.BuySell,
                ParameterName.OpenClose,
                ParameterName.OrderType,
                ParameterName.OrderDuration,
                ParameterName.OrderID,
                ParameterName.PositionID,
                ParameterName.NetPositionID,
                ParameterName.RecommendationID,
                ParameterName.OptionType,
                ParameterName.Strike,
                ParameterName.LowerBarrier,
                ParameterName.UpperBarrier,
                ParameterName.ExpiryDate,
                ParameterName.ExpirationCut,
                ParameterName.ValueDate,
                ParameterName.ContractID,
                ParameterName.ForexOptionStrategyType,
                ParameterName.Cost,
                ParameterName.ClientID,
                ParameterName.ClientId
            };

            foreach (string name in parameterNames)
            {
                AddUrlParameterIfValid(ref url, parameters, name);
            }

            // Extract all non-module parameters.
            foreach (string name in parameters.ExtendedParameters.Keys)
            {
                // Extended parameters are the keys PopulateFromUrlOrQuery did not consume, so
                // writing them back keeps unknown keys alive across a parse and rebuild.
                Util.AddUrlParameter(ref url, name, parameters.ExtendedParameters[name]);
            }

            return url;            
        }

        /// <summary>
        /// Determine if the URL is a template URL or if it does not contain any template parameters.
        /// </summary>
        /// <param name="url">URL to check for template URL.</param>
        /// <returns>True if the URL contains template parameters.</returns>
        public static bool IsTemplateParameterUrl(string url)
        {
            // A URL counts as a template if it contains an indexed placeholder {0} to {6}
            // anywhere, or if its query has at least one '=' and contains a bracketed template
            // name. For example, page?x={2} and page?q=[Name] with Name a template name both
            // return true, while page?x=1 returns false.
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            // If any of the indexed parameters {#} is used
            for (int i = 0; i < 7; i++)
            {
                // The placeholders are matched with ordinal comparison. For i = 3 the pattern is
                // {3}, built with the invariant culture.
                string indexedParameterPattern = "{" + i.ToString(CultureInfo.InvariantCulture) + "}";
                if (url.IndexOf(indexedParameterPattern, StringComparison.Ordinal) >= 0)
                {
                    return true;
                }
            }

            // The named-placeholder test looks only at the query part, so a bracketed name
            // appearing in the path alone does not make the URL a template.
            string query = Util.GetUrlQueryPart(url);
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            // If the url is an URL query.
            if (query.IndexOf("=", StringComparison.Ordinal) < 0)
            {
                return false;
            }

            // If any of the named template parameters [...] is used in the query part
            foreach (string parameterName in ParameterName.TemplateParameterNames)
            {
                // Names are matched case-insensitively, so [name] and [NAME] both count for a
                // template name Name.
                if (query.IndexOf("[" + parameterName + "]", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates a formated URL out of a deployment specific template URL, by resolving template url parameters [<parameter-name] to values from the
        /// user, local and module properties/parameters. Non-template parameters in the URL is left as is.
        /// </summary>
        /// <param name="formatUrl">Deployment specific template URL to format.</param>
        /// <param name="parameters">Module parameters and properties to resolve template parameters to.</param>
        /// <returns>The formatted URL based on the template URL.</returns>
        public static string FormatTemplateUrl(string formatUrl, ModuleParameters parameters)
        {
            // A URL with no placeholders is returned unchanged, so no session or shell values are
            // read for it.
            if (!IsTemplateParameterUrl(formatUrl))
            {
                return formatUrl;
            }

            IShell shell = ClientStation.Shell;

            // Do the first format to fill in the indexed parameters which we haven't used so far.
            string language = CultureInfo.CurrentUICulture.Name;
            string locale = CultureInfo.CurrentCulture.Name;
            string showAs = shell.SessionInfo.ShowAs;
            string userId = shell.SessionInfo.UserId.ToString(CultureInfo.InvariantCulture);
            string defaultLanguage = shell.Settings.DefaultLanguageCode;
            string timeZoneOffset = "0";
            if (shell.Settings.DisplayDateTimeInLocalZone)
            {
                timeZoneOffset = TimeZoneHelper.GetTimeZoneOffsetForUrl();
            }

            // The client id from the parameters wins when it is valid; otherwise the session's
            // client id is used. For example, valid parameters with ClientId 7 produce "7" even
            // when the session's client id differs.
            int clientId = parameters != null && parameters.IsClientIdValid ? parameters.ClientId : shell.SessionInfo.ClientId;
            string clientIdString = clientId.ToString(CultureInfo.InvariantCulture);

            string partnerId = shell.SessionInfo.PartnerId.ToString(CultureInfo.InvariantCulture);
            // Indexed placeholders map as {0} UI language, {1} locale, {2} ShowAs, {3} user id,
            // {4} client id, {5} default language, {6} locale again and {7} time-zone offset.
            // Because the whole URL goes through string.Format, a stray brace or an index above 7
            // makes it throw FormatException, and a literal brace must be written doubled.
            string firstPassUrl = string.Format(CultureInfo.InvariantCulture,
                formatUrl,
                language,
                locale,
                showAs,
                userId,
                clientIdString,
                defaultLanguage,
                locale,
                timeZoneOffset);

            // If there are no more template parameters.
            if (!IsTemplateParameterUrl(firstPassUrl))
            {
                return firstPassUrl;   // No need to look at the URL for named parameters [..] 
            }

            // RemoveUrlQueryPart strips the query from firstPassUrl through ref and returns it.
            // The cleared query is then rebuilt below from formatParameters, which also holds the
            // non-template values.
            string query = Util.RemoveUrlQueryPart(ref firstPassUrl);
            Dictionary<string, string> queryParameters = GetUrlQueryParameters(query);
            Dictionary<string, string> formatParameters = CreatePropertyMap();
            foreach (string key in queryParameters.Keys)
            {
                // formatParameters is case-insensitive, so query keys that differ only in case
                // collapse into one entry, and the value seen last for that key is kept.
                string value = queryParameters[key];
                string templateParameterName;
                if (IsTemplateParameterValue(value, out templateParameterName))
                {
                    // A value from the module parameters takes precedence, and session or culture
                    // fallbacks apply only when that value is empty. A known parameter that is
                    // merely invalid formats as an empty string, so it is dropped quietly. A name
                    // ParameterToString does not cover gives null; if none of the named fallbacks
                    // applies it is logged at debug level and likewise left out of the rebuilt
                    // URL. With null parameters, every lookup gives null and only the fallbacks
                    // can fill values.
                    string v = ParameterToString(parameters, templateParameterName);
                    if (!string.IsNullOrEmpty(v))
                    {
                        formatParameters[key] = v;
                    }
                    else if (templateParameterName == "Language")
                    {
                        formatParameters[key] = language;
                    }
                    else if (templateParameterName == "Locale" || templateParameterName == "Culture")
                    {
                        formatParameters[key] = locale;
                    }
                    else if (templateParameterName == "DefaultLanguage")
                    {
                        formatParameters[key] = defaultLanguage;
                    }
                    else if (templateParameterName == "UserID")
                    {
                        formatParameters[key] = userId;
                    }
                    else if (templateParameterName == "ClientID" || templateParameterName == "client_id")
                    {
                        formatParameters[key] = clientIdString;
                    }
                    else if (templateParameterName == "PartnerID")
                    {
                        formatParameters[key] = partnerId;
                    }
                    else if (templateParameterName == "ShowAs")
                    {
                        formatParameters[key] = showAs;
                    }
                    else if (templateParameterName == "TimeZoneOffset")
                    {
                        formatParameters[key] = timeZoneOffset;
                    }
                    else if (v == null)
                    {
                        // Do not log an error if the parameter is a known parameter which may not be valid on all instruments.
                        ClientStation.Log.DebugFormat("Unknown parameter '{0}' in template URL: '{1}'", value, formatUrl);
                    }
                }
                else
                {
                    // Values that are not bracketed placeholders are copied unchanged, for example
                    // page=2 stays page=2.
                    formatParameters[key] = value;
                }
            }

            // Write back the parameters to the url.
            foreach (string key in formatParameters.Keys)
            {
                // Every resolved key is appended again to the URL that now has no query. Keys that
                // resolved to nothing were never added to formatParameters and so disappear from
                // the result.
                Util.AddUrlParameter(ref firstPassUrl, key, formatParameters[key]);
            }

            return firstPassUrl;
        }

        /// <summary>
        /// Adds the default url parameters to the url based on the current users settings, such as language, culture and default language. Existing default url parameters are replaced.
        /// </summary>
        /// <param name="shell">Client station shell</param>
        /// <param name="url">Url to append parameters to.</param>
        public static void AddDefaultUrlParameters(IShell shell, ref string url)
        {
            // Culture names come from the current UI culture for lang and the current culture for
            // culture, in forms such as en-US. The shell supplies the default language, ShowAs and
            // the trade region id.
            Util.AddUrlParameter(ref url, "lang", CultureInfo.CurrentUICulture.Name);
            Util.AddUrlParameter(ref url, "defaultlang", shell.Settings.DefaultLanguageCode);
            Util.AddUrlParameter(ref url, "culture", CultureInfo.CurrentCulture.Name);
            Util.AddUrlParameter(ref url, "showas", shell.SessionInfo.ShowAs);
            Util.AddUrlParameter(ref url, "shell_type", "CSv2");
			Util.AddUrlParameter(ref url, "client", "CSv2");
            Util.AddUrlParameter(ref url, "tradeRegion", shell.ClientTradePreferences.TradeRegion.Id);

            // The timezone parameter defaults to "0", and timezoneOffset is added only when the
            // settings ask for local-zone display.
            string timeZone = "0";
            if (shell.Settings.DisplayDateTimeInLocalZone)            
            {
                string timeZoneOffset = TimeZoneHelper.GetTimeZoneOffsetForUrl();
                Util.AddUrlParameter(ref url, "timezoneOffset", timeZoneOffset);
                TimeZoneId tzId;
                if (TimeZoneHelper.GetTimeZoneId(out tzId))
                {
                    // The time-zone id enum is written as its integer value using the invariant
                    // culture. If the id cannot be obtained, timezone stays "0" even though an
                    // offset was added.
                    timeZone = ((int) tzId).ToString(CultureInfo.InvariantCulture);
                }
            }

            Util.AddUrlParameter(ref url, "timezone", timeZone);
        }

        /// <summary>
        /// Gets unique instruments from module parameter list of instruments, persist data or instrument definition depending on which parameter type in ModuleParameters is valid.
        /// </summary>
        /// <param name="parameters">ModuleParameters that contain requested instrument(s)</param>
        /// <param name="types">Types of instruments to get</param>
        /// <param name="options">Instrument additional parameters</param>
        /// <param name="maxNoOfInstruments"> Maximum number of instruments to return, if 0 no limit. </param>
        /// <returns>List of instruments requested  </returns>
        public static InstrumentDataList GetInstrumentsFromModuleParameters(ModuleParameters parameters, InstrumentTypes types, InstrumentOptions options, int maxNoOfInstruments)
        {
            // An empty list comes back when none of the five instrument sources is valid, so no
            // shell access happens in that case.
            var instruments = new InstrumentDataList();

            // Sources are tried in a fixed priority: persist data, then the Instruments list, then
            // symbol, UIC and ISIN, in that order. The first valid source wins and the others are
            // ignored.
            if (parameters.IsInstrumentPersistDataValid == false && 
                parameters.AreInstrumentsValid == false && 
                parameters.IsSymbolValid == false && 
                parameters.IsUicValid == false &&
                parameters.IsIsinValid == false)
            {
                return instruments;
            }

            IShell shell = ClientStation.Shell;

            // Outside edit mode the ExchangeToTraderTime option is added to whatever options the
            // caller passed in.
            if (!shell.EditMode)
            {
                options |= InstrumentOptions.ExchangeToTraderTime;
            }

            // Only a value of exactly 1 takes the single-instrument path. Any other value,
            // including 0 or 5, takes the list path below, and the result is not capped to that
            // count here.
            if (maxNoOfInstruments == 1)
            {
                InstrumentData instrument = null;
                if (parameters.IsInstrumentPersistDataValid)
                {
                    // Only the first persist-data entry is used on this path, even when the list
                    // holds more than one.
                    instrument = shell.Instruments.GetInstrument(parameters.InstrumentPersistDataList[0], types, options);                    
                }
                else if (parameters.AreInstrumentsValid && parameters.Instruments.Count == 1)
                {
                    // The Instruments list is used only when it holds exactly one entry. With two
                    // or more entries and no symbol, UIC or ISIN, no instrument is resolved and
                    // the list returns empty.
                    instrument = shell.Instruments.GetInstrument(parameters.Instruments[0], types, options);                    
                }
                else if (parameters.IsSymbolValid || parameters.IsUicValid || parameters.IsIsinValid)
                {
                    // A combined types mask is replaced by NoTypes so that a single type can be
                    // chosen. The type is taken from the parameters' explicit instrument type or
                    // contract type, and failing that from
                    // InstrumentData.GetPreferredInstrumentType.
                    InstrumentTypes instrumentTypes = Instrument.IsCombinedInstrumentTypes(types) ? InstrumentTypes.NoTypes : types;
                    if (instrumentTypes == InstrumentTypes.NoTypes)
                    {
                        // Try to locate the instrument type from the parameter list.
                        instrumentTypes = GetInstrumentType(parameters, shell.Instruments);
                    }

                    if (instrumentTypes == InstrumentTypes.NoTypes)
                    {
                        // Nothing from the url, and no instument type found.
                        instrumentTypes = InstrumentData.GetPreferredInstrumentType(types);
                    }

                    // Determine which constructor to use
                    if (parameters.IsSymbolValid)
                    {
                        instrument = shell.Instruments.GetInstrument(parameters.Symbol, instrumentTypes);
                    }
                    else if (parameters.IsUicValid)
                    {
                        instrument = shell.Instruments.GetInstrument(parameters.Uic, instrumentTypes);
                    }
                    else if (parameters.IsIsinValid)
                    {
                        instrument = shell.Instruments.GetInstrumentFromIsin(parameters.Isin, instrumentTypes);
                    }
                }

                // Only a non-null instrument that reports IsValid is returned, so a failed lookup
                // yields an empty list rather than a placeholder.
                if (instrument != null && instrument.IsValid)
                {
                    instruments.Add(instrument);
                }
            }
            else 
            {
                // Persist data or the Instruments list is resolved in bulk against the client's
                // trade region, passing the caller's type mask and options.
                if (parameters.IsInstrumentPersistDataValid)
                {
                    instruments.AddRange(shell.Instruments.GetInstruments(parameters.InstrumentPersistDataList, shell.ClientTradePreferences.TradeRegion, types, options));
                }
                else if (parameters.AreInstrumentsValid)
                {
                    instruments.AddRange(shell.Instruments.GetInstruments(parameters.Instruments, shell.ClientTradePreferences.TradeRegion, types, options));
                }
                else if (parameters.IsSymbolValid || parameters.IsUicValid || parameters.IsIsinValid )
                {
                    // Unlike the single path, this branch has no preferred-type fallback, so the
                    // type stays NoTypes when the parameters cannot supply one. The lookup results
                    // are added as returned.
                    InstrumentTypes instrumentTypes = Instrument.IsCombinedInstrumentTypes(types) ? InstrumentTypes.NoTypes : types;
                    if (instrumentTypes == InstrumentTypes.NoTypes)
                    {
                        // Try to locate the instrument type from the parameter list.
                        instrumentTypes = GetInstrumentType(parameters, shell.Instruments);
                    }

                    // Determine which constructor to use
                    if (parameters.IsSymbolValid)
                    {
                        instruments.Add(shell.Instruments.GetInstrument(parameters.Symbol, instrumentTypes));
                    }
                    else if (parameters.IsUicValid)
                    {
                        instruments.Add(shell.Instruments.GetInstrument(parameters.Uic, instrumentTypes));
                    }
                    else if (parameters.IsIsinValid)
                    {
                        instruments.Add(shell.Instruments.GetInstrumentFromIsin(parameters.Isin, instrumentTypes));
                    }
                }
            }

            // Duplicates are removed only when the caller sets RemoveDuplicates in options;
            // ExchangeToTraderTime, added above, does not affect this test.
            if (instruments.Count > 0 && (options & InstrumentOptions.RemoveDuplicates) == InstrumentOptions.RemoveDuplicates)
            {
                Util.RemoveDuplicates(instruments);
            }

            return instruments;
        }

        /// <summary>
        /// Creates a new ModuleParameters class and populates it with the minimal set to the parameters to a new Forex Options Delta Hedge order.
        /// </summary>
        /// <param name="positionId">PositionId of the forex options position.</param>
        /// <param name="account">Account of the forex options position.</param>
        /// <param name="buySellType">Buy sell type of the forex options position.</param>
        /// <param name="amount">Amount of forex options currency pair traded.</param>
        /// <param name="delta">Current Delta of the forex options position.</param>
        /// <param name="putCallType">Put/call type of the forex options position.</param>
        /// <returns>Parameters with order ticket related parameters</returns>
        public static ModuleParameters CreateParametersForDeltaHedgeForexOptions(int positionId, string account, BuySellType buySellType, double amount, double delta, PutCallType putCallType)
        {
            // Amount is the absolute value of amount times delta, passed through
            // MathHelper.Floor3. For example, amount 100000 and delta -0.35 give Floor3(35000). A
            // Call reverses the position's side, so Buy becomes Sell; any other put/call type
            // keeps the side given.
            var parameters = new ModuleParameters
            {
                PositionId = positionId,
                Account = account,
                // The amount of the second leg has to have sign opposite of the hedged option position amount
                // Amount of forex option specifies how much of base currency like AUD in AUDUSD pair is hedged
                // Amount to hedge in CCY2  (USD in AUDUSD pair) = Amount * Delta
                Amount = MathHelper.Floor3(Math.Abs(amount * delta)),
                BuySell = putCallType == PutCallType.Call? Dalneza.Mits2.Communication.Clients.TradeHelper.OppositeBuySell(buySellType) : buySellType
            };

            return parameters;
        }

        /// <summary>
        /// Create ModuleParameters for module CreateRelatedOrders with preset parameters
        /// </summary>
        /// <param name="e">TradeActionCompletedEventArgs</param>
        /// <param name="client">Client</param>
        /// <param name="moduleName">Module name</param>
        /// <returns>ModuleParameters for the LaunchRelatedOrders module</returns>
        public static ModuleParameters CreateParametersForLaunchRelatedOrdersModule(TradeActionCompletedEventArgs e, Client client, out string moduleName)
        {
            ModuleParameters parameters;
            // Only a TradeExecutedEventArgs counts as a created position; any other completion
            // event is treated as an order and skips the instrument lookup.
            bool positionCreationResult = (e is TradeExecutedEventArgs);

            InstrumentData instrumentData = null;
            if (positionCreationResult)
            {
                instrumentData = ClientStation.Shell.Instruments.GetInstrument(e.Instrument);
            }

            // True only when the instrument was looked up and its type's order-relation flags lack
            // OneCancelOrder. When no lookup ran, instrumentData is null and the flag stays false.
            bool addEditRelatedOrdersModuleInvalid = (instrumentData != null &&
                                                      ((instrumentData.GetInstrumentTypeOrderRelationTypes() &
                                                        OrderRelationTypes.OneCancelOrder) == 0));
            // The net branch is taken for an executed trade when the client nets positions or the
            // instrument type lacks OneCancelOrder. It opens the add/edit order module in OCO mode
            // on the opposite side with the same account and amount.
            if (positionCreationResult && ((client != null && client.NettingMode == PositionNettingMode.Net) || addEditRelatedOrdersModuleInvalid))
            {
                //Creation of a net position
                parameters = new ModuleParameters
                {
                    Account = e.Account,
                    Amount = e.Amount,
                    BuySell = TradeHelper.OppositeBuySell(e.BuySell)
                };
                parameters.Instruments.Add(e.Instrument);
                parameters["Mode"] = "OCO";
                moduleName = ModuleNames.GetAddEditOrderModuleName(e.Instrument.Type);
            }
            else
            {
                // Creation of a gross position
                parameters = new ModuleParameters
                {
                    PositionId = positionCreationResult ? e.OrderId : -1,
                    OrderId = !positionCreationResult ? e.OrderId : -1,
                    Account = e.Account,
                    Amount = e.Amount,
                    BuySell = TradeHelper.OppositeBuySell(e.BuySell)
                };
                // In the gross branch an executed trade stores the event's OrderId as PositionId
                // and sets OrderId to -1, while an order event does the reverse. For example, an
                // executed gross trade with OrderId 55 gives PositionId 55, OrderId -1 and the
                // related-orders module.
                parameters.Instruments.Add(e.Instrument);
                parameters["Mode"] = "TakeProfitStopLoss";
                if (positionCreationResult)
                {
                    moduleName = ModuleNames.GetAddEditRelatedOrdersModuleName(e.Instrument.Type);
                }
                else
                {
                    moduleName = ModuleNames.GetAddEditOrderModuleName(e.Instrument.Type);
                }
            }
            return parameters;
        }
        #endregion

        #region Private methods
        /// <summary>Creates a case-insensitive string to PropertyValue map.</summary>
        /// <returns>The created string to PropertyValue map.</returns>
        private static Dictionary<string, string> CreatePropertyMap()
        {
            // Keys are compared with OrdinalIgnoreCase, so Symbol and symbol are the same key.
            // Both query parsing and template formatting rely on this.
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Parses all parameters in the url query part.
        /// </summary>
        /// <param name="urlOrQuery">Url to parse.</param>
        /// <returns>Dictionary of query parameters parsed.</returns>
        internal static Dictionary<string, string> GetUrlQueryParameters(string urlOrQuery)
        {
            // Parses name=value pairs split on '&'. For example, a=1&b='x'&A=2&c gives a=1 and
            // b=x: the quotes around x are trimmed before decoding, A=2 is dropped because a
            // case-insensitive a already exists, and c is skipped because it has no '='.
            Dictionary<string, string> queryParameters = CreatePropertyMap();

            string query = GetQuery(urlOrQuery);
            if (!string.IsNullOrEmpty(query))
            {
                string[] args = query.Split('&');
                foreach (string arg in args)
                {
                    // Only the first '=' splits, so k=a=b yields the key k with the value a=b. A
                    // pair that starts with '=' yields an empty key.
                    int idx = arg.IndexOf("=");
                    if (idx >= 0)
                    {
                        string name = arg.Substring(0, idx);
                        string value = "";
                        if (idx < arg.Length)
                        {
                            value = arg.Substring(idx + 1);
                        }

                        // Single quotes are trimmed from both ends before Util.ParameterDecode
                        // runs, so quoted values and bare values parse to the same result.
                        value = Util.ParameterDecode(value.Trim('\''));
                        if (!queryParameters.ContainsKey(name))
                        {
                            queryParameters.Add(name, value);
                        }
                    }
                }

            }
            return queryParameters;
        }

        private static string GetQuery(string urlOrQuery)
        {
            // When Util.GetUrlQueryPart gives null or an empty string, the whole input is treated
            // as the query. This lets a bare query string parse as well as a full URL.
            string query = Util.GetUrlQueryPart(urlOrQuery);
            if (string.IsNullOrEmpty(query))
            {
                query = urlOrQuery;
            }

            return query;
        }

        private static bool IsTemplateParameterValue(string value, out string parameterName)
        {
            // Test if a given property value is a template parameter of the form [ParameterName].
            parameterName = Array.Find(ParameterName.TemplateParameterNames, s =>
                {
                    // The whole value must equal "[" + name + "]", ignoring case, so x[Name] or
                    // [Name]x does not match. Array.Find returns null when nothing matches, which
                    // makes the method return false with parameterName set to null.
                    return string.Compare(value, "[" + s + "]", StringComparison.OrdinalIgnoreCase) == 0;
                });

            return !string.IsNullOrEmpty(parameterName);
        }

        private static void CheckResetContractParameters(ModuleParameters parameters)
        {
            // Ensures there is exactly one contract entry before a contract field is set at index
            // 0. A count of 0 or 2 or more clears the list and adds one fresh ContractParameters,
            // so setting a strike on an object with two entries discards both of them.
            if (parameters.ContractParameters.Count != 1)
            {
                parameters.ContractParameters.Clear();
                parameters.ContractParameters.Add(new ContractParameters());
            }
        }

        private static bool AddUrlParameterIfValid(ref string url, ModuleParameters parameters, string parameterName)
        {
            // Adds the parameter only when its formatted value is non-empty. Invalid values format
            // as an empty string and unknown names as null, so both are skipped.
            string value = ParameterToString(parameters, parameterName);
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            Util.AddUrlParameter(ref url, parameterName, value);
            return true;
        }

        private static InstrumentTypes GetInstrumentType(ModuleParameters parameters, IInstrumentHandler instruments)
        {
            // An explicit instrument type wins. Otherwise the contract type, together with the
            // symbol when there is one, is resolved to its primary instrument type. NoTypes comes
            // back when neither field is valid.
            InstrumentTypes instrumentTypes = InstrumentTypes.NoTypes;
            if (parameters.IsInstrumentTypeValid)
            {
                instrumentTypes = parameters.InstrumentType;
            }
            else if(parameters.IsContractTypeValid)
            {
                string symbol = null;
                if (parameters.IsSymbolValid)
                {
                    symbol = parameters.Symbol;
                }

                // A symbol is passed only when it is valid, otherwise null, so the contract type
                // is then resolved on its own.
                instrumentTypes = instruments.GetInstrumentTypes(parameters.ContractType, symbol, onlyReturnPrimaryType: true);
            }

            return instrumentTypes;
        }

        /// <summary>
        /// Uses ModuleParamers to obtain Instrument from persist data if available, or by using fields for identification of the instrument.
        /// </summary>
        /// <param name="parameters">ModuleParameters</param>
        /// <param name="types">Instrument types</param>
        /// <returns>InstrumentData or InstrumentData.NoInstrument if valid
        /// instrument couldn't be found</returns>
        public static InstrumentData GetInstrument(ModuleParameters parameters, InstrumentTypes types)
        {
            // Options are passed as none, so only ExchangeToTraderTime may be added by the callee,
            // and the limit of 1 selects the single-instrument path. The caller gets
            // InstrumentData.NoInstrument instead of null when nothing resolves.
            InstrumentDataList instruments = GetInstrumentsFromModuleParameters(parameters, types, 0, 1);

            InstrumentData instrument = InstrumentData.NoInstrument;
            if (instruments != null && instruments.Count > 0)
            {
                instrument = instruments[0];
            }

            return instrument;
        }

        private static string AddInstrumentUrlParameters(IShell shell, ModuleParameters parameters, string url)
        {
            // The lookup uses the module's compatible-instrument filter, the same mask
            // PopulateFromUrlOrQuery uses, so the types written to the URL match the types the URL
            // was parsed against.
            InstrumentData instrument = GetInstrument(parameters, parameters.CompatibleInstrumentsFilter);
            if (instrument.IsValid)
            {
                // The resolved symbol is written under both the Symbol and Instrument keys, since
                // ParseParameter maps both keys onto the same Symbol property.
                Util.AddUrlParameter(ref url, ParameterName.Symbol, instrument.Symbol);
                Util.AddUrlParameter(ref url, ParameterName.Instrument, instrument.Symbol);
                // An option root gets its option root id, under the same key name the XML
                // persist-data element uses; any other instrument gets its UIC.
                if (instrument.IsOptionRoot)
                {
                    Util.AddUrlParameter(ref url, XmlElementOptionRootId, instrument.OptionRootId);
                }
                else
                {
                    Util.AddUrlParameter(ref url, ParameterName.Uic, instrument.Uic);
                }
                if (!string.IsNullOrEmpty(instrument.IsinCode))
                {
                    Util.AddUrlParameter(ref url, ParameterName.Isin, instrument.IsinCode);
                }
                
                InstrumentTypes instrumentType = instrument.Type;
                // When both the resolved type and the requested InstrumentType share bits with
                // AllAll, the requested type is written instead of the resolved one. ContractType
                // below is still derived from the resolved instrument's own type, so the two keys
                // can describe different types.
                bool standardInstrumentType = ((parameters.InstrumentType & InstrumentTypes.AllAll) != 0);
                // Override CFD and Spreadbets.
                if (((instrumentType & InstrumentTypes.AllAll) != 0) && standardInstrumentType)
                {
                    instrumentType = parameters.InstrumentType;
                }

                Util.AddUrlParameter(ref url, ParameterName.InstrumentType, (int)instrumentType);
                // The instrument type is written as its integer value, while ParameterToString
                // formats the same property as the enum name. ParseParameter accepts both, because
                // Enum.Parse takes names and numbers alike.
                string contractType = Dalneza.Mits2.Communication.Clients.InstrumentData.GetContractType(instrument.Type);
                Util.AddUrlParameter(ref url, ParameterName.ContractType, contractType);
            }
            else
            {
                // With no resolved instrument, the raw fields are written as given. InstrumentType
                // takes precedence over ContractType here, and UIC and ISIN are not written at
                // all.
                if (parameters.IsSymbolValid)
                {
                    Util.AddUrlParameter(ref url, ParameterName.Symbol, parameters.Symbol);
                    Util.AddUrlParameter(ref url, ParameterName.Instrument, parameters.Symbol);
                }
                if (parameters.IsInstrumentTypeValid)
                {
                    Util.AddUrlParameter(ref url, ParameterName.InstrumentType, (int)parameters.InstrumentType);
                }
                else if (parameters.IsContractTypeValid)
                {
                    // The contract type is written, and an instrument type derived from it is
                    // added only when one can be determined.
                    Util.AddUrlParameter(ref url, ParameterName.ContractType, parameters.ContractType);
                    InstrumentTypes instrumentType = InstrumentTypes.NoTypes;
                    if (parameters.IsSymbolValid)
                    {
                        instrumentType = shell.Instruments.GetInstrumentTypes(parameters.ContractType, parameters.Symbol, onlyReturnPrimaryType: true);
                    }
                    else
                    {
                        instrumentType = shell.Instruments.GetInstrumentTypes(parameters.ContractType, null, onlyReturnPrimaryType: true);
                    }

                    if (instrumentType != InstrumentTypes.NoTypes)
                    {
                        Util.AddUrlParameter(ref url, ParameterName.InstrumentType, (int)instrumentType);
                    }
                }
            }

            return url;
        }

        private static string ParameterToString(ModuleParameters parameters, string name)
        {
            if (parameters == null)
            {
                return null;
            }

            // Starts as NoInstrument, so the instrument cases below use the raw fields whenever no
            // lookup runs or the lookup fails.
            InstrumentData instrument = InstrumentData.NoInstrument;
            // Only do the instrument lookup if we need it to construct the url.
            if (name == ParameterName.Symbol || name == ParameterName.Instrument || name == ParameterName.InstrumentType || name == ParameterName.ContractType || name == ParameterName.Uic || name == ParameterName.Isin)
            {
                instrument = GetInstrument(parameters, parameters.CompatibleInstrumentsFilter);
            }

            // Each case returns an empty string when its value is invalid, and the default returns
            // null for any name not covered. Callers depend on this difference: FormatTemplateUrl
            // logs only on null.
            switch (name)
            {
                case ParameterName.ClientID:
                case ParameterName.ClientId:
                    // The two client-id spellings map to the same property and give the same
                    // output. Account and AccountId are paired in the same way.
                    return parameters.IsClientIdValid ? parameters.ClientId.ToString(CultureInfo.InvariantCulture) : "";

                case ParameterName.Account:
                case ParameterName.AccountId:
                    return parameters.IsAccountValid ? parameters.Account : "";

                case ParameterName.AllocationKeyId:
                    return parameters.AreAllocationParametersValid ? parameters.AllocationParameters.AllocationKeyId.ToString(CultureInfo.InvariantCulture) : "";

                case ParameterName.PositionBuildUp:
                    return parameters.AreAllocationParametersValid ? parameters.AllocationParameters.PositionBuildUp.ToString(CultureInfo.InvariantCulture) : "";

                case ParameterName.Symbol:
                case ParameterName.Instrument:
                    // The resolved instrument's symbol takes precedence over the raw Symbol
                    // property.
                    return instrument.IsValid ? instrument.Symbol : (parameters.IsSymbolValid ? parameters.Symbol : "");

                case ParameterName.InstrumentType:
                    return instrument.IsValid ? instrument.Type.ToString() : (parameters.IsInstrumentTypeValid ? parameters.InstrumentType.ToString() : "");

                case ParameterName.ContractType:
                    return instrument.IsValid ? InstrumentData.GetContractType(instrument.Type) : (parameters.IsContractTypeValid ? parameters.ContractType : "");

                case ParameterName.Uic:
                    // UIC and ISIN have no raw fallback; without a resolved instrument they format
                    // as empty, even when Uic or Isin was parsed from a URL.
                    return instrument.IsValid ? instrument.Uic.ToString(CultureInfo.InvariantCulture) : "";

                case ParameterName.Isin:
                    return instrument.IsValid ? instrument.IsinCode : "";

                case ParameterName.Amount:
                    // Numeric values use the "G" format with the invariant culture, so 1234.5
                    // becomes "1234.5" whatever the user's locale, matching the invariant parsing
                    // in ParseParameter.
                    return parameters.IsAmountValid ? parameters.Amount.ToString("G", CultureInfo.InvariantCulture) : "";

                case ParameterName.Price:
                    return parameters.IsOrderPriceValid ? parameters.OrderPrice.ToString("G", CultureInfo.InvariantCulture) : "";

                case ParameterName.StopLimitPrice:
                    return parameters.IsStopLimitPriceValid ? parameters.StopLimitPrice.ToString("G", CultureInfo.InvariantCulture) : "";

                case ParameterName.StopLossTrailingStopPriceChangeThreshold:
                    return parameters.IsStopLossTrailingStopPriceChangeThresholdValid ? parameters.StopLossTrailingStopPriceChangeThreshold.ToString("G", CultureInfo.InvariantCulture) : "";

                case ParameterName.StopLossTrailingStopPriceDistance:
                    return parameters.IsStopLossTrailingStopPriceDistanceValid ? parameters.StopLossTrailingStopPriceDistance.ToString("G", CultureInfo.InvariantCulture) : "";

                case ParameterName.Cost:
                    return parameters.IsCostValid ? parameters.Cost.ToString("G", CultureInfo.InvariantCulture) : "";

                case ParameterName.BuySell:
                    return parameters.IsBuySellValid ? parameters.BuySell.ToString() : "";

                case ParameterName.OpenClose:
                    return parameters.IsOpenCloseValid ? parameters.OpenClose.ToString() : "";

                case ParameterName.OrderType:
                    return parameters.IsOrderTypeValid ? parameters.OrderType.ToString() : "";

                case ParameterName.OrderDuration:
                    return parameters.IsOrderDurationValid ? parameters.OrderDuration.ToString() : "";

                case ParameterName.OrderID:
                    return parameters.IsOrderIdValid ? parameters.OrderId.ToString(CultureInfo.InvariantCulture) : "";

                case ParameterName.PositionID:
                    return parameters.IsPositionIdValid ? parameters.PositionId.ToString(CultureInfo.InvariantCulture) : "";

                case ParameterName.NetPositionID:
                    return parameters.IsNetPositionIdValid ? parameters.NetPositionId : "";

                case ParameterName.OptionType:
                    // The contract fields read index 0, which ParseParameter keeps as the only
                    // entry through CheckResetContractParameters.
                    return parameters.IsPutCallTypeValid ? parameters.ContractParameters[0].PutCallType.ToString() : "";

                case ParameterName.Strike:
                    return parameters.IsStrikeValid ? parameters.ContractParameters[0].Strike.ToString("G", CultureInfo.InvariantCulture) : "";

                case ParameterName.LowerBarrier:
                    return parameters.IsLowerBarrierValid ? parameters.ContractParameters[0].LowerBarrier.ToString("G", CultureInfo.InvariantCulture) : "";

                case ParameterName.UpperBarrier:
                    return parameters.IsUpperBarrierValid ? parameters.ContractParameters[0].UpperBarrier.ToString("G", CultureInfo.InvariantCulture) : "";

                case ParameterName.ExpiryDate:
                    return parameters.IsExpiryDateValid ? parameters.ContractParameters[0].ExpiryDate.ToString(CultureInfo.InvariantCulture) : "";

                case ParameterName.ExpirationCut:
                    return parameters.IsExpirationCutValid ? parameters.ContractParameters[0].ExpirationCut.ToString() : "";

                case ParameterName.RecommendationID:
                    return parameters.IsTradeMakerIdValid? parameters.TradeMakerId.ToString(CultureInfo.InvariantCulture) : "";

                case ParameterName.ContractID:
                    return parameters.IsContractIdValid ? parameters.ContractParameters[0].ContractId.ToString(CultureInfo.InvariantCulture) : "";

                case ParameterName.ForexOptionStrategyType:
                    return parameters.IsForexOptionsStrategyTypeValid ? parameters.ContractParameters[0].StrategyType.ToString() : "";

                case ParameterName.ValueDate:
                    // Only the date part of the forward date is written, with the invariant "d"
                    // format in month/day/year order, which DateTime.Parse with the invariant
                    // culture reads back.
                    return parameters.IsValueDateValid ? parameters.ContractParameters[0].ForwardDate.Date.ToString("d", CultureInfo.InvariantCulture) : "";

                default:
                    // Names handled by no case, including every extended parameter name, return
                    // null.
                    return null;
            }
        }

        /// <summary>
        /// Parses the instrumentList from the dictionary and populates the parameters.
        /// </summary>
        /// <param name="urlParameters">All the parameters from the url query.</param>
        /// <param name="parameters">The parameters collection to which we add the specified parameters.</param>
        private static void ParseInstrumentList(Dictionary<string, string> urlParameters, ModuleParameters parameters)
        {
            // The three keys are looked up case-insensitively. A missing InstrumentList means
            // there is nothing to parse and no error.
            string instrumentList = urlParameters.ContainsKey("InstrumentList") ? urlParameters["InstrumentList"] : null;
            string instrumentDelimiter = urlParameters.ContainsKey("InstrumentDelimiter") ? urlParameters["InstrumentDelimiter"] : null;
            string instrumentTypeDelimiter = urlParameters.ContainsKey("InstrumentTypeDelimiter") ? urlParameters["InstrumentTypeDelimiter"] : null;

            if (instrumentList == null)
            {
                return;
            }
            // Both delimiters are needed, and they must differ, or every token would split on the
            // same text. Either failure throws ArgumentException, which PopulateFromUrlOrQuery
            // logs.
            if (instrumentDelimiter == null || instrumentTypeDelimiter == null)
            {
                throw new ArgumentException("Unable to parse instrument list, instumentDelimiter and/or instrumentTypeDelimiter are missing");
            }
            if (instrumentDelimiter == instrumentTypeDelimiter)
            {
                throw new ArgumentException(string.Format("Unable to parse instrument list, instrument delimiter \"{0}\" must be different to instrument type delimiter \"{1}\".", instrumentDelimiter, instrumentTypeDelimiter));
            }

            // Split the superstring into required token substrings (keeping in mind that symbols can contain '/')
            string[] tokenElements = instrumentList.Split(new[] { instrumentDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            // Example with delimiters ',' and ':': the list 21:1,ABC:SH yields the tokens 21:1 and
            // ABC:SH. Empty entries are dropped, so doubled delimiters are skipped, and parts
            // after the second one in a token are ignored.
            for (int tokenIndex = 0; tokenIndex < tokenElements.Length; tokenIndex++)
            {
                // Current token e.g. '579517\2048'
                string[] splitToken = tokenElements[tokenIndex].Split(new[] { instrumentTypeDelimiter }, StringSplitOptions.RemoveEmptyEntries);

                // The current token was not in the expected form symbol-instrumentType. The token was probably formatted incorrectly.
                if (splitToken.Length < 2)
                {
                    // A token such as ABC: loses its empty second part and so has fewer than two
                    // parts. That aborts the whole list, and instruments added from earlier tokens
                    // stay in the list.
                    throw new ArgumentException(string.Format(
                        "Unable to parse the token with index {0} inside the \"instrumentList\" parameter.\r\n" +
                        "Token has to consist of two parts separated by the \"{1}\" delimiter. The first part has to contain either a valid symbol name or a valid integer UIC code.\r\n" +
                        "The second part has to contain either a valid integer instrument type (Dalneza.Mits2.Communication.InstrumentTypes)\r\n" +
                        "or a valid contract type string ('VT', 'VO', 'SH', 'SF', etc.)\r\n" +
                        "Token: {2}\r\n" +
                        "The token found has less than two containing parts.", tokenIndex, instrumentTypeDelimiter, tokenElements[tokenIndex]));
                }

                int iUic;
                string symbolString = string.Empty;
                int iInstrumentType;
                string contractType = string.Empty;

                // A numeric first part is treated as a UIC and anything else as a symbol. When
                // TryParse fails, iUic is 0, which the lookup below relies on.
                if (!int.TryParse(splitToken[0], out iUic))
                {
                    // Try parse symbol instead of UIC otherwise leave the bad data to blow in our faces below.
                    symbolString = splitToken[0];
                }

                // A numeric second part is treated as an instrument type and anything else as a
                // contract type. When TryParse fails, iInstrumentType is 0.
                if (!int.TryParse(splitToken[1], out iInstrumentType))
                {
                    // Try parse contract type instead of instrument type.
                    contractType = splitToken[1];
                }

                // Begin Read instrument details from the server
                InstrumentData instrDataFromServer;
                // For 21:1 the UIC branch calls GetInstrument(21, type 1). For ABC:4 the
                // symbol-and-type branch runs. For ABC:SH both numbers are 0, so the
                // symbol-and-contract-type branch runs. A first part of 0 or a negative number
                // never reaches the UIC branch.
                if (iUic > 0)
                {
                    instrDataFromServer = ClientStation.Shell.Instruments.GetInstrument(iUic, (InstrumentTypes)iInstrumentType);
                }
                else if (iInstrumentType > 0)
                {
                    instrDataFromServer = ClientStation.Shell.Instruments.GetInstrument(symbolString, (InstrumentTypes)iInstrumentType);
                }
                else
                {
                    instrDataFromServer = ClientStation.Shell.Instruments.GetInstrument(symbolString, contractType);
                }

                // Each token must resolve to a valid instrument; the first one that does not
                // aborts the list with a detailed ArgumentException.
                if (instrDataFromServer.IsValid)
                {
                    parameters.Instruments.Add(instrDataFromServer);
                }
                else
                {
                    // Instrument type did not match instrument type or symbol\UIC did not match anything on the server.
                    throw new ArgumentException(string.Format(
                        "Unable to parse the token with index {0} inside the \"instrumentList\" parameter.\r\n" +
                        "Token has to consist of two parts separated by the \"{1}\" delimiter. The first part has to contain either a valid symbol name or a valid integer UIC code.\r\n" +
                        "The second part has to contain either a valid integer instrument type (Dalneza.Mits2.Communication.InstrumentTypes)\r\n" +
                        "or a valid contract type string ('VT', 'VO', 'SH', 'SF', etc.)\r\n" +
                        "The following notations are only supported: symbol-instrumentType, symbol-contractType, uic-instrumentType.\r\n" +
                        "Token: {2}\r\n" +
                        "\"symbol\\UIC\" part parsed: {3}\r\n" +
                        "\"instrumentType\\contractType\" part parsed: {4}\r\n"
                        , tokenIndex, instrumentTypeDelimiter, tokenElements[tokenIndex], splitToken[0], splitToken[1])
                        );
                }
            }
        }

        private static bool ParseParameter(string name, string value, ModuleParameters parameters)
        {
            // Returns true when the value was stored. It also returns true when an instrument type
            // parses but is not defined, in which case nothing is stored. Undefined values of the
            // other enums and unknown names return false. A FormatException becomes an
            // ArgumentException. Exceptions of other types, such as OverflowException from
            // int.Parse, pass through unchanged.
            bool valid = true;
            try
            {
                // Enum.Parse ignores case and accepts numbers, so a BuySell of "99" parses but is
                // not defined and returns false, while a name it does not know throws
                // ArgumentException straight to the caller.
                switch (name)
                {
                    case ParameterName.ClientID:
                    case ParameterName.ClientId:
                        // Numbers are parsed with the invariant culture, so a decimal comma such
                        // as 1,5 for Amount is not read as a decimal fraction, and an integer
                        // field with 1,5 throws.
                        parameters.ClientId = int.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case ParameterName.Account:
                    case ParameterName.AccountId:
                        parameters.Account = value;
                        break;

                    case ParameterName.AllocationKeyId:
                        parameters.AllocationParameters.AllocationKeyId = int.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case ParameterName.PositionBuildUp:
                        parameters.AllocationParameters.PositionBuildUp = bool.Parse(value);;
                        break;

                    case ParameterName.Symbol:
                    case ParameterName.Instrument:
                        parameters.Symbol = value;
                        break;

                    case ParameterName.InstrumentType:
                        // For InstrumentType, an undefined value breaks out with valid still true,
                        // so PopulateFromUrlOrQuery removes the key although InstrumentType stays
                        // unset. A combined flag value that is not itself a named member is
                        // treated as undefined in the same way.
                        InstrumentTypes it = (InstrumentTypes)Enum.Parse(typeof(InstrumentTypes), value, true);
                        if (!Enum.IsDefined(typeof(InstrumentTypes), it)) 
                        {
                            break;
                        }

                        parameters.InstrumentType = it;
                        break;

                    case ParameterName.ContractType:
                        parameters.ContractType = value;
                        break;

                    case ParameterName.Amount:
                        parameters.Amount = double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case ParameterName.Price:
                        parameters.OrderPrice = double.Parse(value, CultureInfo.InvariantCulture);
                        ;
                        break;

                    case ParameterName.BuySell:
                        BuySellType bs = (BuySellType)Enum.Parse(typeof(BuySellType), value, true);
                        if (!Enum.IsDefined(typeof(BuySellType), bs))
                        {
                            valid = false;
                            break;
                        }

                        parameters.BuySell = bs;
                        break;

                    case ParameterName.OpenClose:
                        OpenCloseType oc = (OpenCloseType)Enum.Parse(typeof(OpenCloseType), value, true);
                        if (!Enum.IsDefined(typeof(OpenCloseType), oc))
                        {
                            valid = false;
                            break;
                        }

                        parameters.OpenClose = oc;
                        break;

                    case ParameterName.OrderType:
                        OrderType ot = (OrderType)Enum.Parse(typeof(OrderType), value, true);
                        if (!Enum.IsDefined(typeof(OrderType), ot))
                        {
                            valid = false;
                            break;
                        }

                        parameters.OrderType = ot;
                        break;

                    case ParameterName.OrderDuration:
                        DurationType dt = (DurationType)Enum.Parse(typeof(DurationType), value, true);
                        if (!Enum.IsDefined(typeof(DurationType), dt))
                        {
                            valid = false;;
                            break;
                        }

                        parameters.OrderDuration = dt;
                        break;

                    case ParameterName.PositionID:
                        // Clear the position list and add a single position.
                        int id = int.Parse(value, CultureInfo.InvariantCulture);
                        // A single PositionID or OrderID replaces the whole list instead of
                        // appending to it, so the last value parsed wins.
                        parameters.PositionIds.Clear();
                        parameters.PositionIds.Add(id);
                        break;

                    case ParameterName.NetPositionID:
                        parameters.NetPositionId = value;
                        break;

                    case ParameterName.OrderID:
                        // Clear the order list and add a single order.
                        int orderId = int.Parse(value, CultureInfo.InvariantCulture);
                        parameters.OrderIds.Clear();
                        parameters.OrderIds.Add(orderId);
                        break;

                    case ParameterName.OptionType:
                        PutCallType pct = (PutCallType)Enum.Parse(typeof(PutCallType), value, true);
                        if (!Enum.IsDefined(typeof(PutCallType), pct))
                        {
                            valid = false;
                            break;
                        }
                        // Each contract field first makes sure exactly one contract entry exists,
                        // then writes into it. Several contract fields in one URL therefore
                        // accumulate in the same entry.
                        CheckResetContractParameters(parameters);
                        parameters.ContractParameters[0].PutCallType = pct;
                        break;

                    case ParameterName.Strike:
                        double strike = double.Parse(value, CultureInfo.InvariantCulture);
                        CheckResetContractParameters(parameters);
                        parameters.ContractParameters[0].Strike = strike;
                        break;

                    case ParameterName.LowerBarrier:
                        double lowerBarrier = double.Parse(value, CultureInfo.InvariantCulture);
                        CheckResetContractParameters(parameters);
                        parameters.ContractParameters[0].LowerBarrier = lowerBarrier;
                        break;

                    case ParameterName.UpperBarrier:
                        double upperBarrier = double.Parse(value, CultureInfo.InvariantCulture);
                        CheckResetContractParameters(parameters);
                        parameters.ContractParameters[0].UpperBarrier = upperBarrier;
                        break;

                    case ParameterName.ExpiryDate:
                        // Specify as UTC value for correct expanding in CultureInfo.InvariantCulture, we must match the specific format as external programs might send us in another format.
                        DateTime expiryDate = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
                        // The parsed time is marked as UTC without conversion, so the clock value
                        // read from the text is kept unchanged.
                        expiryDate = DateTime.SpecifyKind(expiryDate, DateTimeKind.Utc);
                        CheckResetContractParameters(parameters);
                        parameters.ContractParameters[0].ExpiryDate = expiryDate;
                        break;

                    case ParameterName.ExpirationCut:
                        ExpirationCut expCut = (ExpirationCut)Enum.Parse(typeof(ExpirationCut), value, true);
                        if (!Enum.IsDefined(typeof(ExpirationCut), expCut))
                        {
                            valid = false;
                            break;
                        }
                        CheckResetContractParameters(parameters);
                        parameters.ContractParameters[0].ExpirationCut = expCut;
                        break;

                    case ParameterName.ValueDate:
                        // Specify as UTC value for correct expanding in CultureInfo.InvariantCulture, we must match the specific format as external programs might send us in another format.
                        DateTime valueDateTime = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
                        valueDateTime = DateTime.SpecifyKind(valueDateTime, DateTimeKind.Utc);
                        CheckResetContractParameters(parameters);
                        parameters.ContractParameters[0].ForwardDate = new ForwardDate(valueDateTime);
                        break;

                    case ParameterName.RecommendationID:
                        parameters.TradeMakerId = int.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case ParameterName.ContractID:
                        int cId = int.Parse(value, CultureInfo.InvariantCulture);
                        CheckResetContractParameters(parameters);
                        parameters.ContractParameters[0].ContractId = cId;
                        break;

                    case ParameterName.ForexOptionStrategyType:
                        ForexOptionStrategyTypes fxTypes = (ForexOptionStrategyTypes)Enum.Parse(typeof(ForexOptionStrategyTypes), value, true);
                        if (!Enum.IsDefined(typeof(ForexOptionStrategyTypes), fxTypes))
                        {
                            valid = false;
                            break;
                        }
                        CheckResetContractParameters(parameters);
                        parameters.ContractParameters[0].StrategyType = fxTypes;
                        break;

                    case ParameterName.Cost:
                        parameters.Cost = double.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case ParameterName.Uic:
                        parameters.Uic = int.Parse(value, CultureInfo.InvariantCulture);
                        break;

                    case ParameterName.Isin:
                        parameters.Isin = value;
                        break;

                    default:
                        // Unknown names are reported as not valid and stored nowhere, which leaves
                        // them among the extended parameters in PopulateFromUrlOrQuery.
                        valid = false;
                        break;
                }
            }
            catch (FormatException ex)
            {
                // The warning logs the name and raw value before the exception is rewrapped as
                // ArgumentException with the original FormatException as its inner exception.
                ClientStation.Log.Warn("ModuleParameterHelper.ParseProperty() - failed to parse module parameter: '" + name + "', value: '" + value + "'", ex);
                throw new ArgumentException("Could not parse parameter.", "value", ex);
            }

            return valid;
        }

        private static void WriteInstrumentPersistData(XmlWriter writer, IInstrumentPersistDataAccess snooper)
        {
            // Writes one Parameter element, marked by its Name attribute, containing PersistId,
            // ContinuousUic and OptionRootId children in the order ReadInstrumentPersistData
            // expects. All three are always written, using each value's default ToString.
            writer.WriteStartElement(XmlElementParameter);
            writer.WriteAttributeString(XmlAttrName, XmlValueInstrumentPersistData);

            writer.WriteStartElement(XmlElementPersistId);
            writer.WriteString(snooper.PersistId.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement(XmlElementContinuousUic);
            writer.WriteString(snooper.ContinuousUic.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement(XmlElementOptionRootId);
            writer.WriteString(snooper.OptionRootId.ToString());
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        private static InstrumentPersistData ReadInstrumentPersistData(XmlReader reader)
        {
            // Reading of the persistID
            reader.ReadStartElement(XmlElementPersistId);
            // PersistId and ContinuousUic are required, in this order; ReadStartElement throws
            // XmlException when either is missing or out of order.
            string strPersistId = reader.ReadContentAsString();
            reader.ReadEndElement();

            // Reading of the continuousUic
            reader.ReadStartElement(XmlElementContinuousUic);
            string svalue = reader.ReadContentAsString();
            reader.ReadEndElement();

            // Reading of the option root id
            int optionRootId = -1;
            // OptionRootId is optional, and -1 is passed when it is absent. It is parsed with
            // int.Parse, which uses the current culture.
            if (reader.IsStartElement(XmlElementOptionRootId))
            {
                reader.ReadStartElement(XmlElementOptionRootId);
                optionRootId = int.Parse(reader.ReadContentAsString());
                reader.ReadEndElement();
            }

            // The ids are parsed from text as long, int and int; non-numeric text throws
            // FormatException, which ReadFromXml does not catch. The reader is left on the closing
            // Parameter tag for ReadFromXml to consume.
            return InstrumentPersistData.CreateFromPersistIds(long.Parse(strPersistId), int.Parse(svalue), optionRootId);
        }
        #endregion
    }
}
