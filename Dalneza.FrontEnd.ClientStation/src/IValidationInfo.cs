/*
 * One validation finding with a status, source, message and suggested value, comparable and
 * equatable with other findings.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IValidationInfo : IComparable<IValidationInfo>, IEquatable<IValidationInfo>
    {
        ValidationStatus Status { get; }
        string Source { get; }
        string Message { get; }
        object SuggestedValue { get; }
    }
}
