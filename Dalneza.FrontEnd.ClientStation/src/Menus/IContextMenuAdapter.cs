/*
 * Holds a ContextMenuStrip, is initialized from a menu model, and is disposable.
 */
using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
	public interface IContextMenuAdapter: IDisposable
	{
		ContextMenuStrip MenuUI
		{
			get;
			set;
		}

		void Init(IMenuModel menu);
	}
}
