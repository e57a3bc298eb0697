/*
 * Event data carrying the executed menu item, set once in the constructor and read-only
 * afterwards.
 */
namespace Dalneza.FrontEnd.ClientStation.Menus
{
    #region MenuModelExecuteEventArgs

    public class MenuModelExecuteEventArgs : System.EventArgs
    {
        public MenuModelExecuteEventArgs(IMenuItemModel menuItem)
        {
            MenuItem = menuItem;
        }

        public IMenuItemModel MenuItem { get; private set; }
    }
    #endregion MenuModelExecuteEventArgs
}
