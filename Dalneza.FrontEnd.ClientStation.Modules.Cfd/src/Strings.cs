/*
 * Exposes named resource text as static properties. Each getter passes its key to
 * GetStringInternal, which looks it up through one shared Strings instance created on first use.
 * Creation happens under a lock, so concurrent first reads still yield a single instance that
 * every later read reuses.
 */
using System;
using System.Resources;

namespace Dalneza.FrontEnd.ClientStation.Modules 
{
    #pragma warning disable 1591

    internal sealed class Strings : ResourceStrings
    {
        /// <summary>
        /// Stays null until the first property read, and only the Instance getter assigns it,
        /// inside the lock.
        /// </summary>
        private static Strings s_instance;
        /// <summary>
        /// Private, so Instance is the only way to obtain an object, and the type itself goes to
        /// the base constructor.
        /// </summary>
        private Strings() : base(typeof(Strings)) {}

        /// <summary>
        /// Each property repeats the lookup on every access, and the key literal must stay in step
        /// with the resource entry even if the property is renamed.
        /// </summary>
        internal static string CfdAdvTradeSummary6 { get { return GetStringInternal("CfdAdvTradeSummary6"); } }
        internal static string CfdOrderTradeSummary4 { get { return GetStringInternal("CfdOrderTradeSummary4"); } }
        internal static string CfdOrderTradeSummary3 { get { return GetStringInternal("CfdOrderTradeSummary3"); } }
        internal static string SharePrice { get { return GetStringInternal("SharePrice"); } }
        internal static string CFDPrice { get { return GetStringInternal("CFDPrice"); } }
        internal static string SharePriceWShortCut { get { return GetStringInternal("SharePriceWShortCut"); } }
        internal static string CFDPriceWShortCut { get { return GetStringInternal("CFDPriceWShortCut"); } }
        internal static string CfdClosePositionSummary4 { get { return GetStringInternal("CfdClosePositionSummary4"); } }
        internal static string CfdCloseNetPositionSummary5 { get { return GetStringInternal("CfdCloseNetPositionSummary5"); } }
        internal static string CfdAllocatedPosition4 { get { return GetStringInternal("CfdAllocatedPosition4"); } }
        internal static string CfdCloseAllocSummaryFirstPart1 { get { return GetStringInternal("CfdCloseAllocSummaryFirstPart1"); } }
        internal static string CfdCloseAllocSummarySecondPart5 { get { return GetStringInternal("CfdCloseAllocSummarySecondPart5"); } }
        internal static string CfdCloseAllocDetailedSummary7 { get { return GetStringInternal("CfdCloseAllocDetailedSummary7"); } }
        internal static string TradeMakerViewStrategy { get { return GetStringInternal("TradeMakerViewStrategy"); } }
        internal static string PositionBuildupTooltip { get { return GetStringInternal("PositionBuildupTooltip"); } }
        internal static string PositionBuildupOrderTooltip { get { return GetStringInternal("PositionBuildupOrderTooltip"); } }
        internal static string InformationItemMargin1 { get { return GetStringInternal("InformationItemMargin1"); } }
        internal static string InformationItemEstimatedInterest1 { get { return GetStringInternal("InformationItemEstimatedInterest1"); } }
        internal static string InformationItemEstimatedBorrowingCost { get { return GetStringInternal("InformationItemEstimatedBorrowingCost"); } }
        internal static string ErrorUnsupportedInstrument1 { get { return GetStringInternal("ErrorUnsupportedInstrument1"); } }

        #region String Management

        /// <summary>
        /// Private lock object, so no outside code can take the same lock.
        /// </summary>
        private static readonly object s_syncObject = new object();
        private static Strings Instance
        {
            get
            {
                // The null check sits inside the lock, so two threads reading at once cannot both
                // construct an instance, at the cost of a lock on every string read.
                lock (s_syncObject)
                {
                    if (s_instance == null)
                        s_instance = new Strings();

                    return s_instance;
                }
            }
        }

        /// <summary>
        /// Passes null as the first argument and the key as the second, returning whatever the base
        /// lookup gives.
        /// </summary>
        private static string GetStringInternal(string name) { return Instance.GetStringBase(null, name); }

        #endregion
    }

#pragma warning restore 1591

}
