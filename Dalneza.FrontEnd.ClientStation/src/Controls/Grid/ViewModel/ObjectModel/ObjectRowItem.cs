/*
 * Wraps one model object as a grid row that registers itself in the parent view model's object
 * dictionary when constructed and removes itself when disposed, both keyed by the parent's
 * GetKeyForModelItem. The string indexer reads and writes the object's properties through the
 * parent's property accessor, except the user-group property, which the parent resolves from the
 * row key. Equality and hashing defer to the wrapped object.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel {
  public class ObjectRowItem<TModelType>: BaseRowItem<TModelType>
      , IGridRowItem {
    private readonly TModelType                    _obj;

    private readonly ObjectViewModel<TModelType>    _parentViewModel;

    internal ObjectRowItem(TModelType obj, ObjectViewModel<TModelType> parentViewModel) : base(parentViewModel) {
      _obj                              = obj;
      _parentViewModel                  = parentViewModel;

      var    objKey                     = _parentViewModel.GetKeyForModelItem(obj);
      // Dispose recomputes this key from the same object to remove the entry.
      _parentViewModel.ObjectDictionary.Add(objKey, this);
    }

    public override object this[string propertyName] {
      get {
        // The user-group property is answered by the parent from the row key, not read from the
        // object.
        return  propertyName == _parentViewModel.UserGroupPropertyName
            ? _parentViewModel.GetUserGroupFromRowKey(ItemKey)
            : _parentViewModel.PropertyAccessor.GetValue(_obj, propertyName);
      }
      set {
        _parentViewModel.PropertyAccessor.SetValue(_obj, propertyName, value);
        // The parent is notified only after the value has been written.
        _parentViewModel.ItemPropertyChanged(_obj, propertyName);
      }
    }

    public override object  WrappedObject   { get { return _obj; } }

    public override object  ItemKey         {
      get {
        // With no key property configured, the wrapped object itself serves as the row key.
        if (_parentViewModel.RowKeyPropertyName == null) {
          return _obj;
        }

        object ret = this[_parentViewModel.RowKeyPropertyName];
        return ret;
      }
    }

    public override string  UserGroup       {
      get {
        object ret = this[_parentViewModel.UserGroupPropertyName];
        // A user-group value that is not a string yields null.
        return ret as string;
      }
    }

    protected override  bool    SkipCountThisLinkedParent   {
      get {
        IGridRowItemSkipCountThisObj    skipThisObj     = _obj as IGridRowItemSkipCountThisObj;
        // Objects that do not implement the interface are always counted.
        return skipThisObj != null && skipThisObj.SkipCountThisObj;
      }
    }

    public static bool operator ==(ObjectRowItem<TModelType> lhs, ObjectRowItem<TModelType> rhs) {
      // ReferenceEquals is used so these null checks do not re-enter this operator.
      if (ReferenceEquals(rhs, null)) {
        return ReferenceEquals(lhs, null);
      }

      if (ReferenceEquals(lhs, null)) {
        return false;
      }

      return lhs.Equals(rhs);
    }

    public static bool operator !=(ObjectRowItem<TModelType> lhs, ObjectRowItem<TModelType> rhs) {
      return !(lhs == rhs);
    }

    public override bool Equals(object obj) {
      return Equals(obj as ObjectRowItem<TModelType>);
    }

    public          bool    Equals(ObjectRowItem<TModelType> other) {
      // This calls the overloaded ==, which returns at its first null check without calling back
      // into Equals.
      if (other == null) {
        return false;
      }

      if (ReferenceEquals(this, other)) {
        return true;
      }

      return _obj.Equals(other._obj);
    }

    public override int     GetHashCode() {
      return _obj.GetHashCode();
    }

    public override void Dispose() {
      var objKey                  = _parentViewModel.GetKeyForModelItem(_obj);

      // The entry is removed from both the dictionary and the item key map before base cleanup
      // runs.
      _parentViewModel.ObjectDictionary.Remove(objKey);
      _parentViewModel.RemoveFromItemKeyMap(objKey);

      base.Dispose();
    }
  }
}
