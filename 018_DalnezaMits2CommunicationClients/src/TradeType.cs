namespace Dalneza.Mits2.Communication.Clients
{
    // ReSharper disable once InconsistentNaming
    public enum TradeType {
        /// <summary>
        /// Normal is 0 and therefore the default.
        /// </summary>
        Normal = 0,
        Exercise = 1,
        Assigned = 2,
    }

}
