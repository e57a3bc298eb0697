using System;
using System.ComponentModel;


namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    /// <summary>
    /// View model for the trade maker panel; only its visibility is exposed.
    /// </summary>
    public interface ITradeMakerViewModel: INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        bool IsVisible { get; }
    }
}
