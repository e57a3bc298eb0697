/*
 * Holds the menu UI and its MRU and window-list adapters; Init takes menu, branding and shell
 * settings.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
	public interface IMenuAdapter: IDisposable
	{
		BaseMenuUI MenuUI
		{
			get;
			set;
		}

        IMruMenuAdapter MruMenuAdapter { get; }

        IWindowListAdapter WindowListAdapter { get; }

        void Init(IMenuModel menu, IBrandingModel brandingModel, IShellSettings shellSettings);

		void ToggleMenuState();
	}
}
