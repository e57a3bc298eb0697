/*
 * Exposes the current account; several ticket model interfaces inherit it.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IAccountProvider
    {
        Account Account { get; }
    }
}
