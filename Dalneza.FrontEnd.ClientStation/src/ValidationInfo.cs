using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// One entry of a <see cref="ValidationResult"/>: a status, the property or control it is
    /// about (Source), the text shown and optionally a value that would pass.
    /// Entries order by status (most severe first), then source, then message.
    /// </summary>
    public class ValidationInfo : IValidationInfo
    {
        public ValidationInfo(ValidationStatus status, string source, string message)
            : this(status, source, message, null)
        {
        }

        public ValidationInfo(ValidationStatus status, string source, string message, object suggestedValue)
        {
            Status = status;
            Source = source ?? string.Empty;   // no source: the entry of the whole form (mapped under "")
            Message = message;
            SuggestedValue = suggestedValue;
        }

        public ValidationStatus Status { get; private set; }
        public string Source { get; private set; }
        public string Message { get; private set; }
        public object SuggestedValue { get; private set; }

        public int CompareTo(IValidationInfo other)
        {
            if (other == null)
                return -1;
            int result = ((int)other.Status).CompareTo((int)Status);
            if (result == 0)
                result = string.CompareOrdinal(Source, other.Source);
            if (result == 0)
                result = string.CompareOrdinal(Message, other.Message);
            return result;
        }

        public bool Equals(IValidationInfo other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return Status == other.Status
                && string.Equals(Source, other.Source, StringComparison.Ordinal)
                && string.Equals(Message, other.Message, StringComparison.Ordinal)
                && Equals(SuggestedValue, other.SuggestedValue);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IValidationInfo);
        }

        public override int GetHashCode()
        {
            return Status.GetHashCode() ^ (Source ?? "").GetHashCode() ^ (Message ?? "").GetHashCode();
        }

        public override string ToString()
        {
            return Status + ": " + Source + ": " + Message;
        }
    }
}
