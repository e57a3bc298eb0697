/*
 * Builds the net orders alerter and the trade maker alerter from a shell and service provider
 * captured at construction. Each call returns a new instance.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    public class InstrumentAlerterFactory : IInstrumentAlerterFactory
    {
        private readonly IServiceProviderExt _serviceProvider;
        private readonly IShell _shell;

        /// <summary>
        /// Falls back to the application-wide ClientStation shell and services, and the cast throws
        /// InvalidCastException if the services object is not an IServiceProviderExt.
        /// </summary>
        public InstrumentAlerterFactory() : this(ClientStation.Shell, (IServiceProviderExt)ClientStation.Services) { }

        public InstrumentAlerterFactory(IShell shell, IServiceProviderExt serviceProvider)
        {
            if (shell == null)
            {
                throw new ArgumentNullException("shell");
            }

            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            _shell = shell;
            _serviceProvider = serviceProvider;
        }

        public INetOrdersAlerter CreateNetOrdersAlerter()
        {
            // Unlike the trade maker alerter, this alerter gets only the service provider plus a
            // fixed true flag.
            return new NetOrdersAlerter(_serviceProvider, true);
        }

        public ITradeMakerAlerter CreateTradeMakerAlerter()
        {
            return new TradeMakerAlerter(_shell, _serviceProvider);
        }
    }
}
