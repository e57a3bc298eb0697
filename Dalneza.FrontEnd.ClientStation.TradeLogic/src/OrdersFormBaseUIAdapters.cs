/*
 * Keeps one UI adapter per order slot (position, primary, OCO, take-profit and stop-loss) in step
 * with the items that an IOrderTradeLogic currently exposes. The trade logic comes in through the
 * constructor, and the control delegation comes in through SetUIDelegation. Each getter compares
 * its cached adapter with the current item on every read, then clears it, keeps it or rebuilds it.
 * The usual order of calls is: construct, set the delegation, optionally set the modifiers, read
 * the getters as needed, then call Dispose. Dispose releases every cached adapter.
 */
using System;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Lazily builds one OpenOrderItemUIAdapter per order item of the trade logic and disposes the
    /// adapters it replaces. A getter returns null whenever its item is null.
    /// </summary>
    public class OrdersFormBaseUIAdapters : IOrdersFormBaseUIAdapters, IDisposable
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor and cleared only by Dispose, so a null value here also marks
        /// the object as disposed for every getter.
        /// </summary>
        private IOrderTradeLogic _orderTradeLogic;
        /// <summary>
        /// Stays null until SetUIDelegation is called. Dispose does not clear it, unlike the
        /// adapter fields.
        /// </summary>
        private IUIControlDelegation _uiControlDelegation;
        /// <summary>
        /// Each cached adapter remembers the item it was built for through OpenOrderItem, and the
        /// getters use that to detect a replaced item. This class owns the adapters and disposes
        /// them when they are replaced, cleared or released.
        /// </summary>
        private IOpenOrderItemUIAdapter _positionUIAdapter;
        private IOpenOrderItemUIAdapter _orderPrimaryUIAdapter;
        private IOpenOrderItemUIAdapter _orderSecondaryOcoUIAdapter;
        private IOpenOrderItemUIAdapter _orderSecondaryTakeProfitUIAdapter;
        private IOpenOrderItemUIAdapter _orderSecondaryStopLossUIAdapter; 

        #endregion

        public OrdersFormBaseUIAdapters(IOrderTradeLogic orderTradeLogic)
        {
            // Rejecting null here means _orderTradeLogic can only be null after Dispose.
            if (orderTradeLogic == null)
                throw new ArgumentNullException("orderTradeLogic");

            _orderTradeLogic = orderTradeLogic;
        }

        /// <summary>
        /// After Dispose the trade logic reference is null, so every adapter getter returns null
        /// from then on.
        /// </summary>
        public void Dispose()
        {
            // Each adapter is disposed and then set to null, so a second Dispose call finds
            // nothing left to release.
            if (_positionUIAdapter != null)
            {
                _positionUIAdapter.Dispose();
                _positionUIAdapter = null;
            }

            if (_orderPrimaryUIAdapter != null)
            {
                _orderPrimaryUIAdapter.Dispose();
                _orderPrimaryUIAdapter = null;
            }

            if (_orderSecondaryOcoUIAdapter != null)
            {
                _orderSecondaryOcoUIAdapter.Dispose();
                _orderSecondaryOcoUIAdapter = null;
            }

            if (_orderSecondaryTakeProfitUIAdapter != null)
            {
                _orderSecondaryTakeProfitUIAdapter.Dispose();
                _orderSecondaryTakeProfitUIAdapter = null;
            }

            if (_orderSecondaryStopLossUIAdapter != null)
            {
                _orderSecondaryStopLossUIAdapter.Dispose();
                _orderSecondaryStopLossUIAdapter = null;
            }

            _orderTradeLogic = null;
        }

        #region Implementation of IOrdersFormBaseUIAdapters

        /// <summary>
        /// Must be called before the primary, OCO, take-profit or stop-loss adapter is first built,
        /// because their getters call into the delegation. The position adapter does not use it.
        /// </summary>
        public void SetUIDelegation(IUIControlDelegation uiControlDelegation)
        {
            // A later call replaces the delegation. Adapters that already exist keep the setup
            // they got from the earlier delegation, because setup runs only when an adapter is
            // built.
            if (uiControlDelegation == null)
                throw new ArgumentNullException("uiControlDelegation");

            _uiControlDelegation = uiControlDelegation;
        }

        /// <summary>
        /// This getter has side effects. The adapter is matched to Position by reference, so a new
        /// Position instance, even with equal data, disposes the old adapter and builds a new one.
        /// </summary>
        public IOpenOrderItemUIAdapter PositionUIAdapter
        {
            get
            {
                // Three cases follow: with no item, the cache is disposed and cleared. If the
                // cached adapter still wraps the same instance, it is returned untouched.
                // Otherwise it is rebuilt. For example, position A gives adapter a1 and a second
                // read returns a1 again. After the trade logic switches to position B, the next
                // read disposes a1 and returns a new a2.
                if (_orderTradeLogic == null
                    || _orderTradeLogic.Position == null)
                {
                    if (_positionUIAdapter != null)
                    {
                        _positionUIAdapter.Dispose();
                    }
                    // Clearing the field after disposing keeps a later read or Dispose from
                    // disposing the same adapter twice.
                    _positionUIAdapter = null;
                }
                else if (_positionUIAdapter == null
                         || !ReferenceEquals(_positionUIAdapter.OpenOrderItem, _orderTradeLogic.Position))
                {
                    if (_positionUIAdapter != null)
                    {
                        _positionUIAdapter.Dispose();
                    }
                    // The position adapter is built with no modifier and gets no UI control setup.
                    _positionUIAdapter = new OpenOrderItemUIAdapter(_orderTradeLogic.Position, null);
                }
                return _positionUIAdapter;
            }
        }

        public IOpenOrderItemUIAdapter OrderPrimaryUIAdapter
        {
            get
            {
                // Follows the same three cases as the position getter, but each rebuild also runs
                // the delegation's primary setup.
                if (_orderTradeLogic == null
                    || _orderTradeLogic.OrderPrimary == null)
                {
                    if (_orderPrimaryUIAdapter != null)
                    {
                        _orderPrimaryUIAdapter.Dispose();
                    }
                    _orderPrimaryUIAdapter = null;
                }
                else if (_orderPrimaryUIAdapter == null
                         || !ReferenceEquals(_orderPrimaryUIAdapter.OpenOrderItem, _orderTradeLogic.OrderPrimary))
                {
                    if (_orderPrimaryUIAdapter != null)
                    {
                        _orderPrimaryUIAdapter.Dispose();
                    }
                    // The modifier is read only when the adapter is built. Changing
                    // OrderPrimaryUIAdapterModifier later affects only adapters built afterwards.
                    _orderPrimaryUIAdapter = new OpenOrderItemUIAdapter(_orderTradeLogic.OrderPrimary, OrderPrimaryUIAdapterModifier);
                    // Setup runs only on the read that builds the adapter, never on reads that
                    // return the cached one. The field is assigned first, so if this call throws,
                    // later reads for the same item return the adapter without running setup
                    // again.
                    _uiControlDelegation.SetupPrimaryUIControls(_orderPrimaryUIAdapter);
                }
                return _orderPrimaryUIAdapter;
            }
        }

        public IOpenOrderItemUIAdapter OrderSecondaryOcoUIAdapter
        {
            get
            {
                // Follows the same pattern as the primary getter but uses the OCO item and the OCO
                // setup.
                if (_orderTradeLogic == null
                    || _orderTradeLogic.OrderSecondaryOco == null)
                {
                    if (_orderSecondaryOcoUIAdapter != null)
                    {
                        _orderSecondaryOcoUIAdapter.Dispose();
                    }
                    _orderSecondaryOcoUIAdapter = null;
                }
                else if (_orderSecondaryOcoUIAdapter == null
                         || !ReferenceEquals(_orderSecondaryOcoUIAdapter.OpenOrderItem, _orderTradeLogic.OrderSecondaryOco))
                {
                    if (_orderSecondaryOcoUIAdapter != null)
                    {
                        _orderSecondaryOcoUIAdapter.Dispose();
                    }

                    // The OCO, take-profit and stop-loss adapters all take the single
                    // OrderSecondaryUIAdapterModifier. Changing it affects whichever of the three
                    // are rebuilt afterwards.
                    _orderSecondaryOcoUIAdapter = new OpenOrderItemUIAdapter(_orderTradeLogic.OrderSecondaryOco, OrderSecondaryUIAdapterModifier);
                    // Each slot calls its own setup method on the delegation, so this adapter gets
                    // only the OCO controls.
                    _uiControlDelegation.SetupOcoUIControls(_orderSecondaryOcoUIAdapter);
                }
                return _orderSecondaryOcoUIAdapter;
            }
        }

        public IOpenOrderItemUIAdapter OrderSecondaryTakeProfitUIAdapter
        {
            get
            {
                // Mirrors the OCO getter, keyed on the take-profit item.
                if (_orderTradeLogic == null
                    || _orderTradeLogic.OrderSecondaryTakeProfit == null)
                {
                    if (_orderSecondaryTakeProfitUIAdapter != null)
                    {
                        _orderSecondaryTakeProfitUIAdapter.Dispose();
                    }
                    _orderSecondaryTakeProfitUIAdapter = null;
                }
                else if (_orderSecondaryTakeProfitUIAdapter == null
                         || !ReferenceEquals(_orderSecondaryTakeProfitUIAdapter.OpenOrderItem, _orderTradeLogic.OrderSecondaryTakeProfit))
                {
                    if (_orderSecondaryTakeProfitUIAdapter != null)
                    {
                        _orderSecondaryTakeProfitUIAdapter.Dispose();
                    }

                    _orderSecondaryTakeProfitUIAdapter = new OpenOrderItemUIAdapter(_orderTradeLogic.OrderSecondaryTakeProfit, OrderSecondaryUIAdapterModifier);
                    // The take-profit adapter is set up through SetupProfitUIControls, which is
                    // not used by any other slot.
                    _uiControlDelegation.SetupProfitUIControls(_orderSecondaryTakeProfitUIAdapter);
                }
                return _orderSecondaryTakeProfitUIAdapter;
            }
        }

        public IOpenOrderItemUIAdapter OrderSecondaryStopLossUIAdapter
        {
            get
            {
                // Mirrors the OCO getter, keyed on the stop-loss item.
                if (_orderTradeLogic == null
                    || _orderTradeLogic.OrderSecondaryStopLoss == null)
                {
                    if (_orderSecondaryStopLossUIAdapter != null)
                    {
                        _orderSecondaryStopLossUIAdapter.Dispose();
                    }
                    _orderSecondaryStopLossUIAdapter = null;
                }
                else if (_orderSecondaryStopLossUIAdapter == null
                         || !ReferenceEquals(_orderSecondaryStopLossUIAdapter.OpenOrderItem, _orderTradeLogic.OrderSecondaryStopLoss))
                {
                    if (_orderSecondaryStopLossUIAdapter != null)
                    {
                        _orderSecondaryStopLossUIAdapter.Dispose();
                    }

                    _orderSecondaryStopLossUIAdapter = new OpenOrderItemUIAdapter(_orderTradeLogic.OrderSecondaryStopLoss, OrderSecondaryUIAdapterModifier);
                    // The stop-loss adapter is set up through SetupLossUIControls, which is not
                    // used by any other slot.
                    _uiControlDelegation.SetupLossUIControls(_orderSecondaryStopLossUIAdapter);
                }
                return _orderSecondaryStopLossUIAdapter;
            }
        }

        /// <summary>
        /// Take effect only for adapters built after they are set.
        /// </summary>
        public IOpenOrderItemUIAdapterModifier OrderPrimaryUIAdapterModifier { get; set; }

        /// <summary>
        /// One modifier is shared by the three secondary adapters and read only when one of them is
        /// built. If it is null, the adapter is built with a null modifier, as the position adapter
        /// always is.
        /// </summary>
        public IOpenOrderItemUIAdapterModifier OrderSecondaryUIAdapterModifier { get; set; }

        #endregion
    }
}
