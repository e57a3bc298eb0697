/*
 * One menu item's data: its ids, level, parent, sort position, look and state, plus execute events
 * around running it. It is comparable in both generic and non-generic form, so item lists can be
 * sorted, declares PropertyChanged for bound UI, and is disposable.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
	public interface IMenuItemModel: IComparable<IMenuItemModel>, IComparable, IDisposable
	{
		#region interface IMenuItemModel

		event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// BeforeExecute, Execute and AfterExecute pair by name with OnBeforeExecute, OnExecute and
		/// OnAfterExecute below.
		/// </summary>
		event EventHandler<EventArgs> BeforeExecute;
		event EventHandler<EventArgs> Execute;
		event EventHandler<EventArgs> AfterExecute;

		int MenuItemId
		{
			get;
		}

		int ModuleItemId
		{
			get;
			set;
		}

		int MenuLevel
		{
			get;
			set;
		}

		/// <summary>
		/// Level0MenuItemID and ParentMenuItemID hold ids of other items, which
		/// IMenuModel.Search(int) can look up.
		/// </summary>
		int Level0MenuItemID
		{
			get;
			set;
		}

		int ParentMenuItemID
		{
			get;
			set;
		}

		bool Checked
		{
			get;
			set;
		}

		bool IsCheckable
		{
			get;
			set;
		}

		MenuItemSize Size
		{
			get;
			set;
		}

		MenuItemPriority Priority
		{
			get;
			set;
		}

		int ImageIndex
		{
			get;
			set;
		}

		Image Image
		{
			get;
		}

		Image LargeImage
		{
			get;
		}

		ImageList ImageList
		{
			get;
			set;
		}

		ImageList LargeImageList
		{
			get;
			set;
		}

		MenuItemType Type
		{
			get;
			set;
		}

		bool UseButtonText
		{
			get;
			set;
		}

		bool IconVisible
		{
			get;
			set;
		}

		string Text
		{
			get;
			set;
		}

		string LongText
		{
			get;
			set;
		}

		int SortOrder
		{
			get;
			set;
		}

		bool Enabled
		{
			get;
			set;
		}

		bool Visible
		{
			get;
			set;
		}

		Keys Shortcut
		{
			get;
			set;
		}

		void OnBeforeExecute();

		void OnExecute();

		void OnAfterExecute();

		#endregion

	}
}
