using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Base of every WinForms module window. The ModuleSocket creates the module, sets Shell, Host
    /// and ModuleItem, then the shell sets Parameters, restores any saved state through
    /// SetModuleState and calls Initialize. The Module* virtual members are the hooks a module
    /// overrides; the Shell* members are the services it calls.
    /// </summary>
    public class ModulePlugIn : UserControl, IModule, IModuleView
    {
        private IShellMethods _shell;
        private IModuleHost _host;
        private ModuleParameters _parameters;
        private ModulePropertiesBase _properties;
        private IStatisticsContext _moduleStatistics;
        private ModuleSize _modulePreferredSize = ModuleSize.Empty;
        private ModuleSize _moduleMinimumSize = ModuleSize.Empty;
        private bool _moduleResizable = true;
        private bool _persistedDefaultDataHasBeenSet;
        private PrintDocument _printDocument;
        private readonly List<ToolStripItem> _fullScreenMenuItems = new List<ToolStripItem>();

        /// <summary>
        /// The tool tip and the context menu exist before InitializeComponent of the derived class
        /// runs, because the designer code hands them to child controls.
        /// </summary>
        public ModulePlugIn()
        {
            ModuleTitle = new MultiLanguageString();
            ModuleToolTip = new ToolTip();
            ModuleContextMenuStrip = new ContextMenuStrip();
            ModuleContextMenuStrip.Opening += ModuleContextMenuStrip_Opening;
            ContextMenuStrip = ModuleContextMenuStrip;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeEvents();

                ModuleContextMenuStrip.Opening -= ModuleContextMenuStrip_Opening;
                ModuleContextMenuStrip.Dispose();
                ModuleToolTip.Dispose();

                if (_printDocument != null)
                {
                    _printDocument.Dispose();
                    _printDocument = null;
                }
            }

            base.Dispose(disposing);
        }

        #region Services for the module

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IConnection ServerConnection { get; private set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IServiceProviderExt ServiceProvider { get; private set; }

        /// <summary>
        /// The properties the module creates in ModuleCreateProperties, made on first use (a
        /// module may read them in its constructor). Null when the module has none.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ModulePropertiesBase Properties
        {
            get { return _properties ?? (_properties = ModuleCreateProperties()); }
        }

        protected static ILog Log
        {
            get { return ClientStation.Log; }
        }

        /// <summary>
        /// A context that has gone inactive is replaced by a fresh one from the host; callers
        /// never get null.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IStatisticsContext ModuleStatistics
        {
            get
            {
                if ((_moduleStatistics == null || !_moduleStatistics.Active) && Host != null)
                {
                    _moduleStatistics = Host.GetStatisticsContext();
                }

                return _moduleStatistics ?? StatisticsContext.NullContext;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsInitialized { get; private set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolTip ModuleToolTip { get; private set; }

        /// <summary>
        /// Opening it clears it and lets ModuleBuildContextMenu and ModulePostBuildContextMenu fill
        /// it again.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ContextMenuStrip ModuleContextMenuStrip { get; private set; }

        protected void ModuleSetToolTip(Control control, string text)
        {
            ModuleToolTip.SetToolTip(control, text);
        }

        protected void ShellShowMessage(string message, int iconId = 0)
        {
            if (Host != null)
            {
                Host.ShowMessage(this, message, iconId);
            }
        }

        /// <summary>
        /// Errors, warnings and information take the icons 304, 305 and 306; None shows no icon.
        /// </summary>
        protected void ShellShowMessage(string message, UserMessageType messageType)
        {
            int iconId = 0;
            switch (messageType)
            {
                case UserMessageType.Information:
                    iconId = 306;
                    break;
                case UserMessageType.Warning:
                    iconId = 305;
                    break;
                case UserMessageType.Error:
                    iconId = 304;
                    break;
            }

            ShellShowMessage(message, iconId);
        }

        protected void ShellHideMessage(bool respectMinimumMessageDisplayTime = false)
        {
            if (Host != null)
            {
                Host.HideMessage(this, respectMinimumMessageDisplayTime);
            }
        }

        protected bool ShellIsShowingMessage()
        {
            return Host != null && Host.IsShowingMessage(this);
        }

        /// <summary>
        /// Asks the host to close this module.
        /// </summary>
        protected void ShellKillMe()
        {
            if (Host != null)
            {
                Host.Close(this);
            }
        }

        protected string ShellGetCaption()
        {
            return Host == null ? string.Empty : Host.GetCaption(this);
        }

        protected void ShellSetCaption(string caption)
        {
            if (Host != null)
            {
                Host.SetCaption(this, caption);
            }
        }

        protected void ShellSetVisibility(bool visible)
        {
            if (Host != null)
            {
                Host.SetVisible(this, visible);
            }
        }

        protected void ShellSetCenterParent()
        {
            if (Host != null)
            {
                Host.SetCenterParent(this);
            }
        }

        #endregion

        #region Default settings of the module's options pages

        /// <summary>
        /// Returns an empty string for a type whose direct base is not SettingsControl, unless
        /// ignoreValidityCheck is set.
        /// </summary>
        protected string ShellGetDefaultSettingsPageId(Type type, bool ignoreValidityCheck = false)
        {
            if (!IsValidOptionsPageType(type) && !ignoreValidityCheck)
            {
                return string.Empty;
            }

            return ShellGetDefaultSettingsId(type);
        }

        /// <summary>
        /// The default settings stored for this module's own type.
        /// </summary>
        protected ModuleSettings ShellGetDefaultSettings()
        {
            return Shell.GetData(ShellGetDefaultSettingsId(GetType())) as ModuleSettings;
        }

        /// <summary>
        /// The default settings stored for an options page (a SettingsControl) of this module.
        /// </summary>
        protected ModuleSettings ShellGetDefaultSettings(Type type, bool ignoreValidityCheck = false)
        {
            if (IsValidOptionsPageType(type) || ignoreValidityCheck)
            {
                return Shell.GetData(ShellGetDefaultSettingsId(type)) as ModuleSettings;
            }

            return null;
        }

        protected void ShellSetDefaultSettings(ModuleSettings settings)
        {
            ShellSetDefaultSettingsInternal(GetType(), settings);
        }

        protected void ShellSetDefaultSettings(Type type, ModuleSettings settings, bool ignoreValidityCheck = false)
        {
            if (IsValidOptionsPageType(type) || ignoreValidityCheck)
            {
                ShellSetDefaultSettingsInternal(type, settings);
            }
        }

        /// <summary>
        /// Only direct subclasses of SettingsControl are options pages.
        /// </summary>
        private static bool IsValidOptionsPageType(Type type)
        {
            return type != null && type.BaseType == typeof(SettingsControl);
        }

        /// <summary>
        /// The key is per module file and type, e.g. "Quotes.dll,Ns.QuoteOptions".
        /// </summary>
        private string ShellGetDefaultSettingsId(Type type)
        {
            return ModuleItem.FileName + "," + type.FullName;
        }

        /// <summary>
        /// The value is stored before ShellDefaultSettingsChanged is sent, so listeners read the new
        /// settings.
        /// </summary>
        private void ShellSetDefaultSettingsInternal(Type type, ModuleSettings settings)
        {
            Shell.SetData(ShellGetDefaultSettingsId(type), settings);
            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ShellDefaultSettingsChanged, type));
        }

        /// <summary>
        /// Hands the stored defaults to the static PersistedData field of each options page in the
        /// module's assembly, once per module: before its saved state or else at Initialize.
        /// </summary>
        private void SetPersistedDefaultData()
        {
            if (_persistedDefaultDataHasBeenSet)
            {
                return;
            }

            var dataArrived = false;
            BeforeGetModuleDefaultData();
            foreach (var type in GetType().Assembly.GetExportedTypes())
            {
                if (!string.IsNullOrEmpty(ShellGetDefaultSettingsPageId(type)))
                {
                    var persistable = new ModuleSettingsPersistable();
                    var settings = ShellGetDefaultSettings(type, true);
                    if (settings != null)
                    {
                        persistable.SetModuleSettings(settings);
                    }

                    var field = type.GetField("PersistedData", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                    if (field != null)
                    {
                        field.SetValue(null, persistable);
                        dataArrived = true;
                    }
                }
            }

            if (dataArrived)
            {
                ModuleDefaultDataReady();
            }

            _persistedDefaultDataHasBeenSet = true;
        }

        #endregion

        #region Module hooks

        /// <summary>
        /// Called at the end of Initialize, before the module counts as initialized.
        /// </summary>
        protected virtual void ModuleInitialize()
        {
        }

        /// <summary>
        /// Creates the module's properties; the default module has none.
        /// </summary>
        protected virtual ModulePropertiesBase ModuleCreateProperties()
        {
            return null;
        }

        protected virtual void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
        }

        /// <summary>
        /// Restores the module from the state it wrote in ModulePersistState.
        /// </summary>
        public virtual void ModuleInitializeState(IPersistedDataGetter data)
        {
        }

        /// <summary>
        /// Writes the module's state for the workspace.
        /// </summary>
        public virtual void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
        }

        protected virtual void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
        }

        protected virtual void ModuleSuspend()
        {
        }

        protected virtual void ModuleResume()
        {
        }

        protected virtual void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
        }

        protected virtual void ModuleOnTextSizeChanged(object sender, TextSizeChangedEventArgs e)
        {
        }

        protected virtual void ModuleParentHierarchyChanged()
        {
        }

        protected virtual void ModuleOnClosing()
        {
        }

        /// <summary>
        /// Takes the new parameters of a reuse; returns false when the module cannot be reused.
        /// </summary>
        protected virtual bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            return false;
        }

        /// <summary>
        /// The control that gets the focus after Initialize and after a reuse, or null.
        /// </summary>
        protected virtual Control GetControlToFocusOnCreation()
        {
            return null;
        }

        /// <summary>
        /// Called before the default data of the options pages is read.
        /// </summary>
        public virtual void BeforeGetModuleDefaultData()
        {
        }

        /// <summary>
        /// Called once the default data of the options pages has been handed to them.
        /// </summary>
        public virtual void ModuleDefaultDataReady()
        {
        }

        #endregion

        #region Context menu

        private void ModuleContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var menu = ModuleContextMenuStrip;
            ContextMenuHelper.ResetContextMenu(menu);

            ModuleBuildContextMenu(menu.SourceControl, menu);
            ModulePostBuildContextMenu(menu.SourceControl, menu);

            // An empty menu is not shown.
            e.Cancel = menu.Items.Count == 0;
        }

        /// <summary>
        /// Appends the items every module has: module linking, print, full screen and close.
        /// </summary>
        protected void ModulePostBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            var items = new List<ToolStripItem>();

            if (Shell != null && SupportedModuleLinkingVersion > 0)
            {
                items.Add(ContextMenuHelper.BuildContextMenuForModuleLinking(menu.ImageList, ContextMenuModuleLinking_Click, this));
            }

            if (GetType().GetMethod("ModulePrint").DeclaringType != typeof(ModulePlugIn))
            {
                items.Add(new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuPrint, null, (s, a) => ModulePrint()));
                items.Add(new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuPrintPreview, null, (s, a) => ModulePrintPreview()));
            }

            if (Host != null)
            {
                if (!SuppressFullScreenCaptionButton)
                {
                    items.Add(ContextMenuHelper.MakeModuleMenuFullScreenItem(this, ContextMenuFullScreen_Click));
                }

                items.Add(ContextMenuHelper.MakeModuleMenuCloseItem((s, a) => ShellKillMe()));
            }

            if (items.Count > 0 && menu.Items.Count > 0)
            {
                menu.Items.Add(new ToolStripSeparator());
            }

            menu.Items.AddRange(items.ToArray());
        }

        /// <summary>
        /// Adds the full screen item and a separator to a menu the module builds itself;
        /// RemoveContextMenuForFullScreen takes them out again.
        /// </summary>
        protected void BuildContextMenuForFullScreen(ContextMenuStrip menu)
        {
            if (Host != null && !SuppressFullScreenCaptionButton)
            {
                _fullScreenMenuItems.Add(ContextMenuHelper.MakeModuleMenuFullScreenItem(this, ContextMenuFullScreen_Click));
                _fullScreenMenuItems.Add(new ToolStripSeparator());
                menu.Items.AddRange(_fullScreenMenuItems.ToArray());
            }
        }

        protected void RemoveContextMenuForFullScreen(ContextMenuStrip menu)
        {
            foreach (var item in _fullScreenMenuItems)
            {
                menu.Items.Remove(item);
                item.Dispose();
            }

            _fullScreenMenuItems.Clear();
        }

        private void ContextMenuFullScreen_Click(object sender, EventArgs e)
        {
            Host.SetFullScreen(this, !Host.IsFullScreen(this));
        }

        /// <summary>
        /// The item's Tag holds the group id, -1 for leaving the current group.
        /// </summary>
        private void ContextMenuModuleLinking_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripItem;
            if (item == null || !(item.Tag is int))
            {
                return;
            }

            var groupId = (int)item.Tag;
            var currentGroupId = Shell.ModuleLinkingGroups.GetGroupId(this);

            if (groupId == -1)
            {
                if (currentGroupId.HasValue)
                {
                    Shell.ModuleLinkingGroups.Remove(currentGroupId.Value, this);
                }
            }
            else if (currentGroupId != groupId)
            {
                Shell.ModuleLinkingGroups.Move(groupId, this);
            }

            var view = Shell.FindView(this);
            if (view != null)
            {
                view.UpdateModuleLinkingCaptionButton(this);
            }
        }

        #endregion

        #region IModule members

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MultiLanguageString ModuleTitle { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ModuleDisplayName
        {
            get { return ModuleItem == null ? string.Empty : ModuleItem.DisplayName; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ModuleIsSuspended { get; private set; }

        /// <summary>
        /// Setting the shell also takes its connection and services.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IShellMethods Shell
        {
            get
            {
                return _shell;
            }

            set
            {
                _shell = value;
                if (_shell != null)
                {
                    ServerConnection = _shell.Connection;
                    ServiceProvider = _shell.Services;
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ModuleItem ModuleItem { get; set; }

        /// <summary>
        /// The module hears the host's notifications, except those it sent itself.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IModuleHost Host
        {
            get
            {
                return _host;
            }

            set
            {
                if (_host != null)
                {
                    _host.Notification -= Host_Notification;
                }

                _host = value;

                if (_host != null)
                {
                    _host.Notification += Host_Notification;
                }
            }
        }

        /// <summary>
        /// Never null; a set stores a copy.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ModuleParameters Parameters
        {
            get { return _parameters ?? (_parameters = new ModuleParameters()); }
            set { _parameters = value == null ? null : value.Clone(); }
        }

        /// <summary>
        /// Hands out the options pages' defaults, lets the module set itself up, then suspends it
        /// if asked and focuses its first control.
        /// </summary>
        public void Initialize(bool suspended = false)
        {
            if (IsInitialized)
            {
                return;
            }

            SubscribeEvents();
            SetPersistedDefaultData();

            ModuleInitialize();
            IsInitialized = true;

            if (suspended)
            {
                Suspend();
            }

            FocusStartupControl();
        }

        /// <summary>
        /// A module of another kind is never reused; otherwise the module takes the new item and
        /// parameters if DoModuleInitializeForReuse accepts them.
        /// </summary>
        public virtual bool ModuleInitializeForReuse(ModuleParameters parameters, ModuleItem moduleItem)
        {
            if (!IsSimilarTo(moduleItem))
            {
                return false;
            }

            ModuleItem = moduleItem;
            Parameters = parameters;

            var reused = DoModuleInitializeForReuse(Parameters);
            if (reused)
            {
                FocusStartupControl();
            }

            return reused;
        }

        /// <summary>
        /// ModuleOnClosing runs before the module is disposed.
        /// </summary>
        public void Close()
        {
            ModuleOnClosing();
            Dispose();
        }

        public void Resume()
        {
            if (IsInitialized && ModuleIsSuspended)
            {
                ModuleIsSuspended = false;
                ModuleResume();
                Shell.CheckMachineResources(false);
            }
        }

        public void Suspend()
        {
            if (IsInitialized && !ModuleIsSuspended)
            {
                ModuleIsSuspended = true;
                ModuleSuspend();
            }
        }

        public virtual void ModuleActivated()
        {
        }

        public virtual void ModuleDeactivated()
        {
        }

        /// <summary>
        /// Notifications reach the module only once it is initialized.
        /// </summary>
        public void Notify(object sender, NotifyEventArgs e)
        {
            if (IsInitialized)
            {
                ModuleOnNotify(sender, e);
            }
        }

        /// <summary>
        /// Prints a picture of the module, fitted to the page.
        /// </summary>
        public virtual void ModulePrint()
        {
            GetPrintDocument().Print();
        }

        public virtual void ModulePrintPreview()
        {
            using (var preview = new PrintPreviewDialog())
            {
                preview.Document = GetPrintDocument();
                preview.ShowDialog(this);
            }
        }

        public ModuleParameters ModuleGetActionContext()
        {
            return new ModuleParameters();
        }

        /// <summary>
        /// Returns true when the module handled the key action.
        /// </summary>
        public virtual bool ModuleOnKeyAction(string actionId, ModuleParameters mParams)
        {
            return false;
        }

        /// <summary>
        /// The module's state as written by ModulePersistState.
        /// </summary>
        public ModuleSettings GetModuleState()
        {
            var persistable = new ModuleSettingsPersistable();
            ModulePersistState(persistable, Shell != null && Shell.IsWorkspaceClosing);
            return persistable.GetModuleSettings();
        }

        /// <summary>
        /// The options pages' defaults are handed out first, so the saved state overrides them.
        /// </summary>
        public void SetModuleState(ModuleSettings state)
        {
            if (state != null)
            {
                SetPersistedDefaultData();

                var persistable = new ModuleSettingsPersistable();
                persistable.SetModuleSettings(state);
                ModuleInitializeState(persistable);
            }
        }

        public virtual bool ModuleCanRename()
        {
            return false;
        }

        /// <summary>
        /// A new parent reaches the module only once it is initialized: the Shell places a module
        /// before it initializes it.
        /// </summary>
        public void ParentHierarchyChanged()
        {
            if (IsInitialized)
            {
                ModuleParentHierarchyChanged();
            }
        }

        public bool QueryCanClose()
        {
            return true;
        }

        /// <summary>
        /// The same module whose properties, made from the given parameters, equal the current ones.
        /// </summary>
        public virtual bool IsThisYou(ModuleItem otherModuleItem, ModuleParameters parameters)
        {
            if (!IsSimilarTo(otherModuleItem))
            {
                return false;
            }

            ModulePropertiesBase compareProperties = ModuleCreateProperties();
            if (compareProperties == null)
            {
                return false;
            }

            compareProperties.EnableNotify = false;
            compareProperties.ImportParameters(parameters);

            return Properties.AreEqual(compareProperties);
        }

        /// <summary>
        /// The same module regardless of parameters.
        /// </summary>
        public virtual bool IsSimilarTo(ModuleItem otherModuleItem)
        {
            return otherModuleItem != null && ModuleItem != null && ModuleItem.ModuleItemId == otherModuleItem.ModuleItemId;
        }

        /// <summary>
        /// 0: the module takes part in no module linking.
        /// </summary>
        public virtual int SupportedModuleLinkingVersion
        {
            get { return 0; }
        }

        public virtual IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get { return null; }
        }

        public IModuleView DisplayComponent
        {
            get { return this; }
        }

        public virtual bool SuppressFullScreenCaptionButton
        {
            get { return false; }
        }

        #endregion

        #region IModuleView members

        /// <summary>
        /// A set tells the host, once there is one.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ModuleSize ModulePreferredSize
        {
            get
            {
                return _modulePreferredSize;
            }

            protected set
            {
                _modulePreferredSize = value;
                if (Host != null)
                {
                    Host.SetModulePreferredSize(this);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ModuleSize ModuleMinimumSize
        {
            get
            {
                return _moduleMinimumSize;
            }

            protected set
            {
                _moduleMinimumSize = value;
                if (Host != null)
                {
                    Host.SetModuleMinimumSize(this);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ModuleResizable
        {
            get
            {
                return _moduleResizable;
            }

            protected set
            {
                _moduleResizable = value;
                if (Host != null)
                {
                    Host.SetResizable(this);
                }
            }
        }

        #endregion

        /// <summary>
        /// Focuses the control named by GetControlToFocusOnCreation, if any.
        /// </summary>
        protected void FocusStartupControl()
        {
            var control = GetControlToFocusOnCreation();
            if (control != null)
            {
                control.Select();
            }
        }

        private PrintDocument GetPrintDocument()
        {
            if (_printDocument == null)
            {
                _printDocument = new PrintDocument();
                _printDocument.PrintPage += PrintDocument_PrintPage;
            }

            _printDocument.DocumentName = ModuleDisplayName;
            return _printDocument;
        }

        private void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            using (var bitmap = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1)))
            {
                DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));

                var bounds = e.MarginBounds;
                var scale = Math.Min(1f, Math.Min((float)bounds.Width / bitmap.Width, (float)bounds.Height / bitmap.Height));
                e.Graphics.DrawImage(bitmap, bounds.Left, bounds.Top, bitmap.Width * scale, bitmap.Height * scale);
            }
        }

        private void Host_Notification(object sender, NotifyEventArgs e)
        {
            if (sender != this && !IsDisposed)
            {
                Notify(sender, e);
            }
        }

        private void SubscribeEvents()
        {
            if (_shell != null)
            {
                _shell.LocaleChanged += ModuleOnLocaleChanged;
                _shell.TextSizeChanged += ModuleOnTextSizeChanged;
            }
        }

        private void UnsubscribeEvents()
        {
            if (_shell != null)
            {
                _shell.LocaleChanged -= ModuleOnLocaleChanged;
                _shell.TextSizeChanged -= ModuleOnTextSizeChanged;
            }

            Host = null;
        }
    }
}
