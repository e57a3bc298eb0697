/*
 * Exposes a read-only trade maker id with property-change notification.
 */
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface ITradeMakerModel : INotifyPropertyChanged
    {
        int TradeMakerId { get; } 
    }
}
