/*
 * Groups a grid automatically when it is sorted by a registered column, driven by its view model's
 * sort events. Each registered relationship maps a sorting column to a grouping column and may
 * hide the sorted column. Before each sort change, the preview handler records whether the current
 * grouping is one this class would have produced. After the change, the main handler reapplies or
 * clears the group only when that flag is set, so any other grouping is left alone. Replacing the
 * grid's view model moves both subscriptions to the new one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
	public class GridViewAutoGrouper
	{
		#region Fields (4) 
		private IGridViewModel _viewModel;

		private GridView _gridView;

		private GridViewColumn _columnHiddenByAutoGrouper;

		/// <summary>
		/// Set by the preview handler from the state before a sort change and read by the handler
		/// that runs after it; false means the current grouping is not treated as automatic.
		/// </summary>
		private bool _viewModelIsAutoGrouped;
		#endregion Fields 

		/// <summary>
		/// Searched in insertion order, so when two relationships share a sorting column, the first
		/// one added wins.
		/// </summary>
		private List<ColumnRelationship> _relationships = new List<ColumnRelationship>();

		#region Interface (10) 
		/// <summary>
		/// Listens to sort changes of the table's view model and groups the table
		/// by the column related to the sorted column
		/// </summary>
		/// <param name="gridView">Table to auto-group</param>
		public GridViewAutoGrouper(GridView gridView)
		{
			_viewModel = gridView.ViewModel;
			_gridView = gridView;

			_viewModel.PreviewViewModelChanged += ViewModel_PreviewViewModelChanged;
			_viewModel.ViewModelChanged += ViewModel_ViewModelChanged;
			gridView.ViewModelChanged += GridView_ViewModelChanged;
		}

		/// <summary>
		/// Moves both view-model subscriptions to the grid's new view model; the auto-grouped flag
		/// and the hidden-column field carry over unchanged.
		/// </summary>
		void GridView_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
		{
			if (_gridView.ViewModel != _viewModel)
			{
				_viewModel.PreviewViewModelChanged -= ViewModel_PreviewViewModelChanged;
                _viewModel.ViewModelChanged -= ViewModel_ViewModelChanged;
				_viewModel = _gridView.ViewModel;
				_viewModel.PreviewViewModelChanged += ViewModel_PreviewViewModelChanged;
                _viewModel.ViewModelChanged += ViewModel_ViewModelChanged;
			}
		}

		void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
		{

			if (e.ChangeType == ViewModelChangeType.Sort)
			{
				// A column hidden on an earlier sort is shown again first, so at most one column
				// is hidden at a time.
				if (_columnHiddenByAutoGrouper != null)
				{
					// Ensure that the column is unhidden if we release the auto-grouper
					_columnHiddenByAutoGrouper.Visible = true;
					_columnHiddenByAutoGrouper = null;
				}

				if (!_viewModelIsAutoGrouped)
				{   // Nothing to do here
					return;
				}

				// A null or empty sort list clears the auto groups.
				if (e.SortDescriptions == null || e.SortDescriptions.Count == 0)
				{
					_viewModel.ApplyGroups(null);
					return;
				}

				// Only the first sort key is matched; e.g. sorting by column A descending, with A
				// registered to group by B, applies one group on B descending.
				if (e.SortDescriptions.Count >= 1)
				{
					GridSortDescription sortDescription = e.SortDescriptions[0];
					ColumnRelationship relationship = GetRelationshipByPropertyName(sortDescription.PropertyName);
					if (relationship != null)
					{
						GridViewColumn column = _gridView.Columns.GetByDataPropertyName(sortDescription.PropertyName);

						if (column.Visible || column != _columnHiddenByAutoGrouper )
						{
							_viewModel.ApplyGroups(new GridGroupDescriptions { new GridGroupDescription(relationship.GroupingColumn.DataPropertyName, sortDescription.SortOrder) });
							if (relationship.HideSortedColumn && column.Visible)
							{   // Only hide if this has not happened automatically before
								column.Visible = false;
								_columnHiddenByAutoGrouper = column;
							}
						}
					}
					else
					{
						// Sorting by an unregistered column removes the automatic group.
						_viewModel.ApplyGroups(null);
					}
				}
			}
		}

		void ViewModel_PreviewViewModelChanged(object sender, ViewModelChangedEventArgs e)
		{
			if (e.ChangeType == ViewModelChangeType.Sort)
			{
				// Captured before the change, so the decision reflects the sort and group state
				// that existed before it.
				_viewModelIsAutoGrouped = IsAutoGrouped();
			}
		}
		#endregion Interface 

		#region Implementation (3) 
		/// <summary>
		/// True when sorts and groups are both empty, when sorted by an unregistered column with no
		/// groups, or when sorted by a registered column with exactly one group on its grouping
		/// column in the same order; e.g. a registered sort with no group, or with two groups,
		/// gives false.
		/// </summary>
		private bool IsAutoGrouped()
		{
			bool sortDescriptionsAreEmpty = _viewModel.SortDescriptions == null || _viewModel.SortDescriptions.Count == 0;
			bool groupDescriptionsAreEmpty = _viewModel.GroupDescriptions == null || _viewModel.GroupDescriptions.Count == 0;
			bool groupDescriptionsExist = _viewModel.GroupDescriptions != null && _viewModel.GroupDescriptions.Count == 1;

			if (sortDescriptionsAreEmpty && groupDescriptionsAreEmpty)
			{
				return true;
			}
			else if (_viewModel.SortDescriptions != null && _viewModel.SortDescriptions.Count >= 1)
			{
				GridSortDescription sortDescription = _viewModel.SortDescriptions[0];
				ColumnRelationship relationship = GetRelationshipByPropertyName(sortDescription.PropertyName);

				if (relationship == null && groupDescriptionsAreEmpty)
				{   // Sorting, but by a non-autogrouping column
					return true;
				}

				if (relationship != null && !groupDescriptionsExist)
				{   // Sorting, and we're auto-grouping, but there's no group properties on the grid
					return false;
				}

				if (relationship != null && groupDescriptionsExist)
				{
					GridGroupDescription groupDescription = _viewModel.GroupDescriptions[0];
					if (groupDescription.PropertyName == relationship.GroupingColumn.DataPropertyName && groupDescription.SortOrder == sortDescription.SortOrder)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Matches on data property name rather than column identity, and returns null when no
		/// relationship is registered.
		/// </summary>
		private ColumnRelationship GetRelationshipByPropertyName(string propertyName)
		{
			foreach (ColumnRelationship relationship in _relationships)
			{
				if (relationship.SortingColumn.DataPropertyName == propertyName)
				{
					return relationship;
				}
			}
			return null;
		}

		/// <summary>
		/// The single-column overloads group by the sorted column itself; hideSortedColumn hides it
		/// while the group is applied.
		/// </summary>
		public void AddAutoGroup(GridViewColumn column, bool hideSortedColumn)
		{
		    _relationships.Add(new ColumnRelationship(column, hideSortedColumn));
		}

		public void AddAutoGroup(GridViewColumn column)
		{
			_relationships.Add(new ColumnRelationship(column, false));
		}

		public void AddAutoGroup(GridViewColumn sortColumn, GridViewColumn groupColumn, bool hideSortedColumn)
		{
			_relationships.Add(new ColumnRelationship(sortColumn, groupColumn, hideSortedColumn));
		}

		public void AddAutoGroup(GridViewColumn sortColumn, GridViewColumn groupColumn)
		{
			_relationships.Add(new ColumnRelationship(sortColumn, groupColumn, false));
		}

		/// <summary>
		/// Read-only pairing of the sorting column, the grouping column and the hide flag.
		/// </summary>
		private class ColumnRelationship
		{
			private GridViewColumn _sortingColumn;
			private GridViewColumn _groupingColumn;
			private bool _hideSortedColumn;

			public bool HideSortedColumn
			{
				get { return _hideSortedColumn; }
			}

			public GridViewColumn SortingColumn
			{
				get { return _sortingColumn; }
			}

			public GridViewColumn GroupingColumn
			{
				get { return _groupingColumn; }
			}

			public ColumnRelationship(GridViewColumn column, bool hideSortedColumn)
			{
				_sortingColumn = column;
				_groupingColumn = column;
				_hideSortedColumn = hideSortedColumn;
			}

			public ColumnRelationship(GridViewColumn sortingColumn, GridViewColumn groupingColumn, bool hideSortedColumn)
			{
				_sortingColumn = sortingColumn;
				_groupingColumn = groupingColumn;
				_hideSortedColumn = hideSortedColumn;
			}

		}
		#endregion Implementation 
	}
}
