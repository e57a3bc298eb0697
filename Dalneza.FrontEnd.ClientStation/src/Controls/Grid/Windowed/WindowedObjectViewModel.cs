/*
 * Object view model in which each top-level group shows only a window of WindowSize child rows,
 * starting at the group's FirstVisibleIndex. Rows outside the window are hidden through
 * UpdateVisibility. CreateGroup makes every group a WindowedGroupItem. ConstructView clamps and
 * applies all windows before building the display list. WindowDataUpdated reapplies one group's
 * window and raises WindowedGroupUpdated, which the visible-rows observer listens to.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed
{
    public class WindowedObjectViewModel<TModelType> : ObjectViewModel<TModelType>, IWindowedGridViewModel
    {
        public WindowedObjectViewModel(IObjectPropertyAccessor<TModelType> propertyAccessor)
            : base(propertyAccessor)
        { }

        public WindowedObjectViewModel()
        { }

        public event EventHandler<WindowedGroupUpdatedEventArgs> WindowedGroupUpdated;

        /// <summary>
        /// A new size rebuilds the whole view and raises Refresh; assigning the current value does
        /// nothing.
        /// </summary>
        public int WindowSize
        {
            get { return _windowSize; }
            set
            {
                if (_windowSize == value)
                    return;
                _windowSize = value;
                ConstructView(null);
                OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
            }
        }

        private int _windowSize = 10;

        /// <summary>
        /// Window state per group path, created on demand by GetDataForGroup. ConstructView does
        /// not touch it, so it is kept across rebuilds.
        /// </summary>
        private readonly Dictionary<GroupInstanceValuePath, WindowedGroupData> _groupData = new Dictionary<GroupInstanceValuePath, WindowedGroupData>();

        /// <summary>
        /// Set during ApplyGroupWindows so that WindowDataUpdated returns early while the windows
        /// are adjusted in bulk. ConstructView refreshes the display list once afterwards.
        /// </summary>
        private bool _ignoreWindowDataUpdated;

        public override BaseGroupItem<TModelType> CreateGroup(IList<GroupInstanceValue> instanceValuePath, BaseGroupItem<TModelType> parentGroup, BaseViewModel<TModelType> parentViewModel, IGridItemComparer defaultGroupComparer)
        {
            return new WindowedGroupItem<TModelType>(instanceValuePath, parentGroup, parentViewModel, defaultGroupComparer);
        }

        /// <summary>
        /// Windows are applied after visibility and highlight are refreshed, so their
        /// UpdateVisibility calls come last, and before the display list is rebuilt.
        /// SelectedLocations is assigned to itself so its setter runs again on the new tree.
        /// </summary>
        protected override void ConstructView(System.Action<TModelType, IGridRowItem> preAddAction)
        {
            var items = this.DataSource;
            this.ConstructTree(preAddAction);

            this.ReApplyCollapsedStates();
            this.RefreshSort();
            this.RefreshVisibilityAndHighlight();
            this.ApplyGroupWindows();
            this.RefreshDisplayList();
            SelectedLocations = SelectedLocations;
            this.UpdateUserGroupDictionary();
        }

        protected void OnWindowedGroupUpdated(WindowedGroupUpdatedEventArgs args)
        {
            WindowedGroupUpdated.SafeInvoke(this, args);
        }

        internal void SetDataForGroup(GroupInstanceValuePath path, WindowedGroupData data)
        {
            _groupData[path] = data;
        }

        /// <summary>
        /// Get-or-create: the first request for a path stores a fresh WindowedGroupData, and later
        /// calls return that same instance.
        /// </summary>
        internal WindowedGroupData GetDataForGroup(GroupInstanceValuePath path)
        {
            if (!_groupData.ContainsKey(path))
            {
                _groupData.Add(path, new WindowedGroupData());
            }
            return _groupData[path];
        }



        /// <summary>
        /// Refreshes the view for one group's new window, unless a bulk apply is running, then
        /// notifies listeners with that group.
        /// </summary>
        internal void WindowDataUpdated(IWindowedGroupItem groupItem)
        {
            if (_ignoreWindowDataUpdated)
                return;

            ApplyGroupWindow(groupItem);
            this.RefreshDisplayList();
            SelectedLocations = SelectedLocations;
            this.UpdateUserGroupDictionary();

            OnWindowedGroupUpdated(new WindowedGroupUpdatedEventArgs(groupItem));
        }

        internal void ApplyGroupWindow(IGridGroupItem group)
        {
            ViewModelHelper.VisitGroupItem(group, new GroupWindowVisitor<TModelType>());
        }

        private void ApplyGroupWindows()
        {
            _ignoreWindowDataUpdated = true;

            foreach (var topLevelItem in TopLevelItems)
            {
                var windowedGroupItem = (IWindowedGroupItem)topLevelItem;

                // Pulls the window back so it ends at the last child. For example, 25 children,
                // WindowSize 10 and FirstVisibleIndex 20 gives 15; 4 children gives Max(0, -6) =
                // 0. The cast requires top-level items made by CreateGroup.
                if (windowedGroupItem.FirstVisibleIndex > windowedGroupItem.ChildItems.Count - WindowSize)
                {
                    windowedGroupItem.FirstVisibleIndex = Math.Max(0, windowedGroupItem.ChildItems.Count - WindowSize);
                }

                ApplyGroupWindow(windowedGroupItem);
            }

            _ignoreWindowDataUpdated = false;
        }

        /// <summary>
        /// Visits each row and marks it visible when its index among its parent's children lies
        /// between FirstVisibleIndex and LastVisibleIndex inclusive. For example, with 15 and 24,
        /// rows 15 to 24 show. It keeps no state, so Reset returns null.
        /// </summary>
        private class GroupWindowVisitor<TModelTyope> : IGridItemVisitor
        {
            public void Visit(IGridItem item)
            {
                var rowItem = item as BaseRowItem<TModelTyope>;

                var parentGroup = rowItem.ParentItem as IWindowedGroupItem;

                var position = parentGroup.ChildItems.IndexOf(rowItem);
                var visible = position >= parentGroup.FirstVisibleIndex && position <= parentGroup.LastVisibleIndex;
                rowItem.UpdateVisibility(visible);
            }

            public object Reset(object state)
            {
                return null;
            }
        }
    }
}
