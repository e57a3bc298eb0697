/*
 * Lists the property names of a menu item model as shared read-only strings, so notifications and
 * lookups for identity, hierarchy, checking, images, size, text, ordering, state and shortcut each
 * use one spelling.
 */
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    #region MenuItemModelProperties

    public class MenuItemModelProperties
    {
        public static readonly string MenuItemId = "MenuItemId";
        public static readonly string ModuleItemId = "ModuleItemId";
        public static readonly string MenuLevel = "MenuLevel";
        /// <summary>
        /// The string value ends in upper-case ID while the field name ends in Id, and code
        /// matching names by string sees the value; ParentMenuItemId below is the same.
        /// </summary>
        public static readonly string Level0MenuItemId = "Level0MenuItemID";
        public static readonly string ParentMenuItemId = "ParentMenuItemID";
        public static readonly string Checked = "Checked";
        public static readonly string IsCheckable = "IsCheckable";
        public static readonly string Priority = "Priority";
        public static readonly string ImageIndex = "ImageIndex";
        public static readonly string Image = "Image";
        public static readonly string LargeImage = "LargeImage";
        public static readonly string LargeImageList = "LargeImageList";
        public static readonly string ImageList = "ImageList";
        public static readonly string Size = "Size";
        public static readonly string Type = "Type";
        public static readonly string UseButtonText = "UseButtonText";
        public static readonly string IconVisible = "IconVisible";
        public static readonly string Text = "Text";
        public static readonly string LongText = "LongText";
        public static readonly string SortOrder = "SortOrder";
        public static readonly string Enabled = "Enabled";
        public static readonly string Visible = "Visible";
        /// <summary>
        /// The field name and the value differ in case: the value is Shortcut, with a lower-case c.
        /// </summary>
        public static readonly string ShortCut = "Shortcut";
    }
    #endregion MenuItemModelProperties

}
