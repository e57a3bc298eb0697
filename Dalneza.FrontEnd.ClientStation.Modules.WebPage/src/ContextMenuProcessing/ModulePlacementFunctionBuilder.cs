using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContextMenuProcessing
{
    /// <summary>
    /// Class builds a aggregate ModulePlacementFunction and built it from a set of 
    /// Clause objects
    /// </summary>
    public class ModulePlacementFunctionBuilder
    {
        #region Private Consts
        /// <summary>
        /// Key and value are split on "=", so a value that itself contains "=" produces three parts
        /// and is dropped.
        /// </summary>
        private static class PrivateConsts
        {
            public const string KeyValueSeparator = "=";
        }
        #endregion

        #region members
        /// <summary>
        /// Dictionary holding all IModulePlacementClause with their 
        /// satus if the clause is currently valid.
        /// </summary>
        private Dictionary<IModulePlacementClause, bool> _modulePlacementClauses;

        /// <summary>
        /// Instance of the default clause
        /// </summary>
        private DefaultModulePlacementClause _defaultClause;
        #endregion

        #region properties
        /// <summary>
        /// Gets entry point for the current callback.
        /// </summary>
        public ModulePlacementFunction ModulePlacementCallback
        {
            get;
            private set;
        }        
        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new instance of the ModulePlacementFunctionBuilder class.
        /// Sets the default clauses (DefaultModulePlacementClause and InstrumentTypesModulePlacementClause)
        /// </summary>
        public ModulePlacementFunctionBuilder()
        {
            _modulePlacementClauses = new Dictionary<IModulePlacementClause, bool>();
            _defaultClause = new DefaultModulePlacementClause();
            // The bool says whether a clause is active; only the default clause starts active.
            _modulePlacementClauses.Add(_defaultClause, true);
            _modulePlacementClauses.Add(new InstrumentTypesModulePlacementClause(), false);

            // One delegate is made here and kept, so callers holding it see later
            // BuildModulePlacementFunction changes.
            this.ModulePlacementCallback = new ModulePlacementFunction(EntryPointModulePlacement);
        }
        #endregion

        #region public methods
        ///<summary>
        /// Activates the module placement clauses based on the passed list of filters.
        /// If the provided string is empty only the default clause is activated.
        ///</summary>
        ///<param name="menuFilterSetup">string with filter parameters</param>
        /// <param name="listSeparator">the separator between the filter entries</param>
        public void BuildModulePlacementFunction(string menuFilterSetup, string listSeparator)
        {
            // the entry points needs to be reset, to clear the InstrumentTypesModulePlacement option
            IModulePlacementClause[] clauses = new IModulePlacementClause[this._modulePlacementClauses.Count];            
            // Keys are copied first because assigning through the indexer while enumerating Keys
            // would throw.
            this._modulePlacementClauses.Keys.CopyTo(clauses, 0);

            // A null or empty setup or separator turns off every clause except the default one.
            if (string.IsNullOrEmpty(menuFilterSetup) || string.IsNullOrEmpty(listSeparator))
            {
                // set the default
                foreach (IModulePlacementClause clause in clauses)
                {
                    this._modulePlacementClauses[clause] = (clause == this._defaultClause);
                }
            }
            else
            {
                // parse the menuFilterSetup into key value pairs
                Dictionary<string, string> filters = ParseFilterSetup(menuFilterSetup, listSeparator);

                foreach (IModulePlacementClause clause in clauses)
                {
                    // Each clause's own result decides whether it is active, so the default clause
                    // stays on and the instrument clause only when its key parsed.
                    this._modulePlacementClauses[clause] = clause.BuildClause(filters);
                }
            }
        }     
        #endregion

        #region private methods

        /// <summary>
        /// Parse the string with the filters and separates it in key, values.
        /// </summary>
        /// <param name="menuFilterSetup">string with filter parameters ("Key1=value1{listSeparator}Key2=value2")</param>
        /// <param name="listSeparator">the separator between the key/value pairs</param>
        private Dictionary<string, string> ParseFilterSetup(string menuFilterSetup, string listSeparator)
        {
            // Keys match case-insensitively; a repeated key keeps the last value given.
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            string[] menuFilterParts = menuFilterSetup.Split( new string[] { listSeparator }
                , StringSplitOptions.RemoveEmptyEntries);

            foreach (string part in menuFilterParts)
            {
                string[] pair = part.Split( new string[] {PrivateConsts.KeyValueSeparator}
                    , StringSplitOptions.RemoveEmptyEntries );

                // Entries without exactly one non-empty key and value are skipped. "A=1;B;C="
                // keeps only A.
                if (pair.Length == 2)
                {
                    result[pair[0].Trim()] = pair[1].Trim();
                }
            }

            return result;
        }

        /// <summary>
        /// Implementation of the entry point for ModulePlacementRule
        /// </summary>
        /// <param name="moduleItem">the module item currently processed</param>
        /// <returns>the rule to apply to the module item</returns>
        private ModulePlacementInMenu EntryPointModulePlacement(ModuleItem moduleItem)
        {
            ModulePlacementInMenu result = ModulePlacementInMenu.Undefined;
            bool applySubMenu = false;
            bool applyRoot = false;

            // iterate over all active clauses 
            // a modul has only one rule to be placed
            // moduls can be placed on root and submenu
            // menu can only be placed on root
            // if a module didn't match any clause delivers undefined
            foreach (KeyValuePair<IModulePlacementClause, bool> clauseItem in this._modulePlacementClauses)
            {
                if (clauseItem.Value)
                {
                    // Inactive clauses are never asked.
                    ModulePlacementInMenu rule = clauseItem.Key.ClauseModulePlacement(moduleItem);
                    if (rule == ModulePlacementInMenu.PlaceOnRoot)
                    {
                        applyRoot = true;
                        // Root wins at once; later clauses are not asked, so a submenu result
                        // cannot override it.
                        break;
                    }
                    else if (rule == ModulePlacementInMenu.PlaceOnSubMenu)
                    {
                        applySubMenu = true;
                    }
                }
            }
        
            if (applyRoot)
            {
                result = ModulePlacementInMenu.PlaceOnRoot;
            }
            else if (applySubMenu)
            { 
                result = ModulePlacementInMenu.PlaceOnSubMenu;
            }

            // Undefined when no active clause gave root or submenu.
            return result;
        }
        #endregion
    }
}
