/*
 * Creates IAaopInfoModel instances and keeps the panel's collapsed state on the provider itself.
 */
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IAaopInfoProvider : ITabModel, IAccountProvider, IInstrumentProvider, INotifyPropertyChanged
    {

        bool AaopInfoPanelCollapsed { get; set; }

        IAaopInfoModel CreateAaopInfoModel();
    }
}
