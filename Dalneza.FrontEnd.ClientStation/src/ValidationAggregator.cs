using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Validation aggregator combines validation results of multiple validators.
    /// This aggragator uses two lists of validators, so anytime a validation results is created it can be ordered before validators coming from the other list.
    /// This helps avoid situations where one validator contains a validation result containing just a warning while other has a validation result containing fatal error.
    /// The priority is given to the primary list of validators.
    /// </summary>
    public class ValidationAggregator : IValidationAggregator
    {
        /// <summary>
        /// These are secondary validators. Their entries always follow every primary entry in
        /// ValidationResult, whatever their severity.
        /// </summary>
        private readonly List<IValidator> _validators = new List<IValidator>();
        private readonly List<IValidator> _validatorsPrimary = new List<IValidator>();

        /// <summary>
        /// Add a secondary validator.
        /// </summary>
        /// <param name="validator"></param>
        public void AddValidator(IValidator validator)
        {
            // Null is ignored. The same validator may be added more than once, and each add
            // subscribes the handler again.
            AddValidatorInternal(validator, v => _validators.Add(v));
        }

        /// <summary>
        /// Add a primary validator.
        /// </summary>
        /// <param name="validator"></param>
        public void AddPrimaryValidator(IValidator validator)
        {
            AddValidatorInternal(validator, v => _validatorsPrimary.Add(v));
        }

        /// <summary>
        /// A private method to execute an action on validators list and update the subscription of event handler.
        /// </summary>
        /// <param name="newValidator"></param>
        /// <param name="updateListAction"></param>
        private void AddValidatorInternal(IValidator newValidator, Action<IValidator> updateListAction)
        {
            // if added validator is anything but null
            if (newValidator != null)
            {
                // store
                ValidationStatus currentStatus = ValidationResult.Status;

                // add
                updateListAction(newValidator);
                // The combined status was read before this add, so the event is raised only if the
                // new validator raises it. A validator that keeps or lowers the status raises
                // nothing here.
                newValidator.ValidationResultChanged += ManagedValidationResultChanged;

                // forward event if new added validator can bump the status up
                if (currentStatus < ValidationResult.Status)
                {
                    // raise event
                    OnValidationResultChanged();
                }
            }
        }

        public void RemoveValidator(IValidator validator)
        {
            // A validator found in both lists is removed and unsubscribed from each. List.Remove
            // drops only the first occurrence, so a validator added twice to one list keeps one
            // entry and one subscription.
            if (_validators.Contains(validator))
            {
                _validators.Remove(validator);
                validator.ValidationResultChanged -= ManagedValidationResultChanged;
            }
            if (_validatorsPrimary.Contains(validator))
            {
                _validatorsPrimary.Remove(validator);
                validator.ValidationResultChanged -= ManagedValidationResultChanged;
            }
        }

        /// <summary>
        /// Combines validation results.
        /// Validation results are combined so the results coming from the primary validators are always before other validation results.
        /// The resulting list is sorted by error severety.
        /// </summary>
        public IValidationResult ValidationResult
        {
            get
            {
                // Prepare aggregated entries (copy of list to avoid modifications of validators)
                var entries = new List<IValidationInfo>();

                // A new list is built on every get. Contains uses default equality to drop repeats
                // within the primary entries only.
                foreach (IValidator validator in _validatorsPrimary)
                {
                    if (validator.ValidationResult != null)
                    {
                        if (validator.ValidationResult.ValidationEntries != null)
                        {
                            foreach (IValidationInfo info in validator.ValidationResult.ValidationEntries)
                            {
                                if (!entries.Contains(info))
                                {
                                    entries.Add(info);
                                }
                            }
                        }
                    }
                }

                // Primary and secondary entries are sorted separately before joining, so a
                // secondary error never moves ahead of a primary warning.
                entries.Sort();
                var entriesSecondary = new List<IValidationInfo>();

                foreach (IValidator validator in _validators)
                {
                    if (validator.ValidationResult != null)
                    {
                        if (validator.ValidationResult.ValidationEntries != null)
                        {
                            foreach (IValidationInfo info in validator.ValidationResult.ValidationEntries)
                            {
                                if (!entriesSecondary.Contains(info))
                                {
                                    entriesSecondary.Add(info);
                                }
                            }
                        }
                    }
                }

                entriesSecondary.Sort();
                entries.AddRange(entriesSecondary);

                // Return aggregated result
                return new ValidationResult(entries, null);
            }
        }

        /// <summary>
        /// Event that is being triggered when a validator notifies about validation result change.
        /// </summary>
        public event EventHandler ValidationResultChanged;

        /// <summary>
        /// Handles ValidationResultChanged event to allow forwarding.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManagedValidationResultChanged(object sender, EventArgs e)
        {
            OnValidationResultChanged();
        }

        /// <summary>
        ///  Raises ValidationResultChanged event.
        /// </summary>
        private void OnValidationResultChanged()
        {
            ValidationResultChanged.SafeInvoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Only detaches from the validators; handlers attached to this aggregator's own event
            // remain.
            RemoveAllValidators();
        }

        public void AddValidatorRange(params IValidator[] validators)
        {
            foreach (IValidator validator in validators)
            {
                AddValidator(validator);
            }
        }

        public void RemoveValidatorRange(params IValidator[] validators)
        {
            foreach (IValidator validator in validators)
            {
                RemoveValidator(validator);
            }
        }

        public void RemoveAllValidators()
        {
            // Unsubscribes once per list entry, matching the one subscription made for each add,
            // and does so before the lists are cleared.
            foreach (IValidator validator in _validators)
            {
                validator.ValidationResultChanged -= ManagedValidationResultChanged;
            }
            _validators.Clear();

            foreach (IValidator validator in _validatorsPrimary)
            {
                validator.ValidationResultChanged -= ManagedValidationResultChanged;
            }
            _validatorsPrimary.Clear();
        }
    }
}
