/*
 * Gives the window list a plain ribbon separator as its control: the model goes to the base, and
 * InitUI only sets MenuUI, with no bindings or handlers attached.
 */
namespace Dalneza.FrontEnd.ClientStation.RibbonUI.WindowsMenu
{
    using System.Windows.Controls.Ribbon;

    using Dalneza.FrontEnd.ClientStation.Menus;

    /// <summary>
    /// A separator line in the ribbon's window list.
    /// </summary>
    internal class RibbonWindowListSeparatorAdapter : RibbonWindowListMenuItemAdapterBase
    {
        internal RibbonWindowListSeparatorAdapter(IWindowMenuItemModel windowMenuItemModel) : base(windowMenuItemModel)
        {
        }

        protected override void InitUI()
        {
            this.MenuUI = new RibbonSeparator();
        }
    }
}
