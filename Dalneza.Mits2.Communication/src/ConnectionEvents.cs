/*
 * Declares the Send-or-Post choice for delivering client events and a parameterless delegate type
 * that returns a Uri.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    internal delegate Uri CreateUrlCallback();

    /// <summary>
    /// Specifies how to synchronize the reception of events.
    /// </summary>
    public enum EventSynchronization
    {
        /// <summary>
        /// Events should be sent to the client synchronously.
        /// </summary>
        Send, 
        /// <summary>
        /// Events should be posted to client asynchronously.
        /// </summary>
        Post,
        Synchronous = Send,
        Normal = Send,
        /// <summary>
        /// Empty shares value 0 with Send, so default(EventSynchronization) means Send.
        /// </summary>
        Empty = Send,
        Asynchronous = Post,
    }
}
