/*
 * Links the positions-and-orders cache to a chart's open-order and open-position tables. Init
 * stores the chart control, instrument, client id and the chart's local tables, then subscribes to
 * both cache lists. Each cache callback runs RefreshCS2Data. When the chart is available, it
 * fetches the list filtered by instrument, converts it into a table, works out profit/loss flags
 * and copies the result into the chart's tables. While the chart is suspended it only sets a
 * pending flag, and Resume later clears that flag by refreshing. A position update also refreshes
 * orders, because order profit/loss depends on both tables. Dispose unsubscribes this instance
 * from the cache.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Dalneza.FrontEnd.NETChart.ChartControl;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenOrders;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenPositions;
using static Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Add here all the wrapping code that concerns the Coomunication 2.0 streamingcache
    /// </summary>
    public class Cs2CacheWrapper : IDisposable
    {
        /// <summary>
        /// PrepareInstrumentType tests instrument types against this bit mask.
        /// </summary>
        private const int PreparedInstrumentTypesMask = 0x3E007;

        /// <summary>
        /// Nothing in this class assigns this field, so it stays false and GetOrdersInfoList always
        /// passes false.
        /// </summary>
        private bool _multiHierarhal;
        private static ILog _log;

        /// <summary>
        /// The logger is fetched from ClientStation.Log on first use and cached in a static field
        /// shared by all instances.
        /// </summary>
        private static ILog LoggerInstance
        {
            get
            {
                if (_log == null)
                {
                    _log = ClientStation.Log;
                }
                return _log;
            }
        }

        #region CS2 Members
        /// <summary>
        /// Taken from the service provider in the constructor; Dispose unsubscribes and sets it to
        /// null.
        /// </summary>
        private IPositionsAndOrdersCache _iPAOC;
        #endregion

        #region CS2 Methods
        #region Constructors & members
        public Cs2CacheWrapper(IServiceProviderExt serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider", "Service Provider must be initialized");
            }
            _iPAOC = serviceProvider.GetService<IPositionsAndOrdersCache>();
        }

        /// <summary>
        /// Init method
        /// </summary>
        /// <param name="chartControl">chartControl</param>
        /// <param name="instrument">instrument</param>
        /// <param name="clientId">clientId</param>
        public bool Init(IChartControl chartControl, InstrumentData instrument, int clientId)
        {
            // The local tables are the chart's own tables; FlushData copies fresh data into them.
            // RefreshAll runs last so that callbacks arriving after subscription find these fields
            // already set.
            _chartControl = chartControl;
            _instrument = instrument;
            _clientId = clientId;
            _localOrdersTable = chartControl.ChartManager.DataSourceFacade.OpenOrderTable;
            _localPositionTable = chartControl.ChartManager.DataSourceFacade.OpenPositionTable;
            return RefreshAll();
        }

        private IChartControl _chartControl;

        private InstrumentData _instrument;

        private int _clientId;

        /// <summary>
        /// These are set once a subscription request has gone out, so repeat Init calls do not
        /// subscribe again.
        /// </summary>
        private bool _subscribedOnOrders;
        private bool _subscribedOnTrades;

        /// <summary>
        /// These record refreshes that were skipped while the chart was suspended; Resume clears
        /// them.
        /// </summary>
        private bool _openOrdersRefreshNeed;

        private bool OpenOrdersRefreshNeed => _openOrdersRefreshNeed;

        private bool _openPositionsRefreshNeed;

        private bool OpenPositionRefreshNeed => _openPositionsRefreshNeed;

        private bool RefreshAll()
        {
            // A list counts as subscribed for any result except RequestNotSend or NoConnection.
            // For example, if orders succeed and positions give NoConnection, the method returns
            // false and marks only orders, so the next call retries positions alone.
            bool res = true;
            if (!_subscribedOnOrders)
            {
                var result = RefreshOrders();
                res = !(result == CacheResult.RequestNotSend || result == CacheResult.NoConnection);
                if (result != CacheResult.RequestNotSend &&
                    result != CacheResult.NoConnection)
                {
                    _subscribedOnOrders = true;
                }
            }

            if (!_subscribedOnTrades)
            {
                var result = RefreshPositions();
                res &= (!(result == CacheResult.RequestNotSend || result == CacheResult.NoConnection));
                if (result != CacheResult.RequestNotSend &&
                    result != CacheResult.NoConnection)
                {
                    _subscribedOnTrades = true;
                }
            }

            return res;
        }

        private CacheResult RefreshOrders()
        {
            // The cache calls OnOpenOrdersListUpdated for this client whenever the order list
            // changes.
            return _iPAOC.RefreshOrdersList(this._clientId, OnOpenOrdersListUpdated);
        }

        private CacheResult RefreshPositions()
        {
            return _iPAOC.RefreshPositionsList(this._clientId, OnOpenPositionListUpdated);
        }

        /// <summary>
        /// Resume method.
        /// Checks the update computed status and notifies the chart.
        /// </summary>
        public void Resume()
        {
            // A pending position refresh also refreshes orders, because the order profit/loss
            // flags are computed against the positions table.
            if (this.OpenOrdersRefreshNeed)
            {
                this.RefreshCS2Data(Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes.OpenOrderTable);
                _openOrdersRefreshNeed = false;
            }

            if (this.OpenPositionRefreshNeed)
            {
                this.RefreshCS2Data(Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes.OpenPositionTable);
                this.RefreshCS2Data(Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes.OpenOrderTable);
                _openPositionsRefreshNeed = false;
            }
        }

        public static InstrumentTypes PrepareInstrumentType(InstrumentTypes instrumentTypes)
        {
	        InstrumentTypes res = instrumentTypes;
            // Any type with one of the mask bits set is sent to the cache as FutureOption; all
            // other types pass through unchanged.
            if (((int)instrumentTypes & PreparedInstrumentTypesMask) != 0)
	        {
	            res = InstrumentTypes.FutureOption;
	        }
            return res;
        }

        /// <summary>
        /// Gets the order info list.
        /// </summary>
        /// <returns></returns>
        public Dalneza.Mits2.Communication.Clients.OrderInfoList GetOrdersInfoList()
        {
            OrderInfoList oil;
            if (_instrument != null)
            {
                var instrumentTypes = PrepareInstrumentType(_instrument.Type);
                oil = this._iPAOC.GetOrderInfoList(this._clientId, 
                                                  this._multiHierarhal, 
                                                  _instrument.Symbol, 
                                                  instrumentTypes);
            }
            else
            {
                // With no instrument, a null symbol and type 0 are passed to the cache.
                oil = this._iPAOC.GetOrderInfoList(this._clientId, _multiHierarhal, null, 0);
            }
            return oil;
        }

        /// <summary>
        /// Gets the position info list.
        /// </summary>
        /// <returns></returns>
        public Dalneza.Mits2.Communication.Clients.PositionInfoList GetPositionInfoList()
        {
            int childId;
            Dalneza.Mits2.Communication.Clients.PositionInfoList pil;
            if (_instrument != null)
            {
                var instrumentTypes = PrepareInstrumentType(_instrument.Type);

                // The child id returned by the cache is not used.
                pil = this._iPAOC.GetPositionInfoList(this._clientId, 
                                                     _instrument.Symbol, 
                                                     instrumentTypes, 
                                                     out childId);
            }
            else
            {
                pil = this._iPAOC.GetPositionInfoList(this._clientId,null,0, out childId);
            }
            return pil;
        }

        private void OnOpenOrdersListUpdated(object sender, Dalneza.Mits2.Communication.Clients.CacheUpdatedEventArgs e)
        {
            RefreshCS2Data(Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes.OpenOrderTable);
        }

        private void OnOpenPositionListUpdated(object sender, Dalneza.Mits2.Communication.Clients.CacheUpdatedEventArgs arg)
        {
            // Positions are refreshed first so that the later order refresh computes profit/loss
            // against the new positions.
            RefreshCS2Data(Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes.OpenPositionTable);
            RefreshCS2Data(Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes.OpenOrderTable);
        }

        #endregion

        /// <summary>
        /// Gets the open orders list.
        /// </summary>
        /// <value>The open orders list.</value>
        private OpenOrdersTable _openOrdersTable;
        /// <summary>
        /// Gets the open positions list.
        /// </summary>
        /// <value>The open positions list.</value>
        private OpenPositionTable _openPositionsTable;
        /// <summary>
        /// Gets the local orders table.
        /// </summary>
        /// <value>The local orders table.</value>
        private OpenOrdersTable _localOrdersTable;
        /// <summary>
        /// Gets the local position table.
        /// </summary>
        /// <value>The local position table.</value>
        private OpenPositionTable _localPositionTable;

        /// <summary>
        /// Gets a value indicating whether this instance is suspended.
        /// </summary>
        /// <value><c>true</c> if this instance is suspended; otherwise, <c>false</c>.</value>
        private bool IsSuspended
        {
            get
            {
                // A missing chart control counts as suspended.
                bool isSuspended = true;
                if (_chartControl != null)
                {
                    isSuspended = _chartControl.IsSuspended();
                }
                return isSuspended;
            }
        }

        private void FlushData()
        {
            // Nothing is pushed until an orders table exists, so a position refresh that comes
            // before the first order refresh stays in _openPositionsTable until orders arrive. The
            // chart's tables are updated only after Init has supplied both of them.
            if (_openOrdersTable != null)
            {
                UpdateProfitLoss(_openOrdersTable, _openPositionsTable);
                if (_localOrdersTable!=null && 
                    _localPositionTable!=null)
                {
                    _localOrdersTable.RefreshData(_openOrdersTable);
                    _localPositionTable.RefreshData(_openPositionsTable);
                }
            }
        }

        /// <summary>
        /// Notify CNcharting that theres updates in table.
        /// </summary>
        internal void UpdateOrdersAndTrades()
        {
            // Orders are refreshed before positions; the position flush then recomputes
            // profit/loss with the orders already loaded.
            this.RefreshCS2Data(Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes.OpenOrderTable);
            this.RefreshCS2Data(Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes.OpenPositionTable);
        }

        /// <summary>
        /// Refreshes the data. Get the information from the cache
        /// </summary>
        private void RefreshCS2Data(Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes retrievedDataType)
        {
            try
            {
                switch (retrievedDataType)
                {
                    case Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes.OpenOrderTable:
                        // If the chart is missing or suspended, only the pending flag is set, and
                        // Resume performs the fetch later.
                        if (_chartControl == null || _chartControl.IsSuspended())
                        {
                            _openOrdersRefreshNeed = true;
                        }
                        else
                        {
                            var oil = GetOrdersInfoList();
                            _openOrdersTable = ConvertTo(oil);
                            FlushData();
                        }
                        break;
                    case Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage.AvailableTypes.OpenPositionTable:
                        if (_chartControl == null ||
                            IsSuspended)
                        {
                            _openPositionsRefreshNeed = true;
                        }
                        else
                        {
                            var pil = GetPositionInfoList();
                            _openPositionsTable = ConvertTo(pil);
                            FlushData();
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and not rethrown, so a failing refresh does not raise an
                // exception in the cache callback that triggered it.
                DumpToCS2Log(exc.ToString(), exc);
            }
        }

        /// <summary>
        /// Converts to.
        /// </summary>
        /// <param name="pil"></param>
        /// <returns></returns>
        internal static OpenPositionTable ConvertTo(Dalneza.Mits2.Communication.Clients.PositionInfoList pil)
        {
            // A null list gives a null table, and FlushData skips its work when the orders table
            // is null.
            if (pil != null)
            {
                var openPositionTable = new OpenPositionTable(false);
                Fill(openPositionTable, pil);
                return openPositionTable;
            }

            return null;
        }

        /// <summary>
        /// Converts to.
        /// </summary>
        /// <param name="oil">The dictionary.</param>
        /// <returns></returns>
        internal static OpenOrdersTable ConvertTo(Dalneza.Mits2.Communication.Clients.OrderInfoList oil)
        {
            if (oil != null)
            {
                var openOrdersTable = new OpenOrdersTable(false);
                Fill(openOrdersTable, oil);
                return openOrdersTable;
            }

            return null;
        }

        internal static void Fill(OpenOrdersTable tableOpenOrder, Dalneza.Mits2.Communication.Clients.OrderInfoList pil)
        {
            if (pil != null)
            {
                foreach (var pi in pil)
                {
                    var order = tableOpenOrder.NewOpenOrder();
                    order.OrderID = pi.OrderId;
                    order.ID = pi.OrderId;
                    order.AccountID = pi.Account;
                    order.Amount = pi.Amount;
                    order.Instrument = pi.Instrument.Symbol;
                    order.IsBuy = pi.BuySell == BuySellType.Buy;
                    order.RegistrationTime = pi.RegistrationTime;
                    order.Price = pi.Price;
                    order.RelatedPositionID = pi.RelatedPositionId;
                    order.RelatedOrderID = pi.RelatedOrderId;
                    order.SecondRelatedOrderID = pi.OrderParameters.SecondRelatedOrderId;
                    var relation = pi.OrderRelation;
                    order.OpenOrderRelation = (int)relation;
                    // StopLoss and Limit orders count as profit/loss orders only when they are
                    // tied to a position, Oco orders only when tied to another order, and
                    // TakeProfit orders always. For example, a StopLoss with RelatedPositionID 0
                    // falls to the default case and both flags become false.
                    switch ((OpenOrderRelationChart)relation)
                    {
                        case OpenOrderRelationChart.StopLoss when order.RelatedPositionID != 0:
                        case OpenOrderRelationChart.Limit when order.RelatedPositionID != 0:
                        case OpenOrderRelationChart.TakeProfit:
                        case OpenOrderRelationChart.Oco when order.RelatedOrderID != 0:
                            order.IsLoss = order.IsProfit=true;
                            break;
                        default:
                            order.IsLoss = order.IsProfit = false;
                            break;
                    }
                    order.OrderTypeID = (int) pi.OrderType;
                    // This first IsStop value is overwritten in UpdateProfitLoss for every row
                    // whose OrderTypeID is not -1.
                    order.IsStop = order.OrderTypeID == 0;
                    tableOpenOrder.AddOpenOrder(order);
                }
            }
        }

        internal static void Fill(OpenPositionTable tbl, Dalneza.Mits2.Communication.Clients.PositionInfoList pil)
        {
            if (pil != null)
            {
                foreach (var pi in pil)
                {
                    var position = tbl.NewOpenPosition();
                    position.OrderID = pi.PositionId;
                    position.ID = pi.PositionId;
                    // The account column holds the client id as text, and the execution time fills
                    // the registration-time column.
                    position.AccountID = pi.ClientId.ToString();
                    position.Amount = pi.Amount;
                    position.Instrument = pi.Instrument.Symbol;
                    position.IsBuy = pi.BuySell == BuySellType.Buy;
                    position.RegistrationTime = pi.ExecutionTime;
                    position.Price = pi.OpenPrice;
                    position.RelatedPositionID = pi.RelatedPositionId;
                    tbl.AddOpenPosition(position);
                }
            }
        }
        #endregion

        #region DebugHelpers

        private void DumpCS2Data(DataTable table, string name)
        {
        }

        /// <summary>
        /// Dumps to CS2 log.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void DumpToCS2Log(string message, System.Exception ex = null)
        {
            // Errors are written through the shared logger. If the logger itself throws, the
            // message goes to the console and the Windows event log, and the logger's exception is
            // rethrown.
            try
            {
                if (ex != null)
                {
                    LoggerInstance.Error(message, ex);
                }
                else
                {
                    LoggerInstance.Error(message);
                }
            }
            catch (Exception ex2)
            {
                var OKmessage = "Cs2Wrapper Log is not available" + ex2.ToString() + message + ex.ToString();
                Console.Out.WriteLine("Cs2Wrapper Log is not available" + ex2.ToString() + message + ex.ToString());
                EventLog eventLog1 = new EventLog();
                eventLog1.WriteEntry(OKmessage);
                throw ex2;
            }
        }

        /// <summary>
        /// Dumps to CS2 log.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ex">The exception.</param>
        public static void DumpToCS2Log(string message, StringBuilder ex)
        {
            try
            {
                // The builder's text is appended directly to the message.
                LoggerInstance.Error(message + ex);
            }
            catch (Exception ex1)
            {
                throw ex1;
            }

        }


        public void Dispose()
        {
            try
            {
                // The cache reference is set to null after unsubscribing, so later calls do
                // nothing; any exception during unsubscription is ignored.
                if (_iPAOC != null)
                {
                    _iPAOC.UnsubscribeAll(this);
                    _iPAOC = null;
                }
            }
            catch (Exception)
            {
            }
        }

        private void UpdateProfitLoss(OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable)
        {
            try
            {
                // The shared profit/loss calculation runs first. IsStop is then recomputed from
                // each row's order type, skipping rows whose type is -1, and AcceptChanges commits
                // those edits.
                OpenOrdersTable.UpdateProfitLoss(openOrdersTable, openPositionTable);
                
                foreach (OpenOrder row in openOrdersTable.Rows)
                {
                    var orderType = row.OrderTypeID;
                    if(orderType != -1)
                    {
                        row.BeginEdit();
                        row.IsStop = TradeHelper.IsStopOrder((OrderType)orderType);
                        row.EndEdit();
                    }
                }
                openOrdersTable.AcceptChanges();
            }
            catch(Exception ex)
            {
                // A failure is stored in shared storage and not rethrown, so FlushData still
                // copies the tables into the chart.
                SharedStorage.SetData(SharedStorageKey.OrderProfitLossException, ex);
            }
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only in DEBUG
        /// builds.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DebugPrint(object value)
        {
        }
        #endregion
    }
}
