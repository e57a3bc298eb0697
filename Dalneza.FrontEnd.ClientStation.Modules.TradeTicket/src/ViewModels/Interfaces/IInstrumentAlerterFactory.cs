/*
 * Declares a factory that creates the two alerter types, INetOrdersAlerter and ITradeMakerAlerter,
 * taking no arguments.
 */
using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IInstrumentAlerterFactory
    {
        INetOrdersAlerter CreateNetOrdersAlerter();
        ITradeMakerAlerter CreateTradeMakerAlerter();
    }
}
