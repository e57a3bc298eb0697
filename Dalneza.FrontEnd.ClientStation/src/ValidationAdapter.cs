using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Validation adapter helps handling validation results on WPF clients.
    /// This adapter helps converting validation results into mappings between properties and messages to be displayed in the View.
    /// The following example demonstrates how to handle:
    /// - a mapping between TextBox and some human-readable message that is received in the form of validation result.
    /// - a mapping between StackPanel of radio buttons and validation result, that contains {Coding}Message string.
    /// - show default error message when other values changed
    /// - multiple filtering and displaying of validation results
    /// - multiple updates of View when validation results changed
    /// Example:
    /// <![CDATA[
    /// // create validation adapter
    /// _validationAdapter = new ValidationAdapter();
    /// 
    /// // modify triggers to filter only specific validation 
    /// _validationAdapter.AddTrigger("SequentialAnalyticsPair00Name", "CrossAnalyticsPair00Name");
    /// _validationAdapter.AddTrigger("SequentialAnalyticsPair01Name", "CrossAnalyticsPair01Name");
    /// _validationAdapter.AddTrigger("SequentialAnalyticsPair02Name", "CrossAnalyticsPair02Name");
    /// 
    /// // setup default property - View property which should be updated when any other property gets updated
    /// _validationAdapter.SetDefaultProperty("SequentialAnalyticsTabError", ValidationStatus.Error);
    /// 
    /// // listen for validation updates
    /// _validationAdapter.UpdateNotifier = verificationPropertyName => {
    ///     if (verificationPropertyName == "SequentialAnalyticsSelectAnalytics") {
    ///         textBlockSequentialAnalyticsSelectAnalytics.Text = _validationAdapter.GetValidationString("SequentialAnalyticsSelectAnalytics");
    ///     }
    ///     
    ///     if (verificationPropertyName == "SequentialAnalyticsPair00Name") {
    ///         textBoxSequentialAnalyticsPair00Name.ToolTip = _validationAdapter.GetValidationString("SequentialAnalyticsPair00Name");
    ///     }
    /// 
    ///     if (verificationPropertyName == "SequentialAnalyticsPair01Name") {
    ///         textBoxSequentialAnalyticsPair01Name.ToolTip = _validationAdapter.GetValidationString("SequentialAnalyticsPair01Name");
    ///     }
    /// 
    ///     if (verificationPropertyName == "SequentialAnalyticsPair02Name") {
    ///         textBoxSequentialAnalyticsPair02Name.ToolTip = _validationAdapter.GetValidationString("SequentialAnalyticsPair02Name");
    ///     }
    /// 
    ///     if (verificationPropertyName == "SequentialAnalyticsTabError") {
    ///         scrollViewerSequentialAnalyticsTabError.ToolTip = _validationAdapter.GetValidationString("SequentialAnalyticsTabError");
    ///     }
    /// 
    ///     if (verificationPropertyName == "SequentialAnalyticsCurrencyPair") {
    ///         stackPanelSequentialAnalyticsCurrencyPair.ToolTip = _validationAdapter.GetValidationString("SequentialAnalyticsCurrencyPair");
    ///     }
    /// };
    /// 
    /// // update validation results
    /// _validationAdapter.ClearValidationResultsForTrigger("CrossAnalyticsPair00Name");
    /// _validationAdapter.ClearValidationResultsForTrigger("CrossAnalyticsPair01Name");
    /// _validationAdapter.ClearValidationResultsForTrigger("CrossAnalyticsPair02Name");
    /// _validationAdapter.AddValidationResult(result);
    /// 
    /// // get validation results
    /// textBoxSequentialAnalyticsPair00Name.ToolTip = _validationAdapter.GetValidationString("SequentialAnalyticsPair00Name"); 
    /// ]]>
    /// </summary>
    public class ValidationAdapter
    {
        /// <summary>
        /// These prefixes are prepended by GetValidationString and recognised by DecodeStatus,
        /// GetMessage and GetCoding. Changing one text changes the format that all of them read and
        /// write.
        /// </summary>
        private const string InformationCodeString = "[INFO]";
        private const string WarningCodeString = "[WARNING]";
        private const string ErrorCodeString = "[ERROR]";

        /// <summary>
        /// This list is re-sorted on every add using the default comparer of IValidationInfo.
        /// Entries that do not implement IComparable make List.Sort throw
        /// InvalidOperationException.
        /// </summary>
        private readonly List<IValidationInfo> _validationResults = new List<IValidationInfo>();
        /// <summary>
        /// Keys are View property names and values are trigger (source) names. A property can have
        /// several triggers, and one trigger can appear under several properties.
        /// </summary>
        private readonly Dictionary<string, IList<string>> _validationPropertyMappings = new Dictionary<string, IList<string>>();
        private bool _notificationEnabled = true;
        /// <summary>
        /// Holds the property names whose updates were deferred. Each name is kept once, in the
        /// order it was first queued.
        /// </summary>
        private readonly IList<string> _pendingNotifications = new List<string>();
        private string _defaultProperty;
        private ValidationStatus _defaultFilterStatus;

        /// <summary>
        /// Update notifient is a delegate receiving View properties which needs to be updated as an argument.
        /// </summary>
        public Action<string> UpdateNotifier { get; set; }

        /// <summary>
        /// Adds a mapping between trigger (which is also a UI element name) and a property name.
        /// Trigger allows to filter validation info that should go into the mapping.
        /// </summary>
        /// <param name="propertyName">name of a property for a View that needs to be updated.</param>
        /// <param name="triggerName">name of a trigger that is matched with during validation info filtering.</param>
        public void AddTrigger(string propertyName) {
            // In this form the View property and the validation source share one name.
            AddTrigger(propertyName, propertyName);
        }

        public void AddTrigger(string propertyName, string triggerName) {
            // Repeated calls append to the existing list without a duplicate check. Adding the
            // same pair twice makes GetValidationString collect that source's entries twice.
            if (!_validationPropertyMappings.ContainsKey(propertyName)) {
                _validationPropertyMappings[propertyName] = new List<string>();
            }
            _validationPropertyMappings[propertyName].Add(triggerName);
        }

        /// <summary>
        /// Sets a default property that receives an update when any validation result status is higher than what filterStatus is set to.
        /// </summary>
        /// <param name="propertyName">name of a property for a View that needs to be updated.</param>
        /// <param name="filterStatus">filter for a validation results.</param>
        public void SetDefaultProperty(string propertyName, ValidationStatus filterStatus = ValidationStatus.None) {
            // Only one default property exists; a later call replaces both the name and its
            // filter.
            _defaultProperty = propertyName;
            _defaultFilterStatus = filterStatus;
        }

        /// <summary>
        /// Adds a validation info entry. The entry is added to a list of validation results, which is sorted with severety as a priority.
        /// After validation info is added, trigger-property mappings are updated.
        /// </summary>
        /// <param name="validationInfo"></param>
        public void AddValidationResult(IValidationInfo validationInfo) {
            _validationResults.Add(validationInfo);
            _validationResults.Sort();

            // Each mapping whose triggers include the source is notified. Every mapping that does
            // not match notifies the default property instead, if it is set and the status passes
            // the filter. So the default property may be notified once per non-matching mapping,
            // and not at all when there are no mappings.
            foreach (var entry in _validationPropertyMappings) {
                if (entry.Value.Any(o => o == validationInfo.Source)) {
                    NotifyListener(entry.Key);
                } else if (!string.IsNullOrEmpty(_defaultProperty) && validationInfo.Status >= _defaultFilterStatus) {
                    NotifyListener(_defaultProperty);
                }
            }
        }

        /// <summary>
        /// A convenience method that maps IValidationResult object into multiple IValidationInfo objects.
        /// </summary>
        /// <param name="validationResult"></param>
        public void AddValidationResult(IValidationResult validationResult) {
            // Distinct uses the entries' own equality, so only repeats within this one result are
            // dropped. Entries already stored by an earlier call are added again.
            foreach (IValidationInfo validationInfo in validationResult.ValidationEntries.Distinct()) {
                AddValidationResult(validationInfo);
            }
        }

        /// <summary>
        /// Disables notifications, so any update will be stored as a pending update.
        /// </summary>
        public void BeginUpdate() {
            // Calls are not counted, so after nested BeginUpdate calls the first EndUpdate
            // re-enables notifications.
            _notificationEnabled = false;
        }

        /// <summary>
        /// Clears stored validation results and notifies listeners.
        /// </summary>
        public void ClearValidationResults() {
            _validationResults.Clear();
            // Notifies only the mapped keys, even if nothing changed. The default property is
            // included only if it is also a mapped key.
            NotifyAllListeners();
        }

        /// <summary>
        /// Clears validation results that are mapped to a property name (depends on a trigger this can select multiple results).
        /// </summary>
        /// <param name="propertyName"></param>
        public void ClearValidationResultsForPropertyName(string propertyName) {
            // Each trigger is cleared without notifying, which collects the affected properties.
            // They are then notified together once.
            if (_validationPropertyMappings.ContainsKey(propertyName)) {
                var triggers = _validationPropertyMappings[propertyName];
                if (triggers != null) {
                    foreach (var trigger in triggers) {
                        ClearValidationResultsForTrigger(trigger, false);
                    }
                    NotifyPendingListeners();
                }
            }
        }

        /// <summary>
        /// Clears identified validation results (trigger is a validation source)
        /// </summary>
        /// <param name="trigger">validation source</param>
        /// <param name="notifyListeners"></param>
        public void ClearValidationResultsForTrigger(string trigger, bool notifyListeners = true) {
            // A null trigger is ignored. Matches are collected first because removing from
            // _validationResults while enumerating it would throw InvalidOperationException.
            if (trigger != null) {
                IList<IValidationInfo> removalList = new List<IValidationInfo>();

                foreach (IValidationInfo validationInfo in _validationResults) {
                    if (validationInfo.Source == trigger) {
                        removalList.Add(validationInfo);
                        foreach (var entry in _validationPropertyMappings) {
                            // Every property that lists this trigger is queued, not only the
                            // property being cleared.
                            if (entry.Value.Contains(trigger)) {
                                AddPendingNotification(entry.Key);
                            }
                        }
                    }
                }

                foreach (var result in removalList) {
                    _validationResults.Remove(result);
                }

                // Names stay in the pending list after this flush; only EndUpdate empties it.
                if (notifyListeners) {
                    NotifyPendingListeners();   
                }
            }
        }

        /// <summary>
        /// Enables notifications. It also call update notifications for all pending notifications.
        /// </summary>
        public void EndUpdate() {
            // Notifications are enabled before flushing. Otherwise NotifyListener would queue into
            // the list being enumerated, which throws.
            _notificationEnabled = true;
            NotifyPendingListeners();
            _pendingNotifications.Clear();
        }

        /// <summary>
        /// Based on a property name, this method returns validation results as a string. The result contains a status prefix which can be decoded into the desired type of message.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public string GetValidationString(string propertyName) {
            var validationEntries = new List<IValidationInfo>();
            // An unmapped property name collects nothing, so the result is null unless it is the
            // default property.
            if (_validationPropertyMappings.ContainsKey(propertyName)) {
                var triggers = _validationPropertyMappings[propertyName];

                if (triggers != null) {
                    foreach (var trigger in triggers) {
                        foreach (var validationEntry in _validationResults) {
                            if (validationEntry.Source == trigger) {
                                validationEntries.Add(validationEntry);
                            }
                        }
                    }
                }
            }

            if (propertyName == _defaultProperty) {
                // The default property also gathers the entries returned by subtracting the mapped
                // ones from all stored results, but only those at or above the filter status.
                foreach (var validationEntry in Algorithms.Subtraction<IValidationInfo>(_validationResults, validationEntries)) {
                    if (validationEntry.Status >= _defaultFilterStatus) {
                        validationEntries.Add(validationEntry);
                    }
                }
            }

            // Messages are joined by newlines in sorted order, and the prefix reflects the highest
            // status present. For example, a Warning entry plus an Error entry give "[ERROR]"
            // followed by both messages on two lines.
            string message = null;
            ValidationStatus status = ValidationStatus.None;
            validationEntries.Sort();
            foreach (var validationEntry in validationEntries) {
                // IsNullOrEmpty keeps an empty first message from producing a leading newline.
                if (!string.IsNullOrEmpty(message)) {
                    message += Environment.NewLine;
                }
                message += validationEntry.Message;
                // The comparison uses the enum's integer values, so the declared enum order
                // defines severity.
                status = (ValidationStatus)Math.Max((int)validationEntry.Status, (int)status);
            }

            if (message != null) {
                // With status None, EncodeStatus returns "" and the message is returned without a
                // prefix.
                return EncodeStatus(status) + message;
            }
            // No matching entries gives null, not an empty string.
            return null;
        }

        /// <summary>
        /// Decodes a prefixed status into a ValidationStatus.
        /// </summary>
        /// <param name="status">prefixed status</param>
        /// <returns></returns>
        public static ValidationStatus DecodeStatus(string status) {
            // Expects the bare prefix, for example from GetCoding, not a whole message. Null or
            // unrecognised text gives None without throwing.
            var validationStatus = ValidationStatus.None;

            switch (status) {
                case InformationCodeString:
                    validationStatus = ValidationStatus.Information; break;
                case WarningCodeString:
                    validationStatus = ValidationStatus.Warning; break;
                case ErrorCodeString:
                    validationStatus = ValidationStatus.Error; break;
            }

            return validationStatus;
        }

        /// <summary>
        /// Encodes the ValidationStatus into a prefix.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string EncodeStatus(ValidationStatus status) {
            // None and any unlisted value map to "", so no prefix is added.
            string validationStatus = "";

            switch (status) {
                case ValidationStatus.Information:
                    validationStatus = InformationCodeString; break;
                case ValidationStatus.Warning:
                    validationStatus = WarningCodeString; break;
                case ValidationStatus.Error:
                    validationStatus = ErrorCodeString; break;
            }

            return validationStatus;
        }

        /// <summary>
        /// Removes the prefix of a prefixed message.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static string GetMessage(string message) {
            // Null or empty input is returned unchanged. Only one leading prefix is stripped.
            if (!string.IsNullOrEmpty(message)) {
                foreach (var code in new[] { InformationCodeString, WarningCodeString, ErrorCodeString }) {
                    if (message.StartsWith(code)) {
                        return message.Substring(code.Length);
                    }
                }
            }
            return message;
        }

        /// <summary>
        /// Extract the prefix from prefixed message.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static string GetCoding(string message) {
            if (!string.IsNullOrEmpty(message)) {
                foreach (var code in new[] { InformationCodeString, WarningCodeString, ErrorCodeString }) {
                    if (message.StartsWith(code)) {
                        return code;
                    }
                }
            }

            // A message without a known prefix gives "", never null.
            return "";
        }

        private void NotifyListener(string propertyName) {
            // While notifications are disabled, names are queued once each instead of sent. With
            // no UpdateNotifier set, the update is dropped.
            if (!_notificationEnabled) {
                AddPendingNotification(propertyName);
                return;
            }

            if (UpdateNotifier != null) {
                UpdateNotifier(propertyName);
            }
        }

        private void AddPendingNotification(string propertyName) {
            // A linear scan keeps each name once and preserves the order of first queueing.
            if (_pendingNotifications.All(o => o != propertyName)) {
                _pendingNotifications.Add(propertyName);
            }
        }

        private void NotifyAllListeners() {
            foreach (var propertyName in _validationPropertyMappings.Keys) {
                NotifyListener(propertyName);
            }
        }

        private void NotifyPendingListeners() {
            foreach (var propertyName in _pendingNotifications) {
                NotifyListener(propertyName);
            }
        }
    }
}
