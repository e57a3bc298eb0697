using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces
{
    /// <summary>
    /// Trade adapter for one instrument family; it owns its trade interfaces and their logics, so
    /// dispose it.
    /// </summary>
    public interface IInstrumentTradeAdapter : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Call once before any other member; later trade interfaces are made through the given
        /// factories.
        /// </summary>
        void Initialize(IShell shell, IServiceProviderExt serviceProvider,
            ISynchronizeInvoke synchronizeInvoke, ITradeInterfaceFactory tradeInterfaceFactory, ITradeLogicFactory tradeLogicFactory);

        event EventHandler TradeStateUpdated;
        event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;

        // a collection of instrument types to let user to choose what trade interface type should be used to trade
        ICollection<TradeInterfaceType> SupportedTradeInterfaceTypes { get; }

        /// <summary>
        /// Used until SetCurrentTradeInterfaceType picks another type.
        /// </summary>
        TradeInterfaceType DefaultTradeInterfaceType { get; }

        /// <summary>
        /// Switching the type changes CurrentTradeLogic.
        /// </summary>
        void SetCurrentTradeInterfaceType(TradeInterfaceType tradeInterfaceType);
        TradeInterfaceType CurrentTradeInterfaceType { get; }

        ITradeLogic CurrentTradeLogic { get; }
        void SetAccount(Account value);
        void SetAllocatedAccounts(List<Account> value);

        // tries to change an instrument which this class is based on, returns actual instrument which is used
        // to trade, if an instrument is already set it will differ from a specified instrument,
        InstrumentData SetInstrument(InstrumentData instrument, ContractParameters contractParameters = null);

        /// <summary>
        /// The instrument types this adapter can trade.
        /// </summary>
        InstrumentTypes BasicInstrumentTypesSupported { get; }

        void UpdateTradingEnabled();
        void UpdateTradingSafetySettings();        
        void PreTradedeDisclaimersChanged(PreTradeDisclaimerRule rule);
        
        ContractParameters ContractParameters { get; }
        InstrumentData Instrument { get; }
        /// <summary>
        /// May differ from Instrument, for example when an underlying instrument is traded.
        /// </summary>
        InstrumentData DisplayInstrument { get; }
        string InstrumentDescription { get; }
        Account Account { get; }
        bool PriceAskVisible { get; }
        /// <summary>
        /// Suspends every logic so none of them is used until it is resumed.
        /// </summary>
        void SuspendAllTradeLogics();
        bool IsDmaPrice { get; }

        // returns an ISpotTradeInterface derivative instance to tune spot trade interface parameters
        ISpotTradeInterface GetSpotTradeInterface();

        // returns an IOrderTradeInterface derivative instance to tune order trade interface parameters
        IOrderTradeInterface GetOrderTradeInterface();

        // returns an IForexOptionTradeInterface derivative instance to tune forex option trade interface parameters
        IForexOptionTradeInterface GetOptionTradeInterface();

        /// <summary>
        /// The typed getters give the same adapter's interfaces for tuning.
        /// </summary>
        IAlgorithmicOrderTradeInterface GetAlgorithmicOrderTradeInterface();

        // returns an xml-encoded state of a current trade interface
        string RestoredView { get; set; }

        /// <summary>
        /// Here we can set a selected trade interface type
        /// but until storing/restoring mechanism is ready
        /// the client should take desicion basing on
        /// what kind of alias he needed
        /// </summary>
        void SetDefaultValues(ITradeTicketModuleProperties moduleProperties);

        /// <summary>
        /// Returns an object with information necessary to show
        /// full instrument name
        /// </summary>
        /// <returns></returns>
        InstrumentContract GetInstrumentContract();
    }
}
