namespace Dalneza.FrontEnd.ClientStation 
{ 
    /// <summary>
    /// Outcome of asking the user to approve orders; Pending means the answer comes later.
    /// </summary>
    public enum OrderApprovalResult
    {
        OK,
        Cancel,
        Pending,
        Done
    }
}
