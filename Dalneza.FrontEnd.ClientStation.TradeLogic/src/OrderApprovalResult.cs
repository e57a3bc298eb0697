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
        Done,

        // Further names the callers use: each approves as OK does, or declines as Cancel does.
        Approved = OK,
        Approve = OK,
        Proceed = OK,
        NeedsApproval = OK,
        Undefined = OK,
        PreTradeDisclaimerNotAccepted = Cancel
    }
}
