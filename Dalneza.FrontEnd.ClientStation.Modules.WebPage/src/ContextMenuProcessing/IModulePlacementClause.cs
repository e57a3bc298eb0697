using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContextMenuProcessing
{
    /// <summary>
    /// Interface for a clause in building the module placement rule    
    /// </summary>
    public interface IModulePlacementClause
    {
        /// <summary>
        /// Aplies the clause for a module get the modules placement rule
        /// </summary>
        /// <param name="moduleItem">the module item</param>
        /// <returns>placement rule</returns>
        ModulePlacementInMenu ClauseModulePlacement(ModuleItem moduleItem);

        /// <summary>
        /// BuildClause
        /// </summary>
        /// <param name="providedFilters">set from web modul to filter context menus</param>
        /// <returns>false if no data for the clause could be found</returns>
        bool BuildClause(Dictionary<string, string> providedFilters);
    }
}
