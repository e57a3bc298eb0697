/*
 * Holds column sort rules, each a property name and a direction, and the comparer that orders grid
 * rows and group headers by them. Rules can be listed by hand or parsed from a comma-separated
 * string, and cloning gives each owner its own copies. Rows are compared column by column in list
 * order, then by item key, then by display position, so two distinct rows never compare equal
 * unless they share a display index. Group headers are compared only by the rule for their own
 * grouping property. The comparer is obtained through GetComparer, which binds the view model that
 * may provide a custom value comparer per property.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties
{
    public class GridSortDescription : ICloneable
    {
        public GridSortDescription() { }

        public GridSortDescription(string propertyName, SortOrder sortOrder)
        {
            PropertyName = propertyName;
            SortOrder = sortOrder;
        }

        /// <summary>
        /// Unlike group descriptions, a sort description defaults to Ascending, so a rule created
        /// without an order still sorts.
        /// </summary>
        SortOrder _sortOrder = SortOrder.Ascending;
        public SortOrder SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public string PropertyName { get; set; }

        // Implements the interface required to ensure that this property is copied by value
        // and not by reference from one GridSortDescriptions instance to another
        public object Clone()
        {
            return MemberwiseClone();
        }

    }

    public class GridSortDescriptions : List<GridSortDescription>, ICloneable
    {
        private ItemComparison _comparer;

        public GridSortDescriptions()
        {
            _comparer = new ItemComparison(this);
        }

        // Construct a GridSortDescription from a string of fields and sort orders
        // in the format 'PropertyName SortOrder, PropertyName SortOrder ...' where SortOrder is one of
        // 'Asc' or 'Desc'.
        public GridSortDescriptions(string fields)
        {
            // This constructor does not chain to the parameterless one, so it creates the comparer
            // itself; without it GetComparer would return null.
            _comparer = new ItemComparison(this);

            // Null or empty gives an empty list. A string of only spaces is not empty, so it
            // reaches the token check below and throws.
            if (!string.IsNullOrEmpty(fields))
            {
                string[] sortProperties = fields.Trim().Split(',');
                foreach (string sortProperty in sortProperties)
                {
                    string sp = sortProperty.Trim();
                    string[] sortElements = sp.Split(' ');

                    // Every field needs exactly two tokens: "Name Asc" passes, while "Name" alone
                    // or "Name  Asc" with two spaces throws.
                    if (sortElements.Length != 2)
                    {
                        throw new ArgumentException("The sort description for each column must contain both a column name and sort order");
                    }

                    string propertyName = sortElements[0].Trim();
                    SortOrder sortOrder = SortOrder.None;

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
                    Add(new GridSortDescription { PropertyName = propertyName, SortOrder = sortOrder });
                }
            }
        }

        public bool IsSortingByPropertyName(string PropertyName)
        {
            foreach(GridSortDescription sortDescription in this)
            {
                if(sortDescription.PropertyName == PropertyName)
                {
                    return true;
                }
            }
            return false;
        }

        public GridSortDescription GetSortDescriptionForProperty(string PropertyName)
        {
            foreach(GridSortDescription sortDescription in this)
            {
                if(sortDescription.PropertyName == PropertyName)
                {
                    return sortDescription;
                }
            }
            return null;
        }



        public IGridItemComparer GetComparer(IGridViewModel viewModel)
        {
            _comparer.ViewModel = viewModel;
            // The same comparer instance is returned each time; setting ViewModel replaces the one
            // given by any earlier caller.
            return _comparer;
        }


        // Implements the interface required to ensure that the collection of GridSortDescriptions
        // is copied by value and not by reference from one ViewModel instance to another.
        public object Clone()
        {
            // The parameterless constructor gives the clone its own comparer, and each rule is
            // cloned so changes to either list stay separate.
            GridSortDescriptions retval = new GridSortDescriptions();
            foreach (GridSortDescription sortDescription in this)
            {
                retval.Add((GridSortDescription)sortDescription.Clone());
            }
            return retval;
        }

        internal class ItemComparison : IGridItemComparer
        {
            private GridSortDescriptions _sortDescriptions;

            public ItemComparison(GridSortDescriptions sortDescriptions)
            {
                _sortDescriptions = sortDescriptions;
            }

            // This property is set by the ViewModel that the wrapping GridSortDescriptions is created by
            // From the GridSortDescription.GetComparer() method
            internal IGridViewModel ViewModel { get; set; }

            #region IGridItemComparer Members

            public bool IsActive()
            {
                // Active as soon as any rule exists, whatever its direction, unlike the group
                // comparer, which also requires a sort order.
                return _sortDescriptions != null && (_sortDescriptions.Count > 0);
            }


            public bool IsComparingByColumn(string PropertyName)
            {
                return _sortDescriptions.IsSortingByPropertyName(PropertyName);
            }

            public IGridItemComparer CopyWithColumnRemoved(string PropertyName)
            {
                // The new list holds the same description objects, not clones, so changing a
                // rule's SortOrder affects both lists; the returned comparer is bound to this
                // comparer's view model.
                GridSortDescriptions newSortDescriptions = new GridSortDescriptions();
                foreach (GridSortDescription existingSortDescription in _sortDescriptions)
                {
                    if (!(existingSortDescription.PropertyName.Equals(PropertyName)))
                    {
                        newSortDescriptions.Add(existingSortDescription);
                    }
                }

                return newSortDescriptions.GetComparer(this.ViewModel);
            }

            #endregion


            public int Compare(IGridItem item1, IGridItem item2)
            {
                // Both items are taken to be the same kind; item2 is cast to the type of item1.
                if (item1 is IGridRowItem)
                {
                    IGridRowItem row1 = (IGridRowItem)item1;
                    IGridRowItem row2 = (IGridRowItem)item2;

                    if (_sortDescriptions != null)
                    {
                        // First try sorting by column values
                        foreach (GridSortDescription sortDescription in _sortDescriptions)
                        {
                            // Rules are applied in list order and the first one giving a nonzero
                            // result decides, so later rules only break ties of earlier ones.
                            object value1 = row1[sortDescription.PropertyName];
                            object value2 = row2[sortDescription.PropertyName];

                            int sortComparison = CompareValues(value1, row1.WrappedObject, value2, row2.WrappedObject, sortDescription);
                            if (sortComparison != 0)
                            {
                                return sortComparison;
                            }
                        }
                    }

                    // Rows equal on every column fall back to their item keys when both are
                    // IComparable.
                    System.IComparable key1 = row1.ItemKey as IComparable;
                    System.IComparable key2 = row2.ItemKey as IComparable;

                    if (key1 != null && key2 != null)
                    {
                        int compResult = key1.CompareTo(key2);
                        if (compResult != 0)
                        {
                            return compResult;
                        }
                        else
                        {
                            // Equal keys keep the current display order: indexes 3 and 7 give -4,
                            // so the row shown first stays first.
                            return row1.DisplayListIndex - row2.DisplayListIndex;
                        }
                    }
                    else
                    {
                        // We couldn't get an ItemKey - if they're the same item then don't sort, otherwise
                        // treat them as the same. This should only happen for rows in a group if no
                        // other sorting rules are specified.
                        return row1.DisplayListIndex - row2.DisplayListIndex;
                    }
                }
                else if (item1 is IGridGroupItem)
                {
                    IGridGroupItem groupItem1 = (IGridGroupItem)item1;
                    IGridGroupItem groupItem2 = (IGridGroupItem)item2;

                    string propertyName = groupItem1.GroupInstanceValue.GroupDescription.PropertyName;

                    if (_sortDescriptions != null)
                    {
                        // First try sorting by column values
                        foreach (GridSortDescription sortDescription in _sortDescriptions)
                        {
                            // Only the first rule for the header's own grouping property is used;
                            // rules on other columns are ignored, and with none the headers
                            // compare equal.
                            if (sortDescription.PropertyName.Equals(propertyName))
                            {
                                object value1 = groupItem1.GroupInstanceValue.Value;
                                object value2 = groupItem2.GroupInstanceValue.Value;

                                return CompareValues(value1, null, value2, null, sortDescription);
                            }
                        }
                    }

                    // No column sort values found - treat them as the same value
                    return 0;
                }

                // Items that are neither rows nor group headers are treated as equal.
                return 0;
            }


            private int CompareValues(object val1, object modelObject1, object val2, object modelObject2, GridSortDescription sort)
            {

                // See if there is a custom sort comparer for the column
                int sortResult;
                // ViewModel must already be set through GetComparer, because the property
                // configuration is read on every comparison.
                PropertyConfig propertyConfig = this.ViewModel.GetPropertyConfig(sort.PropertyName);
                if (propertyConfig?.SortValueComparer != null)
                {
                    sortResult = propertyConfig.SortValueComparer(val1, modelObject1, val2, modelObject2);
                }
                else
                {
                    // Empty strings are treated as null so blank cells sort together with missing
                    // values.
                    string str1 = val1 as string;
                    if (str1 != null && string.IsNullOrEmpty(str1))
                    {
                        val1 = null;
                    }
                    string str2 = val2 as string;
                    if (str2 != null && string.IsNullOrEmpty(str2))
                    {
                        val2 = null;
                    }

                    // Nulls sort after non-null values: null against 5 gives 1 in Ascending, so 5
                    // comes first.
                    if (val1 == null && val2 != null)
                    {
                        sortResult = 1;
                    }
                    else if (val1 != null && val2 == null)
                    {
                        sortResult = -1;
                    }
                    else if (val1 == null && val2 == null)
                    {
                        sortResult = 0;
                    }
                    else if (val1 is IComparable)
                    {
                        sortResult = ((IComparable)val1).CompareTo(val2);
                    }
                    else
                    {
                        // Values that do not implement IComparable are compared by their ToString
                        // text.
                        string cv1 = val1 == null ? "" : val1.ToString();
                        string cv2 = val2 == null ? "" : val2.ToString();
                        sortResult = cv1.CompareTo(cv2);
                    }
                }

                // Any order other than Ascending reverses the result, so nulls come first when
                // sorting in Descending order.
                if (sort.SortOrder != SortOrder.Ascending)
                {
                    return -sortResult;
                }
                return sortResult;
            }

        }
    }


}
