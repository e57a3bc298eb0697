/*
 * Gathers the item-specific choices an item picker hands off: text, tooltip, font style and image
 * per item, match quality and filtering against typed text, default selection, desired width, and
 * drag-and-drop and button handling. SetOwnerControl gives it the IItemSelector it serves, and
 * OnSelectionChanged and BeforeDragAndDrop let it report back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IItemSelectorBehavior
	{
		event EventHandler OnSelectionChanged;
		event EventHandler<BeforeDragAndDropEventArgs> BeforeDragAndDrop;

		void SelectionChanged();

		string GetItemToolTipForSelection( object item );

		string GetItemTextForSelection( object item );

		string GetItemToolTipForList( object item );

		string GetItemTextForList( object item );

		int GetDefaultSelectedItemIndex<T>( string matchString, IList<T> items, int favouritesDividerIndex );

		int GetItemImageIndex( object item );

		int GetCurrentItemImageIndex( object currentItem );

		int GetDesiredWidth();

		FontStyle GetItemFontStyle( object item );

		void SetOwnerControl( IItemSelector itemSelector );

		void OnBeforeDragAndDrop( BeforeDragAndDropEventArgs args );

		void DialogButtonClick();

		void DragImageDoubleClick();

		void OnDragEnter( object sender, DragEventArgs e );

		void OnDragDrop( object sender, DragEventArgs e );

		MatchQuality GetItemMatchQuality( object item, string matchString );

		bool IsPartOfFilteredList( object item, string matchString );

		bool IsSelectable( object item );

		bool HandleFilter { get; }

		/// <summary>
		/// filteredItems is neither ref nor out, so results come back only through changes to that
		/// caller-owned list, alongside the returned int.
		/// </summary>
		int ApplyFilter( string filter, List<object> filteredItems );
	}
}
