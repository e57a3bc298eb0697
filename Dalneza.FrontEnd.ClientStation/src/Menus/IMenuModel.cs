/*
 * The full menu: a flat list of item models with default images and image lists, methods to add,
 * insert, remove, search and clear items, and events around item execution and branding. Items
 * refer to parents by int id, so MenuItemHasSubMenu and Search offer int overloads next to the
 * item and SystemMenuItem ones.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Helpers;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
	public interface IMenuModel
	{
		List<IMenuItemModel> MenuItemList
		{
			get;
		}

		Image DefaultImage
		{
			get;
		}

		Image DefaultLargeImage
		{
			get;
		}

		ImageList ImageList
		{
			get;
		}

		ImageList ImageLargeList
		{
			get;
		}

		event EventHandler<MenuModelExecuteEventArgs> BeforeMenuItemExecute;
		event EventHandler<MenuModelExecuteEventArgs> MenuItemExecute;
		event EventHandler<MenuModelExecuteEventArgs> AfterMenuItemExecute;
		event EventHandler<EventArgs> BrandingExecute;

		void Init(IShellSettings shellSettings);

		/// <summary>
		/// SystemMenuItem values are all negative; the remaining arguments set the item's place,
		/// look and behaviour.
		/// </summary>
		IMenuItemModel AddSystemMenuItem(SystemMenuItem itemId, string text, int menuLevel, int level0MenuItemID, int parentMenuItemID, int sortOrder, MenuItemType type, int imageIndex, string longText, bool isCheckable, MenuItemSize size, MenuItemPriority priority);

		void AddDynamicMenuItem(IMenuItemModel menuItem);

		bool MenuItemHasSubMenu(IMenuItemModel item);

		bool MenuItemHasSubMenu(int menuItemId);

		void InsertMenuItem(IMenuItemModel item);

		void RemoveMenuItem(IMenuItemModel item);

		void Clear();

		void RefreshMenuContents();

		IMenuItemModel Search(SystemMenuItem menuItemId);

		IMenuItemModel Search(int menuItemId);

		void OnBrandingExecute();
	}
}
