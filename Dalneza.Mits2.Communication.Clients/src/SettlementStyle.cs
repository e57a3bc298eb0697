/*
 * Settlement kinds with short aliases: Cash equals CashSettled (0), and Physical equals
 * PhysicalDelivery (1).
 */
namespace Dalneza.Mits2.Communication.Clients
{
    // ReSharper disable once InconsistentNaming
    public enum SettlementStyle {
        CashSettled = 0,
        PhysicalDelivery = 1,
        Cash = CashSettled,
        Physical = PhysicalDelivery
    }
}
