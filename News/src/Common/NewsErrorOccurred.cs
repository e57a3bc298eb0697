/*
 * Declares the error callback: an error type, a message and an errorStopsSubscription flag.
 */
using System;

namespace News.Common
{
    public delegate void NewsErrorOccurred(NewsErrorType errorType, String message, bool errorStopsSubscription);
}
