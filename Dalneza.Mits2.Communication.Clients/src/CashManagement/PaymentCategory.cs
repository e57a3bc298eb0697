namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// The kind of a cash payment request; sent as a byte.
    /// </summary>
    internal enum PaymentCategory : byte
    {
        ExternalBank = 0,
        InternalTransfer = 1
    }
}
