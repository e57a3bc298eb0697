/*
 * Turns off ListChanged events on a BindingList for the lifetime of this object; Dispose turns
 * them back on and raises one reset so bound controls refresh once after a batch of changes.
 */
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal class DeferBindingListUpdates<T> : IDisposable
    {
        private readonly BindingList<T> _bindingList;

        public DeferBindingListUpdates(BindingList<T> bindingList)
        {
            _bindingList = bindingList;
            _bindingList.RaiseListChangedEvents = false;
        }

        public void Dispose()
        {
            _bindingList.RaiseListChangedEvents = true;
            _bindingList.ResetBindings();
        }
    }
}
