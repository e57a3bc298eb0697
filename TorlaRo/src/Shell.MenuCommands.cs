using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Keybindings;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.Menus.MruMenus;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.ClientStation.Types;
using System.Diagnostics;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation {
	internal partial class Shell : Form, IShellMethods, IShell {

		public DialogResult EnsureTradingEnabled(bool ignoreIsTradingEnabled, TradingEnabledSetting tradingEnabled, bool showTradingDisabledWarning) {
			DialogResult result = DialogResult.None;

			if (!IsTradingEnabled || ignoreIsTradingEnabled) {
				var tradingDisabledWarningText = string.Format(Strings.WarningEnableDisableTrading5,
																UIHelper.StripAcceleratorKeys(Strings.SystemMenuToolsEnableTrading),
																UIHelper.StripAcceleratorKeys(Strings.SystemMenuToolsDisableTrading),
																UIHelper.StripAcceleratorKeys(Strings.SystemMenuToolsEnableTrading),
																UIHelper.StripAcceleratorKeys(Strings.SystemMenuToolsDisableTrading),
																UIHelper.StripAcceleratorKeys(Strings.SystemMenuFile));
				using (var form = ClientStation.Resources.CreateTradingDisabledWarningForm(tradingDisabledWarningText)) {
					form.TradingEnabled = tradingEnabled;
					form.DontShowThisAtStartup = !showTradingDisabledWarning;
					form.TopMost = true;

					result = form.ShowDialog(this);
					if (result == DialogResult.OK) {
						if (form.TradingEnabled != TradingEnabledSetting.Disabled) {
							EnableTrading(true);
						}

						_settings.AutoEnableTrading = (form.TradingEnabled == TradingEnabledSetting.EnabledAndAutomaticOnStart);
						_settings.ShowTradingDisabledWarning = !form.DontShowThisAtStartup;
					}
				}
			}

			return result;
		}

		/// <summary>
		///
		/// Events
		///
		/// </summary>
		public event LanguageChangedEventHandler LanguageChanged;

		public event LocaleChangedEventHandler LocaleChanged;

		public event TextSizeChangedEventHandler TextSizeChanged;

		public event NotifyEventHandler Notification;

		public event EventHandler<TimerFlashEventArgs> TimerFlash;

		public bool IsTradingKeyboardPluggedIn() {
			bool plugged = false;
			if (_tradingKeyboardHandler == null) {
				CreateTradingKeyboardHandler();
			}
			if (_tradingKeyboardHandler != null) {
				plugged = _tradingKeyboardHandler.IsTradingKeyboardPluggedIn();
			}
			return plugged;
		}

		private void CheckEventCleanup() {
#if DEBUG
			CheckEventHasNoSubscribers(LanguageChanged, "LanguageChanged");
			CheckEventHasNoSubscribers(LocaleChanged, "LocaleChanged");
			CheckEventHasNoSubscribers(Notification, "Notification");
			CheckEventHasNoSubscribers(TextSizeChanged, "TextSizeChanged");
			CheckEventHasNoSubscribers(TimerFlash, "TimerFlash");
#endif
		}

		[Conditional("DEBUG")]
		private void CheckEventHasNoSubscribers(Delegate eventDelegate, string eventName) {
			if (eventDelegate != null) {
				if (eventDelegate.GetInvocationList().Length != 0) {
					var count = eventDelegate.GetInvocationList().Length;
					var listeners = new StringBuilder();
					foreach (Delegate d in eventDelegate.GetInvocationList()) {
						listeners.Append((listeners.Length != 0 ? ", " : "") + d.Target);
					}
				}
			}
		}

		/// <summary>
		///
		/// Internal Implemenations
		///
		/// </summary>

		private void StartFlashWindow() {
			ChangeTaskBarColor(true);
		}

		private void StopFlashWindow() {
			ChangeTaskBarColor(false);
		}

		void ChangeTaskBarColor(bool startFlashing) {
			// flash winverison >= 5.0 only
			if (System.Environment.OSVersion.Version.Major >= 5) {
				CheckThread();
				NativeMethods.FLASHWINFO fi = new NativeMethods.FLASHWINFO();
				if (startFlashing) {
					fi.dwFlags = NativeMethods.FLASHW_ALL | NativeMethods.FLASHW_TIMERNOFG;
					fi.uCount = 10;
				} else {
					fi.dwFlags = NativeMethods.FLASHW_STOP;
				}

				fi.hwnd = this.Handle;
				fi.cbSize = Marshal.SizeOf(fi);
				try {
					NativeMethods.FlashWindowEx(ref fi);
				} catch (TypeLoadException) {
					// No taskbar flashing on this platform (no library or no such entry).
				}
			}
		}

		public string GetModuleNameFromUrl(string url, out string parameters) {
			CheckThread();
			ModuleItem moduleItem = _moduleHandler.GetModuleItemFromUrl(url, false, out parameters);
			if (moduleItem != null) {
				return moduleItem.ModuleName;
			}

			return "";
		}

		public void CloneModule(IModule sourceModule) {
			CheckThread();
			LaunchModule(sourceModule.ModuleItem, null, false, LaunchState.Normal, sourceModule, null, Statistics);
		}

		public bool IsSameGroup(IModule plugIn1, IModule plugIn2) {
			CheckThread();
			if (plugIn1 != null && CurrentWorkspace != null) {
				View v = null;
				foreach (View v2 in CurrentWorkspace.ViewList) {
					if (v2.IsInView(plugIn1)) {
						v = v2;
						break;
					}
				}
				if (v == null) {
					return false;
				}
				return v.IsSameGroup(plugIn1, plugIn2);
			}

			return false;
		}

		public bool IsSameView(IModule plugIn1, IModule plugIn2) {
			CheckThread();
			if (CurrentWorkspace != null) {
				foreach (View v in CurrentWorkspace.ViewList) {
					if (v.IsInView(plugIn1) && v.IsInView(plugIn2)) {
						return true;
					}
				}
			}
			return false;
		}

		public bool IsModulePresent(string moduleName, bool lookForReplacement = true) {
			CheckThread();
			if (_moduleHandler.GetModuleItem(moduleName, false, null, lookForReplacement) != null) {
				return true;
			}
			return false;
		}

		public bool IsModuleVisible(string moduleName) {
			CheckThread();
			if (moduleName == "") {
				return false;
			}
			if (_moduleHandler == null) {
				return false;
			}

			var moduleItem = _moduleHandler.GetModuleItem(moduleName, true, null);
			if (moduleItem == null) {
				return false;
			}

			var module = GetModuleInstance(moduleItem);
			if (module == null) {
				return false;
			}

			var socket = View.GetModuleSocket(module);
			if (socket == null) {
				return false;
			}

			return DialogModuleIsVisible(socket);
		}

		public bool IsFeatureEnabled(ClientStationFeature feature) {
			switch (feature) {
				case ClientStationFeature.OldMarketMaker:
					return IsModulePresent("Trade.All.TradeMakerDialog");
				case ClientStationFeature.TradeProps:
					return IsModulePresent("TradeAllocation.Preview.Display");
				case ClientStationFeature.OptionParameters:
					return IsModulePresent("Trade.Forex.Options", false);
			}

			return false;
		}

		public static bool IsOptionModuleAvailable(IShell shell)
		{
			var result = false;
			if (shell != null && shell.Modules != null && shell.Modules.Modules != null)
			{
				result = shell.Modules.Modules.FirstOrDefault(o=>o.ModuleName == "Trade.Forex.Options") != null;
			}
			return result;
		}

		public bool MasterInstrumentSelectionMode { get; private set; }

		public void CheckMachineResources(bool forceLogging = false) {
			CheckGuiResources(forceLogging);
		}

		private void settings_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			bool shouldNotifyThatTradeMakerSettingsChanged = false;

			switch (e.PropertyName) {
				case "LanguageCode":
					OnLanguageCodeChanged();
					break;
				case "LocaleCode":
					OnLocaleCodeChanged(new LocaleChangedEventArgs(_settings.LocaleCode));
					break;
				case "TextSize":
					OnTextSizeChanged(new TextSizeChangedEventArgs(_settings.TextSize));
					break;
				case "ExtendedLogging":
					LogHelper.SetExtendedLogging(ClientStation.Log, _settings.ExtendedLogging);
					break;
				case "InstrumentDisplayMode":
					Notify(this, new NotifyEventArgs(ClientStationEvent.InstrumentDisplayModeChanged, null));
					UpdateUIState();
					break;
				case "CommunicationLogEnabled":
					OnCommunicationLogEnabledChanged();
					break;
				case "AutoLogoutTimeout":
					_autoLogoutTimeMSecs = UpdateAutoLogoutTimeMSecs();
					break;
				case "AmountUseClassic":
					Notify(this, new NotifyEventArgs(ClientStationEvent.AmountUseClassicChanged, null));
					break;
				case "TradingSafetySettings":
					Notify(this, new NotifyEventArgs(ClientStationEvent.TradingSafetySettingsChanged, null));
					break;
				case "IsTradeMakerAdvertisingEnabled":
				case "TradeMakerAdvertisingAnimation":
				case "ShowForexSpread":
					shouldNotifyThatTradeMakerSettingsChanged = true;
					break;
				case "DisplayDateTimeInLocalZone":
					UpdateDateTimeDisplaySettings();
					shouldNotifyThatTradeMakerSettingsChanged = true;
					break;
				case "UseSecondAlternativePriceColors":
					shouldNotifyThatTradeMakerSettingsChanged = true;
					break;

			}

			if (shouldNotifyThatTradeMakerSettingsChanged) {
				Notify(this, new NotifyEventArgs(ClientStationEvent.TradeMakerSettingsChanged, e.PropertyName));
			}
		}

		private int UpdateAutoLogoutTimeMSecs() {
			int timeoutMinutes = 1;
			if (!_autoLogoutDisabledOnServer && _serverConnection != null) {
				UserAccessInformation userAccessInformation = _serverConnection.UserAccessInformation;
				if (_settings.AutoLogoutTimeout > 0) {
					timeoutMinutes = MathHelper.Clamp(_settings.AutoLogoutTimeout,
						userAccessInformation.AutoLogoutMinMinutes, userAccessInformation.AutoLogoutMaxMinutes);
				}
				else if (userAccessInformation.AutoLogoutDefaultMinutes > 0) {
					timeoutMinutes = userAccessInformation.AutoLogoutDefaultMinutes;
				}
				else if (userAccessInformation.AutoLogoutMinMinutes > 0) {
					timeoutMinutes = userAccessInformation.AutoLogoutMinMinutes;
				}
			}

			return timeoutMinutes * 60 * 1000;
		}

		private void OnLanguageCodeChanged() {
			_state.MenuInitialized = false;
			_state.MenuStructureUpdatedReceived = false;
			_state.ModuleListUpdatedReceived = false;
			_state.ModuleListCreated = false;
			_state.ReleaseNotesUpdatedReceived = false;
			_state.ApplicationUpdatesCompleted = false;
			_state.ReadyToActivateShell = false;
			_state.LanguageDispatchPending = true;

			if (_serverConnection.LastReleaseNoteId != _settings.LastReleaseNoteId) {
				_serverConnection.LastReleaseNoteId = _settings.LastReleaseNoteId;
			}
			if (_serverConnection.LanguageCode != _settings.LanguageCode) {
				_serverConnection.LanguageCode = _settings.LanguageCode;
			}

			if (!_serverConnection.IsLoggedIn) {
				RefreshMenu();
			}
			UpdateStatusBar(false);
		}

		private void OnLocaleCodeChanged(LocaleChangedEventArgs e) {
			if (_serverConnection != null) {
				_serverConnection.CultureCode = _settings.LocaleCode;
			}
			if (LocaleChanged != null) {
				LocaleChanged(this, e);
			}
		}

		private void OnTextSizeChanged(TextSizeChangedEventArgs e) {
			if (TextSizeChanged != null) {
				TextSizeChanged(this, e);
			}
		}

		private void OnCommunicationLogEnabledChanged() {
			if (_commLog != null) {
				LogHelper.SetExtendedLogging(_commLog, _settings.CommunicationLogEnabled);
			}
		}

		private void OnNettingModeChanged() {
			var clientInformation = _services.GetService<IClientInformation>();
			if (clientInformation != null) {
				clientInformation.RefreshClients(null, true);
				((IDisposable)clientInformation).Dispose();
			}
		}

		private void KeybindingSettings_BindingsChanged(object sender, EventArgs e) {
			ReloadKeybindings();
		}

		private void ReloadKeybindings() {
			IKeybindingSettingsProvider provider = _services.GetService<IKeybindingSettingsProvider>();
			if (provider == null) {
				return;
			}

			bool kb_enabled = (provider.Bindings != null) && provider.Bindings.TradingKeyboardEnabled;

			try {
				_updatingKeybindings = true;
				KeyHandler.TradingActions = provider.TradingBindings;
				_keyHandler.Actions = provider.Bindings;
			}
			finally {
				_updatingKeybindings = false;

				if (kb_enabled && (_keyHandler.Actions != null) && !_keyHandler.Actions.TradingKeyboardEnabled) {
					UpdateSettingsStoreWithKeybindings();
				}
			}
		}

		private void Shell_Load(object sender, EventArgs e) {
			ClientStation.Log.Debug("[event] Shell_Load");
			SetStatusText("");

			// start the busy cursor here
			this.Cursor = Cursors.WaitCursor;

			RestoreWindowPosition();

			// some view initializations fail if we don't let the forms get resized first
			BeginInvoke(new MethodInvoker(ApplicationLaunch));

			#region Optional UI
			if (EditMode) {
				tabViews.BackColor = Color.AliceBlue;
			}
			#endregion
		}

		protected override void OnClosing(CancelEventArgs e) {
			if (e.Cancel) {
				ClientStation.Log.Warn("Shell.OnClosing() e.Cancel is true!");
				e.Cancel = false;
			}

			if (!_state.ForceQuit && !Logout(WorkspaceCloseOption.AllowCancel)) {
				e.Cancel = true;
			}
			else {
				if (e.Cancel) {
					ClientStation.Log.Debug("Shell.OnClosing() - Cancel already set to true.");
				}
				e.Cancel = false;
				_settings.SetAllSettings();
				TerminateServices(true);
				_state.NoMainWindow = true;
				if (_state.RestartAutomatically) {
					this.Cursor = Cursors.WaitCursor;
					RestartApplication();
				}
			}

			base.OnClosing(e);
		}

		private static void RestartApplication() {
			ClientStation.Log.Info("Restarting the application.");
			try {
				Application.Restart();
			}
			catch (Exception e) {
				ClientStation.Log.Error("Erron while restarting the application.", e);
				if (Util.IsCriticalException(e)) {
					throw;
				}
			}
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);

			// save the size
			if (_saveWindowPos && WindowState == FormWindowState.Normal) {
				_settings.ApplicationSize = this.Size;
			}

			if (_notificationArrivedWhileMinimized) {
				_notificationArrivedWhileMinimized = false;
				if (_notificationMessageForm != null && !_notificationMessageForm.IsDisposed && WindowState != FormWindowState.Minimized) {
					// enqueued notification message form was minimized due to platform becoming non-active, this makes sure it becomes visible when platform becomes active again
					_notificationMessageForm.Show();
					StopFlashWindow();
				}
			}
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);

			// save the windows state
			if (_saveWindowPos && WindowState != FormWindowState.Minimized) {
				_settings.ApplicationWindowState = this.WindowState;
			}

			// Set the start position to manual
			_settings.ApplicationStartPosition = FormStartPosition.Manual;
		}

		protected override void OnLocationChanged(EventArgs e) {
			base.OnLocationChanged(e);

			// save the location
			if (_saveWindowPos && WindowState == FormWindowState.Normal) {
				_settings.ApplicationLocation = this.Location;
			}

			View V = GetSelectedView();

			if (WindowState == FormWindowState.Minimized) {
				if (V != null) {
					V.HideFloatingModules(false);
				}
				_windowsForcedMinimized = true;
			}
			else if (_windowsForcedMinimized && WindowState != FormWindowState.Minimized) {
				if (V != null) {
					V.ShowFloatingModules();
				}
				_windowsForcedMinimized = false;
			}
		}

		private void MenuModelWindowBeforeExecute(object sender, MenuModelExecuteEventArgs e) {
			IMenuItemModel menuItem = e.MenuItem;
			if (menuItem != null && menuItem.MenuItemId == -4) {
				RefreshWindowsList();
			}
		}

		private void MenuModelExecute(object sender, MenuModelExecuteEventArgs e) {
			IMenuItemModel menuItem = e.MenuItem;
			ClientStation.Log.Debug("[event] MenuModelExecute: " + menuItem);

			switch (menuItem.Type) {
				case MenuItemType.SystemMenuItem:
					var itemId = menuItem.MenuItemId;
					DoSystemMenuAction(itemId);
					break;
				case MenuItemType.ModuleItemDiag:
					OnModuleItemAsp(menuItem);
					break;
				case MenuItemType.ModuleItem:
					OnModuleItem(menuItem);
					break;
				case MenuItemType.FileMruItem:
					OnFileMruItem(menuItem);
					break;
			}

			UpdateUIState();
		}

		private void BrandingExecute(object sender, EventArgs e) {
		}

		internal void DoSystemMenuAction(int itemId) {
			switch (itemId) {
				case -20:
				case -703:
					if (_state.LoginCompleted) {
						this.Logout(WorkspaceCloseOption.AllowCancel);
					}
					else {
						Login();
					}
					break;
				case -22:
					OnFileExit();
					break;
				case -32:
					OnViewAdd();
					break;
				case -33:
					OnViewClone();
					break;
				case -34:
					OnViewProperties();
					break;
				case -35:
					OnViewDelete();
					break;
				case -26:
				case -54:
					OnToolsOptions();
					break;
				case -55:
					OnToolsKeybindings();
					break;
				case -53:
					OnToolsChangePassword();
					break;
				case -56:
					OnToolsTradingOptions();
					break;
				case -58:
					if (_menuAdapter != null) {
						_menuAdapter.ToggleMenuState();
					}
					break;
				case -90:
					LaunchContextHelp();
					break;
				case -91:
					ShowAboutBox();
					break;
				case -92:
					ShowDataDisclaimerBox();
					break;
				case -800:
					OnModuleFullScreen();
					break;
			}

			if (_state.LoginCompleted && _state.ShellReady) {
				switch (itemId) {
					case -25:
					case -52:
						OnToolsEnableTrading();
						break;
					case -51:
						OnToolsInstrumentDisplayMode();
						break;
					case -27:
					case -40:
						DisplayTradeConfirmations();
						break;
					case -12:
						OnFileNewWorkspace();
						break;
					case -11:
						OnFileNewEmptyWorkspace();
						break;
					case -14:
						OnFileOpenWorkspace();
						break;
					case -16:
						OnFileSaveWorkspace();
						break;
					case -17:
						OnFileSaveWorkspaceAs();
						break;
					case -23:
						ShowWorkspacePropertiesDialog();
						break;
					case -18:
						Print();
						break;
					case -19:
						OnFilePrintPreview();
						break;
				}
			}
		}

		private void OnFileNewWorkspace() {
			WorkSpace ws = CurrentWorkspace;

			DialogResult result = PromptAndSaveWorkspaceBeforeClose(ws, WorkspaceCloseOption.AllowCancel);
			if (result == DialogResult.Abort || result == DialogResult.Cancel) {
				return;
			}

			string newWorkspaceFilename;
			ClientTradePreferences clientTradePreferences;
			result = ShowWorkspaceTemplateSelectionDialogs(out newWorkspaceFilename, out clientTradePreferences);
			if (result == DialogResult.Abort || result == DialogResult.Cancel) {
				return;
			}

			try {
				bool touchNewWorkspace = false;
				// Dynamic workspace template
				if (!string.IsNullOrEmpty(newWorkspaceFilename)) {
					ws = LoadWorkspace(newWorkspaceFilename, clientTradePreferences);
					touchNewWorkspace = true;
				}
				else {
					ws = CreateBlankWorkspace();
				}

				if (ws != null) {
					CloseCurrentWorkspace(true);

					if (clientTradePreferences != null && ws.IsLoadingDynamicWorkspaceTemplate) {
						this._clientTradePreferences = clientTradePreferences;
					}

					CurrentWorkspace = ws;

					if (touchNewWorkspace) {
						ws.Touched = true;
					}
				}
			}
			catch (ClientStationException ex) {
				UserMessage.Error(ex);
			}
		}

		private void OnFileNewEmptyWorkspace() {
			WorkSpace ws = CurrentWorkspace;

			DialogResult result = PromptAndSaveWorkspaceBeforeClose(ws, WorkspaceCloseOption.AllowCancel);
			if (result == DialogResult.Abort || result == DialogResult.Cancel) {
				return;
			}

			ws = CreateBlankWorkspace();

			CloseCurrentWorkspace(true);
			CurrentWorkspace = ws;
		}

		private void OnFileOpenWorkspace() {
			PromptAndLoadWorkspace(null);
		}

		private WorkSpace CreateBlankWorkspace() {
			WorkSpace ws = new WorkSpace();
			ws.WorkspaceSaveFilename = DetermineNewWorkspaceFilename(ws);
			return ws;
		}

		private void OnFileSaveWorkspace() {
			PromptAndSaveWorkspace(false);
		}

		private void OnFileSaveWorkspaceAs() {
			PromptAndSaveWorkspace(true);
		}

		public void PromptAndLoadWorkspace(string filename) {
			bool loadFailed;
			PromptAndLoadWorkspace(filename, out loadFailed);
		}

		public void PromptAndLoadWorkspace(string filename, out bool loadFailed) {
			loadFailed = false;

			WorkSpace ws = CurrentWorkspace;
			DialogResult dr = PromptAndSaveWorkspaceBeforeClose(ws, WorkspaceCloseOption.AllowCancel);
			if (dr == DialogResult.Abort || dr == DialogResult.Cancel) {
				return;
			}
			if (string.IsNullOrEmpty(filename)) {
				dr = WorkSpace.ShowOpenFileDialog(out filename);
				if (dr != DialogResult.OK) {
					return;
				}
			}

			try {
				ClientTradePreferences clientTradePreferences = null;
				if (WorkSpace.IsDynamicWorkspaceTemplateFile(filename) && !EditMode) {
					dr = ShowWorkspaceConfigurationDialog(out clientTradePreferences);
					if (dr != DialogResult.OK) {
						return;
					}

				}

				ws = LoadWorkspace(filename, clientTradePreferences);
				if (ws != null) {
					CloseCurrentWorkspace(true);

					if (clientTradePreferences != null && ws.IsLoadingDynamicWorkspaceTemplate) {
						this._clientTradePreferences = clientTradePreferences;
					}
					CurrentWorkspace = ws;

					if (WorkSpace.IsWorkspaceTemplateFile(filename)) {
						ws.Touched = true;
					}
				}
			}
			catch (ClientStationException ex) {
				loadFailed = true;
				UserMessage.Error(ex);
			}
		}

		private void PromptAndSaveWorkspace(bool showSaveAs) {
			try {
				WorkSpace ws = CurrentWorkspace;
				if (ws != null) {
					string saveFilename = ws.WorkspaceSaveFilename;
					// If workspace was dynamically loaded from template, we need 'Save As' dialog for prompt
					if (showSaveAs || ws.ShouldSaveAs) {
						DialogResult result = WorkSpace.ShowSaveAsDialog(EditMode, ws.WorkspaceSaveFilename, ws.WorkspaceSaveFilename, out saveFilename);
						if (result == DialogResult.Abort || result == DialogResult.Cancel) {
							return;
						}
						_settings.UserSaveFolder = FileHelper.GetDirectoryName(saveFilename);
					}

					var changeTemplateExtension = !EditMode && !showSaveAs && ws.WorkspaceLoadedWasAutoTemplate;

					SaveCurrentWorkspace(saveFilename, changeTemplateExtension);
				}
			}
			catch (ClientStationException ex) {
				UserMessage.Error(ex);
			}
		}

		private DialogResult PromptAndSaveWorkspaceBeforeClose(WorkSpace ws, WorkspaceCloseOption options) {
			DialogResult result = DialogResult.None;
			if (ws != null) {
				string filenameToSave;
				result = ShowWorkspaceCloseDialogs(ws, options, out filenameToSave);
				if (result == DialogResult.OK) {
					try {
						var changeTemplateExtension = !EditMode && ws.WorkspaceLoadedWasAutoTemplate;
						SaveCurrentWorkspace(filenameToSave, changeTemplateExtension);
					}
					catch (ClientStationException ex) {
						result = UserMessage.Error(ex);
						if (result != DialogResult.Abort) {
							result = DialogResult.Cancel;
						}
					}
				}
			}

			return result;
		}

		private void SaveCurrentWorkspace(string filename , bool changeTemplateExtension) {
			WorkSpace ws = CurrentWorkspace;
			if (ws != null) {
				string oldFilename = ws.Filename;
				ws.Save(filename, changeTemplateExtension);
				_settings.CurrentWorkspace = ws.Filename;
				if (!WorkSpace.IsWorkspaceTemplateFile(filename) && _mruManager != null) {
					_mruManager.AddMruItem(filename);
				}

				if (oldFilename != ws.Filename) {
					ws.WorkspaceSaveFilename = DetermineNewWorkspaceFilename(ws);
					SetTitleUsingWorkspaceName(ws);
				}
			}
		}

		private void OnFilePrintPreview() {
			//The print preview should initialize after the module is fully loaded
			//and got its print settings 
			Application.DoEvents();
			BeginInvoke(new MethodInvoker(PrintPreview));
		}

		private void OnFileMruItem(IMenuItemModel menuItem) {
			if (menuItem.MenuItemId == -100
				&& CurrentWorkspace != null
				&& !CurrentWorkspace.Touched
				&& !string.IsNullOrEmpty(CurrentWorkspace.Filename)
				&& !CurrentWorkspace.WorkspaceLoadedWasAutoTemplate) {
				// in this case MRU should remain as is, we just ignore this click
				return;
			}
			string filename = menuItem.LongText;

			bool loadFailed;
			PromptAndLoadWorkspace(filename, out loadFailed);

			if (loadFailed && _mruManager != null) {
				_mruManager.RemoveMruItem(filename);
			}
		}

		private void OnFileExit() {
			CloseApplication();
		}

		private void OnViewAdd() {
			if (CurrentWorkspace != null) {
				CurrentWorkspace.AddView();
			}
		}

		private void OnViewClone() {
			if (CurrentWorkspace != null) {
				var cloned = CurrentWorkspace.CloneView();
				if (!cloned) {
					UserMessage.Error(Strings.ShellErrorCopyingView);
				}
			}

			CheckMachineResources();
		}

		private void OnViewDelete() {
			if (CurrentWorkspace != null) {
				CurrentWorkspace.DeleteView();
			}
		}

		private void OnViewProperties() {
			ShowViewPropertiesDialog();
		}

		private void OnToolsEnableTrading() {
			EnableTrading(!this.IsTradingEnabled);
		}

		private void OnToolsTradingOptions() {
			if (DialogResult.Retry == ShowSettingsDialog(OptionsForm.OptionTab.Trading, null, Point.Empty, "")) {
				Login();
			}
		}

		private void OnToolsOptions() {
			if (DialogResult.Retry == ShowSettingsDialog()) {
				Login();
			}
		}

		private void OnToolsKeybindings() {
			try {
				_interceptTradingKeys = true;
				Cursor = Cursors.WaitCursor;
				using (var options = new KeybindingsForm(this)) {
					_interceptTradingKeysDelegate = tradingKeys => options.HandleTradingKey(tradingKeys);
					_tradingKeyboardDisconnectedDelegate = () => options.HandleTradingKeyboardDisconnected();
					
					this.Activate();
					options.ShowDialog(this);
				}
			}
			finally {
				_interceptTradingKeys = false;
				_interceptTradingKeysDelegate = null;
				_tradingKeyboardDisconnectedDelegate = null;
				Cursor = Cursors.Default;
			}
		}

		private void OnToolsChangePassword() {
			DialogResult dr = this.ShowChangePasswordDialog(false);
			if (dr == DialogResult.Retry) {
				Login();
			}
		}

		private void OnToolsInstrumentDisplayMode() {
			switch (this._settings.InstrumentDisplayMode) {
				case InstrumentDisplayMode.Symbol:
					this._settings.InstrumentDisplayMode = InstrumentDisplayMode.InstrumentTag;
					break;
				case InstrumentDisplayMode.InstrumentTag:
					this._settings.InstrumentDisplayMode = InstrumentDisplayMode.Symbol;
					break;
				default:
					this._settings.InstrumentDisplayMode = InstrumentDisplayMode.Symbol;
					break;
			}
		}
	}
}
