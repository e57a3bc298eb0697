/*
 * Bit flags that combine into one MiFID configuration value; for example, ShowRiskWarning |
 * AppropriatenessTestEnabled gives 0x9. RequireMifidRiskWarning is the same bit as
 * ShowRiskWarning.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines constants for MiFID configuration flags.
    /// </summary>
    [Serializable]
    [Flags]
    public enum MifidConfigurationFlags
    {
        None = 0x0,
        ShowRiskWarning = 0x1,
        ShowChatDisclaimer = 0x2,
        ShowReclassificationNotifications = 0x4,
        AppropriatenessTestEnabled = 0x8,
        RequireMifidRiskWarning = ShowRiskWarning,
    }
}
