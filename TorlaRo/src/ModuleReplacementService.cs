using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Names the module that takes the place of a module no longer offered, so saved window
    /// arrangements still open it: the prior chart module is replaced by the new chart.
    /// </summary>
    internal sealed class ModuleReplacementService : IModuleReplacementService
    {
        private static readonly Dictionary<string, string> s_replacements = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ModuleNames.ChartOld, ModuleNames.ChartNew }
        };

        public string GetReplacementModule(string moduleName, ModuleSettings settings)
        {
            string replacement;
            return s_replacements.TryGetValue(moduleName, out replacement) ? replacement : string.Empty;
        }
    }
}
