/*
 * Result of a validation: its overall status, the individual entries and any pre-trade
 * disclaimers.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IValidationResult : IEquatable<IValidationResult>
    {
        ValidationStatus Status { get; }
        ValidationInfoList ValidationEntries { get; }
        PreTradeDisclaimerList PreTradeDisclaimers { get; }
    }
}
