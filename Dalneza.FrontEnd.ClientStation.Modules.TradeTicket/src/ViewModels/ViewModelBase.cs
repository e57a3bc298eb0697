using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// Base of the trade ticket's view models and trade adapters: property change notification and
    /// the trade events that the ticket's tabs pass on from their models and trade logics.
    /// </summary>
    public abstract class ViewModelBase : NotifyPropertyChangedBase
    {
        public event EventHandler TradeStateUpdated;
        public event EventHandler TradeDataUpdated;
        public event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;
        public event EventHandler<OrderCanceledEventArgs> OrderCancelled;

        protected void OnTradeStateUpdated()
        {
            TradeStateUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        protected void OnTradeDataUpdated()
        {
            TradeDataUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        protected void OnTradeFeedUpdate(TradeFeedUpdateEventArgs e)
        {
            TradeFeedUpdate.SafeInvoke(this, e);
        }
    }
}
