/*
 * A dialog where the user ticks which tile fields to show, with a select-all entry; it exposes the
 * ticked fields and whether all of them are selected.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
	public partial class TileFieldsSelectorForm : Form
	{
		public List<TileFieldItem> SelectedTileFields 
		{
			get { return _checkedListBox.GetCheckedItems<TileFieldItem>(); }
		}

		public bool AllTileFieldsSelected
		{
			get { return _checkedListBox.AllItemsSelected; }
		}

		public TileFieldsSelectorForm(List<TileFieldItem> fields, bool allTileFieldsSelected)
		{
			InitializeComponent();
			_checkedListBox.SelectAllOptionText = Strings.AllFieldsName;
			// The caller's flag sets whether the list starts with all fields selected.
			_checkedListBox.InitialiseWithSelectAllOptions(fields, allTileFieldsSelected);
			Text = Strings.ContextMenuVisibleFields;
		}
	}
}
