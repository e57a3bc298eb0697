/*
 * Maps older trade module names to unified ones, ignoring case, and uses the mapped name only when
 * the shell's module for it has the new-ticket bit set in ConfigMode.
 * AdjustTradeTicketForNewTradeTicket first checks the mapping through TryGetMappedModule. It then
 * tests the target module with UseNewTradeTicket and otherwise falls back to the name it was
 * given.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    public class TradeTicketModuleSelector : ITradeTicketModuleSelector
    {
        private readonly IShell _shell;

        /// <summary>
        /// Bit in ModuleItem.ConfigMode that enables the unified ticket in place of the older
        /// module.
        /// </summary>
        private const int NewTradeTicketReplaceOldTradeModuleFlag = 0x00000002;

        public TradeTicketModuleSelector(IShell shell)
        {
            if (shell == null)
            {
                throw new ArgumentNullException("shell");
            }

            _shell = shell;
        }

        /// <summary>
        /// For example, "trade.forex.basictrade" maps to "Trade.Forex.Unified". If that module's
        /// ConfigMode is 3, then 3 &amp; 2 = 2 and the unified name is returned; if ConfigMode is
        /// 1, or there is no module, the old name comes back. Unmapped names are returned
        /// unchanged.
        /// </summary>
        public string AdjustTradeTicketForNewTradeTicket(string oldModuleName)
        {
            string newModuleName;
            if (TryGetMappedModule(oldModuleName, out newModuleName))
            {
                var module = _shell.GetModule(newModuleName);
                if (UseNewTradeTicket(module))
                {
                    return newModuleName;
                }
                return oldModuleName;
            }
            return oldModuleName;
        }

        public static bool UseNewTradeTicket(ModuleItem item)
        {
            // A null module counts as not enabled.
            return item != null && (item.ConfigMode & NewTradeTicketReplaceOldTradeModuleFlag) != 0;
        }

        /// <summary>
        /// Keys are compared with OrdinalIgnoreCase; several older names map to the same unified
        /// module.
        /// </summary>
        private static Dictionary<string, string> _tradeModuleMapping = 
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"Trade.Forex.PreferredSpot", "Trade.Forex.Unified"},
            {"Trade.Forex.AdvancedTrade", "Trade.Forex.Unified"},
            {"Trade.Forex.BasicTrade", "Trade.Forex.Unified"},
            {"Trade.Forex.PreferredForwards", "Trade.Forex.Unified"},
            {"Trade.Forex.PreferredOptions", "Trade.Forex.OptionsUnified"},
            {"Trade.Forex.Options", "Trade.Forex.OptionsUnified"},
            {"Trade.CFDs.Preferred", "Trade.CFDs.Unified"},
            {"Trade.CFDs.AdvancedTrade", "Trade.CFDs.Unified"},
            {"Trade.Futures.Preferred", "Trade.Futures.Unified"},
            {"Trade.Futures.AdvancedTrade", "Trade.Futures.Unified"},
            {"Trade.FuturesStrategies.Preferred", "Trade.FuturesStrategies.Unified"},
            {"Trade.Shares.Preferred", "Trade.Shares.Unified"},
            {"Trade.Shares.AdvancedTrade", "Trade.Shares.Unified"},
            {"Trade.ContractOptions.Preferred", "Trade.ContractOptions.Unified"},
            {"Trade.ContractOptions.AdvancedTrade", "Trade.ContractOptions.Unified"},

            {"Trade.Forex.Orders", "Trade.Forex.Unified"},
            {"Trade.CFDs.Orders", "Trade.CFDs.Unified"},
            {"Trade.Futures.Orders", "Trade.Futures.Unified"},
            {"Trade.Shares.Orders", "Trade.Shares.Unified"},
            {"Trade.ContractOptions.Orders", "Trade.ContractOptions.Unified"},
            {"Trade.Forex.OptionsDialog", "Trade.Forex.OptionsUnified"},
            {"Trade.ContractOptions.AdvancedTradeDialog", "Trade.ContractOptions.Unified"},

        };

        /// <summary>
        /// Passing a null module name makes Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public static bool TryGetMappedModule(string moduleName, out string newModuleName)
        {
            return _tradeModuleMapping.TryGetValue(moduleName, out newModuleName);
        }
    }
}
