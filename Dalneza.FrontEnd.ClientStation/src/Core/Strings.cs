/*
 * Exposes named display strings as static read-only properties, each fetching its text by a fixed
 * resource key. Every property goes through GetStringInternal, which uses one lazily created
 * Strings instance shared by all callers, so lookups need no setup call first.
 */
using System;
using System.Resources;

namespace Dalneza.FrontEnd.ClientStation.Core
{
    public sealed class Strings : ResourceStrings
    {
        /// <summary>
        /// Stays null until the first property read, then holds the single instance for the rest of
        /// the process.
        /// </summary>
        private static Strings s_instance;
        private static readonly Object s_syncObject = new Object();

        public static String Today
        {
            get { return GetStringInternal("Today"); }
        }

        public static String Day
        {
            get { return GetStringInternal("Day"); }
        }

        public static String Days
        {
            get { return GetStringInternal("Days"); }
        }

        public static String Yesterday
        {
            get { return GetStringInternal("Yesterday"); }
        }

        public static String NoTradableOptions
        {
            get { return GetStringInternal("NoTradableOptions"); }
        }

        public static String RootExpansionFailure
        {
            get { return GetStringInternal("RootExpansionFailure"); }
        }

        public static String OrdersWereChanged
        {
            get { return GetStringInternal("OrdersWereChanged"); }
        }

        public static string OrderWasChanged
        {
            get { return GetStringInternal("OrderWasChanged"); }
        }

        public static string OrderWasPlaced
        {
            get { return GetStringInternal("OrderWasPlaced"); }
        }

        public static string OrderWasClosed
        {
            get { return GetStringInternal("OrderWasClosed"); }
        }

        public static string OrderWasClosed1
        {
            get { return GetStringInternal("OrderWasClosed1"); }
        }

        /// <summary>
        /// Private so that only Instance can create an object; passes its own type to the base
        /// class.
        /// </summary>
        private Strings()
            : base(typeof(Strings))
        { }

        private static Strings Instance
        {
            get
            {
                // The check and the creation both sit inside the lock, so concurrent first reads
                // still create only one instance. The lock is taken on every read, not just the
                // first.
                lock (s_syncObject)
                {
                    if (s_instance == null)
                    {
                        s_instance = new Strings();
                    }
                    return s_instance;
                }
            }
        }

        /// <summary>
        /// Passes null as the first argument and the resource key as the second.
        /// </summary>
        private static string GetStringInternal(string name)    
        {
            return Instance.GetStringBase(null, name);
        }
    }
}
