using System.Collections.Generic;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContextMenuProcessing
{
    /// <summary>
    /// An IModulePlacementClause derived class to bulid module placement rule
    /// rule intends to chech if modules CompatibleInstruments field matches the instrument types
    /// of instrument to be used with the module
    /// </summary>
    public class InstrumentTypesModulePlacementClause : IModulePlacementClause
    {
        #region private consts
        /// <summary>
        /// Disclaimer: class name InstrumentTypesModulePlacementClause, and also the 
        /// InstrumentTypesModulePlacementClause.PrivateConsts.ClauseKey property intentionally aren't same by meaning.
        /// Today are different, but in the feature can differ until context menu management changes!
        /// </summary>
        private static class PrivateConsts
        {
            /// <summary>
            /// Key looked up in the filter dictionary, which the builder creates case-insensitive.
            /// </summary>
            public const string ClauseKey = "AllowedInstrumentTypes";
        }
        #endregion

        #region members
        /// <summary>
        /// allowed instrument types; modules not matching them will be placed on root 
        /// </summary>
        private InstrumentTypes _allowedInstrumentTypes;
        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new instance of the InstrumentTypesModulePlacementClause class
        /// </summary>
        public InstrumentTypesModulePlacementClause()
        {
            // Zero until built; with no type bits set, ClauseModulePlacement would place every
            // module on root.
            _allowedInstrumentTypes = InstrumentTypes.None;
        }
        #endregion

        #region public methods


        /// <summary>
        /// Checks the clause for a module
        /// </summary>
        /// <param name="moduleItem">the module item</param>
        /// <returns>ModulePlacementRule.PlaceOnRoot if the property CompatibleInstruments of 
        ///          the module does not match the selected instrument types</returns>
        public ModulePlacementInMenu ClauseModulePlacement(ModuleItem moduleItem)
        {
            ModulePlacementInMenu result = ModulePlacementInMenu.Undefined;

            // Places a module on root when it shares no type bit with the allowed set. Example:
            // module 0b0100 and allowed 0b0011 give 0, so root.
            if ((moduleItem.CompatibleInstruments & _allowedInstrumentTypes) == 0)
            {
                result = ModulePlacementInMenu.PlaceOnRoot;
            }

            return result;
        }

        /// <summary>
        /// Builds the clause
        /// </summary>
        /// <param name="providedFilters">Set from the web modules to filter context menus</param>
        /// <returns>False if allowedInstrTypes was not set and Clause was not built</returns>
        public bool BuildClause(Dictionary<string, string> providedFilters)
        {
            bool dataFound = false;

            string allowedInstrTypes = null;

            // A missing key leaves the previous allowed set untouched and returns false, so the
            // builder turns this clause off.
            if ((providedFilters != null) && providedFilters.TryGetValue(PrivateConsts.ClauseKey, out allowedInstrTypes))
            {
                // Set the Default value to all instrument types in case the parsing fails
                _allowedInstrumentTypes = InstrumentTypes.All;

                // TryParse overwrites this variable even when it fails, so the -1 set just above
                // stays only in the field.
                int allowedInstrumentTypesValue = (int)_allowedInstrumentTypes;

                // Only a decimal integer is accepted; "7" gives types 7, while "0x7" fails and
                // keeps all types with a false result.
                if (int.TryParse(allowedInstrTypes, out allowedInstrumentTypesValue))
                {
                    _allowedInstrumentTypes = (InstrumentTypes)allowedInstrumentTypesValue;
                    dataFound = true;
                }
            }

            return dataFound;
        }
        #endregion
    }
}
