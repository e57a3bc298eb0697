/*
 * Models one chat line, built from a trade idea, from raw client or server text, or from a stored
 * XML element. Server text whose first word parses as a time stamp such as "14:05" or "14:05:30"
 * counts as a broadcast. Its flags then come from case-insensitive phrase searches, and its
 * instrument tag is the first recognised #word. Message and Sender split the stored text around
 * the first ": ", and InstrumentIcon turns the tag into an icon through UIHelper. Serialize and
 * Deserialize round-trip the text, time, origin and trade idea fields, and Deserialize drops
 * entries older than the chat log period.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class ChatMessage
    {
        /// <summary>
        /// Phrases searched case-insensitively anywhere in a broadcast's text to set
        /// IsRecommendation, IsProductInfo and IsEquityInfo.
        /// </summary>
        private const string RecommendationText = "Trade Idea";

        private const string ProductInfoText = "Product Info";
        private const string EquityInfoText1 = "Equity Information";
        private const string EquityInfoText2 = "Equity Info";
        private const string EquityInfoText3 = "Equity";
        private const string EquityInfoText4 = "Equities";

        /// <summary>
        /// Hashtag words that CheckTag recognises. Synonym pairs such as forex and fx collapse to
        /// one tag, and the remaining tags are kept as written.
        /// </summary>
        private const string TagFx = "fx";
        private const string TagForex = "forex";
        private const string TagFxMetals = "fxmetals";
        private const string TagFxOptions = "fxoptions";
        private const string TagFxMetalOptions = "fxmetaloptions";
        private const string TagCfds = "cfds";
        private const string TagStockCfds = "stockcfds";
        private const string TagFutureCfds = "futurecfds";
        private const string TagCommodityCfds = "commoditycfds";
        private const string TagIndexCfds = "indexcfds";
        private const string TagForexCfds = "forexcfds";
        private const string TagRateCfds = "ratecfds";
        private const string TagBondCfds = "bondcfds";
        private const string TagEtfCfds = "etfcfds";
        private const string TagStocks = "stocks";
        private const string TagFutures = "futures";
        private const string TagBonds = "bonds";
        private const string TagStockOptions = "stockoptions";
        private const string TagMf = "mf";
        private const string TagCo = "co";
        private const string TagContractOptions = "contractoptions";
        private const string TagCommodities = "commodities";
        private const string TagEquities = "equities";
        private const string TagMacro = "macro";
        private const string TagMargin = "margin";
        private const string TagSystem = "system";

        /// <summary>
        /// The full raw text, including any time stamp and sender prefix; Message and Sender derive
        /// their values from it on each read.
        /// </summary>
        private readonly string _string;
        private readonly bool _isFromServer;
        private readonly int _recommendationId;
        private readonly InstrumentTypes _instrumentType;
        private readonly InstrumentSubTypes _instrumentSubType;
        
        /// <summary>
        /// Deserialize rejects stored messages whose date lies more than this far before the
        /// current UTC time.
        /// </summary>
        private static readonly TimeSpan s_chatLogPeriod = TimeSpan.FromDays(7);

        public ChatMessage(TradeIdea recommendation)
        {
            // Only ideas in the Active state are turned into text; for any other state the message
            // stays with null text and default fields.
            if (recommendation.State == TradeIdeaState.Active)
            {
                // Resolves the idea's instrument so its type and subtype are stored with the
                // message and its prices are formatted for it.
                var instrument = ClientStation.Shell.Instruments.GetInstrument(recommendation.Instrument);
                _instrumentType = ((Instrument)instrument).Type;
                _instrumentSubType = instrument.SubType;

                string entryPrice;
                // For market orders the entry shows the market order type label in place of a
                // price.
                if (TradeHelper.IsMarketOrder(recommendation.EntryOrderType))
                {
                    entryPrice = ClientStation.Strings.OrderTypeMarket;
                }
                else
                {
                    entryPrice = Formatting.FormatOrderPrice(recommendation.EntryPrice, instrument);
                }

                string verb = recommendation.BuySell == BuySellType.Buy ? Strings.StrategySummaryBuy4 : Strings.StrategySummarySell4;
                // The verb format string receives the idea's type name, symbol, entry, limit and
                // stop, in that order.
                string tradeIdea = string.Format(verb,
                    recommendation.TypeName,
                    recommendation.Instrument.Symbol,
                    entryPrice,
                    Formatting.FormatOrderPrice(recommendation.LimitPrice, instrument),
                    Formatting.FormatOrderPrice(recommendation.StopPrice, instrument));

                // The trade idea label and ": " prefix lets Message strip back to the idea text
                // alone.
                _string = string.Format("{0}: {1}", Strings.TradeMakerIdea, tradeIdea);
                
                Time = DateTime.UtcNow;
                _isFromServer = true;
                _recommendationId = recommendation.Id;
                IsTradeMakerIdea = true;                
            }
        }

        public static ChatMessage FromClient(string content)
        {            
            return new ChatMessage(content, DateTime.UtcNow, false);
        }

        public static ChatMessage FromServer(string content)
        {
            var chatMessage = new ChatMessage(content, DateTime.UtcNow, true);
            // Passing the current UTC time means a stamp like "09:15" sets Time to today at 09:15,
            // replacing the creation time.
            chatMessage.Initialize(DateTime.UtcNow);
            return chatMessage;
        }

        private ChatMessage(string content, DateTime time, bool isFromServer)
        {
            // Null and empty content become an empty string so later IndexOf calls never receive
            // null; any other content is trimmed.
            if (string.IsNullOrEmpty(content))
            {
                _string = string.Empty;
            }
            else
            {
                _string = content.Trim();
            }
            Time = time;

            _isFromServer = isFromServer;
        }

        /// <summary>
        /// Used only for stored trade idea messages; it keeps the text untrimmed and restores the
        /// saved instrument type and subtype.
        /// </summary>
        private ChatMessage(string content, DateTime time, int recommendationId, InstrumentTypes instrumentType, InstrumentSubTypes instrumentSubType)
        {
            _string = content;
            Time = time;

            _isFromServer = true;
            _recommendationId = recommendationId;
            IsTradeMakerIdea = true;
            _instrumentType = instrumentType;
            _instrumentSubType = instrumentSubType;
        }

        /// <summary>
        /// Only server text whose first word parses as a time is treated as a broadcast. Example:
        /// "14:05:30 Desk: hi" with currentDate set to today gives Time today at 14:05:30.
        /// </summary>
        private void Initialize(DateTime currentDate)
        {
            TimeSpan messageTime;
            if (_isFromServer && TryRetreiveTime(_string, out messageTime))
            {
                Time = currentDate.Date.Add(messageTime);
                InitializeServerMessageProperties();
            }
        }

        /// <summary>
        /// Used after deserialization: the stored Time is kept and only the broadcast flags and tag
        /// are recomputed from the text.
        /// </summary>
        private void Initialize()
        {
            TimeSpan messageTime;
            if (_isFromServer && TryRetreiveTime(_string, out messageTime))
            {
                InitializeServerMessageProperties();
            }
        }

        private void InitializeServerMessageProperties()
        {
            // Every message that reaches here is a broadcast; IsTradeMakerIdea is recomputed from
            // the text, overwriting any earlier value.
            IsBroadcast = true;
            IsRecommendation = Contains(_string, RecommendationText);
            IsTradeMakerIdea = Contains(_string, Strings.TradeMakerIdea);
            IsProductInfo = Contains(_string, ProductInfoText);
            IsEquityInfo = Contains(_string, EquityInfoText1) || Contains(_string, EquityInfoText2) || Contains(_string, EquityInfoText3)
                || Contains(_string, EquityInfoText4);
            InstrumentTag = FindFirstTag(_string);
        }

        private static bool CheckTag(string tagWord, out string result)
        {
            // Lowercasing lets "#Forex" and "#FOREX" match the same case as "#forex".
            tagWord = tagWord.ToLower();

            // a bit convoluted but allows to map instrument tags, which could reference the same instrument type with
            // different sub type (fx/cfds for example) and also still allows to map user tags for different instruments to
            // one common tag (fx/forex)
            switch (tagWord)
            {
                case TagFx:
                case TagForex:
                    result = TagFx;
                    return true;
                case TagCo:
                case TagContractOptions:
                    result = TagCo;
                    return true;
                case TagCfds:
                case TagStockCfds:
                    result = TagCfds;
                    return true;
                case TagRateCfds:
                case TagBondCfds:
                    result = TagRateCfds;
                    return true;
                case TagFutureCfds:
                case TagCommodityCfds:
                    result = TagFutureCfds;
                    return true;
                case TagFxMetals:
                case TagFxOptions:
                case TagFxMetalOptions:
                case TagIndexCfds:
                case TagForexCfds:
                case TagEtfCfds:
                case TagStockOptions:
                case TagFutures:
                case TagStocks:
                case TagMf:
                case TagBonds:
                case TagCommodities:
                case TagEquities:
                case TagMacro:
                case TagMargin:
                case TagSystem:
                    result = tagWord;
                    return true;
                default:
                    result = string.Empty;
                    return false;
            }
        }

        private static string FindFirstTag(string input)
	    {
	        if (string.IsNullOrEmpty(input))
	        {
	            return string.Empty;
	        }
            // The lookbehind captures the word characters after each '#' without the '#'. Example:
            // "14:00 Desk: #News #Forex" yields News, which CheckTag rejects, then Forex, which
            // maps to fx and is returned.
            Regex regex = new Regex(@"(?<=\#)\w+", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
		    var matches = regex.Matches(input);
		    foreach (Match match in matches)
		    {
		        string tag;
		        if (match.Success && CheckTag(match.Value, out tag))
		        {
		            return tag;
		        }
		    }
	        return string.Empty;
	    }

        private static bool TryRetreiveTime(string input, out TimeSpan result)
        {
            // The time stamp must be the text before the first space. Text with no space, or whose
            // first word fits neither format, is not a broadcast.
            int index = input.IndexOf(" ", StringComparison.Ordinal);
            if (index != -1)
            {
                string timeString = input.Substring(0, index);
                // The longer format is tried first; "14:05" fails it and is then parsed as 14
                // hours 5 minutes.
                return TimeSpan.TryParseExact(timeString, @"hh\:mm\:ss", CultureInfo.InvariantCulture, out result) ||
                       TimeSpan.TryParseExact(timeString, @"hh\:mm", CultureInfo.InvariantCulture, out result);
            }
            result = TimeSpan.Zero;
            return false;
        }

        private static bool Contains(string input, string search)
        {
            // The comparison uses invariant culture and ignores case, so "TRADE IDEA" also sets
            // IsRecommendation.
            return input.IndexOf(search, StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        private static string GetInstrumentIcon(string instrumentTag)
        {
            if (string.IsNullOrEmpty(instrumentTag))
            {
                return string.Empty;
            }
            InstrumentTypes instrumentType;
            // Subtype and contract icon type keep their defaults unless a branch sets them.
            InstrumentSubTypes instrumentSubType = default(InstrumentSubTypes);
            ContractIconType contractIconType = default(ContractIconType);
            // Accepts both the collapsed tags and their synonyms; tags not listed here, such as
            // macro or system, get an empty string and no icon.
            if (instrumentTag == TagFx || instrumentTag == TagForex)
            {
                instrumentType = InstrumentTypes.Fx;
            }
            else if (instrumentTag == TagFxMetals)
            {
                instrumentType = InstrumentTypes.Fx;
                instrumentSubType = InstrumentSubTypes.Metal;
            }
            else if (instrumentTag == TagFxOptions)
            {
                instrumentType = InstrumentTypes.FxOption;
            }
            else if (instrumentTag == TagFxMetalOptions)
            {
                instrumentType = InstrumentTypes.FxOption;
                instrumentSubType = InstrumentSubTypes.Metal;
            }
            else if (instrumentTag == TagFutures)
            {
                instrumentType = InstrumentTypes.Future;
            }
            else if (instrumentTag == TagStocks)
            {
                instrumentType = InstrumentTypes.Stock;
            }
            else if (instrumentTag == TagBonds)
            {
                instrumentType = InstrumentTypes.Bill;
                contractIconType = ContractIconType.Bond;
            }
            else if (instrumentTag == TagStockOptions)
            {
                instrumentType = InstrumentTypes.StockOption;
            }
            else if (instrumentTag == TagCo || instrumentTag == TagContractOptions)
            {
                instrumentType = InstrumentTypes.Co;
            }
            else if (instrumentTag == TagCfds || instrumentTag == TagStockCfds)
            {
                instrumentType = InstrumentTypes.Cfd;
            }
            else if (instrumentTag == TagFutureCfds || instrumentTag == TagCommodityCfds)
            {
                instrumentType = InstrumentTypes.Synthetic;
            }
            else if (instrumentTag == TagIndexCfds)
            {
                // Index CFDs combine two InstrumentTypes values into one.
                instrumentType = InstrumentTypes.Cfd | InstrumentTypes.Index;
            }
            else if (instrumentTag == TagForexCfds)
            {
                instrumentType = InstrumentTypes.Synthetic;
                instrumentSubType = InstrumentSubTypes.Currency;
            }
            else if (instrumentTag == TagEtfCfds)
            {
                instrumentType = InstrumentTypes.Cfd;
                instrumentSubType = InstrumentSubTypes.Etf;
            }
            else if(instrumentTag == TagRateCfds || instrumentTag == TagBondCfds)
            {
                instrumentType = InstrumentTypes.Synthetic;
                instrumentSubType = InstrumentSubTypes.Rate;
            }
            else if (instrumentTag == TagMf)
            {
                instrumentType = InstrumentTypes.MutualFund;
            }
            else
            {
                return string.Empty;
            }
            return UIHelper.WriteResourceIconToFile(UIHelper.GetInstrumentIconId(instrumentType, instrumentSubType, contractIconType));
        }

        public string InstrumentIcon
        {
            get
            {
                return GetInstrumentIcon(InstrumentTag);
            }
        }

        public string Message
        {
            get
            {
                if (IsFromClient)
                {
                    return _string;
                }
                // Server text is cut after the first ": ". Example: in "14:05:30 Desk: hello" the
                // ": " sits at index 13, so Message is "hello". Text without ": " is returned
                // whole.
                int index = _string.IndexOf(": ");
                
                if (-1 == index || _string.Length < index + 2)
                {
                    return _string;
                }

                return _string.Substring(index + 2, _string.Length - index - 2).Trim();
            }
        }

        public string Sender
        {
            get
            {
                if (IsFromClient)
                {
                    return ClientName;
                }
                if (IsTradeMakerIdea)
                {
                    return Strings.TradeMakerIdea;
                }
                int index = 0;
                // For broadcasts the time stamp before the first space is skipped. In "14:05:30
                // Desk: hello" index becomes 9 and endIndex 13, so Sender is "Desk". Other server
                // text starts at 0, and text without ": " gives an empty sender.
                if (IsBroadcast)
                {
                    index = _string.IndexOf(" ") + 1;
                }
                int endIndex = _string.IndexOf(": ", index);
                if (-1 != index && endIndex >= index)
                {
                    return _string.Substring(index, endIndex - index).Trim();
                }
                return string.Empty;
            }
        }

        public DateTime Time { get; private set; }

        public bool IsRecommendation { get; private set; }
        
        public bool IsTradeMakerIdea { get; private set; }

        public int RecommendationId { get { return _recommendationId; } }

        public bool IsProductInfo { get; private set; }

        public bool IsEquityInfo { get; private set; }

        public bool IsBroadcast { get; private set; }

        public string InstrumentTag { get; private set; }

        public bool IsFromClient { get { return !_isFromServer; } }

        /// <summary>
        /// Static, so one name is shared by every client message in the process.
        /// </summary>
        public static string ClientName { get; set; }

        public InstrumentTypes InstrumentType { get { return _instrumentType; } }

        public InstrumentSubTypes InstrumentSubType { get { return _instrumentSubType; } }
        /// <summary>
        /// Saves object to xml element
        /// </summary>
        public void Serialize(XmlElement element)
        {
            // These attribute names must match those read in Deserialize.
            const string timeAttribute = "time";
            const string serverAttribute = "server";
            const string recommendationIdAttribute = "recommendationid";
            const string instrumentTypeAttribute = "instrumenttype";
            const string instrumentSubTypeAttribute = "instrumentsubtype";
            // Time is stored as ticks, and Deserialize reads them back as UTC.
            element.SetAttribute(timeAttribute, Time.Ticks.ToString(CultureInfo.InvariantCulture));
            // Written as "True" or "False", which Boolean.TryParse reads back.
            element.SetAttribute(serverAttribute, _isFromServer.ToString());
            // Instrument fields are written only with a positive recommendation id, the same
            // condition Deserialize needs to restore them.
            if (RecommendationId > 0)
            {
                element.SetAttribute(recommendationIdAttribute, RecommendationId.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute(instrumentTypeAttribute, InstrumentType.ToString());
                element.SetAttribute(instrumentSubTypeAttribute, InstrumentSubType.ToString());
            }
            element.InnerText = _string;
        }
        /// <summary>
        /// Produces new object from xml data. You can reject data based on logic 
        /// </summary>
        /// <param name="elem">xml element</param>
        /// <param name="result">returned message or null</param>
        /// <returns>true if you want to use returned object, false if not</returns>
        public static bool Deserialize(XmlElement elem, out ChatMessage result)
        {
            const string timeAttribute = "time";
            const string serverAttribute = "server";
            const string recommendationIdAttribute = "recommendationid";
            const string instrumentTypeAttribute = "instrumenttype";
            const string instrumentSubTypeAttribute = "instrumentsubtype";
            // GetAttribute gives an empty string when the time attribute is missing, and
            // Convert.ToInt64 then throws, as it does for non-numeric text; the ticks are taken as
            // UTC to match Serialize.
            var time = DateTime.SpecifyKind(new DateTime(Convert.ToInt64(elem.GetAttribute(timeAttribute))), DateTimeKind.Utc);            
            bool isServer;
            // A missing or unreadable server attribute leaves isServer false, so the message is
            // restored as a client message.
            TryReadAttribute(elem, serverAttribute, out isServer);
            // Compares against midnight of the message's date. Example: with a seven-day period, a
            // message dated seven days before today is dropped once any part of today has passed,
            // while one from six days before is kept.
            if (DateTime.UtcNow - time.Date > s_chatLogPeriod)
            {
                result = null;
                return false;
            }
            int recommendationId;
            InstrumentTypes instrumentType;
            InstrumentSubTypes instrumentSubType;
            // All three attributes must parse and the id must be positive. Otherwise the element
            // is restored as a plain message and any partial trade idea data is dropped.
            if (TryReadAttribute(elem, recommendationIdAttribute, out recommendationId) &&
                recommendationId > 0 &&
                TryReadAttribute(elem, instrumentTypeAttribute, out instrumentType) &&
                TryReadAttribute(elem, instrumentSubTypeAttribute, out instrumentSubType))
            {
                result = new ChatMessage(elem.InnerText, time, recommendationId, instrumentType, instrumentSubType);
            }
            else
            {
                result = new ChatMessage(elem.InnerText, time, isServer);
            }
            // Recomputes the broadcast flags and the tag from the stored text while keeping the
            // stored time.
            result.Initialize();
            return true;
        }

        private static bool TryReadAttribute(XmlElement element, string attributeName, out int value)
        {
            string recommendationIdString = element.GetAttribute(attributeName);
            return Int32.TryParse(recommendationIdString, out value);
        }

        private static bool TryReadAttribute(XmlElement element, string attributeName, out bool value)
        {
            string isServerString = element.GetAttribute(attributeName);
            return Boolean.TryParse(isServerString, out value);
        }

        private static bool TryReadAttribute<TEnum>(XmlElement element, string attributeName, out TEnum value) where TEnum : struct
        {
            string recommendationIdString = element.GetAttribute(attributeName);
            // Enum.TryParse reads back the values written by ToString in Serialize; an empty or
            // unknown value returns false.
            return Enum.TryParse(recommendationIdString, out value);
        }
    }
}
