/*
 * Disposable adapter whose RefreshList takes the current window menu item models.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
	public interface IWindowListAdapter: IDisposable
	{
		void RefreshList(List<IWindowMenuItemModel> model);
	}
}
