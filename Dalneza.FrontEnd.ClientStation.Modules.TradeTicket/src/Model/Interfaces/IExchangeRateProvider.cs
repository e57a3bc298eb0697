/*
 * Holds a USD exchange rate and takes a trade logic through SetTradeLogic; rate changes can be
 * observed through INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IExchangeRateProvider : INotifyPropertyChanged, IDisposable
    {
        void SetTradeLogic(ITradeLogic tradeLogic);
        double USDExchangeRate { get; }
    }
}
