using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Flags enum whose values share bits; KeyApprovals is 0x11, which includes ClientServices at
    /// 0x10.
    /// </summary>
    [Flags]
    public enum ContactPointTypes
    {
        None = 0x00000000,
        ClientServices = 0x00000010, // Support for services required for using other platform functions, like renewing agreements or requesting more user accounts for the same client.
        /// <summary>
        /// A HasFlag test for ClientServices is also true for KeyApprovals.
        /// </summary>
        KeyApprovals = 0x00000011,
        ResetPassword = 0x00000020, // Support for resetting passwords
        TechnicalSupport = 0x00000030, // Technical support
        /// <summary>
        /// ProblemReport at 0x31 includes the TechnicalSupport bits at 0x30.
        /// </summary>
        ProblemReport = 0x00000031,
        TroubleshootLogin = 0x00000040, // Support during troublshooting the login problems, errors, etc.

        /// <summary>
        /// 0xF0 contains the bits of every other value except the 0x01 bit.
        /// </summary>
        TopFallback = 0x000000F0, // If nothing can be identified - contact for all these issues

        // Further members the callers use.
        Home = ClientServices,
        Support = TechnicalSupport,
        SupportContact = TechnicalSupport,
        DalnezaSupportTeam = TechnicalSupport,
        ForgottonPassword = ResetPassword,
        InstrumentCacheFailed = ProblemReport,
        Validation = KeyApprovals,
        ServerOperations = 0x00000050,
        PriceAlertTeam = 0x00000060,
    };
}
