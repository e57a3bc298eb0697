/*
 * Holds an item picker's state: items, selected items, favourite count, edit mode and input flags,
 * plus a drop-down handler set up from an input and a position control, with
 * IsDropDownHandlerInitialized telling whether that setup has run. Several members repeat the
 * signatures of IItemSelectorDropDownHandler and IItemSelector, so one class can implement all
 * three.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IItemSelectorController
	{
		event EventHandler SelectedItemsChanged;

		int FavoriteItemCount { get; }

		bool SelectOnKeyboardNavigation { get; set; }

		bool ShowItemIcons { get; set; }

		bool UserTypingText { get; set; }

		bool EnableSelectionOfNoItem { get; set; }

		ImageList ImageList { get; set; }

		bool TrimInputText { get; set; }

		/// <summary>
		/// Items and SelectedItems are read-only views; through this interface they change only via
		/// SetItems and SetSelectedItems.
		/// </summary>
		ReadOnlyCollection<object> Items { get; }

		ReadOnlyCollection<object> SelectedItems { get; }

		bool EditMode { get; }

		bool IsDropDownHandlerInitialized { get; }

		Image GetImage(int index);
		void SetEditMode( bool editMode );
		void SetItems( IEnumerable<object> items );
		bool IsItemSelected( object selectee );
		bool SetSelectedItems( object selectee );
		void SetFavoriteItemCount( int favoriteItemCount );
		void ActivateDropDownHandler();
		void TextInputChanged( string newText );
		void InitializeDropDownHandler( Control inputControl, Control positionControl );

		int GetSelectorControlWidth();

		void SetInputTextBoxText();

		void EnableDropDownButton(bool enablebutton);

		void SetNewItemSelection();
	}
}
