/*
 * A list view that lets callers read, clear or add to its selection through
 * IMultiSelectionListView.
 */
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
    public class MultiSelectionListView : ListView, IMultiSelectionListView
    {
        public SelectedListViewItemCollection GetSelectedItems()
        {
            return SelectedItems;
        }

        public void ClearSelectedItems()
        {
            foreach (ListViewItem selectedItem in SelectedItems)
            {
                selectedItem.Selected = false;
            }
        }

        /// <summary>
        /// With the flag false, the item joins the current selection; with it true, the item
        /// becomes the only selected row.
        /// </summary>
        public void AddSelectedItem(ListViewItem item, bool clearExistingSelectedItems)
        {
            if (clearExistingSelectedItems)
            {
                ClearSelectedItems();
            }

            item.Selected = true;
        }
    }
}
