/*
 * Exposes the chat module's localizable text as static read-only properties, each asking for the
 * resource entry whose key matches the property's own name. Every property goes through
 * GetStringInternal, which lazily creates one shared Strings instance under a lock and hands the
 * key to the ResourceStrings base. No setup or call order is needed before reading a string, and
 * this class keeps no string values of its own, since each read goes to the base again.
 */
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal sealed class Strings : ResourceStrings
    {
        /// <summary>
        /// Lock object for the lazy creation of s_instance; it is private and only Instance takes
        /// it.
        /// </summary>
        private static readonly object s_syncObject = new object();
        /// <summary>
        /// Stays null until the first string is read; from then on it holds the one shared instance
        /// for as long as the type is loaded.
        /// </summary>
        private static Strings s_instance = null;
        /// <summary>
        /// Each key passed to GetStringInternal is a literal copy of its property's name, so
        /// renaming a property without changing the string leaves the lookup on the old key.
        /// </summary>
        internal static string ContextMenuInputFieldOnTop
        {
            get
            {
                return GetStringInternal("ContextMenuInputFieldOnTop");
            }
        }
        internal static string ContextMenuShowMessageTime
        {
            get
            {
                return GetStringInternal("ContextMenuShowMessageTime");
            }
        }
        internal static string ContextMenuNotifications
        {
            get
            {
                return GetStringInternal("ContextMenuNotifications");
            }
        }
        internal static string ContextMenuClear
        {
            get
            {
                return GetStringInternal("ContextMenuClear");
            }
        }
        internal static string ContextMenuPopUpChatOnMessage
        {
            get
            {
                return GetStringInternal("ContextMenuPopUpChatOnMessage");
            }
        }
        internal static string ContextMenuPlaySoundOnMessage
        {
            get
            {
                return GetStringInternal("ContextMenuPlaySoundOnMessage");
            }
        }
        internal static string ContextMenuTextSize
        {
            get
            {
                return GetStringInternal("ContextMenuTextSize");
            }
        }
        internal static string OptionsTextSizeLargest
        {
            get
            {
                return GetStringInternal("OptionsTextSizeLargest");
            }
        }
        internal static string OptionsTextSizeLarger
        {
            get
            {
                return GetStringInternal("OptionsTextSizeLarger");
            }
        }
        internal static string OptionsTextSizeMedium
        {
            get
            {
                return GetStringInternal("OptionsTextSizeMedium");
            }
        }
        internal static string OptionsTextSizeSmaller
        {
            get
            {
                return GetStringInternal("OptionsTextSizeSmaller");
            }
        }
        internal static string OptionsTextSizeSmallest
        {
            get
            {
                return GetStringInternal("OptionsTextSizeSmallest");
            }
        }
        internal static string OptionsTextSizeDefault
        {
            get
            {
                return GetStringInternal("OptionsTextSizeDefault");
            }
        }
        internal static string DealerChat
        {
            get
            {
                return GetStringInternal("DealerChat");
            }
        }
        internal static string ErrorInitializingModule
        {
            get
            {
                return GetStringInternal("ErrorInitializingModule");
            }
        }
        internal static string ErrorLoadingSettings
        {
            get
            {
                return GetStringInternal("ErrorLoadingSettings");
            }
        }
        internal static string ErrorLoadingLog
        {
            get
            {
                return GetStringInternal("ErrorLoadingLog");
            }
        }
        internal static string ErrorSavingLog
        {
            get
            {
                return GetStringInternal("ErrorSavingLog");
            }
        }
        internal static string ErrorRefreshingView
        {
            get
            {
                return GetStringInternal("ErrorRefreshingView");
            }
        }
        internal static string ErrorSendingMessage
        {
            get
            {
                return GetStringInternal("ErrorSendingMessage");
            }
        }
        internal static string ErrorRecievingMessage
        {
            get
            {
                return GetStringInternal("ErrorRecievingMessage");
            }
        }
        internal static string TooltipTradeMaker
        {
            get
            {
                return GetStringInternal("TooltipTradeMaker");
            }
        }
        internal static string StrategySummaryBuy4
        {
            get
            {
                return GetStringInternal("StrategySummaryBuy4");
            }
        }
        internal static string StrategySummarySell4
        {
            get
            {
                return GetStringInternal("StrategySummarySell4");
            }
        }
        internal static string TradeMakerIdea
        {
            get
            {
                return GetStringInternal("TradeMakerIdea");
            }
        }
        /// <summary>
        /// Private so that the only instance comes from Instance; typeof(Strings) tells the base
        /// which type it is built for.
        /// </summary>
        private Strings()
            : base(typeof(Strings))
        {
        }
        private static Strings Instance
        {
            get
            {
                // Every read takes the lock, not only the first, so two threads reading a string
                // at startup cannot each create an instance; the price is one lock per string
                // lookup.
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
        /// Shared path for all properties: gets the singleton, then passes the key to GetStringBase
        /// with null as the first argument.
        /// </summary>
        private static string GetStringInternal(string name)
        {
            return Instance.GetStringBase(null, name);
        }
    }
}
