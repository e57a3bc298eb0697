/*
 * Gives the ribbon's expand and collapse tooltip texts as static properties. Each property looks
 * up its resource by name through one shared instance, which is created on first use and passes
 * its own type to the ResourceStrings base.
 */
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// Typed accessors for the ribbon's resource strings.
    /// </summary>
    internal sealed class Strings : ResourceStrings
    {
        private static readonly object s_syncObject = new object();
        private static Strings s_instance;

        internal static string TooltipExpandRibbon
        {
            get { return GetStringInternal("TooltipExpandRibbon"); }
        }

        internal static string TooltipCollapseRibbon
        {
            get { return GetStringInternal("TooltipCollapseRibbon"); }
        }

        private Strings()
            : base(typeof(Strings))
        {
        }

        private static Strings Instance
        {
            get
            {
                // Creation and return both run under the lock, so concurrent first reads still
                // make only one instance.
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

        private static string GetStringInternal(string name)
        {
            // The culture passed is null, and the base class decides which culture that means.
            return Instance.GetStringBase((CultureInfo)null, name);
        }
    }
}
