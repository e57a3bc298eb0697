using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    public abstract partial class TradeAdapterBase<TTradeLogic, TTradeInterface>
    {
        /// <summary>
        /// The typed trade logic of the screen type, or null while that screen has not been
        /// created.
        /// </summary>
        protected TTradeLogic GetTradeLogic(TradeInterfaceType tradeInterfaceType)
        {
            ITradeInterface tradeInterface = GetTradeInterface(tradeInterfaceType);
            return tradeInterface == null ? null : tradeInterface.TradeLogic as TTradeLogic;
        }

        /// <summary>
        /// Makes the screen type current: its trade logic becomes the current one and receives
        /// the adapter's account, allocations and instrument. CurrentView is raised, as
        /// NoInstrumentSelectedTradeAdapter does, so the ticket selects the tab of its view.
        /// </summary>
        private void InitializeCurrentTradeInterfaceType(TradeInterfaceType tradeInterfaceType)
        {
            CurrentTradeInterfaceType = tradeInterfaceType;
            SetCurrentTradeLogic(GetTradeLogic(tradeInterfaceType));
            OnPropertyChanged("CurrentView");
        }
    }
}
