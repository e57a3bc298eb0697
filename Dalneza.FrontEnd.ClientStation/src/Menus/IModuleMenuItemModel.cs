/*
 * A disposable window menu item for a module, adding a linking group image and name.
 */
using System.Windows.Forms;
using System;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
	public interface IModuleMenuItemModel: IWindowMenuItemModel, IDisposable
	{
        System.Drawing.Image ModuleLinkingGroupImage { get; }
        string ModuleLinkingGroupName { get; }
	}
}
