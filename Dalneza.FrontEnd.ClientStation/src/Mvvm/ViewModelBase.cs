using System;

namespace Dalneza.FrontEnd.ClientStation.Mvvm
{
    /// <summary>
    /// Base class of the view models: property change notification and the busy flag of
    /// <see cref="IViewModel"/>.
    /// </summary>
    public abstract class ViewModelBase : NotifyPropertyChangedBase, IViewModel
    {
        public const string IsBusyPropertyName = "IsBusy";

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetField(ref _isBusy, value, IsBusyPropertyName); }
        }
    }
}
