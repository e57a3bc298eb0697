using System;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Bits of the ticket's ModuleItem.ConfigMode. Bit 1 hides the expiration cut and bit 2 lets
    /// the ticket replace the older trade screens (TradeTicketModuleSelector).
    /// </summary>
    [Flags]
    public enum ModuleConfigMode
    {
        /// <summary>Advanced amount formats in the amount panel and the order tab.</summary>
        Advanced = 0x4,

        /// <summary>The amount selector offers next and previous default amounts.</summary>
        NextPrevAmounts = 0x8
    }
}
