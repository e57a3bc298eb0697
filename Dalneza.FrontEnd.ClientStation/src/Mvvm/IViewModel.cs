using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Mvvm
{
    /// <summary>
    /// Base interface for a viewmodel
    /// </summary>
    /// <remarks>
    /// This intentionally does not include a binding to a view, or the capability to 
    /// query the view for anything.  Please keep this dependency free.  Usually a
    /// command would be based on the next interface type down and would use a cast to
    /// get at view specific properties.
    /// </remarks>
    public interface IViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Settable from outside, so commands can mark the view model busy; the change is raised
        /// through PropertyChanged.
        /// </summary>
        bool IsBusy { set; get; }
    }
}
