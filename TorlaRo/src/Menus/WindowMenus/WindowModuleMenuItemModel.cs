using System;
using System.Diagnostics;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation.Menus.WindowMenus
{
    /// <summary>
    /// Window menu item model for one module window of a view: numbered in the list, shown with the
    /// module's icon, and carrying the module socket it selects.
    /// </summary>
    [DebuggerDisplay("ModuleMenuItem {Text}")]
    internal class WindowModuleMenuItemModel : WindowMenuItemModel
    {
        /// <summary>Name of the module linking group the module belongs to, or null.</summary>
        private string _groupName;

        /// <summary>Initializes a new instance of the <see cref="WindowModuleMenuItemModel"/> class.</summary>
        /// <param name="index">Zero based position of the module in the window list.</param>
        /// <param name="moduleSocket">The socket of the module window.</param>
        /// <param name="menuItemType">Indicates the type of menu item.</param>
        /// <param name="execute">The event to hook to when the menu item is "clicked".</param>
        internal WindowModuleMenuItemModel(int index, ModuleSocket moduleSocket, WindowMenuItemType menuItemType, EventHandler<EventArgs> execute)
            : base(string.Format(CultureInfo.CurrentCulture, "&{0} {1}", index + 1, moduleSocket.PlugIn != null ? moduleSocket.PlugIn.ModuleDisplayName : moduleSocket.ModuleItem.DisplayName),
                   ClientStation.Resources.GetIconIndex(Math.Abs(moduleSocket.ModuleItem.IconId)), menuItemType, execute)
        {
            ModuleSocket = moduleSocket;
        }

        /// <summary>Gets the socket of the module window this item selects.</summary>
        public ModuleSocket ModuleSocket { get; private set; }

        /// <summary>Gets a value indicating whether the module is in a module linking group.</summary>
        public override bool IsModuleLinkingMenuItem
        {
            get { return _groupName != null; }
        }

        /// <summary>Shows the module linking group: its name after the module's and its icon.</summary>
        public void SetGroup(string groupName, int iconIndex)
        {
            _groupName = groupName;
            Text = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", Text, groupName);
            ImageIndex = iconIndex;
        }
    }
}
