using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Dalneza.FrontEnd.ClientStation.Menu;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Menu
{
	/// <summary>
	/// Builds the entries of a WPF view model's context menu: the modules the Shell offers for the
	/// current instrument, separators and the edit commands.
	/// </summary>
	public static class MenuHelper
	{
		/// <summary>
		/// Adds a module entry (with its sub entries); choosing it calls <paramref name="clicked"/>
		/// with the entry's module item.
		/// </summary>
		public static void AddModuleMenuItem(IList<object> menu, IMenuItem<ModuleItem> item, Action<object> clicked)
		{
			var menuItem = new MenuItem { Header = item.Title };
			if (item.Item != null)
			{
				menuItem.Command = new DelegateCommand(clicked);
				menuItem.CommandParameter = item.Item;
			}

			if (item.Children != null && item.Children.Count > 0)
			{
				var children = new List<object>();
				foreach (IMenuItem<ModuleItem> child in item.Children)
				{
					AddModuleMenuItem(children, child, clicked);
				}
				menuItem.ItemsSource = children;
			}

			menu.Add(menuItem);
		}

		public static void AddSeparator(IList<object> menu)
		{
			menu.Add(new Separator());
		}

		public static void AddEditCopyMenuItem(IList<object> menu, ICommand command)
		{
			menu.Add(new MenuItem { Header = ClientStation.Strings.ContextMenuEditCopy, Command = command });
		}

		public static void AddEditPasteMenuItem(IList<object> menu, ICommand command)
		{
			menu.Add(new MenuItem { Header = ClientStation.Strings.ContextMenuEditPaste, Command = command });
		}
	}
}
