/*
 * Lists the kinds of news error passed to error callbacks such as NewsErrorOccurred.
 */
namespace News.Common
{
    public enum NewsErrorType
    {
        None, SystemError, NoResultError, QueryError, RefineQueryError,
        RecoverableFeedDisconnectError
    }
}
