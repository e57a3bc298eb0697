/*
 * Declares a disposable set of UI adapters for a position and the primary, OCO, take profit and
 * stop loss items, with two settable modifiers.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IOrdersFormBaseUIAdapters : IDisposable
    {
        /// <summary>
        /// Its four setup methods each take one adapter.
        /// </summary>
        void SetUIDelegation(IUIControlDelegation uiControlDelegation);

        //Properties
        IOpenOrderItemUIAdapter PositionUIAdapter { get; }
        IOpenOrderItemUIAdapter OrderPrimaryUIAdapter { get; }
        IOpenOrderItemUIAdapter OrderSecondaryOcoUIAdapter { get; }
        IOpenOrderItemUIAdapter OrderSecondaryTakeProfitUIAdapter { get; }
        IOpenOrderItemUIAdapter OrderSecondaryStopLossUIAdapter { get; }
        IOpenOrderItemUIAdapterModifier OrderPrimaryUIAdapterModifier { get; set; }
        IOpenOrderItemUIAdapterModifier OrderSecondaryUIAdapterModifier { get; set; }
    }
}
