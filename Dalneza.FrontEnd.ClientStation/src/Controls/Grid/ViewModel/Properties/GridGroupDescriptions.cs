/*
 * Turns a list of group levels, each a property name with an optional sort order, into grouping
 * rules and a comparer that orders group headers by their values. GridGroupDescriptions can be
 * built by hand or parsed from a comma-separated string, and it clones deeply so each holder gets
 * independent descriptions. The comparer is made once per collection and keeps a reference back to
 * it, so it always reads the current levels. Callers get it through GetComparer, which first binds
 * it to the view model whose property configuration may supply a custom value comparer.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties
{
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public class GridGroupDescription : ICloneable
    {
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        /// <summary>
        /// Each new description starts with the UserGroupOther resource string as its null label;
        /// only the constructors that take displayValueIfNull replace it, so the parsing
        /// constructor keeps the default.
        /// </summary>
        public string DisplayValueIfNull { get; set; } = Strings.UserGroupOther;

        public GridGroupDescription() { }

        public GridGroupDescription(string propertyName)
        {
            PropertyName = propertyName;
        }

        public GridGroupDescription(string propertyName, SortOrder sortOrder)
        {
            PropertyName = propertyName;
            SortOrder = sortOrder;
        }

        public GridGroupDescription(string propertyName, SortOrder sortOrder, string displayValueIfNull)
        {
            PropertyName = propertyName;
            SortOrder = sortOrder;
            DisplayValueIfNull = displayValueIfNull;
        }

        public GridGroupDescription(string propertyName, SortOrder sortOrder, string displayValueIfNull, bool hideIfOnlyNullGroupHasItems)
        {
            PropertyName = propertyName;
            SortOrder = sortOrder;
            DisplayValueIfNull = displayValueIfNull;
            HideIfOnlyNullGroupHasItems = hideIfOnlyNullGroupHasItems;
        }

        public string PropertyName { get; set; }
        public bool HideIfOnlyNullGroupHasItems{ get; set; }
        public SortOrder SortOrder { get; set; }

        // Implements the interface required to ensure that this property is copied by value
        // and not by reference from one GridGroupDescriptions instance to another
        public object Clone()
        {
            // A shallow copy is enough here because every instance member is a string, an enum or
            // a bool, so changing the copy's properties never touches the source.
            return MemberwiseClone();
        }

    }

    public class GridGroupDescriptions : List<GridGroupDescription>, ICloneable
    {
        /// <summary>
        /// Created once, in the parameterless constructor, and tied to this list, so descriptions
        /// added or removed later are seen by every comparer already handed out.
        /// </summary>
        private readonly GroupComparison _comparer;

        public GridGroupDescriptions()
        {
            _comparer = new GroupComparison(this);
        }

        // Construct a GridGroupDescription from a string of property anmes and sort orders
        // in the format 'PropertyName SortOrder, PropertyName SortOrder ...' where SortOrder is one of
        // 'Asc' or 'Desc'.
        public GridGroupDescriptions(string fields) : this()
        {
            // Clean any excess whitespace for safety in parsing
            fields = fields.Trim();

            // fields must not be null, since it is trimmed before this check; a string of only
            // spaces trims to empty and leaves the collection empty.
            if (!string.IsNullOrEmpty(fields))
            {
                string[] sortProperties = fields.Trim().Split(',');
                foreach (string sortProperty in sortProperties)
                {
                    string sp = sortProperty.Trim();
                    // Name and order must be separated by exactly one space: "Name  Asc" splits
                    // into "Name", "" and "Asc", and the empty second token fails the order check
                    // below and throws.
                    string[] sortElements = sp.Split(' ');

                    string propertyName = sortElements[0].Trim();
                    // A field with no order token stays None, so "Region, Date Desc" yields Region
                    // with None and Date with Descending.
                    SortOrder sortOrder = SortOrder.None;
                    if (sortElements.Length > 1)
                    {
                        string order = sortElements[1].Trim().ToLower();
                        if (order == "asc")
                        {
                            sortOrder = SortOrder.Ascending;
                        }
                        else if (order == "desc")
                        {
                            sortOrder = SortOrder.Descending;
                        }
                        else
                        {
                            throw new ArgumentException("Unknown sort order: " + order);
                        }
                    }
                    Add(new GridGroupDescription { PropertyName = propertyName, SortOrder = sortOrder });
                }
            }
        }

        public bool IsGroupingByPropertyName(string PropertyName)
        {
            return GetGroupDescriptionByPropertyName(PropertyName) != null;
        }

        public bool IsSortingByGroup(string PropertyName)
        {
            foreach(GridGroupDescription groupDescription in this)
            {
                if(groupDescription.PropertyName == PropertyName)
                {
                    // Only the first description with that name counts; a property that is grouped
                    // but has SortOrder None returns false, as does one not grouped at all.
                    return (groupDescription.SortOrder != SortOrder.None);
                }
            }
            return false;
        }

        public GridGroupDescription GetGroupDescriptionByPropertyName(string PropertyName)
        {
            foreach(GridGroupDescription groupDescription in this)
            {
                if(groupDescription.PropertyName == PropertyName)
                {
                    return groupDescription;
                }
            }
            return null;
        }


        // Implements the interface required to ensure that the collection of GridGroupDescriptions
        // is copied by value and not by reference from one ViewModel instance to another.
        public object Clone()
        {
            // The clone's own constructor gives it a fresh comparer bound to the clone, and each
            // description is cloned, so edits on either side never leak into the other.
            GridGroupDescriptions retval = new GridGroupDescriptions();
            foreach (GridGroupDescription groupDescription in this)
            {
                retval.Add((GridGroupDescription)groupDescription.Clone());
            }
            return retval;
        }

        // This method is called by the ViewModel to get an instance of the GroupComparison, initializing it
        // with the required ViewModel. 
        public IGridItemComparer GetComparer(IGridViewModel viewModel)
        {
            // Every call returns the same comparer instance and overwrites its ViewModel, so the
            // view model passed last is the one all holders of this comparer use.
            _comparer.ViewModel = viewModel;
            return _comparer;
        }

        // Inner class used to provide comparison information for sorting
        private class GroupComparison : IGridItemComparer
        {
            private GridGroupDescriptions _groupDescriptions;

            public GroupComparison(GridGroupDescriptions groupDescriptions)
            {
                _groupDescriptions = groupDescriptions;
            }

            // This property is set by the ViewModel that the wrapping GridGroupsDescriptions is applied to
            internal IGridViewModel ViewModel { get; set; }

            /// <summary>
            /// Active only when at least one level has a sort order; a collection whose levels are
            /// all None, or an empty one, reports inactive.
            /// </summary>
            public bool IsActive()
            {
                if(_groupDescriptions != null)
                {
                    foreach(GridGroupDescription groupDescription in _groupDescriptions)
                    {
                        if(groupDescription.SortOrder != SortOrder.None)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            public bool IsComparingByColumn(string PropertyName)
            {
                return _groupDescriptions.IsSortingByGroup(PropertyName);
            }

            public IGridItemComparer CopyWithColumnRemoved(string PropertyName)
            {
                throw new NotSupportedException();
            }
            public int Compare(IGridItem x, IGridItem y)
            {
                IGridGroupItem group1 = x as IGridGroupItem;
                IGridGroupItem group2 = y as IGridGroupItem;

                // Both items must be group headers of the same grouping level; anything else
                // throws rather than producing an order.
                if (group1 == null || group2 == null)
                {
                    throw new ArgumentException("Can only compare IGridGroupItems with GroupDescriptions comparer");
                }

                if (group1.GroupInstanceValue.GroupDescription.PropertyName != group2.GroupInstanceValue.GroupDescription.PropertyName)
                {
                    throw new ArgumentException("GroupDescriptions comparer can only compare groups with the same column name");
                }

                string PropertyName = group1.GroupInstanceValue.GroupDescription.PropertyName;
                // The level is looked up by name in the current list, so the first description
                // with that name decides the direction.
                GridGroupDescription gridGroupDescription = _groupDescriptions.GetGroupDescriptionByPropertyName(PropertyName);

                // If there is no sort direction specified for this property then return 0 for items
                // of equal grouping
                if (gridGroupDescription == null || gridGroupDescription.SortOrder == SortOrder.None)
                {
                    return 0;
                }

                int sortComparison = 0;

                object value1 = group1.GroupInstanceValue.Value;
                object value2 = group2.GroupInstanceValue.Value;

                // See if there is a custom comparer for this property
                PropertyConfig propertyConfig = this.ViewModel.GetPropertyConfig(gridGroupDescription.PropertyName);
                if (propertyConfig?.SortValueComparer != null)
                {
                    sortComparison = propertyConfig.SortValueComparer(value1, null, value2, null);
                }
                else
                {

                    // A value that is not IComparable becomes null here, so it sorts together with
                    // null and empty groups.
                    IComparable comparable1 = value1 as IComparable;
                    IComparable comparable2 = value2 as IComparable;

                    // Empty strings are treated as null so that a blank group and a missing value
                    // land in the same position.
                    if (comparable1 is string && string.IsNullOrEmpty((string)comparable1))
                    {
                        comparable1 = null;
                    }
                    if (comparable2 is string && string.IsNullOrEmpty((string)comparable2))
                    {
                        comparable2 = null;
                    }

                    // Nulls sort after non-null values: comparing null with "B" gives 1, so "B"
                    // comes first when ascending.
                    if (comparable1 == null && comparable2 != null)
                    {
                        sortComparison = 1;
                    }
                    else if (comparable1 != null && comparable2 == null)
                    {
                        sortComparison = -1;
                    }
                    else if (comparable1 == null && comparable2 == null)
                    {
                        sortComparison = 0;
                    }
                    else
                    {
                        sortComparison = comparable1.CompareTo(comparable2);
                    }
                }

                // Any order other than Ascending reverses the result, nulls included, so in
                // Descending the null group from the example above moves to the front.
                if (gridGroupDescription.SortOrder != SortOrder.Ascending)
                {
                    return -sortComparison;
                }
                return sortComparison;
            }
        }

    }
}
