using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// What the trade logic computed for an order about to be placed: its cost, value and margins,
    /// shown in the order approval.
    /// </summary>
    public class OrderTradeInfo
    {
        public double Cost { get; set; }

        public double OrderValue { get; set; }

        public double OrderTotal { get; set; }

        public double InitialMargin { get; set; }

        public double MaintenanceMargin { get; set; }

        public double EstimatedCfdPrice { get; set; }

        public bool IsDma { get; set; }

        public OpenCloseType OpenClose { get; set; }

        /// <summary>
        /// A copy that later changes of this object do not reach.
        /// </summary>
        public OrderTradeInfo AsReadOnly()
        {
            return (OrderTradeInfo)MemberwiseClone();
        }
    }
}
