using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Raised before a trade with the pre-trade disclaimers the client must sign off first. A
    /// handler sets Cancel when a disclaimer is declined, and the trade is then not placed.
    /// </summary>
    public class ShowPreTradeDisclaimerEventArgs : CancelEventArgs
    {
        public ShowPreTradeDisclaimerEventArgs(PreTradeDisclaimerList disclaimers)
        {
            Disclaimers = disclaimers;
        }

        public PreTradeDisclaimerList Disclaimers { get; private set; }
    }
}
