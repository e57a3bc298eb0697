/*
 * Event argument types that each carry one flag: whether any items are selected after a selection
 * change, and whether focus was gained or lost.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces
{
	public class SelectionChangedEventArgs : EventArgs
	{
		public bool HasSelectedItems { get; private set; }

		public SelectionChangedEventArgs(bool hasSelectedItems)
		{
			HasSelectedItems = hasSelectedItems;
		}
	}

	public class FocusChangedEventArgs : EventArgs
	{
		public bool GotFocus { get; private set; }

		public FocusChangedEventArgs(bool gotFocus)
		{
			GotFocus = gotFocus;
		}
	}
}
