/*
 * Collects validation entries and pre-trade disclaimers and reports the most severe entry status.
 * Both kinds of input are copied into private lists at construction and grown through the Add
 * methods until MakeReadOnly freezes the instance, after which every mutator throws. Status and
 * the two wrapper lists are built on first read and cached, and each added entry marks the status
 * stale. Equality compares status, entries and disclaimers in order, field by field.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation
{
    [DebuggerDisplay("Status={Status}, Entries={ValidationEntries.Count}")]
    public sealed class ValidationResult : IValidationResult, IEquatable<IValidationResult>
    {
        /// <summary>
        /// One shared instance with no entries or disclaimers and status None. It is created
        /// read-only, so any Add call on it throws InvalidOperationException.
        /// </summary>
        public static ValidationResult Empty { get; } = new ValidationResult(true);

        public bool IsReadOnly { get; private set; }

        private ValidationStatus _status;
        /// <summary>
        /// False until Status has scanned the entries; every AddEntry clears it so the next read
        /// rescans.
        /// </summary>
        private bool _statusValid;
        private readonly List<IValidationInfo> _validationList;
        private ValidationInfoList _validationEntries;

        private readonly List<IPreTradeDisclaimer> _disclaimers;
        private PreTradeDisclaimerList _preTradeDisclaimers;

        /// <summary>
        /// this() binds to the public constructor with both arguments defaulted to null, giving
        /// empty lists before the read-only flag is set.
        /// </summary>
        private ValidationResult(bool readOnly)
            : this()
        {
            IsReadOnly = readOnly;
        }

        public ValidationResult(
            IEnumerable<IValidationInfo> validationEntries = null,
            IEnumerable<IPreTradeDisclaimer> disclaimers = null)
        {
            // Copying the sequences keeps later changes to the caller's collections from reaching
            // this result.
            if (validationEntries == null)
                _validationList = new List<IValidationInfo>();
            else
                _validationList = new List<IValidationInfo>(validationEntries);

            if (disclaimers == null)
                _disclaimers = new List<IPreTradeDisclaimer>();
            else
                _disclaimers = new List<IPreTradeDisclaimer>(disclaimers);

            _status = ValidationStatus.None;
        }

        public ValidationStatus Status
        {
            get
            {
                // _status is not reset before rescanning. Entries are only ever added, so the
                // maximum can only rise, and starting from the previous value gives the same
                // answer. For example, entries added with a lower and then a higher status make
                // Status return the higher one, and with no entries it stays None.
                if (!_statusValid)
                {
                    foreach (var e in _validationList)
                    {
                        if (e.Status > _status)
                            _status = e.Status;
                    }
                    _statusValid = true;
                }
                return _status;
            }
        }

        public ValidationInfoList ValidationEntries
        {
            get
            {
                // Built once on first read and then reused, so repeated reads return the same
                // wrapper object.
                if (_validationEntries == null)
                    _validationEntries = new ValidationInfoList(_validationList);
                return _validationEntries;
            }
        }

        public PreTradeDisclaimerList PreTradeDisclaimers
        {
            get
            {
                if (_preTradeDisclaimers == null)
                    _preTradeDisclaimers = new PreTradeDisclaimerList(_disclaimers);
                return _preTradeDisclaimers;
            }
        }
        public void MakeReadOnly()
        {
            IsReadOnly = true;
        }

        public void AddEntry(IValidationInfo info)
        {
            CheckReadOnly();

            _statusValid = false;

            _validationList.Add(info);
        }

        public void AddEntry(ValidationStatus status, string source, string message)
        {
            CheckReadOnly();

            _statusValid = false;

            _validationList.Add(new ValidationInfo(status, source, message));
        }

        public void AddEntry(ValidationStatus status, string source, string message, object suggestedValue)
        {
            CheckReadOnly();

            _statusValid = false;

            _validationList.Add(new ValidationInfo(status, source, message, suggestedValue));
        }

        public void AddEntryFormat(ValidationStatus status, string source, string formatString, params object[] args)
        {
            CheckReadOnly();

            _statusValid = false;

            // Formatted with the current culture, so numbers and dates in args follow the user's
            // regional settings.
            string message = string.Format(CultureInfo.CurrentCulture, formatString, args);
            _validationList.Add(new ValidationInfo(status, source, message));
        }

        public void AddEntries(IEnumerable<IValidationInfo> entries)
        {
            // Checked once up front so a frozen result fails before any entry is enumerated; each
            // AddEntry call also checks and marks the status stale.
            CheckReadOnly();

            foreach (var e in entries)
                AddEntry(e);
        }

        public void AddDisclaimer(PreTradeDisclaimerRule rule)
        {
            CheckReadOnly();

            // Disclaimers do not affect Status, so the cached status stays valid.
            _disclaimers.Add(rule);
        }

        public static bool operator ==(ValidationResult lhs, ValidationResult rhs)
        {
            if (rhs is null)
                return lhs is null;
            if (lhs is null)
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(ValidationResult lhs, ValidationResult rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IValidationResult);
        }

        public bool Equals(IValidationResult other)
        {
            // other is typed as the interface, so this == is a reference test and does not go
            // through the overloaded operator back into Equals.
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (Status != other.Status)
                return false;

            // Entries are compared position by position, so the same entries in a different order
            // make the results unequal.
            if (_validationList.Count != other.ValidationEntries.Count)
                return false;

            for (int i = 0; i < _validationList.Count; i++)
            {
                if (_validationList[i].Status != other.ValidationEntries[i].Status)
                    return false;
                if (_validationList[i].Message != other.ValidationEntries[i].Message)
                    return false;
                if (_validationList[i].Source != other.ValidationEntries[i].Source)
                    return false;
                if (_validationList[i].SuggestedValue != other.ValidationEntries[i].SuggestedValue)
                    return false;
            }

            if (_disclaimers.Count != other.PreTradeDisclaimers.Count)
                return false;

            for (int i = 0; i < _disclaimers.Count; i++)
            {
                if (_disclaimers[i].Url != other.PreTradeDisclaimers[i].Url)
                    return false;
                if (_disclaimers[i].SignedOff != other.PreTradeDisclaimers[i].SignedOff)
                    return false;
                if (_disclaimers[i].TradesAfterSigningOff != other.PreTradeDisclaimers[i].TradesAfterSigningOff)
                    return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Built only from values that Equals also compares, so equal ValidationResult
            // instances hash alike. For example, two results with status None, two entries and one
            // disclaimer give the same hash whatever their messages.
            return Status.GetHashCode() ^ _validationList.Count.GetHashCode() ^ _disclaimers.Count.GetHashCode();
        }

        private void CheckReadOnly()
        {
            if (IsReadOnly)
                throw new InvalidOperationException("Instance is read-only");
        }
    }
}
