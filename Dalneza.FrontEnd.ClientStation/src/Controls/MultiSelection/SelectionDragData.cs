/*
 * Holds a selection source together with the items taken from it, so both travel as a single
 * object.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
	internal class SelectionDragData
	{
		public ISelectable Source { get; set; }
		public List<IMultiSelectionItem> SelectedItems { get; set; }
	}
}
