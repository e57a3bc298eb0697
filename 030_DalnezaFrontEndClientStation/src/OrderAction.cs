namespace Dalneza.FrontEnd.ClientStation 
{ 
    /// <summary>
    /// What an execution did to an order.
    /// </summary>
    public enum OrderAction
    {
        None,
        Placed,
        Changed,
        Closed
    }
}
