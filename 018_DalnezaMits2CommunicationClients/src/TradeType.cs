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

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        Assignment = Assigned,
    }

}
