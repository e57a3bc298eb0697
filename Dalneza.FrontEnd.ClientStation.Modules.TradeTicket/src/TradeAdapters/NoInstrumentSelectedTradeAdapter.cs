using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.Mits2.Communication.Clients;
using InstrumentTypes = Dalneza.Mits2.Communication.InstrumentTypes;
using TradeInterfaceType = Dalneza.FrontEnd.ClientStation.Modules.Model.TradeInterfaceType;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    public class NoInstrumentSelectedTradeAdapter : ViewModelBase, IInstrumentTradeAdapter
    {
        public NoInstrumentSelectedTradeAdapter()
        {
            // The list is fixed at construction: option and algorithmic ticket types are never
            // offered.
            SupportedTradeInterfaceTypes = new Collection<TradeInterfaceType>() { TradeInterfaceType.SpotTrade, TradeInterfaceType.Order};
        }
        #region IInstrumentTradeAdapter implementation

        /// <summary>
        /// Nothing to set up, because this adapter keeps no services or factories.
        /// </summary>
        public void Initialize(IShell shell, IServiceProviderExt serviceProvider, System.ComponentModel.ISynchronizeInvoke synchronizeInvoke,
            ITradeInterfaceFactory tradeInterfaceFactory, ITradeLogicFactory tradeLogicFactory)
        {

        }

        public ICollection<TradeInterfaceType> SupportedTradeInterfaceTypes { get; private set; }
            
        public void SetCurrentTradeInterfaceType(TradeInterfaceType tradeInterfaceType)
        {
            // A request for the type already current, or for an unsupported type, is ignored. An
            // accepted change is announced as "CurrentView", not under the property's own name.
            if (tradeInterfaceType != CurrentTradeInterfaceType && SupportedTradeInterfaceTypes.Contains(tradeInterfaceType))
            {
                CurrentTradeInterfaceType = tradeInterfaceType;
                OnPropertyChanged("CurrentView");
            }
        }

        public TradeInterfaceType CurrentTradeInterfaceType { get; protected set; }
            
        public ITradeLogic CurrentTradeLogic { get { return null; } }
            
        /// <summary>
        /// Returns the instrument unchanged with no type resolution, and the contract parameters
        /// are ignored.
        /// </summary>
        public InstrumentData SetInstrument(InstrumentData instrument, ContractParameters contractParameters) {

            return instrument;
        }

        public void SetOptionInstrumentType(InstrumentTypes optionType)
        {
        }

        public void SetAccount(Account account)
        {
        }

        public void SetAllocatedAccounts(List<Account> accounts)
        {

        }

        public InstrumentTypes BasicInstrumentTypesSupported
        {
            get
            {
                return InstrumentTypes.None;
            }
        }

        public void UpdateTradingEnabled()
        {
        }

        public void UpdateTradingSafetySettings()
        {
        }

        public void PreTradedeDisclaimersChanged(PreTradeDisclaimerRule rule)
        {

        }

        public void UpdateOptionSettlement(bool cashSettled)
        {

        }

        public void Dispose()
        {

        }

        public ContractParameters ContractParameters {
            get {
                return null;
            }
        }

        public InstrumentData Instrument 
        {
            get
            {
                return InstrumentData.NoInstrument;
            }
        }

        public InstrumentData DisplayInstrument
        {
            get
            {
                return InstrumentData.NoInstrument;
            }
        }

        public Account Account
        {
            get { return Account.None; }
            set { }
        }

        /// <summary>
        /// NaN marks the amount as absent rather than zero; assigned values are discarded.
        /// </summary>
        public double Amount
        {
            get { return double.NaN; }
            set { }
        }

        public bool PriceFeedEnabled
        {
            get { return false; }
            set { }
        }

        public bool PriceAskVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the parameters unchanged for every instrument type.
        /// </summary>
        public ContractParameters ConfigureContractParameters(ContractParameters contractParams, InstrumentTypes type)
        {
            return contractParams;
        }

        public TradeInterfaceType DefaultTradeInterfaceType
        {
            get { return TradeInterfaceType.SpotTrade; }
        }

        public bool IsDmaPrice
        {
            get { return false; }
        }

        public void SuspendAllTradeLogics()
        {

        }

        public ISpotTradeInterface GetSpotTradeInterface()
        {
            return null;
        }

        public IOrderTradeInterface GetOrderTradeInterface()
        {
            return null;
        }

        public IForexOptionTradeInterface GetOptionTradeInterface()
        {
            return null;
        }

        public IAlgorithmicOrderTradeInterface GetAlgorithmicOrderTradeInterface()
        {
            return null;
        }

        public string RestoredView
        {
            get { return null; }
            set { }
        }

        public string InstrumentDescription
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes this adapter's panel defaults: the information panel collapsed and the related
        /// orders panel expanded.
        /// </summary>
        public void SetDefaultValues(ITradeTicketModuleProperties moduleProperties)
        {
            moduleProperties.InformationPanelCollapsed = true;
            moduleProperties.RelatedOrdersPanelCollapsed = false;
        }

        public InstrumentContract GetInstrumentContract()
        {
            return null;
        }

        #endregion
    }
}
