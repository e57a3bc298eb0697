/*
 * Describes an item picker's list drop-down: Initialize ties it to a controller, a behavior and an
 * item comparer, ApplyTextFilter narrows it by text, and two events report closing and selection
 * changes.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IItemSelectorListViewDropDown
	{
		event EventHandler<DropDownClosedEventArgs> DropDownClosed;
		event EventHandler<EventArgs> SelectedItemChanged;

		string TextFilter { get; }
		bool IsDisposed { get; }

		object SelectedItem { get; }
		void Dispose();
		void ApplyTextFilter( string textFilter );
		void Initialize( IItemSelectorController itemSelectorController, IItemSelectorBehavior itemSelectorBehavior, IComparer<object> itemsComparer );
	}
}
