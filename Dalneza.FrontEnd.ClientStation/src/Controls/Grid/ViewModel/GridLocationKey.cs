/*
 * Supplies value-equality keys for grid cells and group levels. WeakReferenceWithEquality keeps
 * boxed values and strings strongly, holds other objects weakly, and compares them by their
 * targets' Equals. GridLocationKey pairs a row key, held through that wrapper, with a property
 * name. Once a row item is collected, the key reads back a null ItemKey. GroupInstanceValue names
 * a group by property name and grouped value and records its depth in a parent chain. Each ==
 * operator handles nulls by reference and then defers to the typed Equals.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    /// <summary>
    /// Compares by target rather than by wrapper, so two wrappers around equal objects are equal.
    /// </summary>
    class WeakReferenceWithEquality
    {
        private System.WeakReference _weakReference;
        private object _strongReference;

        public WeakReferenceWithEquality(object target)
        {
            // The target must be non-null because GetType is called on it. A boxed value has no
            // other owner, so a weak reference to it could be cleared at the next collection;
            // value types and strings are therefore kept strongly.
            if(typeof(System.ValueType).IsAssignableFrom(target.GetType()) || target is string)
            {
                _strongReference = target;
            }
            else
            {
                _weakReference = new System.WeakReference(target);
            }
        }

        public bool IsAlive
        {
            get
            {
                // A strong target keeps this true for the wrapper's lifetime; a weak one turns
                // false once the object is collected.
                return _strongReference != null || _weakReference.IsAlive;
            }
        }

        public object Target
        {
            get
            {
                if(_strongReference != null)
                {
                    return _strongReference;
                }
                // Returns null after the weakly held object has been collected.
                return _weakReference.Target;
            }
        }

        public static bool operator ==(WeakReferenceWithEquality lhs, WeakReferenceWithEquality rhs)
        {
            if(((object)rhs) == null)
            {
                return ((object)lhs) == null;
            }
            if(((object)lhs) == null)
            {
                return false;
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(WeakReferenceWithEquality lhs, WeakReferenceWithEquality rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as WeakReferenceWithEquality);
        }

        public bool Equals(WeakReferenceWithEquality other)
        {
            if(((object)other) == null)
            {
                return false;
            }

            if(((object)this) == ((object)other))
            {
                return true;
            }
            var lhs = other.Target;
            var rhs = this.Target;
            // Two distinct wrappers whose targets have both been collected compare unequal,
            // because both sides must still be non-null.
            return rhs != null
                && lhs != null
                && rhs.Equals(lhs);
        }

        /// <summary>
        /// The hash follows the live target's own hash and drops to 0 once a weak target is gone.
        /// </summary>
        public override int GetHashCode()
        {
            var target = Target;
            if(target == null)
            {
                return 0;
            }
            return target.GetHashCode();
        }

    }

    /// <summary>
    /// Identifies one group level by its property name and grouped value, with a link to the
    /// enclosing group.
    /// </summary>
    public class GroupInstanceValue
    {
        private Properties.GridGroupDescription _groupDescription;
        private object _groupValue;
        private GroupInstanceValue _parentGroupInstanceValue;
        private int _level;

        public Properties.GridGroupDescription GroupDescription
        {
            get
            {
                return _groupDescription;
            }
        }

        public object Value
        {
            get
            {
                return _groupValue;
            }
        }

        public int Level
        {
            get
            {
                return _level;
            }
        }

        /// <summary>
        /// Shared root with an empty property name, an empty-string value and no parent, so its
        /// Level is 0.
        /// </summary>
        public static readonly GroupInstanceValue RootGroupInstanceValue = new GroupInstanceValue(new Properties.GridGroupDescription() { PropertyName = "" }, "", null);

        public GroupInstanceValue(Properties.GridGroupDescription groupDescription, object groupedPropertyValue, GroupInstanceValue parentGroupInstanceValue)
        {
            _groupDescription = groupDescription;
            _groupValue = groupedPropertyValue;
            _parentGroupInstanceValue = parentGroupInstanceValue;
            // Depth is one more than the parent's. A child of the root is level 1, and that
            // child's child is level 2.
            if(_parentGroupInstanceValue == null)
            {
                _level = 0;
            }
            else
            {
                _level = _parentGroupInstanceValue.Level + 1;
            }
        }


        public static bool operator ==(GroupInstanceValue lhs, GroupInstanceValue rhs)
        {
            if(((object)rhs) == null)
            {
                return ((object)lhs) == null;
            }
            if(((object)lhs) == null)
            {
                return false;
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(GroupInstanceValue lhs, GroupInstanceValue rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as GroupInstanceValue);
        }

        public bool Equals(GroupInstanceValue other)
        {
            if(((object)other) == null)
            {
                return false;
            }

            if(((object)this) == ((object)other))
            {
                return true;
            }
            // Level and parent are not compared, so the same property and value at different
            // depths count as equal.
            return other._groupDescription.PropertyName.Equals(_groupDescription.PropertyName)
                && Dalneza.FrontEnd.ClientStation.Controls.Grid.View.GridUtils.AreClassesEqual(_groupValue, other._groupValue);
        }

        public override int GetHashCode()
        {
            // XOR of the property-name hash with the value hash. A null value leaves only the
            // property-name hash.
            var result = _groupDescription.PropertyName.GetHashCode();
            if(_groupValue != null)
            {
                result ^= _groupValue.GetHashCode();
            }
            return result;
        }

        public override string ToString()
        {
            return "GroupInstanceValue[" + GroupDescription.PropertyName + "=" + Value + "; level " + Level + "]";
        }

        public bool IsGroupValueNull()
        {
            return _groupValue == null;
        }
    }

    public class GridLocationKey
    {
        internal const string AllRowsSelected = "__ALL_ROWS_SELECTED__";
        private WeakReferenceWithEquality _rowKeyReference;

        public object ItemKey
        {
            get
            {
                // A collected row item reads as null here rather than as a stale object.
                if(_rowKeyReference != null && _rowKeyReference.IsAlive)
                {
                    return _rowKeyReference.Target;
                }
                return null;
            }
            set
            {
                // The value must be non-null, since the wrapper calls GetType on it. Value types
                // and strings assigned here stay alive for as long as the key does.
                _rowKeyReference = new WeakReferenceWithEquality(value);
            }
        }

        public string PropertyName
        {
            get;
            set;
        }

        public override string ToString()
        {
            return "GridLocationKey[rowKey=" + ItemKey + ", propertyName=" + PropertyName + "]";
        }

        public static bool operator ==(GridLocationKey lhs, GridLocationKey rhs)
        {
            if(((object)rhs) == null)
            {
                return ((object)lhs) == null;
            }
            if(((object)lhs) == null)
            {
                return false;
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(GridLocationKey lhs, GridLocationKey rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as GridLocationKey);
        }

        public bool Equals(GridLocationKey other)
        {
            if(((object)other) == null)
            {
                return false;
            }

            if(((object)this) == ((object)other))
            {
                return true;
            }

            // Row keys are compared through their current targets. Two keys whose items were both
            // collected match on this part, because both read null.
            var rowKeyEqual = ItemKey == null && other.ItemKey == null ||
                              ItemKey != null && other.ItemKey != null && ItemKey.Equals(other.ItemKey);

            var propertyNameEqual = PropertyName == null && other.PropertyName == null ||
                                    PropertyName != null && other.PropertyName != null && PropertyName.Equals(other.PropertyName);

            return rowKeyEqual && propertyNameEqual;
        }

        public override int GetHashCode()
        {
            // Starting from 1, the row-key hash h gives 1^h. The property hash p is then applied
            // as (31*(1^h))^p, since * binds tighter than ^. With no row key the result is 31^p.
            var result = 1;
            if(ItemKey != null)
            {
                result ^= ItemKey.GetHashCode();
            }

            if(PropertyName != null)
            {
                // The hash changes once the row item is collected, because ItemKey then reads
                // null.
                result = 31 * result ^ PropertyName.GetHashCode();
            }

            return result;
        }
    }
}
