/*
 * Column-name strings for menu item rows.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>The column names of the menu item list.</summary>
    // ReSharper disable once CheckNamespace
    internal static class MenuItemColumns
    {
        /// <summary>
        /// The string values differ in case from the member names, e.g. MenuItemId holds
        /// "MenuItemID"; a lookup by name sees the value, so copy it exactly.
        /// </summary>
        public const string MenuItemId = "MenuItemID";
        public const string MenuLevel = "MenuLevel";
        public const string Text = "Text";
        public const string LongText = "LongText";
        public const string Level0MenuItemId = "Level0MenuItemID";
        public const string ParentMenuItemId = "ParentMenuItemID";
        public const string SortOrder = "SortOrder";
        public const string Type = "Type";
        public const string ModuleItemId = "ModuleItemID";
        public const string IconId = "IconID";
    }
}
