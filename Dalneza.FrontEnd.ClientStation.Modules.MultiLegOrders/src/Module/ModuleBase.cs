using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Module {
	/// <summary>
	/// Base for a plug-in panel. It creates its view, view model, model and properties lazily
	/// through the ModuleDoCreate overrides, tracks suspension and forwards shell and host
	/// notifications. Resume, Suspend and Notify do nothing until IsInitialized is true.
	/// </summary>
	public abstract class ModuleBase<TProperty, TView, TViewModel, TModel> : IModule, IFramework
		where TProperty : IModuleProperties<TProperty>
		where TView : IModuleView
		where TViewModel : IModuleViewModel
		where TModel : IModuleModel<TProperty> {

		private bool _persistedDefaultDataHasBeenSet;
		private MultiLanguageString _moduleTitle;
		private bool _moduleIsSuspended;
		private ModuleSize _modulePreferredSize = ModuleSize.Empty;
		private ModuleSize _moduleMinimumSize = ModuleSize.Empty;
		private IShellMethods _shell;
		private IModuleHost _host;
		private ModuleParameters _parameters;

		private TView _moduleView;
		private IStatisticsContext _moduleStatistics;
		private ModuleShellAdapter _moduleShell;
		private ISynchronizeInvoke _moduleISynchronizeInvoke;
		private bool _resizable = true;
		private TModel _moduleModel;
		private TViewModel _moduleViewModel;

		// constructor ////////////////////////////////////////////////////////////////////

		public ModuleBase() {
		}

		// IDisposable //

		protected bool IsDisposed {
			get;
			set;
		}

		public void Dispose() {
			Dispose(true);
		}

		/// <summary>
		/// Teardown runs once, because later calls see IsDisposed and skip. Events are unhooked
		/// first so no shell or host notification reaches parts being torn down. Only parts already
		/// created are disposed, and the lazy getters are not used here, so nothing is created just
		/// to be disposed.
		/// </summary>
		protected void Dispose(bool disposing) {
			ModuleItem param = ModuleItem;
			if (!IsDisposed & disposing) {
				UnsubscribeEvents();
				if (_moduleShell != null) {
					_moduleShell.Dispose();
				}
				if (_moduleView != null) {
					if (_moduleView is IDisposable) {
						((IDisposable)_moduleView).Dispose();
					}
				}
				if (_moduleViewModel != null) {
					_moduleViewModel.Dispose();
				}
				if (_moduleModel != null) {
					_moduleModel.Dispose();
				}

				// The shell is cleared before ModuleDispose, so Shell is null inside that
				// override.
				_shell = null;

				ModuleDispose();

				// This is set last, so ModuleDispose still sees IsDisposed as false.
				IsDisposed = true;
			}
		}


		protected virtual void ModuleDispose() {
		}

		// from ModuleModel.cs ////////////////////////////////////////////////////////////

		public IConnection ServerConnection {
			get;
			set;
		}

		public IServiceProviderExt ServiceProvider {
			get;
			set;
		}

		public bool IsInitialized {
			get;
			private set;
		}

		protected virtual void BeforeGetModuleDefaultData() {
		}

		public virtual void ModuleDefaultDataReady() {
		}

		// IModuleMethods members // Modules and their Models (IModule) ///////////////////////////////////////

		public MultiLanguageString ModuleTitle {
			get {
				return _moduleTitle;
			}
			set {
				_moduleTitle = value;
			}
		}

		public virtual string ModuleDisplayName {
			get {
				if (ModuleItem == null) {
					return string.Empty;
				}
				return ModuleItem.DisplayName;
			}
		}

		public ModuleSize ModulePreferredSize {
			get {
				return _modulePreferredSize;
			}
			// Every set calls into Host, so Host must be assigned first. The value is stored
			// before the host is told, so the host reads the new size.
			protected set {
				_modulePreferredSize = value;
				Host.SetModulePreferredSize(this);
			}
		}

		public ModuleSize ModuleMinimumSize {
			get {
				return _moduleMinimumSize;
			}
			protected set {
				_moduleMinimumSize = value;
				Host.SetModuleMinimumSize(this);
			}
		}

		public bool ModuleIsSuspended {
			get {
				return _moduleIsSuspended;
			}
		    // The flag is mirrored onto the model only if the model already exists.
		    private set {
				_moduleIsSuspended = value;
				if (_moduleModel != null) {
					_moduleModel.ModuleIsSuspended = _moduleIsSuspended;
				}
			}
		}

		// /IModuleMethods ///////////////////////////////////////////////////////////////////////////////

		public IShellMethods Shell {
			get {
				return _shell;
			}
			// Setting null keeps the previous ServerConnection and ServiceProvider.
			set {
				_shell = value;
				if (_shell != null) {
					ServerConnection = _shell.Connection;
					ServiceProvider = _shell.Services;
				}
			}
		}

		// IModule members

		public ModuleItem ModuleItem {
			get;
			set;
		}

		public IModuleHost Host {
			get {
				return _host;
			}
			// The handler is unhooked from the previous host before hooking the new one, so a host
			// swap leaves exactly one subscription. Reassigning the same host also ends with one.
			set {
				if (_host != null) {
					_host.Notification -= Host_Notification;
				}
				_host = value;
				if (Host != null) {
					Host.Notification += Host_Notification;
				}
			}
		}

		public ModuleParameters Parameters {
			get {
				// The getter never returns null. Storing null makes the next read create an empty
				// instance.
				if (_parameters == null) {
					_parameters = new ModuleParameters();
				}
				return _parameters;
			}
			set {
				_parameters = (value != null) ? value.Clone() : null;
			}
		}

		public bool Resizable {
			get {
				return _resizable;
			}
			set {
				_resizable = value;
				Host.SetResizable(this);
			}
		}

		/// <summary>
		/// Initialize module model with data from moduleProperties (used for new modules).
		/// </summary>
		private void InitializeModuleModel() {
			ModuleModel.ModuleInitializeFromProperties(ModuleProperties);
			ModuleModel.ModuleIsSuspended = ModuleIsSuspended;
		}

		/// <summary>
		/// Initialize the module for reuse. moduleItem will become the module's new ModuleItem.
		/// </summary>
		/// <returns>true if module was inited for reuse; false if ModuleInitializeForReuse is not supported by module.</returns>
		public bool ModuleInitializeForReuse(ModuleParameters parameters, ModuleItem moduleItem) {
			if (!IsSimilarTo(moduleItem)) {
				return false;
			}
			ModuleItem = moduleItem;
			var ret = ModuleInitializeForReuse(parameters);
			FocusStartupControl();
			return ret;
		}

		/// <summary>
		/// ModuleOnClosing runs before teardown. A second Close throws ObjectDisposedException.
		/// </summary>
		/// <summary>
		/// Takes the launch parameters and state (saved state first, then the parameters), creates
		/// the model from the properties and runs the module's own initialization.
		/// </summary>
		public void Initialize(bool suspended = false) {
			if (IsInitialized) {
				return;
			}
			SubscribeEvents();
			SetPersistedDefaultData();
			ModuleProperties.ImportParameters(_parameters);
			ModuleIsSuspended = suspended;
			InitializeModuleModel();
			ModuleInitialize();
			IsInitialized = true;
			FocusStartupControl();
		}

		/// <summary>
		/// Reuse with new parameters; a module that supports it overrides this.
		/// </summary>
		protected virtual bool ModuleInitializeForReuse(ModuleParameters parameters) {
			return false;
		}

		public ModuleSettings GetModuleState() {
			var persistable = new ModuleSettingsPersistable();
			ModuleProperties.ExportModuleState(persistable);
			ModulePersistState(persistable, Shell != null && Shell.IsWorkspaceClosing);
			return persistable.GetModuleSettings();
		}

		public void SetModuleState(ModuleSettings state) {
			if (state == null) {
				return;
			}
			SetPersistedDefaultData();
			var persistable = new ModuleSettingsPersistable();
			persistable.SetModuleSettings(state);
			ModuleProperties.ImportModuleState(persistable);
			ModuleInitializeState(persistable);
		}

		/// <summary>
		/// The same module whose properties, made from the given parameters, equal this module's.
		/// </summary>
		public bool IsThisYou(ModuleItem otherModuleItem, ModuleParameters parameters) {
			if (!IsSimilarTo(otherModuleItem)) {
				return false;
			}
			TProperty compareProperties = ModuleDoCreateModuleProperties(this);
			compareProperties.EnableNotify = false;
			compareProperties.ImportParameters(parameters);
			return ModuleProperties.AreEqual(compareProperties);
		}

		public void Close() {
			if (IsDisposed) {
				throw new ObjectDisposedException(ToString());
			}
			ModuleOnClosing();
			Dispose();
		}

		public void Resume() {
			if (IsDisposed) {
				throw new ObjectDisposedException(ToString());
			}
			if (!IsInitialized) {
				return;
			}

			// The flag is cleared before the model and module resume, so their handlers already
			// see the running state. The machine resource check runs last. Resuming a running
			// module does nothing.
			if (ModuleIsSuspended) {
				ModuleIsSuspended = false;
				ModuleModel.ModuleResume();
				ModuleResume();
				Shell.CheckMachineResources(false);
			}
		}

		public void Suspend() {
			if (IsDisposed) {
				throw new ObjectDisposedException(ToString());
			}
			if (!IsInitialized) {
				return;
			}

			// The flag is set before the model and module callbacks run. Suspending an already
			// suspended module does nothing.
			if (!ModuleIsSuspended) {
				ModuleIsSuspended = true;
				ModuleModel.ModuleSuspend();
				ModuleSuspend();
			}
		}

		public virtual void ModuleActivated() {
		}

		public virtual void ModuleDeactivated() {
		}

		/// <summary>
		/// Notification of event of interest to module. Note that ViewModel and View also need to implement INotifyEventHandler.
		/// </summary>
		/// <param name="sender">object that raised event.</param>
		/// <param name="e">Notify event arguments.</param>
		public void Notify(object sender, NotifyEventArgs e) {
			if (!IsInitialized) {
				return;
			}

			// The model receives only the event type. The module override gets the full arguments.
			ModuleModel.ModuleNotify(sender, new EventArgs<ClientStationEvent>(e.EventType));

			ModuleOnNotify(sender, e);
		}

		/// <summary>
		/// Print module.
		/// </summary>
		public virtual void ModulePrint() {
			if (IsDisposed) {
				throw new ObjectDisposedException(ToString());
			}
		}

		/// <summary>
		/// PrintPreview module.
		/// </summary>
		public virtual void ModulePrintPreview() {
			if (IsDisposed) {
				throw new ObjectDisposedException(ToString());
			}
		}

		/// <summary>
		/// (For example, for reports module) Indicate which record is selected (like which Order in OrderReport).
		/// </summary>
		public virtual ModuleParameters ModuleGetActionContext() {
			return new ModuleParameters();
		}

		/// <summary>
		/// Key action sent by client. Return true when action processed.
		/// </summary>
		public virtual bool ModuleOnKeyAction(string actionId, ModuleParameters mParams) {
			return false;
		}

		/// <summary>
		/// Determine if Rename supported.
		/// </summary>
		public virtual bool ModuleCanRename() {
			return false;
		}

		public void ParentHierarchyChanged() {
			ModuleParentHierarchyChanged();
		}

		public bool QueryCanClose() {
			return ModuleQueryCanClose();
		}

		public bool IsSimilarTo(ModuleItem otherModuleItem) {
			// Return true if other module is same module regardless of parameter values.
			return ModuleItem.ModuleItemId == otherModuleItem.ModuleItemId;
		}

		public virtual int SupportedModuleLinkingVersion {
			get {
				return 0;
			}
		}

		public virtual IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState {
			get {
				return null;
			}
		}

		public virtual bool SuppressFullScreenCaptionButton {
			get {
				return false;
			}
		}

		public virtual IModuleView DisplayComponent {
			get {
				return ModuleView;
			}
		}

		protected TView ModuleView {
			get {
				if (_moduleView == null) {
					_moduleView = ModuleDoCreateModuleView();
				}
				return _moduleView;
			}
		}

		public IStatisticsContext ModuleStatistics {
			get {
				// A context that has gone inactive is replaced by a fresh one from the host. If
				// the host returns null, NullContext is returned, so callers never get null.
				if (_moduleStatistics == null || !_moduleStatistics.Active) {
					_moduleStatistics = Host.GetStatisticsContext();
				}
				return _moduleStatistics ?? StatisticsContext.NullContext;
			}
		}

		protected virtual void FocusStartupControl() {
		}

		protected virtual void ModuleOnClosing() {
		}

		protected virtual void ModuleInitialize() {
		}

		protected virtual bool ModuleQueryCanClose() {
			return true;
		}

		protected virtual void ModuleParentHierarchyChanged() {
		}

		protected virtual void ModuleSuspend() {
		}

		protected virtual void ModuleResume() {
		}

		protected virtual void ModuleOnNotify(object sender, NotifyEventArgs e) {
		}

		public virtual void ModuleInitializeState(IPersistedDataGetter data) {
		}

		public virtual void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing) {
		}

		protected virtual void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e) {
		}

		protected virtual void ModuleOnTextSizeChanged(object sender, TextSizeChangedEventArgs e) {
		}

		/// <summary>
		/// Calls to both overloads are removed unless DEBUG is defined, including evaluation of
		/// their arguments.
		/// </summary>
		[Conditional("DEBUG")]
		static void DebugPrint(string name, object variable) {
			DebugPrint(" " + name + ": " + (variable == null ? "null" : variable.ToString()));
		}

		[Conditional("DEBUG")]
		static void DebugPrint(string text) {
		}

		// service methods for Module

		/// <summary>
		/// For ModuleServices.ShellSetCaption.
		/// </summary>
		protected void ShellSetCaption(string caption) {
			Host.SetCaption(this, caption);
		}

		/// <summary>
		/// Returns an empty string for types whose direct base is not SettingsControl, unless
		/// ignoreValidityCheck is set. SetPersistedDefaultData uses that empty result to skip a
		/// type.
		/// </summary>
		protected string ShellGetDefaultSettingsPageId(Type type, bool ignoreValidityCheck = false) {
			if (!IsValidOptionsPageType(type) && !ignoreValidityCheck) {
				return string.Empty;
			}
			return ShellGetDefaultSettingsId(type);
		}

		/// <summary>
		/// For ModuleServices.ShellGetSettings
		/// Get default container settings. The type argument must be a SettingsControl class defined in your Module.
		/// </summary>
		protected ModuleSettings ShellGetDefaultSettings() {
			string settingsId = ShellGetDefaultSettingsId(GetType());
			return ShellGetDefaultSettings(settingsId);
		}

		/// <summary>
		/// For ModuleServices.ShellGetSettings
		/// Get container settings. The type argument must be a SettingsControl class defined in your Module.
		/// </summary>
		protected ModuleSettings ShellGetDefaultSettings(Type type, bool ignoreValidityCheck = false) {
			if (IsValidOptionsPageType(type) || ignoreValidityCheck) {
				string settingsId = ShellGetDefaultSettingsId(type);
				return ShellGetDefaultSettings(settingsId);
			}
			return null;
		}

		/// <summary>
		/// Set default container settings. Setting these settings will be persisted (when the workspace is saved).
		/// </summary>
		protected void ShellSetDefaultSettings(ModuleSettings settings) {
			ShellSetDefaultSettingsInternal(GetType(), settings);
		}

		/// <summary>
		/// Set container settings. Setting these settings will be persisted (when the workspace is saved).

		/// The type argument must be a SettingsControl class defined in your Module.
		/// </summary>
		protected void ShellSetDefaultSettings(Type type, ModuleSettings settings, bool ignoreValidityCheck = false) {
			if (IsValidOptionsPageType(type) || ignoreValidityCheck) {
				ShellSetDefaultSettingsInternal(type, settings);
			}
		}

		/// <summary>
		/// Set up PersistedData defined in SettingsControls defined in this Assembly, via reflection.
		/// </summary>
		private void SetPersistedDefaultData() {
			if (_persistedDefaultDataHasBeenSet) {
				return;
			}
			var dataArrived = false;
			BeforeGetModuleDefaultData();
			foreach (var type in GetType().Assembly.GetExportedTypes()) {
				// If the class is a settings options page (Derived from SettingsControl), see if it has the field PersistedData
				if (!string.IsNullOrEmpty(ShellGetDefaultSettingsPageId(type))) {
					var persistable = new ModuleSettingsPersistable();
					var settings = ShellGetDefaultSettings(type, true);
					if (settings != null) {
						persistable.SetModuleSettings(settings);
					}
					try {
						type.InvokeMember("PersistedData", System.Reflection.BindingFlags.SetField | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, null, null, new object[] { persistable });
						dataArrived = true;
					} catch (MissingFieldException) {
						// ignore
					} catch (Exception exception) {
						if (Util.IsCriticalException(exception)) {
							throw;
						}
					}
				}
			}
			if (dataArrived) {
				ModuleDefaultDataReady();
			}
			_persistedDefaultDataHasBeenSet = true;
		}

		/// <summary>
		/// Validate the type for ShellGetDefaultSettings.
		/// </summary>
		private bool IsValidOptionsPageType(Type type) {
			// Only direct subclasses pass. A class derived from a subclass of SettingsControl is
			// rejected.
			return type != null && type.BaseType == typeof(SettingsControl);
		}

		/// <summary>
		/// Get unique string containing fileName and type name.
		/// </summary>
		private string ShellGetDefaultSettingsId(Type type) {
			// The key is per module file and settings type. For example, FileName "Quotes.dll" and
			// type Ns.QuoteOptions give "Quotes.dll,Ns.QuoteOptions". ModuleItem must be non-null.
			return ModuleItem.FileName + "," + type.FullName;
		}

		private ModuleSettings ShellGetDefaultSettings(string typeString) {
			// A stored value of another type yields null instead of throwing.
			return _shell.GetData(typeString) as ModuleSettings;
		}

		/// <summary>
		/// Set container settings. Setting these settings will be persisted for subsequent requests.
		/// (when the workspace is saved).
		/// </summary>
		private void ShellSetDefaultSettingsInternal(Type type, ModuleSettings settings) {
			// A null type stores nothing and sends no notification. The value is stored before
			// ShellDefaultSettingsChanged is sent, so listeners read the new settings.
			if (type != null) {
				string settingsId = ShellGetDefaultSettingsId(type);
				_shell.SetData(settingsId, settings);
				Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ShellDefaultSettingsChanged, type));
			}
		}

		private void Host_Notification(object sender, NotifyEventArgs e) {
			if (IsDisposed) {
				return;
			}
			// Notifications this module sent itself are not handed back to it.
			if (this != sender) {
				ModuleOnNotify(sender, e);
			}
		}

		private void SubscribeEvents() {
			if (_shell != null) {
				_shell.LocaleChanged += ModuleOnLocaleChanged;
				_shell.TextSizeChanged += ModuleOnTextSizeChanged;
			}
		}

		private void UnsubscribeEvents() {
			if (_shell != null) {
				_shell.LocaleChanged -= ModuleOnLocaleChanged;
				_shell.TextSizeChanged -= ModuleOnTextSizeChanged;
			}
			if (Host != null) {
				Host.Notification -= Host_Notification;
			}
		}

		public override string ToString() {
			// Used as the ObjectDisposedException message.
			return (ModuleItem == null) ? GetType().ToString() : GetType().ToString() + ": " + ModuleItem.ModuleName;
		}

		/////////////////////////////////////////////////////////////////////////////
		// Module properties

		protected IModuleShell ModuleShell {
			get {
				// The adapter is created on first access with the Host and Shell current at that
				// moment.
				if (_moduleShell == null) {
					_moduleShell = new ModuleShellAdapter(Host, this, Shell);
				}
				return _moduleShell;
			}
		}

		protected ISynchronizeInvoke ModuleSynchronizeInvoke {
			get {
				if (_moduleISynchronizeInvoke == null) {
					// Captures SynchronizationContext.Current of the thread that first reads this.
					// On a thread without a context that is null.
					_moduleISynchronizeInvoke = new SimpleSynchronizationObject(SynchronizationContext.Current);
				}
				return _moduleISynchronizeInvoke;
			}
		}


		protected TProperty ModuleProperties {
			get {
				// Reading this also creates the model. The properties are stored on the model, not
				// on this class.
				if (ModuleModel.ModuleProperties == null) {
					ModuleModel.ModuleProperties = ModuleDoCreateModuleProperties(this);
				}
				return ModuleModel.ModuleProperties;
			}
		}

		protected TModel ModuleModel {
			get {
				if (_moduleModel == null) {
					_moduleModel = ModuleDoCreateModuleModel(this);
				}
				return _moduleModel;
			}
		}

		protected TViewModel ModuleViewModel {
			get {
				if (_moduleViewModel == null) {
					_moduleViewModel = ModuleDoCreateModuleViewModel();
				}
				return _moduleViewModel;
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		// Create methods

		protected virtual TProperty ModuleDoCreateModuleProperties(IFramework framework) {
			throw new NotImplementedException();
		}

		protected virtual TModel ModuleDoCreateModuleModel(IFramework framework) {
			throw new NotImplementedException();
		}

		protected virtual TViewModel ModuleDoCreateModuleViewModel() {
			throw new NotImplementedException();
		}

		protected virtual TView ModuleDoCreateModuleView() {
			throw new NotImplementedException();
		}

		#region IFramework Members

		InstrumentData IFramework.GetInstrument(InstrumentPersistData instrumentPersistData,
												InstrumentTypes types,
												InstrumentOptions options) {
			// Outside edit mode AutoCreateSynthetic is OR-ed into the caller's options, so callers
			// cannot turn it off there. In edit mode the options pass through unchanged.
			return Shell.Instruments.GetInstrument(instrumentPersistData, types, options | (Shell.EditMode ? InstrumentOptions.None : InstrumentOptions.AutoCreateSynthetic));
		}

		InstrumentData IFramework.GetInstrument(Instrument instrument, InstrumentTypes instrumentTypes, InstrumentOptions options) {
			return Shell.Instruments.GetInstrument(instrument, instrumentTypes, options | (Shell.EditMode ? InstrumentOptions.None : InstrumentOptions.AutoCreateSynthetic));
		}

		InstrumentData IFramework.GetOptionRoot(InstrumentData instrument) {
			return Shell.Instruments.GetOptionRoot(instrument);
		}

		void IFramework.NotifyShellImDirty() {
			Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.WmMayNotSave));
		}

		#endregion

	}
}
