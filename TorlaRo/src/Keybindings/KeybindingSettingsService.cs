/*
 * Keeps the user's keyboard shortcuts as a node of the settings store and separately loads the
 * trading key bindings from a resource stream. Initialize registers the service with the store
 * under the keyboard shortcuts node, and Dispose unregisters it. ReadXml and WriteXml read and
 * write the user bindings. Every load or replacement of either binding set raises BindingsChanged.
 * HasChanges tracks only assignments through the Bindings setter, until the next WriteXml.
 */
using System;
using System.Xml;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;
using Dalneza.FrontEnd.ClientStation.SettingsStore;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    /// <summary>
    /// Holds the user's keyboard shortcuts for the settings store and loads the trading key
    /// settings on first read and whenever the settings are read.
    /// </summary>
    internal class KeybindingSettingsService : IKeybindingSettingsProvider, IClientStationService, IDisposable, ISettingsStoreConsumer
    {
        private IShell Shell { get; set; }

        /// <summary>
        /// Gets (sets private) the bindings used by the <see cref="KeyHandler"/>.
        /// </summary>
        /// <remarks>An object is not serializable unless this property has been overwritten.</remarks>
        public ISerializableKeyActionDictionary Bindings
        {
            get { return _bindings; }
            // Assigning here marks the settings as changed so the next WriteXml saves them;
            // ReadXml writes the field directly and so leaves HasChanges as it was.
            set
            {
                HasChanges = true;
                _bindings = value;
                OnBindingsChanged();
            }
        }

        public ISerializableKeyActionDictionary TradingBindings
        {
            // The first read loads the trading key stream if ReadXml has not already done so.
            get
            {
                if (!_tradingSettingsLoaded)
                {
                    ReadTradingSettings();
                }
                return _tradingBindings;
            }
            // Setting marks the trading settings as loaded, so a later read returns this value
            // instead of reloading from the resource stream; HasChanges is not touched, since
            // WriteXml saves only the user bindings.
            set
            {
                _tradingSettingsLoaded = true;
                _tradingBindings = value;
                OnBindingsChanged();
            }
        }

        private ISerializableKeyActionDictionary _bindings;
        private ISerializableKeyActionDictionary _tradingBindings;
        private bool _tradingSettingsLoaded;
        private ISettingsStore _settingsStoreService;

        public event EventHandler BindingsChanged;

        void OnBindingsChanged()
        {
            BindingsChanged.SafeInvoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Clearing the event drops all subscribers so this service no longer holds references
            // to them.
            BindingsChanged = null;
            _settingsStoreService?.UnRegister(SettingsNode.KeyboardShortcuts);
            // With Shell cleared, a later Initialize call passes its guard and sets the service up
            // again.
            this.Shell = null;
        }

        public bool HasChanges { get; private set; }

        public void ReadXml(XmlReader reader)
        {
            // Trading bindings are reloaded on every read, whatever the reader holds, and the lazy
            // load in the TradingBindings getter is then skipped.
            ReadTradingSettings();
            if (reader == null)
            {
                // A null reader means no stored node, so the three default shortcuts are used.
                _bindings = DefaultActions;
            }
            else
            {
                try
                {
                    ISerializableKeyActionDictionary newBindings = CreateSerializableDictionary();
                    // When ReadXml reports failure without throwing, the defaults are used
                    // silently; only an exception also shows an error to the user.
                    bool succeeded = newBindings.ReadXml(reader);
                    if (succeeded)
                    {
                        _bindings = newBindings;
                    }
                    else
                    {
                        _bindings = DefaultActions;
                    }
                }
                catch (Exception ex)
                {
                    ClientStation.Log.Warn("Failed to load keyboard shortcuts from settings file", ex);
                    // Load default instead, but inform the user that the keyboard shortcuts could not load and applied defaults which will replace their settings
                    _bindings = DefaultActions;
                    UserMessage.Error(Strings.ErrorKeybindingLoadFailed);
                }
            }

            // Raised on all three paths, including the fallbacks to the defaults.
            OnBindingsChanged();
        }

        private void ReadTradingSettings()
        {
            // Marked loaded before trying, so a failed load is not retried on the next
            // TradingBindings read; a null result then stands for no trading bindings.
            _tradingSettingsLoaded = true;
            try
            {
                ISerializableKeyActionDictionary newBindings = CreateSerializableDictionary();
                using (var settingsStream = ClientStation.Resources.GetKeyboardSettingsStream())
                {
                    if (settingsStream != null)
                    {
                        // A null resolver stops the reader from fetching external DTDs or entities
                        // that the stream refers to.
                        XmlReader reader = new XmlTextReader(settingsStream) { XmlResolver = null };

                        if (newBindings.ReadXml(reader))
                        {
                            _tradingBindings = newBindings;
                        }
                        else
                        {
                            _tradingBindings = null;
                        }
                    }
                    else
                    {
                        _tradingBindings = null;
                    }
                }
            }
            catch (Exception ex)
            {
                _tradingBindings = null;
                ClientStation.Log.Warn("Failed to load trading keyboard settings from settings file", ex);
                UserMessage.Error(Strings.ErrorKeybindingTradingKeysLoadFailed);
            }
        }

        /// <summary>
        /// Protected virtual so a subclass can supply a different dictionary, used for both the
        /// user and the trading reads.
        /// </summary>
        protected virtual ISerializableKeyActionDictionary CreateSerializableDictionary()
        {
            return new SerializableKeyActionDictionary();
        }
        public void WriteXml(XmlWriter writer)
        {
            _bindings.WriteXml(writer);
            HasChanges = false;
        }

        public void RegisterServices(IClientStationServices services)
        {
            // No changes inside Shell, so not needed here. But need this interface implementation to get IShell's Initialize method call.
        }

        public void Initialize(IShell shell)
        {
            // Guard against double set-up.
            if (Shell != null)
            {
                return;
            }

            // Shell is set before the store lookup, so even when no store is found a second call
            // returns at the guard.
            Shell = shell;
            if (Shell.Services != null)
            {
                _settingsStoreService = Shell.Services.GetService<ISettingsStore>();
            }

            if (_settingsStoreService == null)
            {
                ClientStation.Log.Warn("KeybindingSettingsService.Initialize: Unexpected: Could not get ISettingsStore service.");
                return;
            }

            _settingsStoreService.Register(SettingsNode.KeyboardShortcuts, this);
        }

        /// <summary>
        /// Builds a new dictionary on each read, so callers that change the result don't alter
        /// later defaults; each key is the int form of its Keys value from KeyHandler.MapKeys.
        /// </summary>
        internal ISerializableKeyActionDictionary DefaultActions
        {
            get
            {
                SerializableKeyActionDictionary defaults = new SerializableKeyActionDictionary();
                defaults.Add(KeyHandler.MapKeys(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P), new SystemKeyAction(SystemMenuItem.SystemMenuFindSymbol));
                defaults.Add(KeyHandler.MapKeys(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S), new SystemKeyAction(SystemMenuItem.SystemMenuQuickTrade));
                defaults.Add(KeyHandler.MapKeys(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O), new SystemKeyAction(SystemMenuItem.SystemMenuWatchInstruments));
                return defaults;
            }
        }
    }
}
