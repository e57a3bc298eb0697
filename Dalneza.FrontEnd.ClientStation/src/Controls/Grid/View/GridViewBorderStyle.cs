/*
 * Holds the cell border style of each side of a grid view, and turns it into a WinForms
 * DataGridViewAdvancedBorderStyle for drawing. Setting All writes every side at once. Setting one
 * side clears All and turns any side not yet set into None, so a partly specified style draws no
 * border on the other sides. Merge lets the sides that another style has set override the sides of
 * a copy of this one. Each setter that changes a value calls OnPropertyChanged with a null name.
 * Equality and hashing both use all five values, All included.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Represents a collection of border styles for a control.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GridViewBorderStyle : NotifyPropertyChangedBase, IMergeable<GridViewBorderStyle>, ICloneable
    {
        /// <summary>
        /// Both NotSet and None map to the grid's None, so an unset side and an explicitly empty
        /// side draw the same way. CreateDGVBorderStyle indexes this table directly for each side.
        /// </summary>
        private static readonly Dictionary<CellBorderStyle, DataGridViewAdvancedCellBorderStyle> s_styleMapping;

        /// <summary>
        /// Holds the last value given to All. Any change through a single-side setter resets it to
        /// NotSet, even if all four sides then agree.
        /// </summary>
        private CellBorderStyle _all = CellBorderStyle.NotSet;
        private CellBorderStyle _left = CellBorderStyle.NotSet;
        private CellBorderStyle _right = CellBorderStyle.NotSet;
        private CellBorderStyle _top = CellBorderStyle.NotSet;
        private CellBorderStyle _bottom = CellBorderStyle.NotSet;

        /// <exclude />
        static GridViewBorderStyle()
        {
            s_styleMapping = new Dictionary<CellBorderStyle, DataGridViewAdvancedCellBorderStyle>();
            s_styleMapping.Add(CellBorderStyle.NotSet, DataGridViewAdvancedCellBorderStyle.None);
            s_styleMapping.Add(CellBorderStyle.Single, DataGridViewAdvancedCellBorderStyle.Single);
            s_styleMapping.Add(CellBorderStyle.None, DataGridViewAdvancedCellBorderStyle.None);
        }

        /// <summary>
        /// Get/Set the value of the style of all four borders in the cell style object.
        /// <para>
        /// If a single border has been set afterwards, the border
        /// style for this property is CellBorderStyle.NotSet.
        /// </para>
        /// </summary>
        [DefaultValue(CellBorderStyle.NotSet)]
        public CellBorderStyle All
        {
            get
            {
                return _all;
            }
            set
            {
                // No equality check here, unlike SetProperty, so assigning the current value still
                // raises a notification. Assigning NotSet also clears every side, so
                // IsNotSpecified becomes true.
                _all = value;
                _left = value;
                _right = value;
                _top = value;
                _bottom = value;
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Get/Set the value of the style of the left border in the cell style object.
        /// </summary>
        [DefaultValue(CellBorderStyle.NotSet)]
        public CellBorderStyle Left
        {
            get
            {
                return _left;
            }
            set
            {
                SetProperty(ref _left, value);
            }
        }

        /// <summary>
        /// Get/Set the value of the style of the right border in the cell style object.
        /// </summary>
        [DefaultValue(CellBorderStyle.NotSet)]
        public CellBorderStyle Right
        {
            get
            {
                return _right;
            }
            set
            {
                SetProperty(ref _right, value);
            }
        }

        /// <summary>
        /// Get/Set the value of the style of the top border in the cell style object.
        /// </summary>
        [DefaultValue(CellBorderStyle.NotSet)]
        public CellBorderStyle Top
        {
            get
            {
                return _top;
            }
            set
            {
                SetProperty(ref _top, value);
            }
        }

        /// <summary>
        /// Get/Set the value of the style of the bottom border in the cell style object.
        /// </summary>
        [DefaultValue(CellBorderStyle.NotSet)]
        public CellBorderStyle Bottom
        {
            get
            {
                return _bottom;
            }
            set
            {
                SetProperty(ref _bottom, value);
            }
        }

        /// <summary>
        /// indicates whether no border style was specified
        /// </summary>
        [Browsable(false)]
        public bool IsNotSpecified
        {
            get
            {
                // Reads only the four sides and ignores _all. The All setter copies its value into
                // every side, so the sides alone are enough.
                return
                    _left == CellBorderStyle.NotSet &&
                    _right == CellBorderStyle.NotSet &&
                    _top == CellBorderStyle.NotSet &&
                    _bottom == CellBorderStyle.NotSet;
            }
        }

        /// <summary>
        /// Shared setter for the four sides. For example, on a fresh instance, Left = Single sets
        /// _left to Single and _all to NotSet, and the other three sides become None. Setting Left
        /// back to NotSet afterwards leaves the others at None, so the style stays specified.
        /// </summary>
        private void SetProperty(ref CellBorderStyle property, CellBorderStyle value)
        {
            // An unchanged value returns early, with no notification and with _all kept.
            if (property != value)
            {
                property = value;

                _all = CellBorderStyle.NotSet;

                // Only a real value fills in the unset sides. Setting a side to NotSet leaves the
                // others as they are.
                if (value != CellBorderStyle.NotSet)
                {
                    if (_left == CellBorderStyle.NotSet)
                    {
                        _left = CellBorderStyle.None;
                    }
                    if (_right == CellBorderStyle.NotSet)
                    {
                        _right = CellBorderStyle.None;
                    }
                    if (_top == CellBorderStyle.NotSet)
                    {
                        _top = CellBorderStyle.None;
                    }
                    if (_bottom == CellBorderStyle.NotSet)
                    {
                        _bottom = CellBorderStyle.None;
                    }
                }

                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Builds the object the grid uses for drawing. A fully unspecified style gives None on
        /// every side.
        /// </summary>
        internal DataGridViewAdvancedBorderStyle CreateDGVBorderStyle()
        {
            if (IsNotSpecified)
            {
                return new DataGridViewAdvancedBorderStyle
                {
                    All = DataGridViewAdvancedCellBorderStyle.None
                };
            }

            // A side still at NotSet can only appear here next to other sides that are specified.
            // That happens after All = NotSet followed by explicit side values, or after Merge. It
            // maps to None like an explicit None.
            return new DataGridViewAdvancedBorderStyle
            {
                Left = s_styleMapping[_left],
                Right = s_styleMapping[_right],
                Top = s_styleMapping[_top],
                Bottom = s_styleMapping[_bottom]
            };
        }

        /// <summary>
        /// Copies the fields directly, skipping the setters. The copy keeps _all and the sides
        /// exactly as they are, and no notification is raised.
        /// </summary>
        object ICloneable.Clone()
        {
            var result = new GridViewBorderStyle();
            result._all = _all;
            result._bottom = _bottom;
            result._left = _left;
            result._right = _right;
            result._top = _top;
            return result;
        }

        /// <summary>
        /// Returns a GridViewBorderStyle with the properties from the objectToMerge
        /// Properties that are not set in the objectToMerge, are kept
        /// </summary>
        /// <param name="objectToMerge"></param>
        /// <returns></returns>
        public GridViewBorderStyle Merge(GridViewBorderStyle objectToMerge)
        {
            // The result starts as a copy of this style. Only the sides are merged, so _all always
            // comes from this style. Because None is not NotSet, a merged style set through one
            // side overrides all four sides. For example, merging Top = Single into All = Single
            // gives Top Single, the other sides None, and _all still Single.
            var result = ((ICloneable)this).Clone() as GridViewBorderStyle;
            MergeProperty(ref result._left, objectToMerge.Left);
            MergeProperty(ref result._right, objectToMerge.Right);
            MergeProperty(ref result._top, objectToMerge.Top);
            MergeProperty(ref result._bottom, objectToMerge.Bottom);

            return result;
        }

        private void MergeProperty(ref CellBorderStyle property, CellBorderStyle propertyToMerge)
        {
            if (propertyToMerge != CellBorderStyle.NotSet)
            {
                // Only NotSet counts as absent. None overrides a Single side.
                property = propertyToMerge;
            }
        }

        /// <summary>
        /// The casts to object stop these null checks from calling this operator again. Two nulls
        /// are equal, and null is never equal to an instance.
        /// </summary>
        public static bool operator ==(GridViewBorderStyle lhs, GridViewBorderStyle rhs)
        {
            if ((object)rhs == null)
            {
                return (object)lhs == null;
            }

            if ((object)lhs == null)
            {
                return false;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(GridViewBorderStyle lhs, GridViewBorderStyle rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GridViewBorderStyle);
        }

        /// <summary>
        /// Here other == null goes through the overloaded operator, which returns true for a null
        /// other. All is compared too, so styles with the same four sides but a different All are
        /// not equal.
        /// </summary>
        public bool Equals(GridViewBorderStyle other)
        {
            if(other == null)
            {
                return false;
            }

            if(ReferenceEquals(this, other))
            {
                return true;
            }

            if(!other.All.Equals(this.All))
            {
                return false;
            }

            if (!other.Bottom.Equals(this.Bottom))
            {
                return false;
            }

            if (!other.Left.Equals(this.Left))
            {
                return false;
            }

            if (!other.Right.Equals(this.Right))
            {
                return false;
            }

            if (!other.Top.Equals(this.Top))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Combines the same five values as Equals with the factor 31, so equal styles get equal
        /// hashes. In the default unchecked context, any overflow wraps around.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 1;

            hash = (31 * hash) + this.All.GetHashCode();
            hash = (31 * hash) + this.Bottom.GetHashCode();
            hash = (31 * hash) + this.Left.GetHashCode();
            hash = (31 * hash) + this.Right.GetHashCode();
            hash = (31 * hash) + this.Top.GetHashCode();

            return hash;
        }

        public override string ToString()
        {
            // Returns a fixed text, not the border values.
            return "GridViewBorderStyle";
        }
    }
}
