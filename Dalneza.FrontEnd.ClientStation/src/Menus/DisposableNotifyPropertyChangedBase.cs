/*
 * Adds disposal and a change-checking setter to a property-changed base class: Dispose(true) calls
 * ClearEvents, and UpdateProperty stores a value and raises a notification only when the value
 * really changes.
 */
namespace Dalneza.FrontEnd.ClientStation.Menus
{
    public abstract class DisposableNotifyPropertyChangedBase : System.NotifyPropertyChangedBase,
                                                                System.IDisposable
    {

        public void Dispose()
        {
            Dispose(true);
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearEvents();
            }
        }


        protected bool UpdateProperty<T>(string propertyName, ref T propertyToUpdate, T proposedValue)
        {
            // Without this check, a null field set to null would pass the null test below and
            // raise a spurious notification.
            if (propertyToUpdate == null && proposedValue == null)
                return false;
            // Equals is called on the current value, so a null field counts as changed without
            // calling it; for example, null to 5 stores 5, notifies and returns true, while 5 to 5
            // returns false.
            if ((propertyToUpdate == null) || !propertyToUpdate.Equals(proposedValue))
            {
                propertyToUpdate = proposedValue;
                OnPropertyChanged(propertyName);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
