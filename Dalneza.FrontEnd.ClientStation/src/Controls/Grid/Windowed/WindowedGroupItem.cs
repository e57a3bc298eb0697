/*
 * A group row whose children are shown through a movable window. Its offset lives in a
 * WindowedGroupData fetched from the parent WindowedObjectViewModel by the group's path, and the
 * window size comes from that view model. Setting FirstVisibleIndex clamps and stores the offset,
 * then calls WindowDataUpdated. After the base class updates child visibility, the view model's
 * ApplyGroupWindow is applied to this group.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
#pragma warning disable 1591
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed
{
    public class WindowedGroupItem<TModelType> : BaseGroupItem<TModelType>, IWindowedGroupItem
    {
        internal WindowedObjectViewModel<TModelType> ParentWindowedViewModel
        {
            // Hard cast, so the parent view model must be a WindowedObjectViewModel or these
            // members throw.
            get { return (WindowedObjectViewModel<TModelType>)ParentViewModel; }
        }

        public int FirstVisibleIndex // offset
        {
            get { return ParentWindowedViewModel.GetDataForGroup((GroupInstanceValuePath)ItemKey).FirstIndexOffset; }
            set
            {
                // Clamps to 0..Count-WindowSize; e.g. 12 children with a window of 5 allow offsets
                // 0 to 7, and fewer children than the window pin the offset at 0.
                int maxWindowOffset = Math.Max(0, ChildItems.Count - WindowSize);
                if (value < 0) value = 0;
                if (value > maxWindowOffset)
                    value = maxWindowOffset;
                WindowedGroupData data = ParentWindowedViewModel.GetDataForGroup((GroupInstanceValuePath)ItemKey);
                data.FirstIndexOffset = value;
                ParentWindowedViewModel.WindowDataUpdated(this);
            }
        }

        public int WindowSize
        {
            get
            {
                return ParentWindowedViewModel.WindowSize;
            }
        }

        public bool CanScrollDown
        {
            // True while rows remain below the window; with offset 7, window 5 and 12 children, 12
            // < 12 is false.
            get { return FirstVisibleIndex + WindowSize < ChildItems.Count; }
        }

        public bool CanScrollUp
        {
            get { return FirstVisibleIndex > 0; }
        }

        public int LastVisibleIndex
        {
            // Can point past the last child when the group has fewer children than the window
            // size.
            get { return FirstVisibleIndex + WindowSize - 1; }
        }


        public WindowedGroupItem(IList<GroupInstanceValue> instanceValuePath, BaseGroupItem<TModelType> parentGroup,
            BaseViewModel<TModelType> parentViewModel, IGridItemComparer defaultGroupComparer)
            : base(instanceValuePath, parentGroup, parentViewModel, defaultGroupComparer)
        {
        }

        /// <summary>
        /// Sets the visibility and highlights of all of the child items.
        /// </summary>
        protected override void UpdateChildrenVisibilityAndHighlight()
        {
            base.UpdateChildrenVisibilityAndHighlight();
            ParentWindowedViewModel.ApplyGroupWindow(this);
        }
    }
}
#pragma warning restore 1591
