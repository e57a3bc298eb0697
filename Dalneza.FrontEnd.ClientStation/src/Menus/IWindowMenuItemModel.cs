/*
 * A read-only window menu entry with text, image, check mark, shortcut, enabled state and type; it
 * implements INotifyPropertyChanged and can hold nested entries in Items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
	public interface IWindowMenuItemModel: IDisposable, INotifyPropertyChanged
	{
		string Text
		{
			get;
		}

		Image Image
		{
			get;
		}

		bool Checked
		{
			get;
		}

		Keys ShortcutKeys
		{
			get;
		}

		bool Enabled
		{
			get;
		}

		WindowMenuItemType MenuItemType
		{
			get;
		}

		ICollection<IWindowMenuItemModel> Items
		{
			get;
		}

		void OnExecute();

        bool IsModuleLinkingMenuItem { get; }
	}
}
