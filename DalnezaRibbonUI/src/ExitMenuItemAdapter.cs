using System.Windows;
using Dalneza.FrontEnd.ClientStation.Menus;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// The application menu's Exit entry: a ribbon button that the application menu adapter puts
    /// in the menu's footer instead of its item list.
    /// </summary>
    internal class ExitMenuItemAdapter : RibbonButtonAdapter
    {
        internal ExitMenuItemAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
        }

        protected override void InitUI()
        {
            base.InitUI();
            MenuUI.HorizontalAlignment = HorizontalAlignment.Right;
        }
    }
}
