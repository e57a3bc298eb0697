/*
 * Selection access for a WinForms ListView: read the selected items, clear them, or add one,
 * optionally clearing first.
 */
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces
{
    public interface IMultiSelectionListView
    {
        ListView.SelectedListViewItemCollection GetSelectedItems();
        void ClearSelectedItems();
        void AddSelectedItem(ListViewItem node, bool clearExistingSelectedItems);
    }
}
