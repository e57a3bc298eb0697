// Stand-in for the AcquireMedia NewsEdge API, written from the news library's (News) calls: wires and headlines.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AcquireMedia.NewsEdge.API.News
{
    public interface IWireInfo
    {
        string Code { get; }
        string DisplayCode { get; }
        string ExtDisplayCode { get; }
        string Description { get; }
        string ServiceName { get; }
        string ProviderName { get; }
        string ProviderSvc { get; }
        bool IsSubWire { get; }
        bool Entitled { get; }
        IList<IWireInfo> Children { get; }
    }

    internal class WireInfo : IWireInfo
    {
        public WireInfo(XElement wire)
        {
            Code = (string)wire.Attribute("code");
            DisplayCode = (string)wire.Attribute("display");
            ExtDisplayCode = (string)wire.Attribute("ext");
            Description = (string)wire.Attribute("name");
            ServiceName = (string)wire.Attribute("service");
            ProviderName = (string)wire.Attribute("provider");
            ProviderSvc = (string)wire.Attribute("providerSvc");
            Children = new List<IWireInfo>();
        }

        public string Code { get; private set; }
        public string DisplayCode { get; private set; }
        public string ExtDisplayCode { get; private set; }
        public string Description { get; private set; }
        public string ServiceName { get; private set; }
        public string ProviderName { get; private set; }
        public string ProviderSvc { get; private set; }
        /// <summary>The store's wires are all top-level wires without sub-wires.</summary>
        public bool IsSubWire { get { return false; } }
        public bool Entitled { get; private set; }
        public IList<IWireInfo> Children { get; private set; }

        /// <summary>A copy of this wire that says whether the account may read it.</summary>
        public WireInfo ForAccount(Account account)
        {
            var copy = (WireInfo)MemberwiseClone();
            copy.Entitled = account.Wires.Contains(Code);
            return copy;
        }
    }

    public interface IHeadline
    {
        string HeadlineText { get; }
        string ResourceID { get; }
        string DisplayWireID { get; }
        /// <summary>In the server's time zone.</summary>
        DateTime DisplayDateTime { get; }
        List<string> StoryCodeList { get; }
        List<string> ExchangeTickerSymbolList { get; }
    }

    internal class Headline : IHeadline
    {
        /// <summary>With MetaDataType.None the code and ticker lists stay empty.</summary>
        public Headline(StoredStory story, MetaDataType metaData)
        {
            HeadlineText = story.Headline;
            ResourceID = story.ResourceId;
            DisplayWireID = story.Wire.DisplayCode;
            DisplayDateTime = NewsStore.ToServerTime(story.Utc);
            StoryCodeList = metaData == MetaDataType.None ? new List<string>() : story.Codes;
            ExchangeTickerSymbolList = metaData == MetaDataType.None ? new List<string>() : new List<string>(story.Tickers);
        }

        public string HeadlineText { get; private set; }
        public string ResourceID { get; private set; }
        public string DisplayWireID { get; private set; }
        public DateTime DisplayDateTime { get; private set; }
        public List<string> StoryCodeList { get; private set; }
        public List<string> ExchangeTickerSymbolList { get; private set; }
    }
}
