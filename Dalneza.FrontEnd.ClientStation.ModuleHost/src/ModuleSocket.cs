/*
 * Hosts one client station module inside a panel. The constructor resolves the assembly and type,
 * swapping web modules for the web support module, creates the IModule, and wires its shell, host
 * and item. It then docks the module's WinForms control, or a WPF element wrapped in an
 * ElementHost, to fill the panel. The plug-in reaches its container through the explicit
 * IModuleHost members, which forward to the IModuleSocketHost with this socket. A top info bar
 * shows module messages. On a shell language change the module is recreated in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Statistics;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Acts as socket for a client station module. It loads the module assembly, instantiates
    /// a class and places the module's display component into this socket panel.
    /// </summary>
    public class ModuleSocket : Panel, IModuleHost
    {
        private Assembly _plugInAssembly;
        private readonly IModuleHandler _moduleHandler;
        private readonly IShellMethods _shell;
        /// <summary>
        /// Extra height added to ModulePreferredSize while the info bar is visible; it is 0 while
        /// the bar is hidden.
        /// </summary>
        private int _infoBarAddedHeight;
        /// <summary>
        /// True while the info bar is shown; ShowInfoBar(false) does nothing unless this is set.
        /// </summary>
        private bool _isShowingMessage;
        /// <summary>
        /// Time the last message was shown; a hide that honours the minimum display time waits
        /// until more than one second has passed since then.
        /// </summary>
        private DateTime _dtLastMsg = DateTime.MinValue;
        /// <summary>
        /// Cached statistics sub-context, replaced by GetStatisticsContext whenever it is missing
        /// or no longer active.
        /// </summary>
        private IStatisticsContext _plugInContext;
        private IModuleSocketHost _host;
        private Container components;
        private InfoBar infoBar;

        /// <summary>
        /// Initializes a new instance of the ModuleSocket class.
        /// </summary>
        /// <param name="moduleItem">The ModuleItem to load.</param>
        /// <param name="host">The parent module host, or null.</param>
        /// <param name="shell">Global shell object loading this module.</param>
        public ModuleSocket(ModuleItem moduleItem, IModuleSocketHost host, IShellMethods shell)
        {
            if (moduleItem == null)
            {
                throw new ArgumentNullException("moduleItem");
            }

            if (shell == null)
            {
                throw new ArgumentNullException("shell");
            }

            _shell = shell;
            // The module handler is captured once and later used to look up the web support module
            // and to reload module items by name.
            _moduleHandler = _shell.Modules;

            ModuleItem = moduleItem;

            // Assigned during construction, before any Notification handler can exist, so the
            // setter only stores the host here.
            Host = host;

            InitializeComponent();

            BackColor = SystemColors.Control;

            // Loading comes after InitializeComponent so the info bar already exists when
            // OnControlAdded moves it. Any load failure surfaces from the constructor as a
            // ClientStationException.
            LoadModulePlugIn(ModuleItem);

            // Subscribed only after a successful load; Dispose unsubscribes before closing the
            // plug-in.
            _shell.LanguageChanged += Shell_LanguageChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_shell != null)
                {
                    _shell.LanguageChanged -= Shell_LanguageChanged;
                }

                // Closes the plug-in and removes its control before the child components are
                // disposed.
                KillPlugIn();

                if (this.infoBar != null)
                {
                    // Detaches the icon list taken from ClientStation.Resources.Icons before the
                    // info bar goes away with the panel.
                    this.infoBar.ImageList = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.infoBar = new InfoBar();
            this.SuspendLayout();
            // 
            // infoBar
            // 
            this.infoBar.Dock = DockStyle.Top;
            this.infoBar.Location = new System.Drawing.Point(0, 0);
            this.infoBar.Name = "infoBar";
            this.infoBar.Size = new System.Drawing.Size(292, 24);
            this.infoBar.TabIndex = 0;
            this.infoBar.Text = null;
            this.infoBar.Visible = false;
            this.infoBar.MessageConfirmed += new EventHandler(this.infoBar_MessageConfirmed);
            // 
            // ModuleSocket
            // 
            this.Controls.Add(this.infoBar);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Size = new System.Drawing.Size(292, 273);
            this.Text = "ModuleSocket";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Gets parent module item.
        /// </summary>
        /// <value>Parent module item.</value>
        public ModuleItem ModuleItem { get; private set; }

        /// <summary>
        /// Gets a reference to the loaded IModule.
        /// </summary>
        /// <value>IModule plug-in.</value>
        public IModule PlugIn { get; private set; }

        /// <summary>
        /// Prefers the loaded plug-in's own display name, then the module item's display name, and
        /// otherwise returns an empty string.
        /// </summary>
        public string ModuleOverridableDisplayName
        {
            get
            {
                if (PlugIn != null)
                {
                    return PlugIn.ModuleDisplayName;
                }

                if (ModuleItem != null)
                {
                    return ModuleItem.DisplayName;
                }

                return string.Empty;
            }
        }

        #region IModuleHost members

        /// <summary>
        /// GetSetParent module host.
        /// </summary>
        /// <value>Module host.</value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IModuleSocketHost Host
        {
            get
            {
                return _host;
            }

            set
            {
                // On a host change, each handler added through Notification is removed from the
                // old host's event and added to the new host's. This keeps subscriptions that were
                // made before any host existed.
                if (_host != value)
                {
                    if ((_host != null) && (InternalNotificationList != null))
                    {
                        foreach (NotifyEventHandler h in InternalNotificationList.GetInvocationList())
                        {
                            _host.Notification -= h;
                        }
                    }

                    _host = value;

                    if ((_host != null) && (InternalNotificationList != null))
                    {
                        foreach (NotifyEventHandler h in InternalNotificationList.GetInvocationList())
                        {
                            _host.Notification += h;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets module preferred size.
        /// </summary>
        /// <value>Module preferred size.</value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ModuleSize ModulePreferredSize
        {
            get
            {
                // Empty when nothing is loaded or the module states no preference. Otherwise it is
                // the module's size plus the info bar height: a 400x300 preference with the
                // 24-pixel bar showing gives 400x324.
                ModuleSize ret = ModuleSize.Empty;

                if (PlugIn != null)
                {
                    ret = PlugIn.DisplayComponent.ModulePreferredSize;

                    if (ret != ModuleSize.Empty)
                    {
                        ret.Height += _infoBarAddedHeight;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Gets display component.
        /// </summary>
        /// <value>Module visual component.</value>
        public Control PlugInDisplayControl { get; private set; }

        protected event EventHandler DialogEntered;

        /// <summary>
        /// Replaces rather than adds, so only the handler passed last is called.
        /// </summary>
        public void SetDialogEnteredHandler(EventHandler handler)
        {
            DialogEntered = handler;
        }

        protected override void WndProc(ref Message m)
        {
            // The low 16 bits of WParam carry the child event code of the parent notification.
            int wParam = (int)(m.WParam.ToInt64() & 0xFFFF);
            if (m.Msg == 0x210 && wParam != 1 && wParam != 2) // WM_PARENTNOTIFY, ignoring child create (1) and destroy (2) notifications
            {
                // Every other child event code raises DialogEntered, and the message is then
                // processed normally.
                DialogEntered.SafeInvoke(this, EventArgs.Empty);
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Loads module assembly, creates a class inheriting on IModule and initializes it and gets its display component.
        /// </summary>
        /// <param name="moduleItem">The ModuleItem to load.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to rethrow with new exception")]
        private void LoadModulePlugIn(ModuleItem moduleItem)
        {
            string filename;
            string type;

            // Web modules are loaded from the web support module's file and type; without that
            // module the load fails before any assembly is touched.
            if (!SubstituteWithWebModule(moduleItem, out filename, out type))
            {
                ClientStation.Log.Error("ModuleSocket.LoadModulePlugIn() - Failed to find web module: 'CS.Support.Web, to host " + moduleItem.ModuleName + "'");
                throw new ClientStationException(
                    string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName));
            }

            // Set only as the try block's last step; until then the finally block clears PlugIn
            // and the assembly, so a failed load leaves neither set.
            var plugInNeedsCleanup = false;
            try
            {
                // Load plug-in assembly
                _plugInAssembly = Util.LoadPluginAssembly(filename, true);

                // Instantiate class
                object obj = _plugInAssembly.CreateInstance(type);

                // Assembly.CreateInstance returns null when the assembly has no type of that name.
                if (obj == null)
                {
                    ClientStation.Log.ErrorFormat("ModuleSocket.LoadModulePlugIn() - Class not found: '{0}, assembly: '{1}'", type, _plugInAssembly.FullName);
                    throw new ClientStationException(
                        string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorCreatingClass1, type));
                }

                PlugIn = obj as IModule;

                if (PlugIn == null)
                {
                    ClientStation.Log.ErrorFormat("ModuleSocket.LoadModulePlugIn() - Class does not implement IModule: '{0}', assembly: '{1}'", type, _plugInAssembly.FullName);
                    throw new ClientStationException(
                        string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorCreatingClass1, type));
                }

                // Shell, host and item are in place before the display component is first read.
                PlugIn.Shell = _shell;
                PlugIn.Host = this;
                PlugIn.ModuleItem = moduleItem;

                // Start and get initial settings
                SetPlugInDisplayControl(PlugIn);

                PlugInDisplayControl.Dock = DockStyle.Fill;

                SuspendLayout();

                Controls.Add(PlugInDisplayControl);

                // The panel takes the control's size unless that size is empty, in which case it
                // keeps the 292x273 set in InitializeComponent.
                if (!PlugInDisplayControl.Size.IsEmpty)
                {
                    Size = PlugInDisplayControl.Size;
                }

                ResumeLayout(true);

                plugInNeedsCleanup = true;
            }
            catch (ClientStationException ex)
            {
                ClientStation.Log.Error("ModuleSocket.LoadModulePlugIn() - Failed to launch module: '" + type + ", " + filename + "'", ex);
                throw new ClientStationException(
                    string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName),
                    ex);
            }
            catch (InvalidCastException ex)
            {
                ClientStation.Log.Error("ModuleSocket.LoadModulePlugIn() - Failed to launch module: '" + type + ", " + filename + "'", ex);
                throw new ClientStationException(
                    string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName),
                    ex);
            }
            catch (MissingMethodException ex)
            {
                ClientStation.Log.Error("ModuleSocket.LoadModulePlugIn() - Failed to instatiate object: '" + type + ", " + filename + "'", ex);
                throw new ClientStationException(
                    string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName),
                    ex);
            }
            catch (TargetInvocationException ex)
            {
                ClientStation.Log.Error("ModuleSocket.LoadModulePlugIn() - Exception during module instantiation: '" + type + ", " + filename + "'", ex);
                throw new ClientStationException(
                    string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName),
                    ex);
            }
            finally
            {
                if (!plugInNeedsCleanup)
                {
                    PlugIn = null;
                    _plugInAssembly = null;
                }
            }
        }

        /// <summary>
        /// Accepts a WinForms control directly, otherwise tries WPF hosting; any other display
        /// component is logged and rejected with a ClientStationException.
        /// </summary>
        internal void SetPlugInDisplayControl(IModule module)
        {
            if (module.DisplayComponent is Control control)
            {
                PlugInDisplayControl = control;
                return;
            }

            if (HostWpfElement(module.DisplayComponent))
            {
                return;
            }

            ClientStation.Log.ErrorFormat("ModuleSocket.GetDisplayControl() - Class does not implement a UI: '{0}', assembly: '{1}'", module.GetType(), _plugInAssembly.FullName);
            throw new ClientStationException(
                string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLaunchingModule1, module.GetType()));
        }

        /// <summary>
        /// Hosts a WPF element in an ElementHost. Kept apart so that WinForms modules load where the
        /// WPF assemblies are absent (Mono): only a WPF module then fails to load.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool HostWpfElement(object displayComponent)
        {
            if (displayComponent is System.Windows.UIElement element)
            {
                PlugInDisplayControl = new ElementHost { Child = element };
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the item's own file and type unless it is a web module, in which case it returns
        /// the web support module's file and type. If that module is not found it returns false,
        /// leaving the outputs at the item's own values.
        /// </summary>
        private bool SubstituteWithWebModule(ModuleItem moduleItem, out string fileName, out string typeName)
        {
            fileName = moduleItem.FileName;
            typeName = moduleItem.TypeName;

            if (moduleItem.ModuleTypeId == ClientModuleType.Web)
            {
                ModuleItem webModuleItem = _moduleHandler.GetModuleItem("CS.Support.Web", true, null, true);
                if (webModuleItem != null)
                {
                    fileName = webModuleItem.FileName;
                    typeName = webModuleItem.TypeName;
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Releases all resources of the loaded IModule.
        /// </summary>
        private void KillPlugIn()
        {
            // Removes the plug-in from its linking groups first, then closes it and drops its
            // control within one suspended layout pass. PlugInDisplayControl keeps its reference
            // until SetPlugInDisplayControl runs again.
            if (PlugIn != null)
            {
                if (PlugIn.Shell != null)
                {
                    PlugIn.Shell.ModuleLinkingGroups.Remove(PlugIn);
                }

                SuspendLayout();

                PlugIn.Close();

                if (PlugInDisplayControl != null)
                {
                    Controls.Remove(PlugInDisplayControl);
                }

                PlugIn = null;

                ResumeLayout(true);
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            // Make sure the infoBar control stays at the top after all other child controls are added
            if (e.Control != infoBar)
            {
                SuspendLayout();
                Controls.Remove(infoBar);
                Controls.Add(infoBar);
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// Called when the container of this control changes. Notifies the
        /// plug-in when this socket has been placed into a new parent.
        /// </summary>
        /// <param name="e">Standard EventArgs.</param>
        protected override void OnParentChanged(EventArgs e)
        {
            // Only a non-null parent is reported to the plug-in.
            if (Parent != null && PlugIn != null)
            {
                PlugIn.ParentHierarchyChanged();
            }
        }

        private void ShowInfoBar(bool show = true)
        {
            // Hiding when nothing is shown is a no-op, so the host is not asked to resize.
            if (!show && !_isShowingMessage)
            {
                return;
            }

            infoBar.Visible = _isShowingMessage = show;
            // Updates the height that ModulePreferredSize adds, and the host below then re-reads
            // it (except in design mode).
            _infoBarAddedHeight = show ? infoBar.Height : 0;

            if (show)
            {
                infoBar.Focus();
            }

            if (Host != null && !DesignMode)
            {
                Host.SetPreferredSize(this);
            }
        }
        #endregion

        /// <summary>
        /// Called on shell language changed event.
        /// </summary>
        /// <param name="sender">IShellBase object.</param>
        /// <param name="e">Language changed event args.</param>
        private void Shell_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            // Acts only on a loaded plug-in. The module may veto the change through QueryCanClose,
            // in which case the user is informed and nothing changes.
            if (PlugIn != null && _plugInAssembly != null)
            {
                if (!PlugIn.QueryCanClose())
                {
                    UserMessageBox.Show(ClientStation.Strings.ModuleCancelCloseLanguageChange, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    ClientStation.Log.Info("Cancelled language change on module: " + PlugIn.ModuleItem.ModuleName);
                    return;
                }

                ModuleItem previousModuleItem = PlugIn.ModuleItem;
                bool isSuspended = PlugIn.ModuleIsSuspended;

                // Modules flagged to use the system language are closed through the host instead
                // of being recreated here.
                if (previousModuleItem.CheckOA(ObjectAttributes.UseSystemLanguage))
                {
                    // restart module
                    if (Host != null)
                    {
                        Host.Close(this);
                    }

                    return;
                }

                // Reloads the module item by name, falling back to the current item. State,
                // suspension and linking group are captured before KillPlugIn closes the plug-in.
                ModuleItem previousLoaded = _moduleHandler.GetModuleItem(previousModuleItem.ModuleName, true, null, true) ?? previousModuleItem;
                ModuleSettings moduleSettings = PlugIn.GetModuleState();
                int? groupId = PlugIn.Shell.ModuleLinkingGroups.GetGroupId(PlugIn);

                KillPlugIn();

                string newTypeName;
                string newFileName;

                // The return value is ignored; on failure the outputs keep the item's own file and
                // type.
                SubstituteWithWebModule(previousLoaded, out newFileName, out newTypeName);

                // The new instance comes from the assembly loaded originally. Unlike
                // LoadModulePlugIn, saved state is restored before the UI is built, and Initialize
                // receives the previous suspension flag.
                PlugIn = Activator.CreateInstance(_plugInAssembly.GetType(newTypeName)) as IModule;

                if (PlugIn == null)
                {
                    ClientStation.Log.ErrorFormat("ModuleSocket.LoadModulePlugIn() - Class does not implement IModule: '{0}', assembly: '{1}'", newTypeName, _plugInAssembly.FullName);
                    throw new ClientStationException(
                        string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorCreatingClass1, newTypeName));
                }

                PlugIn.Shell = _shell;
                PlugIn.Host = this;
                // The socket's own ModuleItem is updated to the reloaded item as well.
                PlugIn.ModuleItem = ModuleItem = previousLoaded;
                PlugIn.SetModuleState(moduleSettings);

                // Start and get initial settings
                SetPlugInDisplayControl(PlugIn);

                PlugInDisplayControl.Dock = DockStyle.Fill;

                SuspendLayout();

                Controls.Add(PlugInDisplayControl);

                ResumeLayout(true);

                PlugIn.Initialize(isSuspended);

                // Rejoins the original linking group, if the plug-in belonged to one.
                if (groupId.HasValue)
                {
                    PlugIn.Shell.ModuleLinkingGroups.Add(groupId.Value, PlugIn);
                }
            }
        }

        private void infoBar_MessageConfirmed(object sender, EventArgs e)
        {
            ShowInfoBar(false);
        }

        #region IModuleHost Members

        /// <summary>
        /// Throws InvalidOperationException when a module other than the loaded plug-in calls into
        /// the host.
        /// </summary>
        private void CheckCaller(IModule caller)
        {
            if (caller != PlugIn)
            {
                throw new InvalidOperationException(
                    $"ModulePlugIn/ModuleSocket mismatch. Caller={caller} PlugIn={PlugIn}");
            }
        }

        string IModuleHost.GetCaption(IModule caller)
        {
            CheckCaller(caller);

            // Without a host, queries answer empty or false and setters do nothing.
            return Host == null ? string.Empty : Host.GetCaption(this);
        }

        void IModuleHost.SetCaption(IModule caller, string caption)
        {
            CheckCaller(caller);

            if (Host != null)
            {
                Host.SetCaption(this, caption);
            }
        }

        void IModuleHost.SetVisible(IModule caller, bool visible)
        {
            CheckCaller(caller);

            if (Host != null)
            {
                Host.SetVisible(this, visible);
            }
        }

        bool IModuleHost.IsVisible(IModule caller)
        {
            CheckCaller(caller);

            return Host != null && Host.IsVisible(this);
        }

        void IModuleHost.Close(IModule caller)
        {
            CheckCaller(caller);

            if (Host != null)
            {
                Host.Close(this);
            }
        }

        void IModuleHost.SetModulePreferredSize(IModule caller)
        {
            CheckCaller(caller);

            if (Host != null)
            {
                Host.SetPreferredSize(this);
            }
        }

        void IModuleHost.SetModuleMinimumSize(IModule caller)
        {
            CheckCaller(caller);

            if (Host != null)
            {
                Host.SetMinimumSize(this);
            }
        }

        void IModuleHost.SetResizable(IModule caller)
        {
            CheckCaller(caller);

            if (Host != null)
            {
                Host.SetResizable(this);
            }
        }

        bool IModuleHost.IsFullScreen(IModule caller)
        {
            CheckCaller(caller);

            return Host != null && Host.IsFullScreen(this);
        }

        void IModuleHost.SetFullScreen(IModule caller, bool fullScreen)
        {
            CheckCaller(caller);

            if (Host != null)
            {
                Host.SetFullScreen(this, fullScreen);
            }
        }

        void IModuleHost.SetCenterParent(IModule caller)
        {
            if (Host != null)
            {
                Host.SetCenterParent(this);
            }
        }

        void IModuleHost.ShowMessage(IModule caller, string message, int iconId)
        {
            if (infoBar.ImageList == null && !DesignMode) // force creating handle for ImageList in designer, otherwise the infoBar designer breaks down
            {
                infoBar.ImageList = ClientStation.Resources.Icons;
            }

            // An empty message acts as a hide request that honours the minimum display time.
            if (string.IsNullOrEmpty(message))
            {
                ((IModuleHost)this).HideMessage(caller, true);
                return;
            }

            MessageBeepType messageType = MessageBeepType.Default;
            // Icon ids 304, 305 and 306 select the stop, warning and plain beep; any other id
            // gives the default beep.
            switch (iconId)
            {
                case 304:
                    messageType = MessageBeepType.Stop;
                    break;
                case 305:
                    messageType = MessageBeepType.Warning;
                    break;
                case 306:
                    messageType = MessageBeepType.Beep;
                    break;
            }

            Util.MessageBeep(messageType);

            _dtLastMsg = DateTime.Now;

            // A zero or negative id clears the icon.
            if (iconId > 0)
            {
                infoBar.ImageIndex = ClientStation.Resources.GetIconIndex(iconId);
            }
            else
            {
                infoBar.ImageIndex = -1;
            }

            // A different message replacing visible text hides the bar first so it is shown again;
            // the same text, or no previous text, skips this.
            bool closeFirst = !string.IsNullOrEmpty(infoBar.Text) &&
                              string.CompareOrdinal(infoBar.Text, message) != 0;

            if (PlugIn != null && closeFirst)
            {
                ShowInfoBar(false);
            }

            infoBar.Text = message;

            // The bar is shown only when a plug-in is loaded and nothing is showing yet; otherwise
            // just the text changes.
            if (PlugIn != null && !_isShowingMessage)
            {
                // SHow the message
                ShowInfoBar();
            }
        }

        void IModuleHost.HideMessage(IModule caller, bool respectMinimumMessageDisplayTime)
        {
            // With the minimum time honoured, a hide within one second of the last message is
            // ignored. A message at t=0.2 s survives a hide at t=1.0 s but not one at t=1.3 s.
            if (!respectMinimumMessageDisplayTime || new TimeSpan(0, 0, 1) < DateTime.Now - _dtLastMsg)
            {
                ShowInfoBar(false);
            }
        }

        bool IModuleHost.IsShowingMessage(IModule caller)
        {
            return _isShowingMessage;
        }

        /// <summary>
        /// Notifies host of module linking related event.
        /// </summary>
        /// <param name="caller">Caller.</param>
        /// <param name="e">The <see cref="NotifyEventArgs"/> instance containing the event data.</param>
        void IModuleHost.ModuleLinkingNotify(IModule caller, NotifyEventArgs e)
        {
            CheckCaller(caller);
            if (Host != null)
            {
                Host.ModuleLinkingNotify(caller, e);
            }
        }

        ControlLocation IModuleHost.GetScreenLocation()
        {
            // Without a host, reports the panel's own screen position and size.
            return Host != null
                ? Host.GetScreenLocation(this)
                : new ControlLocation(PointToScreen(Point.Empty), Size);
        }

        #endregion

        /// <summary>
        /// Holds event subscriptions if called before this instance is setup to chain to another module
        /// </summary>
        private event NotifyEventHandler InternalNotificationList;

        /// <summary>
        /// Forward plugin notifications to host
        /// </summary>
        public event NotifyEventHandler Notification
        {
            // Records the handler locally and also attaches it to the current host; the Host
            // setter uses the local list to move handlers when the host changes.
            add
            {
                InternalNotificationList += value;
                if (Host != null)
                {
                    Host.Notification += value;
                }
            }

            remove
            {
                // Removal is mirrored on the local list and the current host.
                InternalNotificationList -= value;
                if (Host != null)
                {
                    Host.Notification -= value;
                }
            }
        }

        public IStatisticsContext GetStatisticsContext()
        {
            // On first use, or once the cached context is inactive, creates a sub-context named
            // after the module under the host's active context. If none can be had, the shared
            // null context is returned.
            if (_plugInContext == null || !_plugInContext.Active)
            {
                IStatisticsContext parentContext = Host != null ? Host.GetStatisticsContext() : null;
                if (parentContext != null && parentContext.Active)
                {
                    _plugInContext = parentContext.CreateSubContext(ModuleItem.ModuleName, TimedStatistics.ModulePeriod);
                }
            }

            return _plugInContext != null && _plugInContext.Active ? _plugInContext : StatisticsContext.NullContext;
        }
    }
}
