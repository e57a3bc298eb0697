/*
 * Lists ten resource kinds, numbered upward from Geography at zero to ForexMap at nine.
 */
namespace News.Feed.AcquireMedia
{
    public enum AcquireMediaResourceType
    {
        Geography = 0,
        Subjects,
        Sectors,
        Sources,
        ExchangesReverse,
        Exchanges,
        Futures,
        InstrumentOverride,
        NewsStoryXSLT,
        ForexMap
    }
}
