#region Using Statements

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

#endregion

namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    /// <summary>
    /// This class handles the notification sound settings
    /// </summary>
    public class NotificationSettingsProvider : IClientStationService, IDisposable, ISettingsStoreConsumer, INotificationSettingsProvider
    {
        #region Public properties

        static NotificationSettingsProvider()
        {
            // Defaults define the supported events: IsEventSupported checks this key set, so an
            // event missing here is rejected by the memento.
            DefaultEventSettings = new Dictionary<string, NotificationSetting>()
                                   {
                                       // Order execution
                                       { ClientStationConstants.BuiltInNotifications[ClientStationEvent.NotificationEventChildOrderFilled], new NotificationSetting(BuiltInOrSystemSound.BulltInFillSound, null) },
                                       // New order
                                       { ClientStationConstants.BuiltInNotifications[ClientStationEvent.NotificationEventChildOrderAccepted], new NotificationSetting(BuiltInOrSystemSound.BulltInFillSound, null) },
                                       // Order done
                                       { ClientStationConstants.BuiltInNotifications[ClientStationEvent.NotificationEventParentOrderDone], new NotificationSetting(BuiltInOrSystemSound.BulltInOrderDoneSound, null) },
                                       // Order error 
                                       { ClientStationConstants.BuiltInNotifications[ClientStationEvent.NotificationEventParentOrderRejected], new NotificationSetting(BuiltInOrSystemSound.BuiltInAlertSound, null) },
                                       // The events of the options dialog's sound list
                                       { ClientStationConstants.BuiltInNotifications[ClientStationEvent.MarginCallReceived], new NotificationSetting(BuiltInOrSystemSound.MarginCall, null) },
                                       { ClientStationConstants.BuiltInNotifications[ClientStationEvent.TradeConfirmationsReceived], new NotificationSetting(BuiltInOrSystemSound.TradeConfirmation, null) },
                                       { ClientStationConstants.BuiltInNotifications[ClientStationEvent.ChatReceived], new NotificationSetting(BuiltInOrSystemSound.ChatReceived, null) },
                                       { ClientStationConstants.BuiltInNotifications[ClientStationEvent.BroadcastReceived], new NotificationSetting(BuiltInOrSystemSound.BroadcastMessage, null) },
                                       // Custom price alert
                                       { "CustomPriceAlert", new NotificationSetting(BuiltInOrSystemSound.SystemSoundNotification, null) }
                                   };
        }

        public void RegisterServices(IClientStationServices services)
        {
        }

        /// <summary>
        /// Gets the application shell
        /// </summary>
        private IShell Shell { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationSettingsProvider"/> class with default values
        /// </summary>
        public NotificationSettingsProvider()
        {
            _eventSettings = new Dictionary<string, NotificationSetting>();
            _enableSoundAlerts = DefaultEnableSoundAlerts;
        }

        /// <summary>
        /// Initializes this instance
        /// </summary>
        /// <param name="shell">Application shell</param>
        public void Initialize(IShell shell)
        {
            // Repeated calls are ignored, so registration with the settings store happens at most
            // once.
            if (Shell != null)
            {
                return;
            }
            Shell = shell;

            if (Shell.Services != null)
            {
                _settingsStoreService = Shell.Services.GetService<ISettingsStore>();
            }

            // Without the store nothing is registered, and the provider keeps its defaults for the
            // session.
            if (_settingsStoreService == null)
            {
                ClientStation.Log.Warn("NotificationSettingsProvider.Initialize: Unexpected: Could not get ISettingsStore service.");
                return;
            }

            _settingsStoreService.Register(SettingsNode.Notifications, this);
        }

        /// <summary>
        /// Gets a value indicating whether any modifications have been done to this settings store consumer
        /// </summary>
        public bool HasChanges { get; private set; }

        /// <summary>
        /// Gets the default settings
        /// </summary>
        public static Dictionary<string, NotificationSetting> DefaultEventSettings { get; private set; }

        /// <summary>
        /// Reads the notification settings from the inputted reader
        /// </summary>
        /// <param name="ignoringReader">The inputted xml reader</param>
        public void ReadXml(System.Xml.XmlReader ignoringReader)
        {
            // A null reader leaves the current settings untouched.
            if (ignoringReader == null)
            {
                return;
            }

            try
            {
                // Captured before skipping ahead, because an empty outer element has no
                // EventSettings child to read.
                bool isEmpty = ignoringReader.IsEmptyElement;
                // Skips forward to the EventSettings element, stopping at the first end element so
                // a node without it is left as is.
                while (ignoringReader.Name != XmlElementEventSettings && ignoringReader.Read() && ignoringReader.NodeType != XmlNodeType.EndElement)
                {
                }

                if (isEmpty || ignoringReader.NodeType == XmlNodeType.EndElement)
                {
                    return;
                }

                // ReSharper disable once PossiblyMistakenUseOfParamsMethod
                string attributeValue = ignoringReader.GetAttribute(XmlAttributeEnablesounds);
                // A missing or unparsable attribute makes TryParse write false, so sounds end up
                // disabled rather than at the default.
                bool.TryParse(attributeValue, out _enableSoundAlerts);

                // An empty EventSettings element carries only the enable flag and no event
                // entries.
                if (ignoringReader.IsEmptyElement) 
                {
                    return;
                }
                ignoringReader.ReadStartElement(XmlElementEventSettings);
                ignoringReader.MoveToElement();
                // Stops at the first node that is not an EventSetting element, leaving the reader
                // there.
                while (ignoringReader.NodeType != XmlNodeType.EndElement && XmlElementEventSetting.Equals(ignoringReader.Name))
                {
                    string eventName = ignoringReader.GetAttribute(XmlAttributeEventName) ?? string.Empty;
                    var settings = new NotificationSetting(ConvertToBuiltInOrSystemSound(ignoringReader.GetAttribute(XmlAttributeStandardSoundType)),
                        ignoringReader.GetAttribute(XmlAttributeCustomSoundPath));
                    // Add throws on a duplicate event name or on a second read; the catch below
                    // logs it, and entries read so far are kept.
                    _eventSettings.Add(eventName, settings);

                    // Empty and non-empty elements need different calls to step past them before
                    // the next sibling.
                    if (!ignoringReader.IsEmptyElement)
                    {
                        ignoringReader.ReadEndElement();
                    }
                    else
                    {
                        ignoringReader.Read();
                    }
                    ignoringReader.MoveToContent();
                }
                HasChanges = false;
            }
            catch (Exception ex)
            {
                ClientStation.Log.Warn("Failed to load notification settings from settings file", ex);
            }
        }

        /// <summary>
        /// Converts a string to a built in or system sound enum value
        /// </summary>
        /// <param name="soundName">
        /// Name of the sound to convert
        /// </param>
        /// <returns>
        /// A <see cref="BuiltInOrSystemSound"/> based on the inputted name
        /// </returns>
        private static BuiltInOrSystemSound ConvertToBuiltInOrSystemSound(string soundName)
        {
            if (string.IsNullOrEmpty(soundName))
            {
                return BuiltInOrSystemSound.None;
            }

            // Matching is case-sensitive; an unknown name maps to None instead of failing.
            foreach (KeyValuePair<BuiltInOrSystemSound, string> soundEntry in ClientStationConstants.BuiltInAndSystemSounds)
            {
                if (soundName.Equals(soundEntry.Value))
                {
                    return soundEntry.Key;
                }
            }

            return BuiltInOrSystemSound.None;
        }

        /// <summary>
        /// Writes the notification settings to the inputted writer
        /// </summary>
        /// <param name="writer">The inputted xml writer</param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            try
            {
                writer.WriteStartElement(XmlElementEventSettings);
                writer.WriteAttributeString(XmlAttributeEnablesounds, EnableSoundAlerts.ToString());
                // Only events that differ from the defaults are stored, because UpdateEventSetting
                // never adds an entry equal to the current one.
                foreach (var eventSetting in _eventSettings)
                {
                    writer.WriteStartElement(XmlElementEventSetting);
                    writer.WriteAttributeString(XmlAttributeEventName, eventSetting.Key);
                    // Indexing throws if a sound value has no name in the table; the catch then
                    // logs it and leaves the output partly written.
                    writer.WriteAttributeString(XmlAttributeStandardSoundType, ClientStationConstants.BuiltInAndSystemSounds[eventSetting.Value.BuiltInOrSystemSound]);
                    writer.WriteAttributeString(XmlAttributeCustomSoundPath, eventSetting.Value.CustomSoundPath);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                ClientStation.Log.Warn("Failed to write notification settings to settings file", ex);
            }
        }

        /// <summary>
        /// Unregisters from the settings store service
        /// </summary>
        public void Dispose()
        {
            if (_settingsStoreService != null)
                _settingsStoreService.UnRegister(SettingsNode.Notifications);

            Shell = null;
        }

        /// <summary>
        /// Gets the absolute path to a sound file used to indicate an event
        /// </summary>
        /// <param name="eventName">Key for the event</param>
        /// <returns>The absolute path to a sound file used to indicate an event</returns>
        public string GetSoundPath(string eventName)
        {
            // A shallow memento avoids copying the dictionary for a read-only lookup; an
            // unsupported event name throws ArgumentException.
            return GetShallowMemento().GetEventSetting(eventName).SoundPath;
        }

        /// <summary>
        /// Gets the built in or system sound used to indicate an event 
        /// </summary>
        /// <param name="eventName">Key for the event</param>
        /// <returns>THe built in or system sound used to indicate an event</returns>
        public BuiltInOrSystemSound GetBuiltInOrSystemSound(string eventName)
        {
            return GetShallowMemento().GetEventSetting(eventName).BuiltInOrSystemSound;
        }

        /// <summary>
        /// Gets if a specific event is handled
        /// </summary>
        /// <param name="eventName">Key for the event</param>
        /// <returns>True if the event is handled, false otherwise</returns>
        public bool IsEventSupported(string eventName)
        {
            return DefaultEventSettings.ContainsKey(eventName);
        }

        /// <summary>
        /// Gets a value indicating whether the notification sounds are enabled or not
        /// </summary>
        public bool EnableSoundAlerts => _enableSoundAlerts;


        /// <summary>
        /// Get a memento that corresponds to the state of the notification settings.
        /// </summary>
        /// <returns>
        /// Notification settings memento <see cref="ISoundSettingsMemento"/>
        /// </returns>
        public ISoundSettingsMemento GetMemento()
        {
            // The dictionary is deep-copied so edits made through the memento do not reach the
            // provider until ApplyToParent.
            return new SoundMemento(this) { EnableSoundAlertsPrivate = _enableSoundAlerts, LocalEventSettings = _eventSettings.Clone() };
        }

        /// <summary>
        /// Get an empty memento that can be updated and set as the new state at a later point in time.
        /// </summary>
        /// <returns>
        /// Notification settings memento <see cref="ISoundSettingsMemento"/>
        /// </returns>
        public ISoundSettingsMemento GetEmptyMemento()
        {
            // Marked changed when applying it would differ from the current state: stored events
            // would be cleared or sounds re-enabled.
            return new SoundMemento(this) { LocalEventSettings = new Dictionary<string, NotificationSetting>(), HasChanges = (_eventSettings.Count > 0) || !_enableSoundAlerts };
        }

        /// <summary>
        /// Shares the live dictionary, so it must only be used for reading.
        /// </summary>
        private ISoundSettingsMemento GetShallowMemento()
        {
            return new SoundMemento(this) { EnableSoundAlertsPrivate = _enableSoundAlerts, LocalEventSettings = _eventSettings };
        }

        #endregion

        #region Private fields

        private const bool DefaultEnableSoundAlerts = true;

        private const string XmlElementEventSettings = "EventSettings";
        private const string XmlAttributeStandardSoundType = "standardSoundType";
        private const string XmlAttributeCustomSoundPath = "customSoundPath";
        private const string XmlAttributeEnablesounds = "enableSounds";
        private const string XmlElementEventSetting = "EventSetting";
        private const string XmlAttributeEventName = "eventName";

        private bool _enableSoundAlerts;

        private ISettingsStore _settingsStoreService;

        /// <summary>
        /// Dictionary containing event -> NotificationEvent setting for all events handled
        /// </summary>
        private Dictionary<string, NotificationSetting> _eventSettings;

        /// <summary>
        /// Abstraction to make it possible to selectively modify settings in the notification settings provider
        /// </summary>
        private class SoundMemento : ISoundSettingsMemento
        {
            /// <summary>
            /// Access to the parent used when <see cref="ApplyToParent"/> is called
            /// </summary>
            private readonly NotificationSettingsProvider _parent;

            /// <summary>
            /// Property for the EnableSoundAlerts value 
            /// </summary>
            public bool EnableSoundAlertsPrivate { private get; set; }

            /// <summary>
            /// Local copy of the event settings that can be modified and applied to the parent
            /// </summary>
            public Dictionary<string, NotificationSetting> LocalEventSettings { private get; set; }

            /// <summary>
            /// Instantiates an instance of the <see cref="SoundMemento"/> class
            /// </summary>
            /// <param name="parent">Notification sound settings parent</param>
            public SoundMemento(NotificationSettingsProvider parent)
            {
                _parent = parent;
                // A new memento starts with sounds enabled unless the creator sets the value.
                EnableSoundAlertsPrivate = DefaultEnableSoundAlerts;
            }

            /// <summary>
            /// Gets or sets a value indicating whether the notification sounds are enabled or not
            /// </summary>
            /// <seealso cref="EventSettings"/>
            public bool EnableSoundAlerts
            {
                get { return EnableSoundAlertsPrivate; }
                set
                {
                    EnableSoundAlertsPrivate = value;
                    HasChanges = true;
                }
            }

            /// <summary>
            /// Gets all notification sound event settings 
            /// </summary>
            /// <seealso cref="EnableSoundAlerts"/>
            public ReadOnlyCollection<NotificationSetting> EventSettings
            {
                get
                {
                    // Take a copy to make sure noone changes the settings through the memento
                    var copyCollection = new List<NotificationSetting>(LocalEventSettings.Values);
                    return new ReadOnlyCollection<NotificationSetting>(copyCollection);
                }
            }

            /// <summary>
            /// Gets a value indicating whether any modifications have been done to this settings store consumer
            /// </summary>
            public bool HasChanges { get; set; }

            /// <summary>
            /// Take the values in this memento and set it as the new settings to the parent
            /// </summary>
            public void ApplyToParent()
            {
                // OR-ed so earlier unsaved changes on the parent are not hidden by a memento that
                // changed nothing.
                _parent.HasChanges = _parent.HasChanges || HasChanges;
                _parent._enableSoundAlerts = EnableSoundAlerts;
                // Cloned so later edits through this memento do not change the parent until it is
                // applied again.
                _parent._eventSettings = LocalEventSettings.Clone();
                HasChanges = false;
            }

            /// <summary>
            /// Get the current event setting from the memento
            /// </summary>
            /// <param name="eventName">Key for the event</param>
            /// <returns>The event setting associated with the event, or default settings for the event if none are defined</returns>
            public NotificationSetting GetEventSetting(string eventName)
            {
                CheckIfEventIsSupported(eventName);

                if (LocalEventSettings.ContainsKey(eventName))
                {
                    return LocalEventSettings[eventName];
                }

                // Safe to index because the support check above guarantees the key is among the
                // defaults.
                return DefaultEventSettings[eventName];
            }

            /// <summary>
            /// Updates an event setting, including event behavior and sound.
            /// </summary>
            /// <param name="eventName">Key for the event</param>
            /// <param name="eventSetting">Event settings for the event</param>
            /// <remarks>
            /// Changes done using this method will have an effect on the parent (<see cref="ApplyToParent()"/>)
            /// and thereby the instance of <see cref="ISoundSettingsProvider"/> this memento was created from.
            /// </remarks>
            public void UpdateEventSetting(string eventName, NotificationSetting eventSetting)
            {
                // Compares against the stored value or the default, so setting an event back to
                // its default while an override is stored still replaces it.
                var currentSettings = GetEventSetting(eventName);

                // Save some space by not saving settings that are the same as default. This check is also
                // to make sure that the default not handled events aren't stored in the settings file.
                if (currentSettings.Equals(eventSetting))
                {
                    return;
                }


                if (LocalEventSettings.ContainsKey(eventName))
                {
                    LocalEventSettings[eventName] = eventSetting;
                }
                else
                {
                    LocalEventSettings.Add(eventName, eventSetting);
                }

                HasChanges = true;
            }

            /// <summary>
            /// Checks if the given event is supported by the memento. This only checks against the built in events.
            /// </summary>
            /// <param name="eventName">Eventname to check for support</param>
            private void CheckIfEventIsSupported(string eventName)
            {
                if (!_parent.IsEventSupported(eventName))
                {
                    throw new ArgumentException("The event '" + eventName + "' is not supported by the settings store");
                }
            }
        }

        #endregion
    }
}
