/*
 * Base for bindable objects: SetField stores a changed value, runs an optional action, then raises
 * PropertyChanged, while ClearEvents drops every subscriber and lets subclasses clear their own
 * events.
 */
using System.ComponentModel;

namespace System
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void ClearEvents()
        {
            PropertyChanged = null;
            DoClearEvents();
        }
        protected virtual void DoClearEvents() { }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SetField<T>(ref T field, T value, string propertyName, Action action = null)
        {
            // IEquatable is used when both values implement it, otherwise object.Equals; an equal
            // value leaves the field as it is and raises nothing.
            if (field is IEquatable<T> && value is IEquatable<T>)
            {
                if (((IEquatable<T>) field).Equals(value))
                    return;
            }
            else if (Equals(field, value))
            {
                return;
            }

            field = value;

            action?.Invoke();

            OnPropertyChanged(propertyName);
        }
    }
}
