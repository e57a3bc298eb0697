/*
 * Holds the property name of a menu model's item list as a shared string.
 */
namespace Dalneza.FrontEnd.ClientStation.Menus
{
    #region MenuModelProperties

    public class MenuModelProperties
    {
        public static readonly string MenuItemList = "MenuItemList";
    }
    #endregion MenuModelProperties
}
