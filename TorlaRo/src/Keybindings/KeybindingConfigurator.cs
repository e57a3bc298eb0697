/*
 * Provides a Windows Forms control for editing the keyboard shortcuts of three kinds of action:
 * system menu items, module launches and trading commands. LoadSettings deep-copies a dictionary
 * of integer key codes to IKeyAction, merges in the permanent and default trading actions, and
 * builds _settingsReverse as its mirror. The key, list and button handlers then change _settings
 * and _settingsReverse together. Actions added without a key wait in _unassignedKeyActions.
 * GetSettingsForSave returns a copy without the permanent actions and without trading actions that
 * are read-only or still equal to their defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.Properties;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
  public class KeybindingConfigurator : UserControl
  {
    private const int ListBoxItemPadding = 4;

    /// <summary>
    /// The system menu items offered in the Add dialog for the System binding type.
    /// GetValidValuesForEventType skips any item whose display string is null or empty.
    /// </summary>
    private Dalneza.FrontEnd.ClientStation.Menus.SystemMenuItem[]
      s_configurableMenuItems = new Dalneza.FrontEnd.ClientStation.Menus.SystemMenuItem[13]
      {
        SystemMenuItem.MissingFieldsDialog,
        SystemMenuItem.DetailDialog,
        SystemMenuItem.NewsSearch,
        SystemMenuItem.NoteMessageManager,
        SystemMenuItem.FullScreenModule,
        SystemMenuItem.UpperTileModule,
        SystemMenuItem.OpenFilter,
        SystemMenuItem.OpenIndicator,
        SystemMenuItem.OpenDrawing,
        SystemMenuItem.ChooseTemplate,
        SystemMenuItem.ShowNonTradableInstruments,
        SystemMenuItem.EnableDisableTrading,
        SystemMenuItem.NextSnapshotModule
      };

    /// <summary>
    /// Key combinations that IsValidKeyCombo rejects as reserved for system actions. Contains
    /// compares the whole Keys value, modifiers included, so only an exact match is rejected.
    /// </summary>
    private static readonly ReadOnlyCollection<System.Windows.Forms.Keys>
      s_systemKeyActions = new System.Collections.Generic.List<System.Windows.Forms.Keys>()
      {
        Keys.Z | Keys.Control,
        Keys.X | Keys.Control,
        Keys.C | Keys.Control,
        Keys.V | Keys.Control,
        Keys.A | Keys.Control,
        Keys.LButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Control,
        Keys.F1 | Keys.Control,
        Keys.F4 | Keys.Control,
        Keys.F4 | Keys.Alt,
        Keys.LButton | Keys.Back | Keys.Control,
        Keys.LButton | Keys.Back | Keys.Shift | Keys.Control,
        Keys.F1,
        Keys.F11,
        Keys.F10,
        Keys.F10 | Keys.Shift,
        Keys.F | Keys.Control,
        Keys.F5,
        Keys.F5 | Keys.Control,
        Keys.MButton | Keys.Space | Keys.Control,
        Keys.LButton | Keys.RButton | Keys.Space | Keys.Control,
        Keys.RButton | Keys.MButton | Keys.Space | Keys.Control,
        Keys.Back | Keys.Space | Keys.Control,
        Keys.LButton | Keys.MButton | Keys.Space | Keys.Control,
        Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Control,
        Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control,
        Keys.Back | Keys.Space | Keys.Shift | Keys.Control,
        Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control,
        Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control
      }.AsReadOnly();

    /// <summary>
    /// Key combinations reserved for chart actions. They are checked after the system list and are
    /// also matched exactly, modifiers included.
    /// </summary>
    private static ReadOnlyCollection<System.Windows.Forms.Keys>
      s_chartKeyActions = new System.Collections.Generic.List<System.Windows.Forms.Keys>()
      {
        Keys.G | Keys.Control,
        Keys.T | Keys.Shift | Keys.Control,
        Keys.T | Keys.Control,
        Keys.K | Keys.Control,
        Keys.B | Keys.Control,
        Keys.L | Keys.Control,
        Keys.D | Keys.Control,
        Keys.V | Keys.Shift | Keys.Control,
        Keys.I | Keys.Control,
        Keys.H | Keys.Control,
        Keys.D | Keys.Shift | Keys.Control,
        Keys.W | Keys.Control,
        Keys.M | Keys.Shift | Keys.Control,
        Keys.R | Keys.Shift | Keys.Control,
        Keys.Q | Keys.Control,
        Keys.F | Keys.Shift | Keys.Control,
        Keys.O | Keys.Shift | Keys.Control,
        Keys.U | Keys.Shift | Keys.Control
      }.AsReadOnly();

    private ISerializableKeyActionDictionary _settings; // Persistent actions are saved, Permanent actions are not
    /// <summary>
    /// Maps each action back to its key code. _settings and _settingsReverse must stay mirror
    /// images: AddOrUpdateAction, SuggestRebinding and btnRemove_Click always change both. An
    /// action with no entry here is unassigned, is drawn with a trailing "*" and yields 0 from
    /// TryGetValue.
    /// </summary>
    private Dictionary<IKeyAction, int> _settingsReverse;

    /// <summary>
    /// Actions the user added through the Add button but has not yet bound to a key, keyed by
    /// BindingType.ToString(). A list is removed once it becomes empty, so a remaining entry
    /// normally means pending work. AreAllActionsSavedOrOKToDiscard relies on this.
    /// </summary>
    private readonly Dictionary<string, List<IKeyAction>> _unassignedKeyActions =
      new Dictionary<string, List<IKeyAction>>();

    /// <summary>
    /// Display names used for some system menu items in place of the shell's menu string.
    /// GetSystemMenuItemString looks here first.
    /// </summary>
    private readonly Dictionary<SystemMenuItem, string>
      _systemMenuItemStringOverrides = new Dictionary<SystemMenuItem, string>();

    /// <summary>
    /// Set in KeyDown when a key other than Ctrl, Shift or Alt was pressed. KeyUp uses it to
    /// restore the saved shortcut text when the user pressed only modifiers.
    /// </summary>
    private bool _iHadANonModifierKeyDown;
    /// <summary>
    /// True while parametersControl_ParametersUpdated rebuilds and reselects the list. It keeps
    /// lbActions_SelectedIndexChanged from reloading parametersControl in the middle of that
    /// update.
    /// </summary>
    private bool _updatingParameters;

    private readonly ActionValidationSupportInfo _actionValidationSupportInfo;
    private IShell _shell;
    private IClientInformation _clientInformation;

    /// <summary>
    /// True while LoadSettings sets the checkbox in code. The CheckedChanged handler then skips the
    /// trading warning dialog.
    /// </summary>
    private bool _updatingCheckboxState;
    /// <summary>
    /// Set by LoadSettings when KeyHandler.TradingActions gave at least one entry and trading
    /// keyboard support loaded. It controls the checkbox, the keyboard panel and the availability
    /// timer.
    /// </summary>
    private bool _haveTradingActions;
    /// <summary>
    /// True while SuggestRebinding shows its question box. The box takes focus, so
    /// txtShortcut_LostFocus checks this flag to avoid restoring the old shortcut mid-dialog.
    /// </summary>
    bool _rebindingIsInProgress;

    private IContainer components;
    private ComboBox cbActionType;
    private Label lblActionType;
    private ListBox lbActions;
    private Label lblActions;
    private TextBox txtShortcut;
    private Label lblEnterShortcut;
    private GroupBox grpParameters;
    private Button btnAdd;
    private Button btnRemove;
    private Label lblShortcutHint;
    private ParametersControl parametersControl;
    private CheckBox chkEnableTradingActions;
    private Label lblKeyboardTradingHelp;
    private Panel panelTradingKeyboard;
    private Panel panelActionsSetup;
    private System.Windows.Forms.Timer tmrKeypadAvailabilityCheckTimer;

    internal delegate bool OverrideTradingKeyboardEnabledDelegate(bool enabled);

    /// <summary>
    /// If set, it is called with the checkbox's new state; returning false forces the checkbox back
    /// to unchecked.
    /// </summary>
    internal OverrideTradingKeyboardEnabledDelegate OverrideDelegate { get; set; }

    public event EventHandler<EventArgs> BindingsChanged;

    delegate int ExternalActionCompareCallback(IKeyAction x, IKeyAction y);

    readonly ActionComparer _actionComparer;
    /// <summary>
    /// Orders actions for the SortedList that feeds lbActions. Nulls sort first and two nulls are
    /// equal; every other pair goes to the callback, which here is CompareActions. SortedList
    /// treats a result of 0 as a duplicate key and throws on Add.
    /// </summary>
    class ActionComparer : IComparer<IKeyAction>
    {
      private ExternalActionCompareCallback _externalActionComparer;

      public ActionComparer(ExternalActionCompareCallback externalActionComparer)
      {
        _externalActionComparer = externalActionComparer;
      }

      public int Compare(IKeyAction x, IKeyAction y)
      {
        int result;
        if (x == null && y != null)
        {
          result = -1;
        }
        else if (x != null && y == null)
        {
          result = 1;
        }
        else if (x == null && y == null)
        {
          result = 0;
        }
        else
        {
          result = _externalActionComparer(x, y);
        }
        return result;
      }
    }

    /// <summary>
    /// Keypad caption and sort position for each trading terminal key. GetKeyDetail(TradingKey)
    /// uses it for display and CompareActions uses it to order trading bindings.
    /// </summary>
    private readonly Dictionary<TradingKey, TradingKeyInfo> _tradingKeyInfos =
      new Dictionary<TradingKey, TradingKeyInfo>();

    class TradingKeyInfo
    {
      public string KeypadButtonCaption { get; set; }
      public int SortOrder { get; set; }
    }

    /// <summary>
    /// Uses the application-wide shell from ClientStation.Shell.
    /// </summary>
    public KeybindingConfigurator()
      : this(ClientStation.Shell)
    {
    }

    /// <summary>
    /// Throws ArgumentNullException for a null shell. The shell's service provider must be an
    /// IServiceProviderExt, or the cast below throws.
    /// </summary>
    public KeybindingConfigurator(IShell shell)
    {
      if (shell == null)
        throw new ArgumentNullException("shell");

      InitializeComponent();

      _actionValidationSupportInfo = new ActionValidationSupportInfo();
      _shell = shell;
      _clientInformation = ((IServiceProviderExt) _shell.Services).GetService<IClientInformation>();
      // Client information may be missing. When it exists, the account callback keeps the
      // validation account list current.
      if (_clientInformation != null)
        _clientInformation.RefreshAccounts(_clientInformation_AccountsUpdated);

      // Runs before the handlers below are attached. Binding the combo box here therefore does not
      // run UpdateActionList, which reads _settings before LoadSettings has created it.
      SetActionTypes();

      cbActionType.SelectedIndexChanged += cbActionType_SelectedIndexChanged;
      lbActions.SelectedValueChanged += lbActions_SelectedIndexChanged;
      parametersControl.ParametersUpdated += parametersControl_ParametersUpdated;
      chkEnableTradingActions.CheckedChanged += chkEnableTradingActions_CheckedChanged;
      btnAdd.Click += btnAdd_Click;
      btnRemove.Click += btnRemove_Click;

      txtShortcut.KeyDown += txtShortcut_KeyDown;
      txtShortcut.KeyUp += txtShortcut_KeyUp;
      txtShortcut.LostFocus += txtShortcut_LostFocus;

      // Variable owner-draw lets MeasureItem set each row's height and DrawItem choose each row's
      // text color.
      lbActions.DrawMode = DrawMode.OwnerDrawVariable;
      lbActions.DrawItem += lbActions_DrawItem;
      lbActions.MeasureItem += lbActions_MeasureItem;

      // Display names for these system menu items come from the keybinding resources instead of
      // the shell's menu strings.
      _systemMenuItemStringOverrides[SystemMenuItem.EnableDisableTrading] =
        Strings.KeybindingEnableDisableTrading;
      _systemMenuItemStringOverrides[SystemMenuItem.ShowNonTradableInstruments] =
        Strings.KeybindingShowHideNonTradableInstruments;
      _systemMenuItemStringOverrides[SystemMenuItem.CollapseRibbon] =
        Strings.KeybindingExpandCollapseRibbon;
      _systemMenuItemStringOverrides[SystemMenuItem.SystemActionToggleFullScreenModule] =
        Strings.SystemActionToggleModuleFullScreen;

      // Terminal keys 1 to 22, each with its keypad caption and a sort order equal to its number.
      // For example, Terminal3 sorts before Terminal7 because 3 - 7 is negative.
      _tradingKeyInfos[TradingKey.Terminal1] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyOne,
        SortOrder = 1
      };

      _tradingKeyInfos[TradingKey.Terminal2] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyTwo,
        SortOrder = 2
      };

      _tradingKeyInfos[TradingKey.Terminal3] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyThree,
        SortOrder = 3
      };

      _tradingKeyInfos[TradingKey.Terminal4] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyFour,
        SortOrder = 4
      };

      _tradingKeyInfos[TradingKey.Terminal5] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyFive,
        SortOrder = 5
      };

      _tradingKeyInfos[TradingKey.Terminal6] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeySix,
        SortOrder = 6
      };

      _tradingKeyInfos[TradingKey.Terminal7] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeySeven,
        SortOrder = 7
      };

      _tradingKeyInfos[TradingKey.Terminal8] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyEight,
        SortOrder = 8
      };

      _tradingKeyInfos[TradingKey.Terminal9] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyNine,
        SortOrder = 9
      };

      _tradingKeyInfos[TradingKey.Terminal10] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyTen,
        SortOrder = 10
      };

      _tradingKeyInfos[TradingKey.Terminal11] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyEleven,
        SortOrder = 11
      };

      _tradingKeyInfos[TradingKey.Terminal12] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyTwelve,
        SortOrder = 12
      };

      _tradingKeyInfos[TradingKey.Terminal13] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyThirteen,
        SortOrder = 13
      };

      _tradingKeyInfos[TradingKey.Terminal14] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyFourteen,
        SortOrder = 14
      };

      _tradingKeyInfos[TradingKey.Terminal15] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyFifteen,
        SortOrder = 15
      };

      _tradingKeyInfos[TradingKey.Terminal16] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeySixteen,
        SortOrder = 16
      };

      _tradingKeyInfos[TradingKey.Terminal17] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeySeventeen,
        SortOrder = 17
      };

      _tradingKeyInfos[TradingKey.Terminal18] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyEighteen,
        SortOrder = 18
      };

      _tradingKeyInfos[TradingKey.Terminal19] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyNineteen,
        SortOrder = 19
      };

      _tradingKeyInfos[TradingKey.Terminal20] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyTwenty,
        SortOrder = 20
      };

      _tradingKeyInfos[TradingKey.Terminal21] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyTwentyone,
        SortOrder = 21
      };

      _tradingKeyInfos[TradingKey.Terminal22] = new TradingKeyInfo
      {
        KeypadButtonCaption = Strings.TradingKeyTwentytwo,
        SortOrder = 22
      };

      _rebindingIsInProgress = false;
      // The comparer is bound to an instance method because ordering depends on the selected
      // action type and on _settingsReverse.
      _actionComparer = new ActionComparer(this.CompareActions);
    }

    /// <summary>
    /// Besides the designer components, it unsubscribes this control from the client information
    /// service and disposes that service.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      _shell = null;

      if (_clientInformation != null)
      {
        _clientInformation.UnsubscribeAll(this);
        ((IDisposable) _clientInformation).Dispose();
        _clientInformation = null;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Pairs with ActionListEndUpdate to hold list box repainting during a batch of changes.
    /// </summary>
    public void ActionListBeginUpdate()
    {
      lbActions.BeginUpdate();
    }

    public void ActionListEndUpdate()
    {
      lbActions.EndUpdate();
    }

    /// <summary>
    /// Returns null when nothing is selected or when the selection is not a ModuleActionBase.
    /// </summary>
    public ModuleActionBase SelectedAction
    {
      get { return lbActions.SelectedValue as ModuleActionBase; }
      set { lbActions.SelectedValue = value; }
    }

    /// <summary>
    /// Rebuilds the action type choices as a dictionary: the key is the BindingType name and the
    /// value is its display text. Trading commands appear only while the trading checkbox is both
    /// enabled and checked.
    /// </summary>
    public void SetActionTypes()
    {
      object oldValue = cbActionType.SelectedValue;
      var newValue = new Dictionary<string, string>
      {
        {BindingType.ModuleLaunch.ToString(), Strings.KeybindingTypeLaunchModule},
        {BindingType.System.ToString(), Strings.KeybindingTypeSystem}
      };

      if (chkEnableTradingActions.Enabled && chkEnableTradingActions.Checked)
        newValue.Add(BindingType.TradingCommand.ToString(), Strings.KeybindingTypeTrading);

      var bindingSource = cbActionType.DataSource as BindingSource;

      // On later calls the existing binding source is reused. The previous type is reselected only
      // if it is still offered, for example not after trading was switched off.
      if (bindingSource != null)
      {
        bindingSource.DataSource = newValue;

        if (oldValue != null && newValue.ContainsKey(oldValue.ToString()))
        {
          cbActionType.SelectedValue = oldValue;
        }

        UpdateActionList();
      }
      else
      {
        // First call: DisplayMember and ValueMember are set before DataSource so the combo box
        // binds to the dictionary's Value and Key from the start.
        bindingSource = new BindingSource();
        bindingSource.DataSource = newValue;
        cbActionType.DisplayMember = "Value";
        cbActionType.ValueMember = "Key";
        cbActionType.DataSource = bindingSource;
      }
    }

    private void OnBindingsChanged()
    {
      BindingsChanged.SafeInvoke(this, new EventArgs());
    }

    /// <summary>
    /// Loads the settings into the control. Every later edit works on this deep copy, so the
    /// caller's object is untouched until GetSettingsForSave.
    /// </summary>
    internal void LoadSettings(ISerializableKeyActionDictionary settings)
    {
      RefreshActionValidationSupportInfo();

      parametersControl.SetAccountSelectorInfo(_clientInformation);

      _settings = settings.DeepCopy();

      // Permanent actions are forced over whatever the loaded settings hold for those keys.
      foreach (var permanentAction in KeyHandler.PermanentActions)
      {
        _settings[permanentAction.Key] = permanentAction.Value;
      }

      _haveTradingActions = false;

      var tradingActions = KeyHandler.TradingActions;

      // Default trading actions are merged when support loaded. If the key is empty, the default
      // is added. If the key holds a different action, the default replaces it only when that key
      // is not modifiable. If it holds the same action id, the default replaces it only when
      // read-only, which also resets its parameters.
      if (tradingActions != null && !KeyHandler.TradingKeyboardSupportLoadFailed)
      {
        foreach (var tradingAction in tradingActions)
        {
          _haveTradingActions = true;
          var tradingActionValue = (IKeyAction) tradingAction.Value.Clone();

          IKeyAction existingActionValue;
          _settings.TryGetValue(tradingAction.Key, out existingActionValue);

          if (existingActionValue == null)
          {
            _settings[tradingAction.Key] = tradingActionValue;
          }
          else if (existingActionValue.Id != tradingActionValue.Id)
          {
            if (KeyHandler.GetModifiableType(
              _shell, tradingAction.Key, tradingActionValue.BindingType, tradingActionValue.Id) !=
              ModifiableType.Modifiable)
            {
              _settings[tradingAction.Key] = tradingActionValue;
            }
          }
          else
          {
            if (KeyHandler.GetModifiableType(
              _shell, tradingAction.Key, tradingActionValue.BindingType, tradingActionValue.Id) ==
              ModifiableType.ReadOnly)
            {
              _settings[tradingAction.Key] = tradingActionValue;
            }
          }
        }
      }

      // Dictionary.Add throws if two keys hold equal actions, so each action may appear under only
      // one key.
      _settingsReverse = new Dictionary<IKeyAction, int>();
      foreach (var setting in _settings)
      {
        _settingsReverse.Add(setting.Value, setting.Key);
      }

      SetActionTypes();
      UpdateActionList();

      chkEnableTradingActions.Enabled = _haveTradingActions;
      chkEnableTradingActions.Visible = _haveTradingActions;

      // The flag keeps the CheckedChanged handler from showing the warning dialog when the saved
      // state is applied.
      try
      {
        _updatingCheckboxState = true;
        chkEnableTradingActions.Checked = settings.TradingKeyboardEnabled;
      }
      finally
      {
        _updatingCheckboxState = false;
      }

      // The keyboard panel appears only when trading actions exist and a trading keyboard is
      // plugged in. The timer keeps checking for one being plugged in later.
      SetPanelTradingKeyboardVisibility(_haveTradingActions && _shell.IsTradingKeyboardPluggedIn());

      if (_haveTradingActions)
      {
        tmrKeypadAvailabilityCheckTimer.Enabled = true;
      }
      else
      {
        tmrKeypadAvailabilityCheckTimer.Enabled = false;
      }
    }

    /// <summary>
    /// Produces the settings to persist. The copy means that removing entries for saving does not
    /// change what the control shows.
    /// </summary>
    internal ISerializableKeyActionDictionary GetSettingsForSave()
    {
      UpdateActionList();

      var settings = _settings.DeepCopy();

      // PERMANENT ACTIONS SHOULD NEVER BE SAVED
      foreach (var permanentAction in KeyHandler.PermanentActions)
      {
        settings.Remove(permanentAction.Key);
      }

      // A trading entry is dropped when its key is read-only or when it still equals the default
      // at that key. LoadSettings restores these defaults, so only user changes are stored.
      var tradingActions = KeyHandler.TradingActions;

      if (tradingActions != null)
      {
        foreach (var tradingAction in tradingActions)
        {
          if (KeyHandler.GetModifiableType(_shell, tradingAction.Key, tradingAction.Value.BindingType, tradingAction.Value.Id) ==
            ModifiableType.ReadOnly)
          {
            settings.Remove(tradingAction.Key);
          }
          else
          {
            IKeyAction existingValue;

            if (settings.TryGetValue(tradingAction.Key, out existingValue) && existingValue.Equals(tradingAction.Value))
            {
              settings.Remove(tradingAction.Key);
            }
          }
        }
      }

      return settings;
    }

    /// <summary>
    /// Account list changes can make bindings with account parameters valid or invalid, so the
    /// validation data is rebuilt.
    /// </summary>
    private void _clientInformation_AccountsUpdated(object sender, EventArgs e)
    {
      RefreshActionValidationSupportInfo();
    }

    #region listbox item drawing handlers

    /// <summary>
    /// Draws each action row, choosing the color in this order. Selected rows use the highlight
    /// color. Otherwise rows read-only at their key are gray, and all others use the normal window
    /// text color. Any action that fails validation is drawn in the danger color, even when
    /// selected.
    /// </summary>
    private void lbActions_DrawItem(object sender, DrawItemEventArgs e)
    {
      e.DrawBackground();

      int index = e.Index;

      // Index is -1 when the list is empty, so no text is drawn but the background and focus
      // rectangle still are.
      if (index >= 0 && index < lbActions.Items.Count)
      {
        // Item Text
        string text = lbActions.GetItemText(lbActions.Items[index]);

        // Rows come from a SortedList through a BindingSource, so each item is a KeyValuePair of
        // action and display string.
        var actionItem = (KeyValuePair<IKeyAction, string>) lbActions.Items[index];
        IKeyAction action = actionItem.Key;

        // Text Color
        Graphics g = e.Graphics;
        // Stays 0 for an unassigned action, which is then checked for modifiability under key code
        // 0.
        int keys = 0;
        _settingsReverse.TryGetValue(action, out keys);
        bool isReadOnly = KeyHandler.GetModifiableType(_shell, keys, action.BindingType, action.Id) ==
          ModifiableType.ReadOnly;
        var actionValidationResult = KeyHandler.CheckIfActionIsValid(action, _actionValidationSupportInfo);

        Color textColor = ((e.State & DrawItemState.Selected) > 0)
          ? SystemColors.HighlightText
          : isReadOnly
            ? SystemColors.GrayText
            : SystemColors.WindowText;

        if (actionValidationResult != ActionValidationResult.OK)
          textColor = ClientStation.Resources.GetColor(ColorType.DangerText);

        // Draw the text in the region.
        TextRenderer.DrawText(g, text, e.Font, lbActions.GetItemRectangle(index).Location, textColor);
      }

      e.DrawFocusRectangle();
    }

    /// <summary>
    /// Row height is the measured text height plus ListBoxItemPadding. For example, text 15 pixels
    /// high gives a 19 pixel row.
    /// </summary>
    private void lbActions_MeasureItem(object sender, MeasureItemEventArgs e)
    {
      var lb = (ListBox) sender;
      string text = lbActions.GetItemText(lbActions.Items[e.Index]);
      e.ItemHeight = TextRenderer.MeasureText(text, lbActions.Font).Height + ListBoxItemPadding;
    }

    #endregion

    /// <summary>
    /// Copies edited parameters into the selected module action only if they differ. The list is
    /// rebuilt because the display text includes the parameters, and then the same action is
    /// reselected.
    /// </summary>
    private void parametersControl_ParametersUpdated(object sender, EventArgs e)
    {
      var action = lbActions.SelectedValue as ModuleActionBase;

      if (action != null)
      {
        if (!action.DefaultParameters.Equals(parametersControl.Parameters))
        {
          try
          {
            _updatingParameters = true;

            action.DefaultParameters = parametersControl.Parameters;

            UpdateActionList();
            lbActions.SelectedValue = action;
          }
          finally
          {
            // Clearing the flag and raising BindingsChanged happen in finally, so both run even if
            // the rebuild throws.
            _updatingParameters = false;
            
            OnBindingsChanged();
          }
        }

        // The hint is refreshed even when nothing changed, because the new parameters may make the
        // action valid or invalid.
        SetShortcutHint(KeyHandler.CheckIfActionIsValid(action, _actionValidationSupportInfo), action);
      }
    }

    /// <summary>
    /// When the user checks the box, a warning dialog must be confirmed or the box is unchecked
    /// again. DialogResult.None is treated as the dialog failing to load and is reported to the
    /// user. Setting Checked here raises this handler again with the box unchecked, so the dialog
    /// branch is skipped on that pass.
    /// </summary>
    private void chkEnableTradingActions_CheckedChanged(object sender, EventArgs e)
    {
      if (chkEnableTradingActions.Checked && !_updatingCheckboxState)
      {
        DialogResult showResult = Dialogs.TradingKeyboardWarning.ShowTradingKeyboardWarning(
          ParentForm);

        if (showResult != DialogResult.OK)
        {
          chkEnableTradingActions.Checked = false;
        }

        if (showResult == DialogResult.None)
        {
          UserMessageBox.Show(
            ParentForm,
            Strings.ErrorKeybindingDisclaimerLoadFailed,
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning);
        }
      }

      // The override can veto enabling. If trading keyboard support failed to load, the checkbox
      // is also disabled so it cannot be checked again.
      if (OverrideDelegate != null && !OverrideDelegate(chkEnableTradingActions.Checked))
      {
        if (KeyHandler.TradingKeyboardSupportLoadFailed)
          chkEnableTradingActions.Enabled = false;

        chkEnableTradingActions.Checked = false;
      }

      _settings.TradingKeyboardEnabled = chkEnableTradingActions.Checked;

      // Help appears only when trading is checked and enabled. In that case the trading command
      // type is selected straight away after SetActionTypes adds it.
      bool showHelp = chkEnableTradingActions.Checked && chkEnableTradingActions.Enabled;
      lblKeyboardTradingHelp.Visible = showHelp;

      SetActionTypes();

      if (showHelp)
      {
        cbActionType.SelectedValue = BindingType.TradingCommand.ToString();
      }

      OnBindingsChanged();
    }

    /// <summary>
    /// Unchecking the box runs the CheckedChanged handler, which stores the disabled state and
    /// removes the trading type from the choices.
    /// </summary>
    internal void HandleTradingKeyboardDisconnected()
    {
      chkEnableTradingActions.Checked = false;
      SetPanelTradingKeyboardVisibility(false);
    }

    /// <summary>
    /// A keypad press is handled like a typed shortcut: its caption is shown and its mapped integer
    /// code is validated. This happens only while the selected action is editable.
    /// </summary>
    internal void HandleTradingKey(TradingKey tradingKey)
    {
      if (!txtShortcut.ReadOnly)
      {
        txtShortcut.Text = GetKeyDetail(tradingKey);
        ValidateKeypress(KeyHandler.MapTradingKey(tradingKey));
      }
    }

    /// <summary>
    /// Shows the pressed combination and validates it at once. The converter's text for Keys.None
    /// is removed so the modifier part and the key part join into one string. A key code of Ctrl,
    /// Shift or Alt alone adds no key text.
    /// </summary>
    private void txtShortcut_KeyDown(object sender, KeyEventArgs e)
    {
      if (!txtShortcut.ReadOnly)
      {
        _iHadANonModifierKeyDown = false;
        string modifiers = GetKeyDetail(e.Modifiers).Replace(GetKeyDetail(Keys.None), "");

        string modifiedKeys = ((e.KeyCode != Keys.ControlKey) && (e.KeyCode != Keys.ShiftKey) && (e.KeyCode != Keys.Menu))
          ? GetKeyDetail(e.KeyCode)
          : "";

        if (!string.IsNullOrEmpty(modifiedKeys))
          _iHadANonModifierKeyDown = true;

        txtShortcut.Text = modifiers + modifiedKeys;

        var keys = e.KeyData;
        ValidateKeypress(KeyHandler.MapKeys(keys));
        // Stops the character from being typed into the text box, since the box only displays the
        // combination.
        e.SuppressKeyPress = true;
      }
    }

    /// <summary>
    /// A valid combination is shown in black and assigned immediately. An invalid one is shown in
    /// red. When it is invalid because another action already uses it, the user is offered to move
    /// the key. The hint label shows the message, which IsValidKeyCombo sets to empty on success.
    /// </summary>
    private void ValidateKeypress(int keyData)
    {
      string errorMessage = null;
      var selectedAction = lbActions.SelectedValue as IKeyAction;
      IKeyAction foundAction = null;

      if (selectedAction != null && IsValidKeyCombo(keyData, selectedAction, out errorMessage, out foundAction))
      {
        txtShortcut.ForeColor = Color.Black;
        AddOrUpdateAction(keyData, selectedAction);
      }
      else
      {
        txtShortcut.ForeColor = Color.Red;

        if (errorMessage == Resources.Shell.Strings.ErrorKeybindingAlreadyAssigned)
        {
          SuggestRebinding(selectedAction, foundAction, keyData);
        }
      }

      lblShortcutHint.Text = errorMessage;
    }

    /// <summary>
    /// Binds the action to keyData: any old key of the action is freed, the new entry is added to
    /// both maps, and the action leaves the unassigned list of the current type. Add on _settings
    /// throws if keyData is taken, so callers first check that it is free or already belongs to
    /// this action.
    /// </summary>
    private void AddOrUpdateAction(int keyData, IKeyAction action)
    {
      int keys;
      if (_settingsReverse.TryGetValue(action, out keys))
      {
        _settings.Remove(keys);
      }

      _settings.Add(keyData, action);

      List<IKeyAction> unassignedActionsForEventType;

      if (_unassignedKeyActions.TryGetValue(cbActionType.SelectedValue.ToString(), out unassignedActionsForEventType))
      {
        unassignedActionsForEventType.Remove(action);

        if (unassignedActionsForEventType.Count <= 0)
          _unassignedKeyActions.Remove(cbActionType.SelectedValue.ToString());
      }

      // Remove before Add lets this method rebind an action that already had a key without
      // Dictionary.Add throwing.
      _settingsReverse.Remove(action);
      _settingsReverse.Add(action, keyData);
      // The list is rebuilt so the row loses its "*" and is re-sorted, and the action is
      // reselected after the rebuild.
      UpdateActionList();
      lbActions.SelectedValue = action;
      txtShortcut.Focus();
      OnBindingsChanged();
    }

    /// <summary>
    /// Handles a key collision. It only acts when the action holding the key is modifiable at that
    /// key. If the user agrees, that action loses the key, goes into the unassigned list for its
    /// own type so it shows with "*", and the key passes to the selected action. If the user
    /// declines, the selected action's previous shortcut text is restored.
    /// </summary>
    private void SuggestRebinding(IKeyAction action, IKeyAction foundAction, Int32 keys)
    {
      _rebindingIsInProgress = true;
      try
      {

        if (foundAction != null && action != null &&
          KeyHandler.GetModifiableType(_shell, keys, foundAction.BindingType, foundAction.Id) ==
            ModifiableType.Modifiable)
        {
          string actionType = string.Empty;
          switch (foundAction.BindingType)
          {
            case BindingType.ModuleLaunch:
              actionType = Strings.KeybindingTypeLaunchModule;
              break;
            case BindingType.System:
              actionType = Strings.KeybindingTypeSystem;
              break;
            case BindingType.TradingCommand:
              actionType = Strings.KeybindingTypeTrading;
              break;
          }

          // Builds the name of the current owner, as type and display name, for the collision
          // question.
          string errorMessage = string.Format(Strings.KeybindingFullName2, actionType, GetUserPresentableString(foundAction));

          if (UserMessageBox.Show(this,
                  string.Format(Strings.KeybindingKeyAssignmentCollision1, errorMessage), MessageBoxButtons.YesNo,
                  MessageBoxIcon.Warning) == DialogResult.Yes)
          {
            int foundKey;
            if (_settingsReverse.TryGetValue(foundAction, out foundKey))
            {
              _settings.Remove(foundKey);
              _settingsReverse.Remove(foundAction);
              List<IKeyAction> unassignedActionsForEventType;
              if (_unassignedKeyActions.TryGetValue(foundAction.BindingType.ToString(),
                  out unassignedActionsForEventType))
              {
                if (!unassignedActionsForEventType.Contains(foundAction))
                  unassignedActionsForEventType.Add(foundAction);
              }
              else
              {
                _unassignedKeyActions.Add(foundAction.BindingType.ToString(), new List<IKeyAction> { foundAction });
              }
              AddOrUpdateAction(foundKey, action);
            }

            txtShortcut.ForeColor = Color.Black;
            return;
          }
          RestoreOldShortcut();
        }
      }
      finally
      {
        _rebindingIsInProgress = false;
      }
    }

    /// <summary>
    /// When the keys released were only modifiers, the text reverts to the selected action's saved
    /// shortcut and the error state clears.
    /// </summary>
    private void txtShortcut_KeyUp(object sender, KeyEventArgs e)
    {
      if (!txtShortcut.ReadOnly && !_iHadANonModifierKeyDown)
      {
        int keys = 0;
        _settingsReverse.TryGetValue((IKeyAction) lbActions.SelectedValue, out keys);
        txtShortcut.Text = GetKeyDetail(keys);
        txtShortcut.ForeColor = Color.Black;
        lblShortcutHint.Text = "";
      }
    }

    /// <summary>
    /// Leaving the box with an unaccepted combination shows the saved shortcut again, except while
    /// SuggestRebinding's question box holds focus.
    /// </summary>
    private void txtShortcut_LostFocus(object sender, EventArgs e)
    {
      if (!txtShortcut.ReadOnly && !_rebindingIsInProgress)
      {
        RestoreOldShortcut();
      }
    }

    /// <summary>
    /// Removes the selected action completely: from the current type's unassigned list and, if
    /// bound, from both maps. After the rebuild it no longer appears in the list.
    /// </summary>
    private void btnRemove_Click(object sender, EventArgs e)
    {
      int keys;

      List<IKeyAction> unassignedActionsForEventType;
      String eventType = cbActionType.SelectedValue.ToString();

      if (_unassignedKeyActions.TryGetValue(eventType, out unassignedActionsForEventType))
      {
        unassignedActionsForEventType.Remove((IKeyAction)lbActions.SelectedValue);

        if (unassignedActionsForEventType.Count <= 0)
          _unassignedKeyActions.Remove(eventType);
      }

      if (_settingsReverse.TryGetValue((IKeyAction) lbActions.SelectedValue, out keys))
      {
        _settingsReverse.Remove((IKeyAction) lbActions.SelectedValue);
        _settings.Remove(keys);
      }

      UpdateActionList();
      OnBindingsChanged();
    }

    /// <summary>
    /// Lets the user pick a new action of the current type and adds it as unassigned. The list's
    /// sorted source is copied with the same comparer, the action is inserted and the source is
    /// rebound. The action is then selected and the shortcut box focused so the user can press a
    /// key straight away.
    /// </summary>
    private void btnAdd_Click(object sender, EventArgs e)
    {
      using (var form = new SelectFromComboBoxForm())
      {
        string eventTypeString = cbActionType.SelectedValue.ToString();

        form.Items = GetValidValuesForEventType(eventTypeString);

        DialogResult result = form.ShowDialog(this);

        if (result == DialogResult.OK)
        {
          object item = form.SelectedValue;
          IKeyAction newKeyAction = GetNewKeyActionFor(cbActionType.SelectedValue.ToString(), item);
          // The name is built before the action is in _settingsReverse, so it carries the "*"
          // marker.
          string name = GetUserPresentableString(newKeyAction);
          BindingSource source = lbActions.DataSource as BindingSource;

          if (source != null)
          {
            bool isFirstListItem = false;
            var sortedList = source.DataSource as SortedList<IKeyAction, string>;
            // When the type had no bindings, UpdateActionList bound a BindingSource with a null
            // DataSource. A new source and list are made, and the list box is bound to them below.
            if (sortedList != null)
            {
              sortedList = new SortedList<IKeyAction, string>(sortedList, _actionComparer);
            }
            else
            {
              isFirstListItem = true;
              source = new BindingSource();
              sortedList = new SortedList<IKeyAction, string>(_actionComparer);
            }
            
            sortedList.Add(newKeyAction, name);
            List<IKeyAction> unassignedActions;

            if (!_unassignedKeyActions.TryGetValue(eventTypeString, out unassignedActions))
            {
              unassignedActions = new List<IKeyAction>();
              _unassignedKeyActions[eventTypeString] = unassignedActions;
            }

            unassignedActions.Add(newKeyAction);

            source.DataSource = sortedList;

            lbActions.SelectedValue = newKeyAction;

            if (isFirstListItem)
            {
              lbActions.DataSource = null;
              lbActions.DisplayMember = "Value";
              lbActions.ValueMember = "Key";

              lbActions.DataSource = source;
            }

            txtShortcut.Focus();

            OnBindingsChanged();
          }
        }
      }
    }

    /// <summary>
    /// Loads the editor for the new selection, unless parameters are being applied. The shortcut
    /// box and Remove button are usable only when the binding is modifiable. The parameters panel
    /// is filled according to the action kind: module launch, trading command, or neither.
    /// </summary>
    private void lbActions_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (!_updatingParameters)
      {
        lblShortcutHint.Text = "";
        txtShortcut.Text = "";
        txtShortcut.ForeColor = Color.Black;
        var action = lbActions.SelectedValue as IKeyAction;

        if (action != null)
        {
          int keys;
          _settingsReverse.TryGetValue(action, out keys);

          var modifiable = KeyHandler.GetModifiableType(_shell, keys, action.BindingType, action.Id);

          txtShortcut.Text = GetKeyDetail(keys);

          if (modifiable == ModifiableType.Modifiable)
          {
            txtShortcut.ReadOnly = false;
            btnRemove.Enabled = true;
          }
          else
          {
            txtShortcut.ReadOnly = true;
            txtShortcut.ForeColor = SystemColors.WindowText;
            btnRemove.Enabled = false;
          }

          LaunchModuleAction launchModuleAction = action as LaunchModuleAction;
          ModuleKeyAction moduleKeyAction = action as ModuleKeyAction;

          // A launch action whose module no longer exists gets empty parameters with every
          // parameter control disabled.
          if (launchModuleAction != null)
          {
            ModuleItem module = _shell.GetModule(launchModuleAction.Id);

            if (module != null)
            {
              parametersControl.SetControlEnabledStates(module.CompatibleParameters, module.CompatibleInstruments);
              parametersControl.Parameters = launchModuleAction.DefaultParameters;
            }
            else
            {
              parametersControl.SetControlEnabledStates(CompatibleParameters.None, InstrumentTypes.None);
              parametersControl.Parameters = new ModuleParameters();
            }

            parametersControl.Enabled = (modifiable != ModifiableType.ReadOnly);
          }
          else if (moduleKeyAction != null)
          {
            // Trading actions not listed in KeyHandler.TradingCompatibleParameters accept no
            // parameters. Instrument selection allows all instrument types only when the
            // Instrument flag is present.
            CompatibleParameters compatibleParameters;
            if (!KeyHandler.TradingCompatibleParameters.TryGetValue(
                  moduleKeyAction.Action,
                  out compatibleParameters))
            {
              compatibleParameters = CompatibleParameters.None;
            }

            parametersControl.SetControlEnabledStates(
              compatibleParameters,
              ((compatibleParameters & CompatibleParameters.Instrument) > 0) ? InstrumentTypes.All : InstrumentTypes.None);

            if (compatibleParameters == CompatibleParameters.None)
            {
              parametersControl.Parameters = new ModuleParameters();
            }
            else
            {
              parametersControl.Parameters = moduleKeyAction.DefaultParameters;
            }

            parametersControl.Enabled = (modifiable != ModifiableType.ReadOnly);
          }
          else
          {
            parametersControl.SetControlEnabledStates(CompatibleParameters.None, InstrumentTypes.None);
            parametersControl.Parameters = new ModuleParameters();
          }

          SetShortcutHint(KeyHandler.CheckIfActionIsValid(action, _actionValidationSupportInfo), action);
        }
        else
        {
          txtShortcut.ReadOnly = true;
          btnRemove.Enabled = false;
          parametersControl.SetControlEnabledStates(CompatibleParameters.None, InstrumentTypes.None);
          parametersControl.Parameters = new ModuleParameters();
          SetShortcutHint(ActionValidationResult.OK, action);
        }
      }
    }

    private void cbActionType_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateActionList();
    }

    /// <summary>
    /// Puts the saved shortcut back in the box. An unassigned action has key 0 and keeps whatever
    /// text is there.
    /// </summary>
    private void RestoreOldShortcut()
    {
      var action = lbActions.SelectedValue as IKeyAction;

      if (action != null)
      {
        int keys = 0;
        _settingsReverse.TryGetValue(action, out keys);

        if (keys != 0)
        {
          txtShortcut.Text = GetKeyDetail(keys);
          txtShortcut.ForeColor = Color.Black;
          lblShortcutHint.Text = "";
        }
      }
    }

    /// <summary>
    /// Returns true when no added action is still waiting for a key. Otherwise it asks the user:
    /// Yes drops every pending action and returns true, any other answer returns false.
    /// </summary>
    internal bool AreAllActionsSavedOrOKToDiscard()
    {
      bool unassignedActionsExist = false;

      foreach (List<IKeyAction> actions in _unassignedKeyActions.Values)
      {
        if (actions.Count > 0)
        {
          unassignedActionsExist = true;
          break;
        }
      }

      if (unassignedActionsExist)
      {
        DialogResult result = UserMessage.AskQuestion(Strings.KeybindingSomeUnsavedActions, false, false);

        if (result == DialogResult.Yes)
        {
          _unassignedKeyActions.Clear();
          return true;
        }

        return false;
      }

      return true;
    }

    /// <summary>
    /// Checks run in this order. A trading command needs a trading key. The key must not belong to
    /// another action; the comparison is by reference to the selected item, so re-entering the
    /// action's own key passes. The key must not be on the system or chart reserved lists. For
    /// ordinary keys, modifier-only presses are incomplete, F1 to F24 pass with any modifiers, and
    /// otherwise no modifiers, Shift, Alt or Ctrl+Alt alone are rejected. For example, Ctrl+J and
    /// Alt+Shift+J pass and Shift+J fails.
    /// </summary>
    private bool IsValidKeyCombo(int keysInt, IKeyAction action, out string errorMsg, out IKeyAction foundAction)
    {
      errorMsg = "";
      Keys keys = KeyHandler.MapToKeys(keysInt);
      TradingKey tradingKey = KeyHandler.MapToTradingKey(keysInt);

      if (tradingKey == TradingKey.None && action.BindingType == BindingType.TradingCommand)
      {
        // trading actions have to be bound to trading keys
        errorMsg = Strings.ErrorKeybindingTradingActionOnNonTradingKey;
        foundAction = null;
        return false;
      }

      // foundAction is returned to ValidateKeypress so SuggestRebinding knows which action holds
      // the key.
      if (_settings.TryGetValue(keysInt, out foundAction) && foundAction != lbActions.SelectedValue)
      {
        errorMsg = Strings.ErrorKeybindingAlreadyAssigned;
        return false;
      }

      if (s_systemKeyActions.Contains(keys))
      {
        errorMsg = Strings.ErrorKeybindingReservedForSystemAction;
        return false;
      }

      if (s_chartKeyActions.Contains(keys))
      {
        errorMsg = Strings.ErrorKeybindingReservedForChartAction;
        return false;
      }

      if (tradingKey == TradingKey.None)
      {
        // The key code part, with modifiers masked off, is checked.
        switch (keys & Keys.KeyCode)
        {
          case Keys.None:
          case Keys.ControlKey:
          case Keys.ShiftKey:
          case Keys.Menu:
            errorMsg = Strings.ErrorKeybindingIncompletePressAnotherKey;
            return false;
        }

        if ((int) (keys & Keys.KeyCode) >= (int) Keys.F1 && (int) (keys & Keys.KeyCode) <= (int) Keys.F24)
          return true;

        switch (keys & Keys.Modifiers)
        {
          case Keys.None:
          case Keys.Shift:
          case Keys.Alt:
          case Keys.Control | Keys.Alt:
            errorMsg = Strings.ErrorKeybindingInvalid;
            return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Display text for ordinary keys comes from the standard KeysConverter.
    /// </summary>
    private string GetKeyDetail(Keys keys)
    {
      KeysConverter kc = new KeysConverter();
      return kc.ConvertToString(keys);
    }

    /// <summary>
    /// Returns null for a trading key that has no entry in _tradingKeyInfos.
    /// </summary>
    private string GetKeyDetail(TradingKey key)
    {
      string text = null;
      TradingKeyInfo info;
      if (_tradingKeyInfos.TryGetValue(key, out info))
        text = info.KeypadButtonCaption;

      return text;
    }

    /// <summary>
    /// Key codes that map to a trading key show the keypad caption. All other codes show as
    /// ordinary keys.
    /// </summary>
    private string GetKeyDetail(int key)
    {
      var tradingKey = KeyHandler.MapToTradingKey(key);

      if (tradingKey != TradingKey.None)
      {
        return GetKeyDetail(tradingKey);
      }
      var keys = KeyHandler.MapToKeys(key);
      return GetKeyDetail(keys);
    }

    /// <summary>
    /// Rebinds the list to the bindings of the selected type. DataSource is set to null first so
    /// the member names can be set before the new source binds. A type with no bindings yields a
    /// source with a null DataSource.
    /// </summary>
    private void UpdateActionList()
    {
      if (cbActionType.SelectedValue != null)
      {
        string eventType = cbActionType.SelectedValue.ToString();

        var activeKeybindings = GetActiveKeybindingsForEventType(eventType);
        var source = new BindingSource();
        source.DataSource = activeKeybindings;

        lbActions.DataSource = null;
        lbActions.DisplayMember = "Value";
        lbActions.ValueMember = "Key";

        lbActions.DataSource = source;
      }
    }

    /// <summary>
    /// item must be a key produced by GetValidValuesForEventType: a SystemMenuItem for System, a
    /// module name for ModuleLaunch, or a TradingAction whose name Enum.Parse reads back. Other
    /// types return null. New module and trading actions start with empty parameters.
    /// </summary>
    private IKeyAction GetNewKeyActionFor(string eventType, object item)
    {
      if (eventType == BindingType.System.ToString())
      {
        var systemMenuItem = (SystemMenuItem) item;
        return new SystemKeyAction(systemMenuItem);
      }

      if (eventType == BindingType.ModuleLaunch.ToString())
      {
        return new LaunchModuleAction(item.ToString(), new ModuleParameters());
      }

      if (eventType == BindingType.TradingCommand.ToString())
      {
        return new ModuleKeyAction((TradingAction) Enum.Parse(typeof (TradingAction), item.ToString()), new ModuleParameters());
      }

      return null;
    }

    /// <summary>
    /// Returns the choices for the Add dialog, as value object to display text. Modules are offered
    /// only if they are neither trading tickets nor aggregate mode, are neither Custom nor
    /// Multileg, have a display name, and have at least one menu item whose ModuleItemId matches
    /// theirs. Every TradingAction value is offered.
    /// </summary>
    private Dictionary<object, string> GetValidValuesForEventType(string eventType)
    {
      var validValues = new Dictionary<object, string>();

      if (eventType == BindingType.System.ToString())
      {
        foreach (var menu in s_configurableMenuItems)
        {
          string customDisplayName = GetSystemMenuItemString(menu);
          if (!string.IsNullOrEmpty(customDisplayName))
          {
            validValues.Add(menu, StripAmpersands(customDisplayName));
          }
        }
      }
      else if (eventType == BindingType.ModuleLaunch.ToString())
      {
        IConnection connection = _shell.Connection;
        var menuItemInfoList = connection.MenuItemList;
        var scratchList = new List<MenuItemInfo>();

        foreach (ModuleItem moduleItem in _shell.Modules.Modules)
        {
          if ((moduleItem.ObjectAttributes & (ObjectAttributes.IsTradingTicket | ObjectAttributes.AggregateMode)) == 0 &&
              moduleItem.ModuleTypeId != ClientModuleType.Custom &&
              moduleItem.ModuleTypeId != ClientModuleType.Multileg &&
              !string.IsNullOrEmpty(moduleItem.DisplayName) && menuItemInfoList.FindAll(
                menuItem => menuItem.ModuleItemId == moduleItem.ModuleItemId,
                scratchList) > 0)
          {
            validValues.Add(moduleItem.ModuleName, moduleItem.DisplayName);
            scratchList.Clear();
          }
        }
      }
      else if (eventType == BindingType.TradingCommand.ToString())
      {
        foreach (TradingAction tradingAction in Enum.GetValues(typeof (TradingAction)))
        {
          validValues.Add(tradingAction, StringHelper.GetString(tradingAction));
        }
      }
      return validValues;
    }

    /// <summary>
    /// Lists the bound actions of this type, plus the type's pending actions that are still
    /// unbound, sorted by _actionComparer. Returns null instead of an empty list, and
    /// UpdateActionList and btnAdd_Click handle that null.
    /// </summary>
    private SortedList<IKeyAction, string> GetActiveKeybindingsForEventType(string eventType)
    {
      var activeKeybindings = new SortedList<IKeyAction, string>(_actionComparer);

      foreach (var setting in _settings)
      {
        if (ActionIsMatch(eventType, setting.Value))
        {
          activeKeybindings.Add(setting.Value, GetUserPresentableString(setting.Value));
        }
      }

      List<IKeyAction> unassignedActionsForEventType;

      if (_unassignedKeyActions.TryGetValue(eventType, out unassignedActionsForEventType))
      {
        foreach (var action in unassignedActionsForEventType)
        {
          int keys;
          if (!_settingsReverse.TryGetValue(action, out keys))
          {
            activeKeybindings.Add(action, GetUserPresentableString(action));
          }
        }
      }

      return activeKeybindings.Count > 0 ? activeKeybindings : null;
    }

    /// <summary>
    /// An override in _systemMenuItemStringOverrides wins over the shell's menu string.
    /// </summary>
    private string GetSystemMenuItemString(SystemMenuItem menuItem)
    {
      string customDisplayName;
      if (!_systemMenuItemStringOverrides.TryGetValue(menuItem, out customDisplayName))
      {
        return _shell.GetMenuString(menuItem);
      }
      return customDisplayName;
    }

    /// <summary>
    /// Builds the row text and appends "*" to actions with no key. A launch action whose module is
    /// gone falls through to the final unavailable text. A trading action's id is parsed as a
    /// TradingAction name. For example, a bound launch of a module shown as "Chart" with instrument
    /// and amount parameters reads "Chart (symbol, amount)".
    /// </summary>
    private string GetUserPresentableString(IKeyAction action)
    {
      bool isUnassigned = !_settingsReverse.ContainsKey(action);

      SystemKeyAction systemKeyAction = action as SystemKeyAction;
      if (systemKeyAction != null)
      {
        return (StripAmpersands(GetSystemMenuItemString(systemKeyAction.MenuItem)) + (isUnassigned ? "*" : ""));
      }

      LaunchModuleAction launchModuleAction = action as LaunchModuleAction;
      if (launchModuleAction != null)
      {
        ModuleItem module = _shell.GetModule(launchModuleAction.Id);

        if (module != null)
        {
          string name = module.DisplayName;
          name += GetParameterString(launchModuleAction);
          return name + (isUnassigned ? "*" : "");
        }
      }

      ModuleKeyAction moduleKeyAction = action as ModuleKeyAction;
      if (moduleKeyAction != null)
      {
        return StringHelper.GetString((TradingAction)Enum.Parse(typeof(TradingAction), moduleKeyAction.Id)) +
          GetParameterString(moduleKeyAction) + (isUnassigned ? "*" : "");
      }

      return Strings.KeybindingUnavailableAction;
    }

    /// <summary>
    /// Returns an empty string unless there is an instrument or a valid amount. Only the first
    /// instrument is shown, or the unavailable-symbol caption if it no longer resolves. A comma
    /// separates it from the amount when both are present.
    /// </summary>
    private string GetParameterString(ModuleActionBase action)
    {
      string parameters = "";

      if (action.DefaultParameters.InstrumentPersistDataList.Count > 0 || action.DefaultParameters.IsAmountValid)
      {
        parameters += " (";

        if (action.DefaultParameters.InstrumentPersistDataList.Count > 0)
        {
          InstrumentPersistData instrumentPersistData = action.DefaultParameters.InstrumentPersistDataList[0];

          // SYMBOL
          InstrumentData instrument = _shell.Instruments.GetInstrument(instrumentPersistData);

          if (instrument.IsValid)
          {
            parameters += instrument.Symbol;
          }
          else
          {
            parameters += Strings.CaptionUnavailableSymbol;
          }

          if (action.DefaultParameters.IsAmountValid)
            parameters += ", ";
        }

        // AMOUNT
        if (action.DefaultParameters.IsAmountValid)
        {
          parameters += Formatting.FormatAmount(action.DefaultParameters.Amount, false, null);
        }

        parameters += ")";
      }

      return parameters;
    }

    /// <summary>
    /// Removes menu mnemonic markers: a single "&amp;" is dropped and "&amp;&amp;" becomes one
    /// "&amp;". For example, "&amp;File &amp;&amp; Edit" becomes "File &amp; Edit". A trailing lone
    /// "&amp;" is dropped.
    /// </summary>
    private string StripAmpersands(string str)
    {
      if (str == null)
      {
        return null;
      }

      StringBuilder fixedStr = new StringBuilder();

      for (int i = 0; i < str.Length; i++)
      {
        if (str[i] != '&')
        {
          fixedStr.Append(str[i]);
        }
        else if ((i < str.Length - 1) && (str[i + 1] == '&'))
        {
          fixedStr.Append('&');
          i++;
        }
      }

      return fixedStr.ToString();
    }

    /// <summary>
    /// Links each action class to its binding type name. Any other class matches no type and is
    /// never listed.
    /// </summary>
    private bool ActionIsMatch(string eventType, IKeyAction action)
    {
      if (action is SystemKeyAction)
        return (eventType == BindingType.System.ToString());

      if (action is LaunchModuleAction)
        return (eventType == BindingType.ModuleLaunch.ToString());

      if (action is ModuleKeyAction)
        return (eventType == BindingType.TradingCommand.ToString());

      return false;
    }

    /// <summary>
    /// Gives the validation data the shell once, then rebuilds the account list. Only accounts with
    /// at least one legal instrument type are added.
    /// </summary>
    private void RefreshActionValidationSupportInfo()
    {
      if (_actionValidationSupportInfo.Shell == null)
      {
        _actionValidationSupportInfo.Shell = _shell;
      }

      _actionValidationSupportInfo.AvailableAccounts.Clear();
      
      foreach (Account account in _clientInformation.Accounts)
      {
        if (account.LegalInstrumentTypes != InstrumentTypes.None)
          _actionValidationSupportInfo.AvailableAccounts.Add(account.AccountId, true);
      }
    }

    /// <summary>
    /// A valid action clears the hint. Otherwise the hint turns to the danger color and gets a
    /// message for the two cases handled below; any other result leaves the text empty.
    /// </summary>
    private void SetShortcutHint(ActionValidationResult actionValidationResult, IKeyAction action)
    {
      if (actionValidationResult == ActionValidationResult.OK)
      {
        lblShortcutHint.ForeColor = ClientStation.Resources.GetColor(ColorType.NormalText);
        lblShortcutHint.Text = string.Empty;
        return;
      }
      
      lblShortcutHint.ForeColor = ClientStation.Resources.GetColor(ColorType.DangerText);
      lblShortcutHint.Text = string.Empty;

      switch (actionValidationResult)
      {
        case ActionValidationResult.PreviouslyAssignedAccountIsUnavailable:
          // The account message applies only to order ticket execution commands and names the
          // account stored in their parameters.
          var configurableTicketCommandExecutionAction = action as ModuleKeyAction;
          if (configurableTicketCommandExecutionAction != null &&
            configurableTicketCommandExecutionAction.Action == TradingAction.ExecuteOrderTicketCommand)
          {
            lblShortcutHint.Text = string.Format(
              Strings.ErrorKeyBindingAccountIsUnavailable1, 
              configurableTicketCommandExecutionAction.DefaultParameters.Account);
          }
          break;
        case ActionValidationResult.PreviouslyAssignedInstrumentIsUnavailable:
          var symbolAwareModuleActionBase = action as ModuleActionBase;
          if (symbolAwareModuleActionBase != null)
          {
            lblShortcutHint.Text = Strings.ErrorKeyBindingInstrumentIsUnavailable;
          }
          break;
      }
    }

    /// <summary>
    /// Selects the first pending action so the user can bind it. Only the first entry of
    /// _unassignedKeyActions is examined: every path through the loop body returns or breaks.
    /// Selecting the type in the combo box raises its handler, which rebuilds lbActions before this
    /// method searches it. A type that is not currently offered, such as trading while it is off,
    /// selects nothing.
    /// </summary>
    public void MoveToFirstUnassignedAction()
    {
      if (_unassignedKeyActions.Count > 0)
      {
        // find first unassigned action.

        foreach (var kvp in _unassignedKeyActions)
        {
          // select this type in the ActionType groupbox

          var bindingSource = cbActionType.DataSource as BindingSource;
          if (bindingSource == null)
            break;

          var eventTypeDictionary = bindingSource.DataSource as Dictionary<string, string>;
          if (eventTypeDictionary == null)
            break;

          foreach (var eventTypekvp in eventTypeDictionary)
          {
            if (String.Compare(kvp.Key, eventTypekvp.Key, true) == 0)
            {
              cbActionType.SelectedItem = eventTypekvp;

              // select the first unassigned action in this list

              var unassignedKeyActions = _unassignedKeyActions[kvp.Key];
              if (unassignedKeyActions.Count <= 0)
                break;

              IKeyAction unassignedKeyAction = unassignedKeyActions[0];

              bindingSource = lbActions.DataSource as BindingSource;
              if (bindingSource == null)
                break;

              var unassignedActionDictionary = bindingSource.DataSource as SortedList<IKeyAction, string>;
              if (unassignedActionDictionary == null)
                break;

              foreach (var unassignedKvp in unassignedActionDictionary)
              {
                if (unassignedKeyAction == unassignedKvp.Key)
                {
                  lbActions.SelectedItem = unassignedKvp;
                  return;
                }
              }

              return;
            }
          }

          return;
        }
      }
    }

    /// <summary>
    /// Invalidates only when visibility actually changes.
    /// </summary>
    private void SetPanelTradingKeyboardVisibility(bool visible)
    {
      if (panelTradingKeyboard.Visible != visible)
      {
        panelTradingKeyboard.Visible = visible;

        Invalidate();
      }
    }

    /// <summary>
    /// Runs every second while trading actions exist. It can only reveal the panel once a keyboard
    /// is plugged in; HandleTradingKeyboardDisconnected hides it.
    /// </summary>
    private void tmrKeypadAvailabilityCheckTimer_Tick(object sender, EventArgs e)
    {
      if (!panelTradingKeyboard.Visible)
      {
        SetPanelTradingKeyboardVisibility(_haveTradingActions && _shell.IsTradingKeyboardPluggedIn());
      }
    }

    /// <summary>
    /// For trading commands, bound actions are ordered by keypad SortOrder and placed before
    /// unbound ones, and unbound actions return 1 on the left. Other types compare display text,
    /// ignoring case, with each hash code appended. That way two distinct actions with the same
    /// name are not reported equal, which would make SortedList.Add throw.
    /// </summary>
    private int CompareActions(IKeyAction x, IKeyAction y)
    {
      if (Convert.ToString(cbActionType.SelectedValue) == BindingType.TradingCommand.ToString())
      {
        int xKeys = 0;
        int yKeys = 0;

        if (_settingsReverse.TryGetValue(x, out xKeys) && _settingsReverse.TryGetValue(y, out yKeys))
        {
          TradingKeyInfo xInfo = null;
          TradingKeyInfo yInfo = null;

          if
          (
            _tradingKeyInfos.TryGetValue(KeyHandler.MapToTradingKey(xKeys), out xInfo) &&
            _tradingKeyInfos.TryGetValue(KeyHandler.MapToTradingKey(yKeys), out yInfo)
          )
          {
            return (xInfo.SortOrder - yInfo.SortOrder);
          }
          
          if (xInfo != null)
          {
            return (yInfo == null) ? -1 : 0;
          }

          return 1;
        }
        
        if (xKeys != 0)
        {
          return (yKeys == 0) ? -1 : 0;
        }
        
        return 1;
      }

      return String.Compare(GetUserPresentableString(x) + x.GetHashCode().ToString(), 
        GetUserPresentableString(y) + y.GetHashCode().ToString(), true);
    }

    /// <summary>
    /// Creates the child controls, applies their localized layout from resources, nests them in the
    /// two panels, sets the availability timer to 1000 ms and the minimum size to 521 by 285.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      var resources = new ComponentResourceManager(typeof(KeybindingConfigurator));
      cbActionType = new ComboBox();
      lblActionType = new Label();
      lbActions = new ListBox();
      lblActions = new Label();
      txtShortcut = new TextBox();
      lblEnterShortcut = new Label();
      grpParameters = new GroupBox();
      parametersControl = new ParametersControl();
      btnAdd = new Button();
      btnRemove = new Button();
      lblShortcutHint = new Label();
      chkEnableTradingActions = new CheckBox();
      lblKeyboardTradingHelp = new Label();
      panelTradingKeyboard = new Panel();
      panelActionsSetup = new Panel();
      tmrKeypadAvailabilityCheckTimer = new System.Windows.Forms.Timer(components);
      grpParameters.SuspendLayout();
      panelTradingKeyboard.SuspendLayout();
      panelActionsSetup.SuspendLayout();
      SuspendLayout();

      // cbActionType
      cbActionType.DropDownStyle = ComboBoxStyle.DropDownList;
      cbActionType.FormattingEnabled = true;
      resources.ApplyResources(cbActionType, "cbActionType");
      cbActionType.Name = "cbActionType";

      // lblActionType
      resources.ApplyResources(lblActionType, "lblActionType");
      lblActionType.Name = "lblActionType";

      // lbActions
      lbActions.FormattingEnabled = true;
      resources.ApplyResources(lbActions, "lbActions");
      lbActions.Name = "lbActions";

      // lblActions
      resources.ApplyResources(lblActions, "lblActions");
      lblActions.Name = "lblActions";

      // txtShortcut
      resources.ApplyResources(txtShortcut, "txtShortcut");
      txtShortcut.Name = "txtShortcut";

      // lblEnterShortcut
      resources.ApplyResources(lblEnterShortcut, "lblEnterShortcut");
      lblEnterShortcut.Name = "lblEnterShortcut";

      // grpParameters
      resources.ApplyResources(grpParameters, "grpParameters");
      grpParameters.Controls.Add(parametersControl);
      grpParameters.Name = "grpParameters";
      grpParameters.TabStop = false;

      // parametersControl
      resources.ApplyResources(parametersControl, "parametersControl");
      parametersControl.Name = "parametersControl";

      // btnAdd
      resources.ApplyResources(btnAdd, "btnAdd");
      btnAdd.Name = "btnAdd";
      btnAdd.UseVisualStyleBackColor = true;

      // btnRemove
      resources.ApplyResources(btnRemove, "btnRemove");
      btnRemove.Name = "btnRemove";
      btnRemove.UseVisualStyleBackColor = true;

      // lblShortcutHint
      resources.ApplyResources(lblShortcutHint, "lblShortcutHint");
      lblShortcutHint.Name = "lblShortcutHint";

      // chkEnableTradingActions
      resources.ApplyResources(chkEnableTradingActions, "chkEnableTradingActions");
      chkEnableTradingActions.Name = "chkEnableTradingActions";
      chkEnableTradingActions.UseVisualStyleBackColor = true;

      // lblKeyboardTradingHelp
      resources.ApplyResources(lblKeyboardTradingHelp, "lblKeyboardTradingHelp");
      lblKeyboardTradingHelp.MaximumSize = new Size(290, 80);
      lblKeyboardTradingHelp.MinimumSize = new Size(290, 0);
      lblKeyboardTradingHelp.Name = "lblKeyboardTradingHelp";

      // panelTradingKeyboard
      panelTradingKeyboard.Controls.Add(chkEnableTradingActions);
      resources.ApplyResources(panelTradingKeyboard, "panelTradingKeyboard");
      panelTradingKeyboard.Name = "panelTradingKeyboard";

      // panelActionsSetup
      panelActionsSetup.Controls.Add(lblShortcutHint);
      panelActionsSetup.Controls.Add(btnRemove);
      panelActionsSetup.Controls.Add(btnAdd);
      panelActionsSetup.Controls.Add(grpParameters);
      panelActionsSetup.Controls.Add(lblEnterShortcut);
      panelActionsSetup.Controls.Add(txtShortcut);
      panelActionsSetup.Controls.Add(lblActions);
      panelActionsSetup.Controls.Add(lbActions);
      panelActionsSetup.Controls.Add(lblActionType);
      panelActionsSetup.Controls.Add(cbActionType);
      resources.ApplyResources(panelActionsSetup, "panelActionsSetup");
      panelActionsSetup.Name = "panelActionsSetup";

      // tmrKeypadAvailabilityCheckTimer
      tmrKeypadAvailabilityCheckTimer.Interval = 1000;
      tmrKeypadAvailabilityCheckTimer.Tick += tmrKeypadAvailabilityCheckTimer_Tick;

      // KeybindingConfigurator
      resources.ApplyResources(this, "$this");
      Controls.Add(panelActionsSetup);
      Controls.Add(lblKeyboardTradingHelp);
      Controls.Add(panelTradingKeyboard);
      MinimumSize = new Size(521, 285);
      Name = "KeybindingConfigurator";
      grpParameters.ResumeLayout(false);
      grpParameters.PerformLayout();
      panelTradingKeyboard.ResumeLayout(false);
      panelTradingKeyboard.PerformLayout();
      panelActionsSetup.ResumeLayout(false);
      panelActionsSetup.PerformLayout();
      ResumeLayout(false);
    }
  }

}
