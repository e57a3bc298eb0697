/*
 * Orders ribbon group adapters for sorting, first by the integer value of their menu item
 * priority, then by sort order with the larger value first when priorities tie.
 */
using Dalneza.FrontEnd.ClientStation.Menus;
using System.Windows.Controls.Ribbon;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    public class RibbonGroupAdapterByPriorityDescThenSortOrderDesc : IComparer<RibbonGroupAdapter>
    {
        /// <summary>
        /// The constructor is private, so callers share the single Instance.
        /// </summary>
        private RibbonGroupAdapterByPriorityDescThenSortOrderDesc() { }
        public static readonly RibbonGroupAdapterByPriorityDescThenSortOrderDesc Instance =
                                                                new RibbonGroupAdapterByPriorityDescThenSortOrderDesc();
        int IComparer<RibbonGroupAdapter>.Compare(RibbonGroupAdapter source, RibbonGroupAdapter target)
        {
            if (source.MenuItem.Priority == target.MenuItem.Priority)
            {
                // With equal priorities, SortOrder 5 against 2 gives 2 - 5 = -3, so the group with
                // 5 comes first.
                return target.MenuItem.SortOrder - source.MenuItem.SortOrder;
            }
            else
            {
                // Priority 1 against 3 gives Math.Sign(-2) = -1, so the smaller integer priority
                // comes first.
                return Math.Sign((int)source.MenuItem.Priority - (int)target.MenuItem.Priority);
            }
        }
    }
}
