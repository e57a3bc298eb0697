/*
 * Provides named UI strings for the trade blotter, each looked up by its resource name through one
 * lazily created, lock-guarded instance of the ResourceStrings base. Every property calls
 * GetStringInternal on each read, so this class stores no string itself, and the name passed in is
 * the key the lookup uses.
 */
using System.Globalization;
using Dalneza.FrontEnd.ClientStation.Resources;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal sealed class Strings : ResourceStrings
    {
        /// <summary>
        /// Guards the creation of s_instance so that concurrent first reads build only one
        /// instance.
        /// </summary>
        private static readonly object s_syncObject = new object();
        /// <summary>
        /// Stays null until the first string is read.
        /// </summary>
        private static Strings s_instance;

        #region Grid columns

        /// <summary>
        /// Grid column captions; in each case the property name and the resource key are identical.
        /// </summary>
        internal static string BuySellColumn
        {
            get { return GetStringInternal("BuySellColumn"); }
        }

        internal static string InstrumentDetailsColumn
        {
            get { return GetStringInternal("InstrumentDetailsColumn"); }
        }

        internal static string AmountColumn
        {
            get { return GetStringInternal("AmountColumn"); }
        }

        internal static string ClientIdColumn
        {
            get { return GetStringInternal("ClientIdColumn"); }
        }
        
        internal static string ClientNameColumn
        {
            get { return GetStringInternal("ClientNameColumn"); }
        }

        internal static string PriceColumn
        {
            get { return GetStringInternal("PriceColumn"); }
        }

        internal static string ValueDateColumn
        {
            get { return GetStringInternal("ValueDateColumn"); }
        }

        internal static string AccountColumn
        {
            get { return GetStringInternal("AccountColumn"); }
        }

        internal static string ExecutionTimeColumn
        {
            get { return GetStringInternal("ExecutionTimeColumn"); }
        }

        internal static string ExecutionDateColumn
        {
            get { return GetStringInternal("ExecutionDateColumn"); }
        }

        internal static string StrikeColumn
        {
            get { return GetStringInternal("StrikeColumn"); }
        }

        internal static string ExpiryDateColumn
        {
            get { return GetStringInternal("ExpiryDateColumn"); }
        }

        internal static string SwapPriceColumn
        {
            get { return GetStringInternal("SwapPriceColumn"); }
        }

        #endregion

        /// <summary>
        /// Placed between the two Grid columns regions; regions only group code and have no effect
        /// on lookup.
        /// </summary>
        internal static string AccountSummary
        {
            get { return GetStringInternal("AccountSummary"); }
        }

        #region Grid columns

        /// <summary>
        /// The second group of grid column captions, read the same way as the first.
        /// </summary>
        internal static string UserIdColumn
        {
            get { return GetStringInternal("UserIdColumn"); }
        }

        internal static string TotalCostColumn
        {
            get { return GetStringInternal("TotalCostColumn"); }
        }

        internal static string OrderIdColumn
        {
            get { return GetStringInternal("OrderIdColumn"); }
        }

        internal static string LowerBarrierColumn
        {
            get { return GetStringInternal("LowerBarrierColumn"); }
        }

        internal static string UpperBarrierColumn
        {
            get { return GetStringInternal("UpperBarrierColumn"); }
        }

        internal static string OptionColumn
        {
            get { return GetStringInternal("OptionColumn"); }
        }

        internal static string CallPutColumn
        {
            get { return GetStringInternal("CallPutColumn"); }
        }

        #endregion

        /// <summary>
        /// Settings-form and filter texts follow, each fetched on its own by its key.
        /// </summary>
        internal static string TradeBlotterApplySettingsToAll
        {
            get { return GetStringInternal("TradeBlotterApplySettingsToAll"); }
        }

        internal static string EmptyFiltrationResultMessage
        {
            get { return GetStringInternal("EmptyFiltrationResultMessage"); }
        }

        internal static string TradeBlotterSettingsFormHeader
        {
            get { return GetStringInternal("TradeBlotterSettingsFormHeader"); }
        }

        /// <summary>
        /// DataPeriodFromPart and DataPeriodToPart are separate resources, so each part is looked
        /// up independently.
        /// </summary>
        internal static string DataPeriodFromPart
        {
            get { return GetStringInternal("DataPeriodFromPart"); }
        }

        internal static string DataPeriodToPart
        {
            get { return GetStringInternal("DataPeriodToPart"); }
        }

        /// <summary>
        /// The numeric suffixes are part of the keys, so CountFilterCaption1 and
        /// CountFilterCaption2 are two distinct lookups.
        /// </summary>
        internal static string CountFilterCaption1
        {
            get { return GetStringInternal("CountFilterCaption1"); }
        }

        internal static string CountFilterCaption2
        {
            get { return GetStringInternal("CountFilterCaption2"); }
        }

        internal static string AccountFilterCaption1
        {
            get { return GetStringInternal("AccountFilterCaption1"); }
        }

        internal static string ClientFilterCaption2
        {
            get { return GetStringInternal("ClientFilterCaption2"); }
        }

        /// <summary>
        /// The constructor is private so that Instance is the only way to get an object, and it
        /// passes its own type to the base constructor.
        /// </summary>
        private Strings()
            : base(typeof(Strings))
        {
        }

        private static Strings Instance
        {
            get
            {
                // The lock is taken on every read, not only the first, so every string lookup goes
                // through it.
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
            // Passes a null CultureInfo, which leaves the choice of culture to GetStringBase.
            return Instance.GetStringBase((CultureInfo)null, name);
        }
    }
}
