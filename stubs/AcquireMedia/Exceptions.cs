// Stand-in for the AcquireMedia NewsEdge API, written from the news library's (News) calls: the errors it reports.
using System;

namespace AcquireMedia.NewsEdge.API.News
{
    /// <summary>The session has stopped for good (failed login, no server).</summary>
    public class StoppedException : Exception
    {
        public StoppedException(string message) : base(message) { }
    }

    /// <summary>Another call on the same object has not completed yet.</summary>
    public class BusyException : Exception
    {
        public BusyException(string message) : base(message) { }
    }

    public class NotLoggedInException : Exception
    {
        public NotLoggedInException(string message) : base(message) { }
    }

    /// <summary>The news server cannot be reached, or the connection went away.</summary>
    public class ConnectionFailureException : Exception
    {
        public ConnectionFailureException(string message) : base(message) { }
    }

    /// <summary>A search or story read found nothing.</summary>
    public class NoResultException : Exception
    {
        public NoResultException(string message) : base(message) { }
    }

    /// <summary>The filter string or request cannot be understood.</summary>
    public class QueryErrorException : Exception
    {
        public QueryErrorException(string message) : base(message) { }
    }

    /// <summary>The request asks for more than the server holds and must be narrowed.</summary>
    public class RefineQueryErrorException : Exception
    {
        public RefineQueryErrorException(string message) : base(message) { }
    }
}
