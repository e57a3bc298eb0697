/*
 * Futures open order item that adds initial and maintenance margin values. ResetInfoItems clears
 * these margins together with the base info items.
 */
#region

using Dalneza.Mits2.Communication.Clients;

#endregion

namespace Dalneza.FrontEnd.ClientStation
{
    public class FuturesOpenOrderItem : OpenOrderItem
    {
        #region Constructors

        public FuturesOpenOrderItem(IOrderTradeLogic items)
            : base(items)
        {
        }

        public FuturesOpenOrderItem(IOrderTradeLogic items, OrderInfo original)
            : base(items, original)
        {
        }

        #endregion

        /// <summary>
        ///     Keep in Sync with FuturesTradeLogic
        /// </summary>
        public double InitialMargin { get; internal set; }

        /// <summary>
        ///     Keep in Sync with FuturesTradeLogic
        /// </summary>
        public double MaintenanceMargin { get; internal set; }

        public override void ResetInfoItems()
        {
            base.ResetInfoItems();

            // NaN marks both margins as unknown until they are set again through the internal
            // setters.
            InitialMargin = double.NaN;
            MaintenanceMargin = double.NaN;
        }
    }
}
