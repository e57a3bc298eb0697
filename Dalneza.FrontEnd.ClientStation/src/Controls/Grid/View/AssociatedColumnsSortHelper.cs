/*
 * Links a slave column to a master column so that the slave behaves as if it were sorted like the
 * master. The constructor points the slave's AssociatedGroupingColumn at the master and
 * subscribes, through the ViewModel and GridView setters, to view model changes and to grid clicks
 * and header menus. Header clicks and header context menus on the slave are redirected to the
 * master. After every sort or group change, the master's current sort order is copied onto the
 * slave's glyph, and onto the group of whatever column the slave is associated with once that is
 * no longer the master. Dispose detaches all handlers.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    ///     Объект AssociatedColumnsSortHelper предназначен для связывания 2х колонок. После его инициализации первая колонка, 
    /// которая является как бы "мастером" начинает работать как обычная колонка с обычной детской колонкой в группе. 
    /// А вот вторая колонка "slave", как бы повторяет направление сортировки первой и, таким образом, это достигается 
    /// то, что при перемещении второй колонки в группу в качестве вторичной сортировки, 
    /// она начнет работать так же, как и первая.
    /// </summary>
    public class AssociatedColumnsSortHelper : IDisposable
    {
        private IGridViewModel _viewModel;

        private GridViewColumn _masterColumn;

        private GridViewColumn _slaveColumn;

        private GridView _gridView;

        public AssociatedColumnsSortHelper(GridViewColumn masterColumn, GridViewColumn slaveColumn, IGridViewModel viewModel, GridView gridView)
        {
            _masterColumn = masterColumn;
            _slaveColumn = slaveColumn;
            // Starting association; while it still equals the master, AdjustAssociatedGroup does
            // nothing.
            slaveColumn.AssociatedGroupingColumn = masterColumn;
            ViewModel = viewModel;
            GridView = gridView;
        }

        private IGridViewModel ViewModel
        {
            get { return _viewModel; }
            // Moves the handler from the old model to the new one, so reassigning, or setting null
            // as Dispose does, never leaves a second or stale subscription.
            set
            {
                if (_viewModel != null)
                    _viewModel.ViewModelChanged -= ViewModel_ViewModelChanged;
                _viewModel = value;
                if (_viewModel != null)
                    _viewModel.ViewModelChanged += ViewModel_ViewModelChanged;
            }
        }

        private GridView GridView
        {
            get { return _gridView; }
            // Same detach-then-attach pattern as ViewModel, covering both grid events this helper
            // listens to.
            set
            {
                if (_gridView != null)
                {
                    _gridView.CellClick -= GridView_CellClick;
                    _gridView.ColumnHeaderContextMenuNeeded -= _gridView_ColumnHeaderContextMenuNeeded;
                }
                _gridView = value;
                if (_gridView != null)
                {
                    _gridView.CellClick += GridView_CellClick;
                    _gridView.ColumnHeaderContextMenuNeeded += _gridView_ColumnHeaderContextMenuNeeded;
                }
            }
        }

        /// <summary>
        /// The column is compared by reference. Unless another handler already handled the request,
        /// the menu for the slave header is built from the master's sort and main clauses and
        /// Handled is set.
        /// </summary>
        private void _gridView_ColumnHeaderContextMenuNeeded(object sender, ContextMenuEventArgs e)
        {
            var gridView = sender as GridView;
            if (gridView != null)
            {
                if (!e.Handled && _slaveColumn == e.HitTestInfo.Column)
                {
                    gridView.BuildColumnHeaderContextMenuSortClause(_masterColumn, e.ContextMenuStrip);
                    gridView.BuildColumnHeaderContextMenuMainClause(_masterColumn, e.ContextMenuStrip);
                    e.Handled = true;
                }
            }
        }

        private void GridView_CellClick(object sender, CellEventArgs e)
        {
            // RowIndex -1 is the header row. The slave is matched by DataPropertyName, so any
            // column with the same property name also forwards the click to the master.
            if (e.RowIndex == -1 && e.ColumnName == _slaveColumn.DataPropertyName)
                GridView.HandleColumnHeaderClick(_masterColumn);
        }

        void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            // Other change types leave the slave's glyph and associated group untouched.
            if (e.ChangeType == ViewModelChangeType.Sort || e.ChangeType == ViewModelChangeType.Group)
            {
                if (_viewModel.SortDescriptions != null)
                {
                    // Null when the master has no sort entry; execution then falls through to the
                    // reset below.
                    var desc = _viewModel.SortDescriptions.GetSortDescriptionForProperty(_masterColumn.DataPropertyName);

                    if (desc != null)
                    {

                        // Only the glyph is overridden; the slave itself never enters the sort
                        // descriptions here.
                        _slaveColumn.SortGlyphOverrideOrder = desc.SortOrder;
                        AdjustAssociatedGroup(desc);
                        return;
                    }
                }

                // Reached when there are no sort descriptions or the master is unsorted: both the
                // associated group and the glyph go to None.
                AdjustAssociatedGroup(null);
                _slaveColumn.SortGlyphOverrideOrder = System.Windows.Forms.SortOrder.None;
            }
        }

        /// <summary>
        /// Copies the master's order onto the group description of the slave's associated column.
        /// For example, with the master sorted Descending and that group Ascending, the group
        /// becomes Descending and ApplyGroups runs; a later call with the same order changes
        /// nothing, because of the inequality check.
        /// </summary>
        private void AdjustAssociatedGroup(Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties.GridSortDescription desc)
        {
            // Acts only after something has re-associated the slave with another grouping column.
            if (this._slaveColumn.AssociatedGroupingColumn != _masterColumn)
            {

                var gridGroups = _viewModel.GroupDescriptions;

                if (gridGroups != null)
                {
                    var groupDescription = gridGroups.GetGroupDescriptionByPropertyName(_slaveColumn.AssociatedGroupingColumn.DataPropertyName);
                    if (groupDescription != null)

                    {
                        var sortOrder = desc == null ? System.Windows.Forms.SortOrder.None : desc.SortOrder;
                        if (groupDescription.SortOrder != sortOrder)
                        {
                            groupDescription.SortOrder = sortOrder;
                            _viewModel.ApplyGroups(gridGroups);
                        }
                    }

                }

            }


        }

        /// <summary>
        /// Nulling both properties runs their setters, which unsubscribe every handler added in the
        /// constructor.
        /// </summary>
        public void Dispose()
        {
            ViewModel = null;
            GridView = null;
        }
    }
}
