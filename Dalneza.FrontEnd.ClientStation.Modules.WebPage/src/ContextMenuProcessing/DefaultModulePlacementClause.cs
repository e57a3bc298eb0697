using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContextMenuProcessing
{
    /// <summary>
    /// Default implementation for checking module placement rules
    /// Places the TradeMakerDialog module on root. All other modules get no placement rule
    /// </summary>
    public class DefaultModulePlacementClause : IModulePlacementClause
    {
        /// <summary>
        /// Check module placement criteria for the TradeMakerDialog module
        /// </summary>
        /// <remarks>
        /// TradeMakerDialog is a special module if it is listed it should appear on root
        /// </remarks>
        /// <param name="moduleItem">A module item</param>
        /// <returns>placement rule</returns>
        public ModulePlacementInMenu ClauseModulePlacement(ModuleItem moduleItem)
        {
            // Undefined leaves the decision to the other active clauses.
            ModulePlacementInMenu result = ModulePlacementInMenu.Undefined;
            // Exact, case-sensitive compare; a name differing only in case gets no root placement.
            if (moduleItem.ModuleName == "Trade.All.TradeMakerDialog")
            {
                result = ModulePlacementInMenu.PlaceOnRoot;
            }

            return result;
        }

        /// <summary>
        /// Builds clause always returns true
        /// </summary>
        /// <param name="filters">return value is ignored</param>
        /// <returns>true</returns>
        public bool BuildClause(Dictionary<string, string> filters)
        {
            // Always true, so the builder keeps this clause active whenever filters are given.
            return true;
        }
    }
}
