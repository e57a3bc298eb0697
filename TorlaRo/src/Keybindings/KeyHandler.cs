using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    /// <summary>
    /// Resolves a pressed key in a fixed order: permanent help keys first, then user bindings, then
    /// the standard trading keys. The static state is shared by all handler instances.
    /// </summary>
    internal class KeyHandler
    {
        private static IDictionary<int, IKeyAction> s_permanentActions;
        private static Dictionary<TradingAction, CompatibleParameters> s_tradingCompatibleParameters;
        private static IDictionary<int, IKeyAction> s_tradingActions;
        private static bool s_tradingActionsPresent;

        private readonly Shell _shell;
        private ISerializableKeyActionDictionary _actions = new SerializableKeyActionDictionary();

        /// <summary>
        /// The permanent keys F1, Ctrl+F1 and F11 cannot be overridden, because HandleKey checks
        /// them before the user bindings.
        /// </summary>
        static KeyHandler()
        {
            s_permanentActions = new Dictionary<int, IKeyAction>();
            s_tradingCompatibleParameters = new Dictionary<TradingAction, CompatibleParameters>();

            s_permanentActions.Add(MapKeys(Keys.F1), new SystemKeyAction(SystemMenuItem.SystemMenuHelpOnScreen));
            s_permanentActions.Add(MapKeys(Keys.Control | Keys.F1), new SystemKeyAction(SystemMenuItem.SystemMenuContentsAndSearch));
            s_permanentActions.Add(MapKeys(Keys.F11), new SystemKeyAction(SystemMenuItem.SystemMenuTracking));

            s_tradingCompatibleParameters.Add(TradingAction.SendBuyLimitOrder, CompatibleParameters.InstrumentParameter);
            s_tradingCompatibleParameters.Add(TradingAction.SendSellStopOrder, CompatibleParameters.QuantityParameter);
            s_tradingCompatibleParameters.Add(TradingAction.SendAccountSwitch, CompatibleParameters.Account);
        }

        public KeyHandler(Shell shell)
        {
            _shell = shell;
        }

        public event EventHandler<EventArgs> KeybindingsUpdated;

        private void OnKeybindingsChanged()
        {
            KeybindingsUpdated.SafeInvoke(this, new EventArgs());
        }

        /// <summary>
        /// Trading keys are enabled only when a standard trading set is loaded and the user
        /// bindings turn them on.
        /// </summary>
        private void UpdateKeybindings()
        {
            // If there are no custom trading binding settings, do not enable trading actions to apply to modules
            bool tradingKeyboardEnabled = _actions != null && _actions.TradingKeyboardEnabled;
            if (_shell.SetTradingKeyboardEnabled(s_tradingActionsPresent && tradingKeyboardEnabled))
            {
                _shell.Statistics.Track("TradingKeyboardEnabled");
            }

            OnKeybindingsChanged();
        }

        #region Keybinding validation

        /// <summary>
        /// Serialisable ID of keys for Menu key shortcuts, Launch Module actions, and custom Trading keyboard actions.
        /// Xml only allows numbers to be set as XML attribute content. This allows us to use any standard key. 
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int MapKeys(Keys key)
        {
            return (int)key;
        }

        /// <summary>
        /// Convert a serialised int value stored from a MapKeys result into its keys.
        /// </summary>
        /// <param name="storedValue"></param>
        /// <returns></returns>
        public static Keys MapToKeys(int storedValue)
        {
            // Zero or negative values map to Keys.None, because negative values are used for
            // trading keys.
            return storedValue <= 0 ? Keys.None : (Keys)storedValue;
        }

        /// <summary>
        /// Serialisable ID of keys for standard Trading keyboard actions.
        /// Xml only allows numbers to be set as XML attribute content. This allows us to map Trading keys over any non-used key, including standard keys.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int MapTradingKey(TradingKey key)
        {
            // We have to map Trading key over Standard key range so keep this "out" of the int range of Keys enum
            return -(int)key;
        }

        /// <summary>
        /// Convert a serialised int value stored from a MapTradingKeys result into its TradingKey.
        /// </summary>
        /// <param name="storedValue"></param>
        /// <returns></returns>
        public static TradingKey MapToTradingKey(int storedValue)
        {
            // Only -255 to -1 decode, which matches the byte range a TradingKey can have; anything
            // else gives None.
            return storedValue >= -255 && storedValue < 0 ? (TradingKey)(byte)-storedValue : TradingKey.None;
        }

        #endregion

        public bool HandleKey(int key, ModuleParameters context)
        {
            IKeyAction action;
            if (s_permanentActions.TryGetValue(key, out action))
            {
                return action.DoAction(_shell, context);
            }

            // A user-bound trading command is skipped when trading keys are disabled. The same key
            // can then still fall through to the standard trading table only if trading is
            // enabled, so here it ends up unhandled.
            if (_actions.TryGetValue(key, out action))
            {
                if (action.BindingType != BindingType.TradingCommand ||
                    s_tradingActionsPresent && _actions.TradingKeyboardEnabled)
                {
                    // We found our custom key, or Dalneza standard trading key from our custom trading keys file.
                    return action.DoAction(_shell, context);
                }
            }

            if (s_tradingActionsPresent && _actions.TradingKeyboardEnabled &&
                s_tradingActions.TryGetValue(key, out action))
            {
                return action.DoAction(_shell, context);
            }

            return false;
        }

        public static ModifiableType GetModifiableType(IShell shell, int keys, BindingType type, string id)
        {
            // In edit mode every binding can be changed, including the permanent ones.
            if (shell.EditMode)
            {
                return ModifiableType.ModifyAll;
            }

            // A permanent action makes any binding with the same type and id read-only, whatever
            // key it is bound to.
            foreach (var permanentAction in s_permanentActions.Values)
            {
                if (permanentAction.BindingType == type &&
                    permanentAction.Id == id)
                    return ModifiableType.ReadOnly;
            }

            IKeyAction act;
            // s_tradingActions is null until the TradingActions setter is used.
            if (s_tradingActions != null && s_tradingActions.TryGetValue(keys, out act))
                return act.ModifiableType;

            return ModifiableType.ModifyAll;
        }

        /// <summary>
        /// Checks if the provided action has its currently dependent features
        /// available, and if not provides a reason for the core dependency not
        /// being available.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="supportInfo"></param>
        /// <returns></returns>
        public static ActionValidationResult CheckIfActionIsValid(IKeyAction action, ActionValidationSupportInfo supportInfo)
        {
            var result = ActionValidationResult.OK;
            if (action.BindingType == BindingType.TradingCommand)
            {
                // Check account availability
                var moduleKeyAction = action as ModuleKeyAction;
                if (moduleKeyAction != null && moduleKeyAction.Action == TradingAction.SendAccountSwitch)
                {
                    // An empty account counts as unassigned, so it is never reported as
                    // unavailable. Read-only bindings are never checked.
                    if (moduleKeyAction.ModifiableType != ModifiableType.ReadOnly &&
                        !supportInfo.AvailableAccounts.ContainsKey(moduleKeyAction.DefaultParameters.Account) &&
                        !string.IsNullOrEmpty(moduleKeyAction.DefaultParameters.Account))
                    {
                        result = ActionValidationResult.PreviouslyAssignedAccountIsUnavailable;
                    }
                }
            }
            // When both the account and the instrument fail, the instrument result overwrites the
            // account result.
            if (action.BindingType == BindingType.TradingCommand || action.BindingType == BindingType.ModuleLaunch)
            {
                // Check instrument availability
                var moduleKeyAction = action as ModuleActionBase;
                if (moduleKeyAction != null && moduleKeyAction.ModifiableType != ModifiableType.ReadOnly)
                {
                    InstrumentData instrument = null;

                    // Only the first instrument is checked, taken from persisted data first, then
                    // from the instrument list, then from symbol and type.
                    if (moduleKeyAction.DefaultParameters.IsInstrumentPersistDataValid && moduleKeyAction.DefaultParameters.InstrumentPersistDataList.Count > 0)
                    {
                        instrument = supportInfo.Shell.Instruments.GetInstrument(moduleKeyAction.DefaultParameters.InstrumentPersistDataList[0]);
                    }
                    else if (moduleKeyAction.DefaultParameters.AreInstrumentsValid && moduleKeyAction.DefaultParameters.Instruments.Count > 0)
                    {
                        instrument = supportInfo.Shell.Instruments.GetInstrument(moduleKeyAction.DefaultParameters.Instruments[0]);
                    }
                    else if (moduleKeyAction.DefaultParameters.IsSymbolValid && moduleKeyAction.DefaultParameters.IsInstrumentTypeValid)
                    {
                        instrument = supportInfo.Shell.Instruments.GetInstrument(moduleKeyAction.DefaultParameters.Symbol, moduleKeyAction.DefaultParameters.InstrumentType);
                    }

                    // An instrument that cannot be found (null) is not reported; only one that is
                    // found but invalid is.
                    if (instrument != null && !instrument.IsValid)
                    {
                        result = ActionValidationResult.PreviouslyAssignedInstrumentIsUnavailable;
                    }
                }
            }

            return result;
        }

        internal ISerializableKeyActionDictionary Actions
        {
            get { return _actions; }
            set
            {
                _actions = value;
                UpdateKeybindings();
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the shared static table.
        /// </summary>
        internal static Dictionary<TradingAction, CompatibleParameters> TradingCompatibleParameters => new Dictionary<TradingAction, CompatibleParameters>(s_tradingCompatibleParameters);

        internal static IDictionary<int, IKeyAction> PermanentActions => new Dictionary<int, IKeyAction>(s_permanentActions);

        internal static bool TradingKeyboardSupportLoadFailed { get; set; }

        internal static IDictionary<int, IKeyAction> TradingActions
        {
            get { return s_tradingActions == null ? null : new Dictionary<int, IKeyAction>(s_tradingActions); }
            // An empty dictionary counts the same as null, so trading keys stay off.
            set
            {
                s_tradingActions = value;
                s_tradingActionsPresent = s_tradingActions != null && s_tradingActions.Count > 0;
            }
        }

    }
}
