/*
 * Provides one lazily created instance of a ResourceStrings subclass and a private lookup that
 * returns a named string through that instance.
 */
using System;
using System.Resources;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Strongly typed string class.
    /// </summary>
    internal sealed class Strings : ResourceStrings
    {
        private static readonly object s_syncObject = new object();
        private static Strings s_instance = null;

        private Strings() : base(typeof(Strings))
        {
        }

        private static Strings Instance
        {
            get
            {
                // The lock ensures the instance is created at most once even when several threads
                // read Instance together, and every read takes the lock.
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

        private static String GetStringInternal(string name)
        {
            return Instance.GetStringBase(null, name);
        }
    }
}
