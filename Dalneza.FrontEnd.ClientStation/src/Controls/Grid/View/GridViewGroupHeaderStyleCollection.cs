using System;
using System.ComponentModel;
using System.Drawing;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// A collection of the configuration of how Group Headers should be displayed.
    /// The index of each entry in the series corresponds to the group level.
    /// For example, if the Style for Group Header AA is at the index 1, then utilize
    /// the first GroupHeaderStyle for the second grouped column.
    /// All GroupHeaderStyles are grabbed from this GroupHeaderStyleCollection. If there is no
    /// GroupHeaderStyle for a grouped column, then use the last GroupHeaderStyle in this
    /// collection. Examples:
    /// (1) If we have column A grouped, but GroupHeaderStyles is empty, use the default 1st and
    /// default 2nd GroupHeaderStyles, respectively.
    /// (2) If we have column A and B grouped, but GroupHeaderStyles only have one entry, use the
    /// user-defined GroupHeaderStyle for column A, but use the default 2nd GroupHeaderStyle for
    /// column B.
    /// (3) If we have column A, B, and C grouped, and and GroupHeaderStyles only have two entries,
    /// use the user-defined 1st GroupHeaderStyle for column A, and the user-defined 2nd
    /// GroupHeaderStyle for column B and C.
    /// </summary>
    public class GridViewGroupHeaderStyleCollection : System.ComponentModel.BindingList<GridViewGroupHeaderStyle>, System.ICloneable        
    {
        private static readonly GridViewGroupHeaderStyle s_defaultGroupHeaderStyle1 =
            new GridViewGroupHeaderStyle
            {
                HeaderType = GroupHeaderType.FullWidth,
                RowHeight = 20,
                BackColor = Color.White,
                ForeColor = Color.Black
            };

        private static readonly GridViewGroupHeaderStyle s_defaultGroupHeaderStyle2 =
            new GridViewGroupHeaderStyle
            {
                HeaderType = GroupHeaderType.Indented,
                RowHeight = 20,
                BackColor = Color.White,
                ForeColor = Color.Black
            };

        public GridViewGroupHeaderStyleCollection()
        {
            Reset();
        }

        public void Reset()
        {
            Clear();
            // Clones are added rather than the shared static instances, which IsDefault compares
            // against.
            Add(s_defaultGroupHeaderStyle1.Clone() as GridViewGroupHeaderStyle);
            Add(s_defaultGroupHeaderStyle2.Clone() as GridViewGroupHeaderStyle);
        }

        /// <summary>
        /// Returns the indent of the deepest currently grouped level, or 0 when there are no group
        /// descriptions.
        /// </summary>
        public int GetMaximumIndentForCurrentGroups(GridGroupDescriptions groupDescriptions)
        {
            if (groupDescriptions != null)
            {
                // With no groups this asks for index -1, the loop runs zero times, and the result
                // is 0.
                return GetIndentForGroup(groupDescriptions.Count - 1);
            }
            return 0;
        }

        public int GetIndentForGroup(int groupIndex)
        {
            int indent = 0;
            bool groupOneIsFullWidth = false;

            // The first group being full-width means the second group adds no indent. Example:
            // three groups whose styles all use the indented tree, the first being FullWidth: i=0
            // gives 1, i=1 is skipped, i=2 gives 2, so the result is 2.
            for (int i = 0; i <= groupIndex; i++)
            {
                GridViewGroupHeaderStyle groupHeaderStyle = GetConfiguredStyleForGroup(i);
                if ((groupHeaderStyle != null) && (groupHeaderStyle.UsesIndentedExpandCollapseTree == true))
                {
                    //remember whether the first group is full-width
                    if ((i == 0) && (groupHeaderStyle.HeaderType == GroupHeaderType.FullWidth))
                    {
                        groupOneIsFullWidth = true;
                    }

                    if ((i == 1) && (groupOneIsFullWidth == true))
                    {
                        //the second group adds no indent after a full-width first group
                    }
                    else
                    {
                        indent++;
                    }
                }
            }

            return indent;
        }

        /// <summary>
        /// Get the Style associated with the group index on the configures styles
        /// </summary>
        /// <param name="groupIndex"></param>
        /// <returns></returns>
        public GridViewGroupHeaderStyle GetConfiguredStyleForGroup(int groupIndex)
        {
            // An empty collection yields null rather than a style.
            if (Count == 0)
            {
                return null;
            }

            // Any level beyond the configured entries reuses the last entry. groupIndex must not
            // be negative.
            if (groupIndex > Count - 1)
            {
                return this[Count - 1];
            }
            return this[groupIndex];
        }

        public GridViewGroupHeaderStyle GetComputedStyleForGroup(GridView gridView, IGridGroupItem group)
        {
            // Level is 1-based, while the style index is 0-based.
            int groupIndex = group.GroupInstanceValue.Level - 1;
            GridViewGroupHeaderStyle groupStyle = GetComputedStyleForGroup(gridView, groupIndex);

            // If this is the first  group, then we don't want to draw the top border
            // so we remove the single border style.
            if (group.DisplayListIndex == 0)
            {
                GridViewBorderStyle borderStyle = groupStyle.BorderStyle;
                if (borderStyle.Top == CellBorderStyle.Single)
                {
                    borderStyle.Top = CellBorderStyle.None;
                }
            }
            return groupStyle;
        }

        public GridViewGroupHeaderStyle GetComputedStyleForGroup(GridView gridView, int groupIndex)
        {

            var groupStyleComputed = new GridViewGroupHeaderStyle();

            // This is set before any merge and never reset here, so the returned style keeps it.
            groupStyleComputed.IsSuppressPropertyChange = true;

            //first, populate the computed group style using the grid's default style
            groupStyleComputed.Merge(gridView.DefaultCellStyle);

            //then, populate the computed group using the group header styles
            GridViewGroupHeaderStyle groupStyleConfiured = GetConfiguredStyleForGroup(groupIndex);
            if (groupStyleConfiured != null)
            {
                groupStyleComputed.Merge(groupStyleConfiured);
            }

            // If the group header does not have a font specified, pickup it to the grid's font up PBI 1569
            if (groupStyleComputed.Font == null)
            {
                groupStyleComputed.Font = gridView.Font;
            }
            return groupStyleComputed;
        }

        public bool IsDefault()
        {
            // The collection is default only with exactly these two entries, in this order.
            return ((Count == 2) &&
                                       (s_defaultGroupHeaderStyle1.Equals(this[0])) &&
                                       (s_defaultGroupHeaderStyle2.Equals(this[1])));
        }

        public bool CustomRowHeightsConfigured()
        {
            // An empty collection reports no custom heights.
            foreach (GridViewGroupHeaderStyle style in this)
            {
                if (!style.IsPropertyDefault(GridViewStyle.StyleProperty.RowHeight))
                {
                    return true;
                }
            }
            return false;
        }

        #region ICloneable Members

        public object Clone()
        {
            // The constructor calls Reset, which adds the two defaults. Without the Clear below, a
            // clone of a two-entry collection would hold four entries.
            var ret = new GridViewGroupHeaderStyleCollection();
            ret.Clear();
            foreach (GridViewGroupHeaderStyle style in this)
            {
                ret.Add(style.Clone() as GridViewGroupHeaderStyle);
            }
            return ret;
        }

        #endregion

        public static bool operator ==(GridViewGroupHeaderStyleCollection lhs, GridViewGroupHeaderStyleCollection rhs)
        {
            // Two nulls compare equal, and null never equals an instance.
            if (ReferenceEquals(rhs, null))
            {
                return (ReferenceEquals(lhs, null));
            }
            if (ReferenceEquals(lhs, null))
            {
                return false;
            }
            return (lhs.Equals(rhs));
        }

        public static bool operator !=(GridViewGroupHeaderStyleCollection lhs, GridViewGroupHeaderStyleCollection rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GridViewGroupHeaderStyleCollection);
        }

        // IEquatable<BindingList<GridViewGroupHeaderStyle>> version of equals
        // does not call the base class equals because that equals will return
        // false in many cases where the objects are equal.
        public bool Equals(GridViewGroupHeaderStyleCollection other)
        {
            if (ReferenceEquals(other, null)) // quick check for null
            {
                return false;
            }
            if (ReferenceEquals(this, other)) // object compared to itself
            {
                return true;
            }
            // The comparison is positional, so the same styles in a different order are not equal.
            if (this.Count == other.Count)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (!this[i].Equals(other[i]))
                    {
                        return false;
                    }
                }
                return true;
            }

            // if we get past the null, object identity, count and individual items checks
            // without returning true, then the objects are not equal
            return false;
        }

        public override int GetHashCode()
        {
            // does not do anything different from base as it exists here only for completeness
            // and to increase human-readability in a code review.
            // Note that we aren't supposed to use this in any case.
            return base.GetHashCode();
        }
    }
}
