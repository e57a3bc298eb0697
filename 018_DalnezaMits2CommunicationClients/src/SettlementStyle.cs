namespace Dalneza.Mits2.Communication.Clients
{
    // ReSharper disable once InconsistentNaming
    public enum SettlementStyle {
        /// <summary>
        /// CashSettled is 0, so a zero default means cash settled rather than unset.
        /// </summary>
        CashSettled = 0,
        PhysicalDelivery = 1,

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        Cash = CashSettled,
        Physical = PhysicalDelivery,
    }
}
