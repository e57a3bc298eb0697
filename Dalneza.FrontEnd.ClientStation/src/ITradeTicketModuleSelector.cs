namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Module instance selection request object to edit window menu ”Trade Tickets” to either open new tab or to “tab over”the existing.
    /// </summary>
    public interface ITradeTicketModuleSelector
    {
        /// <summary>
        /// Changes a list of modules and only extracts 
        /// one of each trade ticket for new trade tickets.
        /// </summary>
        string AdjustTradeTicketForNewTradeTicket(string oldModule);
    }
}
