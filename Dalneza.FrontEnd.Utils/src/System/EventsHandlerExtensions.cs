/*
 * Raise an event only when a handler is attached, so a null delegate is a no-op.
 */
using System.Diagnostics;

namespace System
{
    [DebuggerStepThrough]
    public static class EventsHandlerExtensions
    {
        public static void SafeInvoke<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs args) where TEventArgs : EventArgs
        {
            handler?.Invoke(sender, args);
        }

        public static void SafeInvoke(this EventHandler handler, object sender, EventArgs args)
        {
            handler?.Invoke(sender, args);
        }

        /// <summary>
        /// The factory runs only when a handler is attached, so no arguments are built otherwise.
        /// </summary>
        public static void SafeInvoke<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, Func<TEventArgs> argsFactory) where TEventArgs : EventArgs
        {
            handler?.Invoke(sender, argsFactory());
        }
    }
}
