/*
 * Hosts a set of modules inside one form, either as docking panels under the Syncfusion
 * DockingManager or as tabs in the document TabControlAdv, and keeps both collections, the dock
 * layout and suspend/resume state consistent. A fresh view is ready at once, while a deserialized
 * view runs in stages: PreDeSerializeView, then DeSerializeView, then LoadInitialDockingState,
 * then LoadModulesIntoView. These stages fill _dockingPanels, _resurrectedDocuments and
 * _viewMemoryStream, then create module sockets and set IsReady. GetObjectData writes back the
 * same keys the deserializer reads. Each socket talks back to the view through one of two host
 * helpers, one for panels and one for documents, and only modules that can be seen are kept
 * resumed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Xml;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.Menus.WindowMenus;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.Mits2.Communication;
using Syncfusion.Runtime.Serialization;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Dalneza.FrontEnd.ClientStation
{
    [Serializable]
	internal class View : Form, IView, ISerializable
	{
		#region private fields
        /// <summary>
        /// Statistic names used by LoadModulesIntoView to time how long each module takes to start.
        /// The module's name is passed as the "Module" parameter.
        /// </summary>
        private const string Statistics_LaunchTime = "LaunchTime";
        private const string Statistics_ModuleLoad = "ModuleLoad";
        private const string Statistics_Parameter_Module = "Module";

		/// <summary>
		/// Not serialized. Setting it to true through the IsReady property also drops
		/// _serializationHandler, because deserialized data is no longer needed once modules are
		/// loaded.
		/// </summary>
		[NonSerialized] private bool _isReady;
		/// <summary>
		/// Every panel owned by this view, in the order they are serialized. Renumbering gives each
		/// panel an Id from its position in this list, and GetObjectData writes them under the keys
		/// "1" to "N" in this same order.
		/// </summary>
		private readonly List<DockingPanel> _dockingPanels = new List<DockingPanel>();
        /// <summary>
        /// Set by SuspendView and cleared by ResumeView. While set, both suspend/resume sweeps
        /// return early, so a suspended view never resumes its modules by accident.
        /// </summary>
        private bool _viewSuspended;
        /// <summary>
        /// Starts at -1 until DeSerializeView reads "ViewID" or a caller assigns it. Module
        /// instance ids built in GetModuleInstanceId start with this number.
        /// </summary>
        private int _viewID = -1;
        /// <summary>
        /// Names of modules that have been shown as a document tab at least once. HasDocumentParent
        /// checks this list so later launches of the same module go to a tab again. The list is
        /// serialized as "FormerDocuments", and an entry is removed when that document is turned
        /// into a panel.
        /// </summary>
        private ArrayList _formerDocuments = new ArrayList();
		/// <summary>
		/// Sockets rebuilt from stored document entries whose module is not DocumentCapable.
		/// LoadModulesIntoView later puts each one into a panel, then clears this list.
		/// </summary>
		private readonly List<ModuleSocket> _abandonedDocuments = new List<ModuleSocket>();
		/// <summary>
		/// Filled by DeSerializeView from the "Document_i" keys. ResurrectDocuments consumes the
		/// entries and clears the list.
		/// </summary>
		private readonly List<DocumentResurrector> _resurrectedDocuments = new List<DocumentResurrector>();
		/// <summary>
		/// True only while Copy runs. It stops the suspend/resume sweeps and the
		/// ParentHierarchyChanged calls in the dock-state handler while panels are still being
		/// cloned.
		/// </summary>
		private bool _isBeingCopied;
	    private bool _isBeingCleared;
	    /// <summary>
	    /// True only around the tabbed DockControl call in AddPanel. It keeps
	    /// SuspendResumeHiddenPanels from running while the dock change events fire in the middle
	    /// of the dock.
	    /// </summary>
	    private bool _isDockingToParent;
		/// <summary>
		/// Tab index to select after documents are resurrected. It is read from
		/// "DocumentSelectionIndex", and ResurrectDocuments clamps it to the number of tabs.
		/// </summary>
		private int _resurrectedDocumentsSelectedIndex = -1;
		/// <summary>
		/// Set while RestoreFullScreenBounds resizes a panel, so FloatingForm_SizeChanged ignores
		/// that resize and does not change the panel's FullScreen flag.
		/// </summary>
		private bool _suspendFloatingFormSizeChanged;
		/// <summary>
		/// The control this view treats as active. It is tabDocument, a DockingPanel or a socket,
		/// and it is set by activation handlers and tab events. GetActiveModuleSocket resolves a
		/// module from it, and null means no module is active.
		/// </summary>
		private System.Windows.Forms.Control _activeControlManual;
		/// <summary>
		/// Holds the binary dock layout. DeSerializeView replaces it with the stored
		/// "DockingManager" stream, LoadInitialDockingState applies it, SaveViewDockState rewrites
		/// it, and GetObjectData stores it.
		/// </summary>
		private MemoryStream _viewMemoryStream = new MemoryStream();
		/// <summary>
		/// Becomes true once LoadInitialDockingState has run. Before that, SaveViewDockState does
		/// nothing and DeletePanel skips the dock-manager cleanup, so a stored layout that has not
		/// been applied yet is never overwritten.
		/// </summary>
		private bool _initialDockingStateLoaded;
		/// <summary>
		/// The module that last received ModuleActivated. UpdateActiveModule deactivates it before
		/// activating the next one, and the visibility handler forgets it when its panel is closed.
		/// </summary>
		private IModule _lastActiveModule;
		/// <summary>
		/// Not null only between the deserializing constructor and the moment IsReady becomes true.
		/// Its presence marks a view whose stored content has not been loaded yet, which SkipLoad
		/// and GetObjectData both check.
		/// </summary>
		[NonSerialized] private SerializationHandler _serializationHandler;
        private MultiLanguageString _title;
        private MultiLanguageString _description;
        /// <summary>
        /// Guards against re-entry into SetPanelFloatOnlyState while a call to it is still in
        /// progress.
        /// </summary>
        private bool _settingFloatOnly;

		/// <summary>
		/// Host given to sockets placed in panels, while _docPlugInHostHelper is given to sockets
		/// placed in tabs. Whenever a socket moves between a panel and a tab, the code sets the
		/// matching host again.
		/// </summary>
		[NonSerialized] private readonly PluginHostHelper _plugInHostHelper;
		[NonSerialized] private readonly DocumentPluginHostHelper _docPlugInHostHelper;

		private System.ComponentModel.IContainer components;
		private Syncfusion.Windows.Forms.Tools.DockingManager dockingManager;
		private Syncfusion.Windows.Forms.Tools.DockingClientPanel pnlClientArea;
		private Syncfusion.Windows.Forms.Tools.TabControlAdv tabDocument;
		private System.Windows.Forms.ContextMenuStrip documentContextMenuStrip;
		private System.Windows.Forms.ContextMenuStrip panelContextMenuStrip;
		#endregion private fields

		#region event
		public event EventHandler ViewHasChanged;
        public event EventHandler SelectedModuleChanged;
		#endregion event

		#region properties
        /// <summary>
        /// Shortcut to the shared ClientStation log used for all error and debug messages here.
        /// </summary>
        private static ILog Log
        {
            get { return ClientStation.Log; }
        }

        /// <summary>
        /// Statistics context for this view. It is created in both constructors, used as the parent
        /// of the load statistics, and disposed in Dispose.
        /// </summary>
        public Statistics.IStatisticsContext Statistics { get; private set; }

		/// <summary>
		/// Never returns null. The getter creates an empty MultiLanguageString on first read, even
		/// after null was assigned.
		/// </summary>
		public MultiLanguageString Title
        {
            get
            {
                // Creates the string lazily so that DeSerialize and Serialize can always write
                // into it.
                return _title ?? (_title = new MultiLanguageString());
            }
            set
            {
                _title = value;
            }
        }

        public MultiLanguageString Description
        {
            get
            {
                // Created lazily like Title, so Serialize and DeSerialize never see a null value.
                return _description ?? (_description = new MultiLanguageString());
            }
            set
            {
                _description = value;
            }
        }
        
        /// <summary>
        /// -1 means no image. DeSerializeView sets it from the stored "ImageId" value.
        /// </summary>
        public int ImageIndex { get; set; }

        /// <summary>
        /// Filter used by SkipLoad. InstrumentTypes.None means the view is shown for every
        /// instrument type.
        /// </summary>
        public InstrumentTypes VisibleForInstrumentTypes { get; set; }

        /// <summary>
        /// Filter used by SkipLoad. -1 means the view is not tied to any trade region.
        /// </summary>
        public int VisibleForTradeRegionId { get; set; }

        public int ViewID
        {
            get { return _viewID; }
            set { _viewID = value; }
        }

        public int Version { get; set; }

        public string BasedOnWorkspaceTemplate { get; set; }

        public int BasedOnWorkspaceTemplateViewID { get; set; }

        public int BasedOnWorkspaceTemplateVersion { get; set; }

		/// <summary>
		/// Must be set before DeSerializeView runs, because that method reads
		/// IsLoadingDynamicWorkspaceTemplate from it without a null check.
		/// </summary>
		internal WorkSpace ParentWorkspace { get; set; }

        internal bool IsInitialized { get; private set; }

		/// <summary>
		/// True only when no panel module and no document module failed while loading.
		/// </summary>
		internal bool AreAllModulesRevived
		{
			get
			{
				return ArePanelModulesRevived && AreDocumentModulesRevived;
			}
		}

		/// <summary>
		/// Starts as true in both constructors. The load methods set it to false when any panel
		/// module fails to load.
		/// </summary>
		internal bool ArePanelModulesRevived { get; private set; }

		internal bool AreDocumentModulesRevived { get; private set; }

		/// <summary>
		/// Set to true when Copy starts, then set to false by any document or panel module that
		/// fails during the copy.
		/// </summary>
		public bool WasCopySuccessful { get; private set; }

		public bool IsReady
		{
			get { return _isReady; }
			// Making the view ready releases the serialization handler, so stored data cannot be
			// applied a second time.
			private set 
			{ 
				_isReady = value; 
				if (value) _serializationHandler = null; 
			}
		}
        #endregion properties

		#region internal methods

		public View()
		{
            // A new view starts with no visibility filter, no image and both revived flags set to
            // true. Only a failed load later sets those flags to false.
            VisibleForTradeRegionId = -1;
            VisibleForInstrumentTypes = InstrumentTypes.None;
		    AreDocumentModulesRevived = true;
		    ArePanelModulesRevived = true;
            ImageIndex = -1;
			// Must come first, because the docking manager and the tab control used below are
			// created in InitializeComponent.
			InitializeComponent();
			Text = Title.Text = Resources.Shell.Strings.ViewNewView;
            Statistics = CreateViewStatistics();
			dockingManager.ImageList = ClientStation.Resources.Icons;
			tabDocument.ImageList = ClientStation.Resources.Icons;
			// A fresh view has no stored layout to wait for, so its event hooks are set up at
			// once. A deserialized view gets them later, through LoadInitialDockingState.
			InitializeView();
			
			// IsReady is true at once, so LoadModulesIntoView does nothing for a view built this
			// way.
			IsReady = true;
			_plugInHostHelper = new PluginHostHelper(this);
            _docPlugInHostHelper = new DocumentPluginHostHelper(this);

		    AutoScale = false;
            
            // Cancels any drag of a full-screen panel, so a maximized floating panel cannot be
            // pulled back into the dock layout.
            dockingManager.DragAllow += delegate(object s, DragAllowEventArgs e) { if (e.Control is DockingPanel && ((DockingPanel)e.Control).FullScreen) e.Cancel = true; };
		}
        
        // This is called when a view is deserialized with .NET serialization, like when copy/pasting a workspace
        private View(SerializationInfo info, StreamingContext c)
        {
            // Same defaults as the public constructor. Unlike it, this one skips InitializeView
            // and leaves IsReady false, so the view waits for the staged load to finish.
            VisibleForTradeRegionId = -1;
            VisibleForInstrumentTypes = InstrumentTypes.None;
            AreDocumentModulesRevived = true;
            ArePanelModulesRevived = true;
            ImageIndex = -1;
            InitializeComponent();
            Statistics = CreateViewStatistics();
            dockingManager.ImageList = ClientStation.Resources.Icons;
            tabDocument.ImageList = ClientStation.Resources.Icons;
            // Keeps the stored data so the later deserialize calls and SkipLoad can read it. It
            // also lets GetObjectData copy the data through unchanged if the view is serialized
            // again before it is loaded.
            _serializationHandler = new SerializationHandler(info, c);
            _plugInHostHelper = new PluginHostHelper(this);
            _docPlugInHostHelper = new DocumentPluginHostHelper(this);

            AutoScale = false;

            dockingManager.DragAllow += delegate(object s, DragAllowEventArgs e) { if (e.Control is DockingPanel && ((DockingPanel)e.Control).FullScreen) e.Cancel = true; };
        }

        /// <summary>
        /// Call this method before view is added to Controls collection 
        /// </summary>
		public void PreDeSerializeView()
		{
			// Reads only the two visibility filters, before the view is added to any control tree.
			// That way a caller can ask SkipLoad whether to load the view at all. It does nothing
			// on a fresh view.
			if (_serializationHandler != null)
			{
                VisibleForInstrumentTypes = _serializationHandler.GetValue<InstrumentTypes>("VisibleForInstrumentTypes", InstrumentTypes.None);
                VisibleForTradeRegionId = _serializationHandler.GetValue("VisibleForTradeRegionID", -1);
			}
		}

		public void DeSerializeView()
		{
			// Does nothing for a view that was not built by the deserializing constructor.
			if (_serializationHandler != null)
			{
				DeSerializeView(_serializationHandler);
			}
		}

		private void DeSerializeView(SerializationHandler serializationHandler)
		{
            // The view stays hidden while its stored content is read. Modules are attached only
            // later, by LoadModulesIntoView.
            Visible = false;

            Title.DeSerialize("Title_", serializationHandler, ClientStation.Shell.LanguageCodes);
            // When no "Title_" entries exist, the plain "Text" value becomes the title in the
            // default language, so older stored views still keep their name.
            if (Title.Strings.Count == 0)
            {
                var textString = serializationHandler.GetValue("Text", "");
                if (!string.IsNullOrEmpty(textString))
                {
                    Title.Strings[ClientStation.Shell.Settings.DefaultLanguageCode] = textString;
                }
            }
            Text = Title.ToString();

            Description.DeSerialize("Description_", serializationHandler, ClientStation.Shell.LanguageCodes);

            // A stored image id greater than 0 is turned into an icon index, and an id of exactly
            // 100 is remapped to 2000 before the lookup. Zero, which is also the default when the
            // key is missing, and negative values are used directly as the index.
            int imageId = serializationHandler.GetValue("ImageId", 0, SerializationHandler.MissingValueLogAction.Silent);
			if (imageId > 0)
			{
				if(imageId == 100)
				{
					imageId = 2000;
				}
				ImageIndex = ClientStation.Resources.GetIconIndex(imageId);
			}
			else
			{
				ImageIndex = imageId;
			}
			
			ViewID = serializationHandler.GetValue("ViewID", 0);
			Version = serializationHandler.GetValue("Version", 0);
			// When a dynamic workspace template is being loaded, the template name comes from the
			// workspace and the view's own ViewID and Version become the template reference.
			// Otherwise the stored template fields are used.
			if (ParentWorkspace.IsLoadingDynamicWorkspaceTemplate)
			{
				BasedOnWorkspaceTemplate = ParentWorkspace.WorkspaceTemplate;
				BasedOnWorkspaceTemplateViewID = ViewID;
				BasedOnWorkspaceTemplateVersion = Version;
			}
			else
			{
				BasedOnWorkspaceTemplate = serializationHandler.GetValue("BasedOnWorkspaceTemplate", "");
				BasedOnWorkspaceTemplateViewID = serializationHandler.GetValue("BasedOnWorkspaceTemplateViewID", 0);
				BasedOnWorkspaceTemplateVersion = serializationHandler.GetValue("BasedOnWorkspaceTemplateVersion", 0);
			}
			// Panels are stored under the keys "1" to "DockingPanelCount", matching the 1-based
			// numbering in GetObjectData. A missing or null entry is skipped, so the list can come
			// out shorter than the count.
			int dockingPanelCount = serializationHandler.GetValue("DockingPanelCount", 0);
			_formerDocuments = serializationHandler.GetValue("FormerDocuments", _formerDocuments);

			for (int i = 1; i <= dockingPanelCount; i++)
			{
                DockingPanel panel = serializationHandler.GetValue<DockingPanel>(i.ToString(CultureInfo.InvariantCulture), null);
				if (panel != null)
				{
					_dockingPanels.Add(panel);
				}
			}

			// The stream is rewound because it was written to its end when saved.
			// LoadInitialDockingState reads it from the start.
			MemoryStream viewMemoryStream =  serializationHandler.GetValue<MemoryStream>("DockingManager", null);
			if (viewMemoryStream != null)
			{
				viewMemoryStream.Position = 0;
				_viewMemoryStream = viewMemoryStream;
			}

			// Documents use 0-based keys: "Document_i" holds the module name, "DocumentVisible_i"
			// whether the tab was visible, and "DocumentData_i" the module settings. The entries
			// are only gathered here and turned into tabs by ResurrectDocuments.
			int documentCount = serializationHandler.GetValue("DocumentCount", 0);
			
			_resurrectedDocumentsSelectedIndex = serializationHandler.GetValue("DocumentSelectionIndex", 0);
			_resurrectedDocuments.Clear();

			for (int i = 0; i < documentCount; i++)
			{
				var resurrector = new DocumentResurrector
				                  	{
				                  	    Name = serializationHandler.GetValue("Document_" + i, ""),
				                  	    Visible = serializationHandler.GetValue("DocumentVisible_" + i, false),
				                  	    Settings = serializationHandler.GetValue<ModuleSettings>("DocumentData_" + i, null)
				                  	};
				_resurrectedDocuments.Add(resurrector);
			}
		}

        public bool SkipLoad(InstrumentTypes preferredInstrumentTypes, int preferredTradeRegionId)
        {
            // A view that is not waiting to be loaded is never skipped.
            if (_serializationHandler == null)
                return false;

            // The view is skipped when both instrument filters are set and share no flag, or when
            // both trade region ids are set and differ. For example, a preferred region of 3 with
            // VisibleForTradeRegionId 5 is skipped, while -1 on either side never causes a skip.
            return (preferredInstrumentTypes != InstrumentTypes.None && VisibleForInstrumentTypes != InstrumentTypes.None && (preferredInstrumentTypes & VisibleForInstrumentTypes) == InstrumentTypes.None) ||
                (VisibleForTradeRegionId != -1 && preferredTradeRegionId != -1 && VisibleForTradeRegionId != preferredTradeRegionId);
        }

		internal void LoadInitialDockingState()
		{
			// Runs only once. Later calls, for example from ShowFloatingModules, return at once.
			if (!_initialDockingStateLoaded)
			{
				dockingManager.SuspendLayout();

                // Panels must be registered with the docking manager before LoadDockState, so the
                // stored layout has controls to place.
                foreach (DockingPanel panel in _dockingPanels)
                {
                    dockingManager.SetEnableDocking(panel, true);
                }

				// An empty stream, as on a new view, leaves the default layout in place. A failed
				// load is only logged, and loading continues.
				if (_viewMemoryStream != null && _viewMemoryStream.Length > 0)
				{
					var ds = new AppStateSerializer(SerializeMode.BinaryFmtStream, _viewMemoryStream);
					if (!dockingManager.LoadDockState(ds))
					{
                        Log.Error("View.Constructor() - Could not load DockState for DockingManager.");
					}
				}
				// Hooks the docking manager events only after the stored layout is applied, so
				// loading that layout does not run the dock-state handlers.
				InitializeView();
				
				dockingManager.ResumeLayout();

                _initialDockingStateLoaded = true;
            }
		}

		private void SaveViewDockState()
		{
			// Before the stored layout has been applied, saving would write the unloaded docking
			// state over it, so nothing is saved.
			if(!_initialDockingStateLoaded)
			{
				return;
			}
			// The serializer writes into the same _viewMemoryStream object that GetObjectData
			// later stores.
			var ds = new AppStateSerializer(SerializeMode.BinaryFmtStream, _viewMemoryStream);
			dockingManager.SaveDockState(ds);
			_viewMemoryStream.Position = 0;
			ds.PersistNow();
		}

		protected override void Dispose(bool disposing)
		{
			// Clear runs first, while the sockets are still attached, so singleton modules can be
			// handed back to the shell and the others disposed through the normal delete paths.
			if (disposing && !IsDisposed)
			{
                Clear();
                
                if (panelContextMenuStrip != null)
                {
                    ContextMenuHelper.TearDownContextMenu(panelContextMenuStrip);
                    panelContextMenuStrip = null;
                }
			    if (documentContextMenuStrip != null)
			    {
			        // The Opening handler is removed before the strip is torn down so no menu
			        // event reaches a half-disposed view.
			        documentContextMenuStrip.Opening -= contextMenuStrip_Opening;
			        ContextMenuHelper.TearDownContextMenu(documentContextMenuStrip);
			        documentContextMenuStrip = null;
			    }

			    if (components != null)
				{
					components.Dispose();
				}

                if (Statistics != null) Statistics.Dispose();

				_serializationHandler = null;
			}

			base.Dispose(disposing);
		}

		#endregion internal methods

		#region private methods

		private void InitializeView()
		{
			// Subscribes the docking manager events only once. It is reached from the public
			// constructor and from LoadInitialDockingState.
			if (!IsInitialized)
			{
				bool dockingManagerEventSubscriptionSuccessful = false;
				try
				{
				    // Style and drag look are set before any panel is docked.
				    this.dockingManager.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Default;
					this.dockingManager.DragProviderStyle = Syncfusion.Windows.Forms.Tools.DragProviderStyle.VS2008;

					(dockingManager).DockControlActivated += dockingManager_DockControlActivated;
					(dockingManager).DockControlDeactivated += dockingManager_DockControlDeactivated;
					(dockingManager).DockStateChanged += dockingManager_DockStateChanged;
					(dockingManager).DockStateChanging += dockingManager_DockStateChanging;
					(dockingManager).DockVisibilityChanged += dockingManager_DockVisibilityChanged;
					(dockingManager).DockContextMenu += dockingManager_DockContextMenu;
					dockingManager.SetAutoHideButtonToolTip(UIHelper.StripAcceleratorKeys(Resources.Shell.Strings.ContextMenuAutoHide));
                    dockingManager.SetCloseButtonToolTip(UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuClose));
					dockingManager.SetMenuButtonToolTip(UIHelper.StripAcceleratorKeys(Resources.Shell.Strings.ContextMenuModule));
					// Marks that every event hook is in place, so the catch block can report
					// whether the failure came from subscribing or from the tab setup that
					// follows.
					dockingManagerEventSubscriptionSuccessful = true;

					tabDocument.ContextMenuStrip = documentContextMenuStrip;
					tabDocument.ShowCloseButtonForActiveTabOnly = true;

					IsInitialized = true;
				}
				catch (Exception exc)
				{
					// Fatal exceptions are rethrown without logging. Other exceptions are logged
					// with the failed phase and then rethrown too, so IsInitialized stays false.
					if (Util.IsFatalException(exc))
					{
					    throw;
					}
                    if (!dockingManagerEventSubscriptionSuccessful)
                    {
                        Log.Error(Name + ".InitializeView() - DockingManager event subscription failed.", exc);
                    }
                    else
                    {
                        Log.Error(Name + ".InitializeView() failed.", exc);
                    }
				    throw;
				}
			}
		}

        private IStatisticsContext CreateViewStatistics()
        {
            // The context name is "View_" followed by ViewID at the time of the call.
            return ClientStation.Shell.Statistics.CreateSubContext("View_" + ViewID, TimedStatistics.StartTime);
        }

		private void ResurrectDocuments()
		{
			// The same caption variable is shared by all documents. TransferSocket sets it for
			// transferred sockets, and AddDocument falls back to the module's display name when it
			// is empty.
			string caption = "";
		    foreach (var document in _resurrectedDocuments)
		    {
		        ModuleSocket socket = null;
		        // Looks up the module by its stored name with the stored settings. If the lookup
		        // resolves to a different module name, the document entry takes that name.
		        ModuleItem moduleItem = ClientStation.Shell.Modules.GetModuleItem(document.Name, true, document.Settings, true);
		        if (moduleItem != null && moduleItem.ModuleName != document.Name)
		        {
		            document.Name = moduleItem.ModuleName;
		        }

		        bool hidden;
		        // hidden comes from the module's attributes and is then widened by the tab's
		        // stored visibility, so a tab hidden before stays hidden.
		        var should = CanModuleLaunchHere(moduleItem, this, out hidden, false);
		        hidden |= !document.Visible;

		        // Singleton-holder modules are started in the shell instead of in a tab, and no
		        // socket is created for them here.
		        if (should == ModuleShould.BeLaunchedInShell)
		        {
		            LaunchModule(moduleItem.ModuleName, this.Statistics);
		        }

		        // Shell-launched and not-launched modules produce no tab. Transferred modules
		        // reuse the live socket. Every other outcome builds a new socket.
		        switch (should)
		        {
		            case ModuleShould.BeLaunchedInShell:
		            case ModuleShould.NotBeLaunched:
		                //do nothing
		                break;
		            default:
		                if (should == ModuleShould.BeTransferred)
		                {
		                    // A transfer returning null is only logged, and the document is then
		                    // skipped because socket stays null.
		                    socket = TransferSocket(moduleItem, out caption);
		                    if (socket == null)
		                    {
		                        Log.Error("Could not transfer singleton module to view. Module: " + moduleItem.ModuleName);
		                    }
		                }
		                else
		                {
		                    try
		                    {
		                        socket = new ModuleSocket(moduleItem, _plugInHostHelper, Shell.Instance);
		                    }
		                    catch (Exception e)
		                    {
		                        // A module that fails while its socket is being built marks the
		                        // documents as not fully revived. A non-fatal failure skips only
		                        // this document.
		                        this.AreDocumentModulesRevived = false;
		                        if (Util.IsFatalException(e))
		                        {
		                            throw;
		                        }

                                Log.Error(Name + ".ResurrectDocuments() - Document module failed to load (" + document.Name + ")", e);

		                        if (socket != null && !socket.IsDisposed)
		                        {
		                            socket.Dispose();
		                        }
		                        continue;
		                    }
		                }

		                if (socket != null)
		                {
                            // Stored settings are applied before the socket is placed, so the
                            // module starts with its saved state.
                            if (document.Settings != null && socket.PlugIn != null)
                            {
                                socket.PlugIn.SetModuleState(document.Settings);
                            }

		                    // Only DocumentCapable modules may become tabs. The rest are kept in
		                    // _abandonedDocuments and put into panels later by
		                    // LoadModulesIntoView.
		                    if (socket.ModuleItem.CheckOA(ObjectAttributes.DocumentCapable))
		                    {
		                        AddDocument(socket, hidden, caption);
		                    }
		                    else
		                    {
		                        _abandonedDocuments.Add(socket);
		                    }
		                }
		                break;
		        }
		    }

			// Clamps the stored selection to the tabs actually created. For example, a stored
			// index of 4 with 3 tabs becomes 2, and with no tabs it becomes -1.
			if (_resurrectedDocumentsSelectedIndex >= tabDocument.TabPages.Count)
			{
				_resurrectedDocumentsSelectedIndex = tabDocument.TabPages.Count - 1;
			}

			tabDocument.SelectedIndex = _resurrectedDocumentsSelectedIndex;
			tabDocument.BringSelectedTabToView();

			// Entries are consumed only once, so calling this method again does nothing.
			_resurrectedDocuments.Clear();
		}

		internal void LoadModulesIntoView()
		{
            // Needs the stored layout to be applied first, and does nothing on a view that is
            // already ready, such as a fresh view or one already loaded.
            if (!_initialDockingStateLoaded)
                return;
			
            if (IsReady) 
                return;

			var moduleHandler = ClientStation.Shell.Modules;
			string caption = "";

			var panelsToDelete = new List<DockingPanel>();
			var docsToDelete = new List<ModuleSocket>();

		    // Order matters. Panels are filled first and failed panels removed, then documents are
		    // rebuilt, abandoned documents are put into panels, document modules are started, and
		    // only then does the view become ready and resume visible modules.
		    using (var statsContext = this.Statistics.CreateSubContext("LoadModulesIntoView", TimedStatistics.Daily))
		    {
                foreach (var panel in _dockingPanels)
                {
                    try
                    {
                        ModuleSocket socket = null;

                        // Only panels that held a module or were empty placeholders for one get a
                        // socket. Panels in any other state are left alone.
                        if (panel.DockingState == DockingPanel.State.WithModule ||
                            panel.DockingState == DockingPanel.State.FloatingWithModule ||
                            panel.DockingState == DockingPanel.State.Childless)
                        {
                            ModuleItem moduleItem = moduleHandler.GetModuleItem(panel.ModuleName, true, panel.ModuleSettings, true);

                            using (var moduleLoadStatisticsContext = statsContext.CreateSubContext(Statistics_ModuleLoad, TimedStatistics.Daily))
                            {
                                moduleLoadStatisticsContext.TrackStartDuration(Statistics_LaunchTime, new Dictionary<string, string>() { { Statistics_Parameter_Module, panel.ModuleName } });

                                // If the lookup resolves to a renamed module, the panel takes the
                                // new name so it is stored under that name next time.
                                if (moduleItem != null && moduleItem.ModuleName != panel.ModuleName)
                                {
                                    panel.ModuleName = moduleItem.ModuleName;
                                }

                                bool hidden;
                                var should = CanModuleLaunchHere(moduleItem, this, out hidden, false);

                                if (should == ModuleShould.BeLaunchedInShell)
                                {
                                    LaunchModule(panel.ModuleName, moduleLoadStatisticsContext);
                                }

                                if (should == ModuleShould.BeTransferred)
                                {
                                    socket = TransferSocket(moduleItem, out caption);
                                    if (socket == null)
                                    {
                                        Log.Error("Could not transfer singleton module to view. Module: " + moduleItem.ModuleName);
                                    }
                                }

                                // These modules get no socket here. Their panel becomes a hidden,
                                // childless placeholder that stays in the layout.
                                if (should == ModuleShould.BeLaunchedInShell || should == ModuleShould.NotBeLaunched)
                                {
                                    panel.DockingState = DockingPanel.State.Childless;
                                    dockingManager.SetDockVisibility(panel, false);
                                    continue;
                                }
                                else if (should != ModuleShould.BeTransferred)
                                {
                                    // Every outcome other than shell, not launched or transferred
                                    // builds a fresh socket. A null module item never gets this
                                    // far, because CanModuleLaunchHere returns NotBeLaunched for
                                    // it.
                                    socket = new ModuleSocket(moduleItem, _plugInHostHelper, Shell.Instance);
                                }

                                if (socket != null)
                                {
                                    RestoreFullScreenBounds(panel);

                                    // A hidden module hides its panel. A childless placeholder
                                    // that now has a visible module is shown again.
                                    if (hidden)
                                    {
                                        dockingManager.SetDockVisibility(panel, false);
                                    }
                                    else if (panel.DockingState == DockingPanel.State.Childless)
                                    {
                                        dockingManager.SetDockVisibility(panel, true);
                                    }


                                    panel.SetModuleSocket(socket);
                                    // SetState and InitializeModuleSocket run only for new
                                    // sockets. A transferred socket is an instance that is already
                                    // running, so it keeps its state and only gets its old
                                    // caption.
                                    if (should != ModuleShould.BeTransferred)
                                    {
                                        panel.SetState();
                                    }

                                    // Every panel socket must report back through the panel host
                                    // and raise DialogEntered on this view, whether it is new or
                                    // transferred.
                                    socket.Host = _plugInHostHelper;
                                    socket.SetDialogEnteredHandler(ModuleSocket_DialogEntered);
                                    if (should != ModuleShould.BeTransferred)
                                    {
                                        InitializeModuleSocket(socket);
                                    }
                                    else
                                    {
                                        dockingManager.SetDockLabel(panel, caption);
                                    }

                                    SetWindowFullScreen(panel);
                                    SetPanelWindowProperties(panel);
                                }
                                else
                                {
                                    // A transfer that returned no socket leaves the panel as a
                                    // hidden, childless placeholder.
                                    panel.DockingState = DockingPanel.State.Childless;
                                    dockingManager.SetDockVisibility(panel, false);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The error is logged before the fatal check, so fatal errors are recorded
                        // too. The panel is only marked here and removed after the loop, because
                        // _dockingPanels cannot change while it is being enumerated.
                        this.ArePanelModulesRevived = false;
                        Log.Error(Name + ".LoadModulesIntoView() - Module failed to load into panel (" + panel.Name + ")", e);
                        if (Util.IsFatalException(e))
                        {
                            throw;
                        }

                        panelsToDelete.Add(panel);
                    }
                }

                // Removes each failed panel from every place it is known: its socket is disposed,
                // and it is taken out of the list, the docking manager and the form's controls.
                foreach (var panel in panelsToDelete)
                {
                    var socket = panel.GetModuleSocket();
                    if (socket != null && !socket.IsDisposed)
                    {
                        socket.Dispose();
                    }
                    _dockingPanels.Remove(panel);
                    dockingManager.SetEnableDocking(panel, false);
                    this.Controls.Remove(panel);
                }
                panelsToDelete.Clear();

                ResurrectDocuments();

                // Abandoned documents are placed in panels only after the stored documents are
                // rebuilt. The module item is looked up again without settings, because the socket
                // already holds its state.
                foreach (var socket in _abandonedDocuments)
                {
                    var moduleItem = moduleHandler.GetModuleItem(socket.ModuleItem.ModuleName, true, null, true);

                    using (var moduleLoadStatisticsContext = statsContext.CreateSubContext(Statistics_ModuleLoad, TimedStatistics.Daily))
                    {
                        moduleLoadStatisticsContext.TrackStartDuration(Statistics_LaunchTime, new Dictionary<string, string>() { { Statistics_Parameter_Module, moduleItem.ModuleName } });

                        bool hidden;
                        var should = CanModuleLaunchHere(moduleItem, this, out hidden, false);

                        if (should == ModuleShould.BeLaunchedInShell)
                        {
                            LaunchModule(moduleItem.ModuleName, moduleLoadStatisticsContext);
                        }

                        // A module that now belongs in the shell, or must not launch, has its
                        // socket disposed instead of being given a panel.
                        if (should == ModuleShould.BeLaunchedInShell || should == ModuleShould.NotBeLaunched)
                        {
                            socket.Dispose();
                            continue;
                        }

                        try
                        {
                            AddPanel(socket, hidden);
                            InitializeModuleSocket(socket);
                        }
                        catch (Exception e)
                        {
                            this.AreDocumentModulesRevived = false;
                            if (Util.IsFatalException(e))
                            {
                                throw;
                            }
                            Log.Error(Name + ".LoadModulesIntoView() - Poor Document module failed to initialize in panel (" + socket.ModuleItem.ModuleName + ")", e);

                            // When starting the module fails after it was already placed, its new
                            // panel is deleted again.
                            var dockingPanel = socket.Parent as DockingPanel;
                            if (dockingPanel != null)
                            {
                                DeletePanel(dockingPanel);
                            }
                        }
                    }
                }
                _abandonedDocuments.Clear();

                // Document modules are started only now, and every tab except the selected one
                // starts suspended, so only the visible document runs.
                if (tabDocument.TabPages != null)
                {
                    foreach (TabPageAdv tabPage in tabDocument.TabPages)
                    {
                        var socket = GetModuleSocketOnTab(tabPage);
                        if (socket != null)
                        {
                            using (var moduleLoadStatisticsContext = statsContext.CreateSubContext(Statistics_ModuleLoad, TimedStatistics.Daily))
                            {
                                moduleLoadStatisticsContext.TrackStartDuration(Statistics_LaunchTime, new Dictionary<string, string>() { { Statistics_Parameter_Module, socket.ModuleItem.ModuleName } });

                                try
                                {
                                    InitializeModuleSocket(socket, !ReferenceEquals(tabPage, tabDocument.SelectedTab));
                                }
                                catch (Exception e)
                                {
                                    this.AreDocumentModulesRevived = false;
                                    if (Util.IsFatalException(e))
                                    {
                                        throw;
                                    }
                                    Log.Error(Name + ".LoadModulesIntoView() - Document module failed to initialize (" + socket.ModuleItem.ModuleName + ")", e);

                                    docsToDelete.Add(socket);
                                }
                            }
                        }
                    }
                }

                // Failed documents are deleted after the loop, because DeleteDocument removes tabs
                // from the collection being enumerated.
                foreach (var socket in docsToDelete)
                {
                    DeleteDocument(socket);
                }
                docsToDelete.Clear();

                // From here on the view is ready, so the two sweeps below do their work and resume
                // or suspend each module by its visibility.
                IsReady = true;
                SuspendResumeHiddenPanels();
                SuspendResumeHiddenDocuments();
                _serializationHandler = null;
            }
		}

        private void LaunchModule(string moduleName, IStatisticsContext stats)
        {
            // Launching goes through the shell interface. When Shell.Instance is null nothing
            // happens.
            IShellMethods dalnezaClientStationPluginManager = Shell.Instance;
            if (dalnezaClientStationPluginManager != null)
            {
                ((IShell)dalnezaClientStationPluginManager).LaunchModule(moduleName, null, LaunchState.None, stats, null);
            }
        }

        /// Caller msust restore ui event handlers to the module before adding it to a panel!!!
		internal ModuleSocket TransferSocket(ModuleItem moduleItem, out string caption)
		{
			// Finds the live instance of the module and detaches its socket from its current
			// owner. An owning panel in any view is released, and that view's dock label becomes
			// the caption. An owning tab is emptied and gives its text as the caption. With no
			// parent, the shell's list gives it up. The result is null when no socket exists, or
			// when the parent is neither a panel nor a tab.
			View view;
			IModule plugIn = Shell.Instance.GetModuleInstance(moduleItem, out view);
		    var socket = GetModuleSocket(plugIn);
            caption = "";
			if(socket != null)
			{
				if(socket.Parent != null)
				{
					var dockingPanel = socket.Parent as DockingPanel;
					if(dockingPanel != null)
					{
                        if (view != null)
                        {
                            // The caption is read from the other view's docking manager, because
                            // the panel is registered there and not here.
                            caption = view.GetDockingManager().GetDockLabel(dockingPanel);
                        }
						dockingPanel.ReleaseModuleSocket(true);
						return socket;
					}
					var doc = socket.Parent as TabPageAdv;
					if (doc != null)
					{
						// A socket leaving a tab loses its document host and dialog handler. The
						// caller attaches them again for the new place.
						socket.Host = null;
						socket.SetDialogEnteredHandler(null);

						caption = doc.Text;
						
						doc.Controls.Clear();
						return socket;
					}
				}
				else
				{
					Shell.Instance.ReleaseModuleFromShellList(socket);
					caption = socket.Text;
					return socket;
				}
			}
			caption = "";
			return null;
		}

		/// <summary>
		/// Asks every module whether it can close, panels first and then documents. The first
		/// refusal stops the check and returns false, and is logged at debug level.
		/// </summary>
		internal bool CanBeClosed()
		{
			foreach (var panel in _dockingPanels)
			{
				ModuleSocket socket = panel.GetModuleSocket();
				if (socket != null && socket.PlugIn != null && !socket.PlugIn.QueryCanClose())
				{
                    if (socket.ModuleItem != null)
                    {
                        Log.Debug("A module cancelled close request, module: " + socket.ModuleItem.ModuleName);
                    }
					return false;
				}
			}
			if (tabDocument.TabPages != null)
			{
				foreach (TabPageAdv tabPage in tabDocument.TabPages)
				{
					ModuleSocket socket = GetModuleSocketOnTab(tabPage);
					if (socket != null && socket.PlugIn != null && !socket.PlugIn.QueryCanClose())
					{
                        if (socket.ModuleItem != null)
                        {
                            Log.Debug("A module cancelled close request, module: " + socket.ModuleItem.ModuleName);
                        }
						return false;
					}
				}
			}
			return true;
		}

        internal ModuleShould CanModuleLaunchHere(ModuleItem moduleItem, View view, out bool hidden, bool reuseExistingModule)
        {
            // Same decision with applicationCreating set to false, so the Visible attribute
            // decides whether the module is hidden.
            return CanModuleLaunchHere(moduleItem, view, out hidden, reuseExistingModule, false);
        }

        internal ModuleShould CanModuleLaunchHere(ModuleItem moduleItem, View view, out bool hidden, bool reuseExistingModule, bool applicationCreating)
		{
			// Checks run in a fixed order and the first match wins. A null module item always
			// gives NotBeLaunched with hidden set to false.
			hidden = false;
			if(moduleItem != null)
			{
				// workspace-load or copy-paste operation is in progress
				if (applicationCreating)
				{
					hidden = !moduleItem.CheckOA(ObjectAttributes.VisibleAtStartup);
				}
				else
				{
					hidden = !moduleItem.CheckOA(ObjectAttributes.Visible);
				}

				// A global singleton that is already running is never created twice. Its socket is
				// either moved here (BeTransferred) or left where it is.
				if (moduleItem.CheckOA(ObjectAttributes.IsGlobalSingleton))
				{
					IModule plugIn = Shell.Instance.GetModuleInstance(moduleItem);
					if(plugIn != null)
					{
						if(view.SearchModuleSocket(moduleItem) != null)
						{
							//is probably singleton holder and finds its socket already added to view, cannot be loaded again here
							return ModuleShould.NotBeLaunched;
						}
						//singleton should be removed from shell here and placed to view
						if(moduleItem.LaunchAsShellModule())
						{
							//is a shell module, hence keep in shell
							return ModuleShould.NotBeLaunched;
						}
						return ModuleShould.BeTransferred;
					}
				}

				// Reuse applies when the module asks for it or when the caller does. An existing
				// visible socket in the given view means the module is not launched again.
				if (moduleItem.CheckOA(ObjectAttributes.ReuseExistingInstance) || reuseExistingModule)
				{
					if (view.SearchModuleSocket(moduleItem) != null)
					{
						return ModuleShould.NotBeLaunched;
					}
				}

                // Hidden modules always come back with hidden set to true. A hidden singleton
                // holder is started in the shell instead of in the view.
                if (moduleItem.CheckOA(ObjectAttributes.Hidden))
                {
                    hidden = true;

                    if (moduleItem.CheckOA(ObjectAttributes.IsSingletonHolder))
                    {
                        return ModuleShould.BeLaunchedInShell;
                    }
                }

                // A web module that is part of the web framework and opens in a new tab on order
                // clicks is launched outside the view.
                if (moduleItem.ModuleTypeId == ClientModuleType.Web &&  moduleItem.CheckOA(ObjectAttributes.WebFramework) && moduleItem.CheckOA(ObjectAttributes.OpenInNewTabOnOrderModuleClick))
                {
                    return ModuleShould.BeLaunchedExternally;
                }

				return ModuleShould.BeLaunched;
			}
			return ModuleShould.NotBeLaunched;
		}

		internal DockingManager GetDockingManager()
		{
			return dockingManager;
		}

		internal DockingPanel SearchPanel(string moduleNameIndex)
		{
		    // Exact name match. Returns the first such panel, or null.
		    return _dockingPanels.FirstOrDefault(panel => panel.Name == moduleNameIndex);
		}

		/// <summary>
		/// Panels are matched with IsSimilarTo and documents by exact module name. Only panels
		/// holding a module count. A later visible match replaces an earlier hidden one, but among
		/// visible matches the first one found wins, and panels are checked before tabs.
		/// </summary>
		internal ModuleSocket SearchModuleSocket(ModuleItem moduleItem)
		{
			ModuleSocket foundSocket = null;
			foreach (var panel in _dockingPanels)
			{
				var socket = panel.GetModuleSocket();
				if (socket != null && socket.PlugIn.IsSimilarTo(moduleItem))
				{
                    //only return 'visible' sockets
					if (panel.DockingState == DockingPanel.State.WithModule ||
						panel.DockingState == DockingPanel.State.FloatingWithModule)
					{
                        if (foundSocket == null || !foundSocket.Visible && socket.Visible)
						{
							foundSocket = socket;
						}
					}
				}
			}

			//consider document modules again

			if (tabDocument.TabPages != null)
			{
				foreach (TabPageAdv doc in tabDocument.TabPages)
				{
					ModuleSocket socket = GetModuleSocketOnTab(doc);
					if (socket != null && socket.ModuleItem.ModuleName == moduleItem.ModuleName)
					{
                        //only return existing and 'visible' documents
						if (foundSocket == null || !foundSocket.Visible && socket.Visible)
						{
							foundSocket = socket;
						}
					}
				}
			}

			
			return foundSocket;
		}

		internal void SetSelectedModule(ModuleSocket socket)
		{
			// A panel socket is activated through the docking manager, whose activation handler
			// then updates _activeControlManual and the active module.
			foreach (DockingPanel panel in _dockingPanels)
			{
				if (socket == panel.GetModuleSocket())
				{
					dockingManager.ActivateControl(panel);
					return;
				}
			}
			if (tabDocument.TabPages != null)
			{
				foreach (TabPageAdv doc in tabDocument.TabPages)
				{
					var socketOnTab = GetModuleSocketOnTab(doc);
					// A hidden tab is never selected. In that case nothing happens and the
					// selection stays as it was.
					if (socket == socketOnTab && doc.TabVisible)
					{
						_activeControlManual = tabDocument;
						tabDocument.SelectedTab = doc;
						// Moves keyboard focus into the module's first tab stop, then sets the
						// document control as active.
						socketOnTab.SelectNextControl(socketOnTab, true, true, true, true);
						RaiseSelectedModuleChanged();
						return;
					}
				}
			}
		}

		internal ModuleSocket GetSelectedModule()
		{
			return GetActiveModuleSocket();
		}

		/// <summary>
		/// Gives each panel an Id from 1 upward by its position in the list. A null entry still
		/// uses up a number. The result is one past the last Id, for example 4 for three panels,
		/// which callers use as the Id of a panel about to be added at the end.
		/// </summary>
		internal int Renumbering()
		{
			int i = 1;
			foreach (var panel in _dockingPanels)
			{
				if (panel != null)
				{
					panel.Id = i;
				}
				i++;
			}
			return i;
		}

		internal void Clear()
		{
			// Marks that the view is being cleared, which stops the suspend/resume sweep for
			// documents while panels and tabs are torn down.
			_isBeingCleared = true;
            
            // The first pass deletes panels that are empty or hold a hidden socket. The index
            // moves on only when a panel is kept, because DeletePanel removes the panel from the
            // list and the next one moves into its place.
            int i = 0;
            while (_dockingPanels.Count > i)
            {
                if (_dockingPanels[i] != null)
                {
                    if (_dockingPanels[i].DockingState == DockingPanel.State.NoModule || _dockingPanels[i].GetModuleSocket() == null || !_dockingPanels[i].GetModuleSocket().Visible)
                    {
                        DeletePanel(_dockingPanels[i]);
                    }
                    else
                    {
                        i++;
                    }
                }
                else
                {
                    i++;
                }
            }
			// The second pass deletes whatever panels remain, always taking the first one, because
			// each deletion shortens the list.
			while (_dockingPanels.Count > 0)
			{
				DeletePanel(_dockingPanels[0]);
			}
			_dockingPanels.Clear();

			if (tabDocument.TabPages != null)
			{
				// Iterates over a copy of the tab list, because DeleteDocument removes each tab
				// from the collection.
				foreach (TabPageAdv doc in tabDocument.TabPages.Cast<TabPageAdv>().ToList())
				{
					DeleteDocument(GetModuleSocketOnTab(doc));
				}
			}

			_formerDocuments.Clear();
			_abandonedDocuments.Clear();
			_activeControlManual = null;

			_isBeingCleared = false;
		}

		private void RemoveUnusedPlaceHolderPanels(ModuleItem moduleItem)
		{
			bool displayingAtLeastOne = false;
			var toBeDeleted = new List<DockingPanel>();
			foreach (var panel in _dockingPanels)
			{
				// Panels belong to a module when their name starts with the module name. Those
				// without a socket are candidates for deletion.
				if (panel.Name.StartsWith(moduleItem.ModuleName))
				{
					if (panel.GetModuleSocket() != null)
					{
						displayingAtLeastOne = true;
					}
					else
					{
						toBeDeleted.Add(panel);
					}
				}
			}

			// The order after Sort depends on how DockingPanel compares itself. Among the empty
			// candidates, one placeholder survives only when no panel of the module is displayed.
			// For example, with no displayed panel and two empty placeholders, the first is kept
			// and the second is deleted.
			toBeDeleted.Sort();
			foreach (var panel in toBeDeleted)
			{
				if (panel.DockingState == DockingPanel.State.NoModule)
				{
					if (displayingAtLeastOne)
					{
						DeletePanel(panel);
					}
					displayingAtLeastOne = true;
				}
			}
			Debug_ShowPanelInfo();
		}

		private void DeletePanel(DockingPanel panel)
		{
			// Does nothing for a null panel.
			if (panel == null)
			{
				return;
			}

			ModuleSocket socket = panel.GetModuleSocket();

			// The docking manager cleanup runs only after the stored layout is loaded. Before
			// that, the panel is only taken out of the list and disposed.
			if (_initialDockingStateLoaded)
			{

				if (socket != null)
				{
					// A singleton module is not disposed with its panel. When the module is a
					// singleton holder, or another holder of the global singleton exists, the
					// socket is handed back to the shell under the panel's caption.
					if (socket.ModuleItem.CheckOA(ObjectAttributes.IsGlobalSingleton) || socket.ModuleItem.CheckOA(ObjectAttributes.IsSingletonHolder))
					{
						//if local singleton holder is removed by user and module is global singleton and at least one of same module present in other view
						panel.SingletonHolder = false;
						if (socket.ModuleItem.CheckOA(ObjectAttributes.IsSingletonHolder) || Shell.Instance.IsGlobalSingletonHolderPresent(socket.ModuleItem))
						{
							//socket's singleton holder/shell module is already locked from its hiding by view docking.
							panel.ReleaseModuleSocket();
							Shell.Instance.AddShellModule(socket, dockingManager.GetDockLabel(panel),false,false);
							socket = null;
						}
					}
				}
				// Hides and shrinks the panel and unregisters it, so it leaves no empty space in
				// the layout.
				panel.DockingState = DockingPanel.State.NoModule;
				dockingManager.SetAutoHideMode(panel, false);
				dockingManager.SetDockVisibility(panel, false);
				panel.SetBounds(0, 0, 0, 0);
				dockingManager.SetEnableDocking(panel, false);
				this.Controls.Remove(panel);
			}

			// Only a socket still owned here is removed from module linking. A socket handed to
			// the shell keeps its group.
			if (socket != null)
			{
				Shell.Instance.ModuleLinkingGroups.Remove(socket.PlugIn);
			}
			
			_dockingPanels.Remove(panel);
			panel.Dispose();
		}

		private DockingPanel GetActivePanel()
		{
            // A panel counts as active only while it is visible in the dock layout.
            DockingPanel activePanel = dockingManager.ActiveControl as DockingPanel;
            if(activePanel != null && dockingManager.GetDockVisibility(activePanel))
            {
                return activePanel;
            }
            return null;
		}

		internal void AddNewModule(ModuleSocket socket, bool hide, string caption, bool initialize, ControlLocation callerLocation)
		{
		    if (socket == null) 
                return;

			// Placement order: a module that was a document before goes to a tab. Otherwise it is
			// tabbed into an existing parent panel. Failing both, the module's DefaultDocking
			// decides between a document and a new panel.
			ModuleItem moduleItem = socket.ModuleItem;
			bool placed = false;
			if (HasDocumentParent(moduleItem))
			{
				AddDocument(socket, hide, caption);
				placed = true;
			}
			else
			{
                var panel = GetParentPanel(moduleItem);
				if (panel != null)
				{
					// dock onto parent panel, except for document-window module items
					AddPanel(socket, hide, caption, callerLocation, false, false, panel.FullScreen);
					placed = true;
				}
			}

			if (!placed)
			{
				if (moduleItem.DefaultDocking == PanelCreationModes.Document)
				{
					AddDocument(socket, hide, caption);
				}
				else
				{
					AddPanel(socket, hide, caption, callerLocation, false, false, false);
				}
			}

            if (initialize)
            {
                try
                {
                    InitializeModuleSocket(socket);
                }
                catch (Exception e)
                {
                    // NullReferenceException is handled like a normal failure even when
                    // IsFatalException would count it as fatal. The module's host, either a panel
                    // or a tab, is removed and the user sees an error.
                    if (Util.IsFatalException(e) && !(e is NullReferenceException))
                    {
                        throw;
                    }
                    Log.Error(Name + ".AddNewModule() - Module failed to initialize (" + socket.ModuleItem.ModuleName + ")", e);
                    var panel = socket.Parent as DockingPanel;
                    if (panel != null)
                    {
                        DeletePanel(panel);
                    }
                    else
                    {
                        DeleteDocument(socket);
                    }
                    UserMessage.Error(Resources.Shell.Strings.ViewErrorInitializeModule, e);
                }
            }

		    // Runs even after a failed start. The deleted socket then matches no panel or tab, so
		    // the selection does not change.
		    SetSelectedModule(socket);
		}

		private DockingPanel AddPanel(ModuleSocket socket, bool hide, string caption = "", ControlLocation callerLocation = null, bool forceNewFloating = false, bool forceNewFullScreen = false, bool forceNew = false)
		{
			bool newPanel = false;
			bool noModuleDockingPanel = false;
			DockingPanel dockingPanel = null;

			ModuleSize size;

			// The module's own preferred size wins over the module item's default size. A side
			// under 10 pixels falls back to 300 wide or 200 high, so 5x150 becomes 300x150.
			if (socket.PlugIn != null && socket.PlugIn.DisplayComponent.ModulePreferredSize != ModuleSize.Empty)
			{
				size = socket.PlugIn.DisplayComponent.ModulePreferredSize;
			}
			else
			{
				size = socket.ModuleItem.DefaultSize;
			}

			if (size.Width < 10)
			{
				size.Width = 300;
			}
			if (size.Height < 10)
			{
				size.Height = 200;
			}

			// A parent panel is used only when nothing forces a new window and the module is not
			// hidden.
			if (!forceNewFloating && !forceNewFullScreen && !hide && !forceNew)
			{
                //FloatingModules can never be childern 
                //of docking panels
                var panel = GetParentPanel(socket.ModuleItem);
				if (panel != null)
				{
					// A full-screen module may not join a visible parent. Otherwise, a visible
					// parent gets the module as a new tab beside it.
					if ((socket.ModuleItem.DefaultDocking & PanelCreationModes.FullScreen) == 0 ||
						!dockingManager.GetDockVisibility(panel))
					{
						if (dockingManager.GetDockVisibility(panel))
						{
							dockingPanel = new DockingPanel(socket);
							newPanel = true;
							// The Id is set before the panel is added, so it equals the position
							// the panel will have at the end of the list.
							dockingPanel.Id = Renumbering();

							// Keeps the suspend/resume sweep from running on the half-docked tab
							// group while DockControl raises its events.
							_isDockingToParent = true;
							dockingManager.DockControl(dockingPanel, panel, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 100);
							_isDockingToParent = false;
				
							dockingManager.ActivateControl(dockingPanel);
						}
						else
						{
							// A hidden parent with no socket is an empty placeholder, and the
							// module moves into it and keeps the stored position. A hidden parent
							// that is still occupied makes a new panel instead.
							if (panel.GetModuleSocket() == null)
							{
								dockingPanel = panel;
								dockingPanel.SetModuleSocket(socket);
                                dockingManager.SetDockVisibility(panel, true);
                                // A floating placeholder opened from another module is moved next
                                // to the caller. The border width is the floating form's width
                                // minus the panel width, so the position accounts for the frame.
                                if (callerLocation != null && (socket.ModuleItem.DefaultDocking & PanelCreationModes.Floating) != 0 && dockingManager.IsFloating(panel))
							    {
							        int borderWidth = 0;
							        var formFloatingHost = dockingPanel.Parent == null ? null : dockingPanel.Parent.FindForm();
							        if (formFloatingHost != null)
							        {
							            borderWidth = formFloatingHost.Bounds.Width - dockingPanel.Width;
							        }
							        var location = UIHelper.GetModuleLocation(dockingPanel.Size, callerLocation, borderWidth);
                                    if (location != Point.Empty)
                                    {
                                        // On .NET 4 targets, fixed tool-window and dialog frames
                                        // get a 5-pixel offset on both axes.
                                        if (UIHelper.TargetsNet40() && formFloatingHost != null && (formFloatingHost.FormBorderStyle == FormBorderStyle.FixedToolWindow || formFloatingHost.FormBorderStyle == FormBorderStyle.FixedDialog))
                                        {
                                            location.Offset(5,5);
                                        }
                                        var modulePosition = new Rectangle(location.X, location.Y, dockingPanel.Size.Width, dockingPanel.Size.Height);
                                        dockingManager.FloatControl(dockingPanel, modulePosition, true);
                                    }
							    }
								RestoreFullScreenBounds(dockingPanel);
							}
							else
							{
								noModuleDockingPanel = true;
							}
						}
					}
					else
					{
						noModuleDockingPanel = true;
					}
				}
				else
				{
					noModuleDockingPanel = true;
				}
			}
			else
			{
				noModuleDockingPanel = true;
			}

			// Covers every case that needs a new panel: forced creation, hidden modules, no
			// parent, or a parent that cannot take the module.
			if (noModuleDockingPanel)
			{
				dockingManager.SuspendLayout();

				//add panel to free space, or on a new floatingWindow
				dockingPanel = new DockingPanel(socket);
				dockingManager.SetEnableDocking(dockingPanel, true);
				newPanel = true;
				dockingPanel.Id = Renumbering();

				if ((socket.ModuleItem.DefaultDocking & PanelCreationModes.FullScreen) != 0 || forceNewFullScreen)
				{
					// Centres the module on the shell. For example, a shell at Left 100 and 1200
					// wide with a 300-wide module gives a left edge of 100 + 450 = 550.
					var position = new Rectangle(Shell.Instance.Left + (Shell.Instance.Width - size.Width) / 2, Shell.Instance.Top + (Shell.Instance.Height - size.Height) / 2, size.Width, size.Height);
					dockingPanel.AlwaysFloat = true;
				    dockingPanel.FullScreen = true;
					// DocumentCapable modules go back to a document tab when full screen ends.
					// Others go back to floating.
					dockingPanel.FullScreenRestore = socket.ModuleItem.CheckOA(ObjectAttributes.DocumentCapable) ? DockingPanel.FullScreenRestoreState.Document : DockingPanel.FullScreenRestoreState.Floating;

					// Somewhere, something is broken, and as a of result of that, the docking panel enters a semi-fullscreen 
					// state when floated, with invalid initial bounds, when we explicitly set the floating position through
					// the Bounds property. A workaround is to *temporarily turn off* the behaviour where the docking manager
					// automatically assigns *visibility* to the docking panel as it being floated.
					var visibility = ((FieldInfo)(dockingManager).GetType().GetField("bLoadVisibility", BindingFlags.Instance | BindingFlags.NonPublic));
					// The field is found by reflection and may not exist. In that case the float
					// happens with the library's normal visibility handling.
					if (visibility != null) visibility.SetValue(dockingManager, false);
					dockingManager.FloatControl(dockingPanel, position, true);
					if (visibility != null) visibility.SetValue(dockingManager, true);
					dockingPanel.Visible = true;

					// For some reason, the above workaround leaves the floating window in a semi-maximized state, and the following
					// code will correct the doing.
					if(visibility != null && (dockingPanel.Parent).FindForm() is FloatingForm)
					{
						RestoreFullScreenBounds(dockingPanel);
						var floating = (FloatingForm)(dockingPanel.Parent).FindForm();
						floating.Enable();
						SetWindowFullScreen(dockingPanel);
					}
					
					dockingManager.ActivateControl(dockingPanel);
				}
				else if ((socket.ModuleItem.DefaultDocking & PanelCreationModes.Floating) != 0 || forceNewFloating)
				{
                    // Floating modules are centred on the shell by default. A caller location,
                    // when it gives a point, moves the window next to the caller.
                    var position = new Rectangle(Shell.Instance.Left + (Shell.Instance.Width - size.Width) / 2, Shell.Instance.Top + (Shell.Instance.Height - size.Height) / 2, size.Width, size.Height);
				    if (callerLocation != null)
				    {
                        var estimatedBorderWidth = IsWindows10OrNewer ? 2 : 16; //Syncfusion returns larger border widths from Application.Mainwindow.Width than actual title bar width
				        var location = UIHelper.GetModuleLocation(SizeMatters.ToSize(size), callerLocation, estimatedBorderWidth);
                        if (location != Point.Empty)
				        {
                            position = new Rectangle(location.X, location.Y, size.Width, size.Height);
				        }
				    }

					dockingPanel.AlwaysFloat = true;
					// A hidden floating module is never floated. It only gets its size, so showing
					// it later uses that size.
					if (!hide)
					{
						dockingManager.FloatControl(dockingPanel, position, true);
						dockingPanel.Visible = true;
					}
					dockingManager.SetControlSize(dockingPanel, SizeMatters.ToSize(size));
				}
				else
				{
					if (!hide)
					{
                        // Neither floating nor full screen, the module is docked to one edge of
                        // the view. GetModuleDockingStyle picks the edge.
                        dockingManager.DockControl(dockingPanel, this, GetModuleDockingStyle(socket), 350);
					    dockingManager.SetControlSize(dockingPanel, SizeMatters.ToSize(size));
                    }
				}
				dockingManager.ResumeLayout();
			}

			// Hidden is set before visibility changes, so dockingManager_DockVisibilityChanged
			// sees a hidden module and does not treat the hide as the user closing it.
			dockingPanel.Hidden = hide;
			dockingManager.SetDockVisibility(dockingPanel, !hide);
			
			SetPanelWindowProperties(dockingPanel);

			// Only panels created here are added to the list. A reused placeholder is already in
			// it.
			if (newPanel)
			{
				_dockingPanels.Add(dockingPanel);
			}

			if (string.IsNullOrEmpty(caption))
			{
				caption = socket.ModuleItem.DisplayName;
			}
			dockingManager.SetDockLabel(dockingPanel, caption);

			// The panel host and dialog handler are set again because the socket may come from a
			// tab or from another view.
			socket.Host = _plugInHostHelper;
			socket.SetDialogEnteredHandler(ModuleSocket_DialogEntered);

			// Runs after the socket is placed, so the new panel counts as displayed and spare
			// placeholders of the same module can go.
			RemoveUnusedPlaceHolderPanels(socket.ModuleItem);
			if (!SkipViewChangedEvent(socket))
			{
				RaiseViewHasChanged();
			}
			return dockingPanel;
		}

        private IModule InitializeModuleSocket(ModuleSocket socket, bool suspended = false)
        {
            // Returns the plug-in that was started, or null when the socket or plug-in is null.
            // suspended lets a background tab start already suspended.
            IModule plugIn = null;
            if (socket != null)
            {
                plugIn = socket.PlugIn;
                if (plugIn != null)
                {
                    plugIn.Initialize(suspended);
                }
            }

            return plugIn;
        }

		private DockingPanel GetParentPanel(ModuleItem moduleItem)
		{
			// Toolbar-like modules with their own message handling never join a parent.
			if (moduleItem.CheckOA(ObjectAttributes.FrameworkWithModuleMessageHandling))
			{
				return null;
			}
			// Floating modules never get a parent panel either. The reason is given in the comment
			// that follows.
			if ((moduleItem.DefaultDocking &  PanelCreationModes.Floating) != 0)
			{
				//Syncfusion ver. 9.2.0.23 is not functional with child sockets within floating panels.
				return null;
			}
			return GetParentPanel(moduleItem.ModuleName);
		}

		private DockingPanel GetParentPanel(string moduleName)
		{
			DockingPanel parentPanel = null;
			// The parent prefix is the name up to its last dot. For "A.B" that is "A". A name
			// without a dot uses the whole name.
			int dotPosition = moduleName != null ? moduleName.LastIndexOf('.') : -1;

            //parent with winform parent search
            string shortParentName  = moduleName != null && dotPosition > 0 ? moduleName.Substring(0, dotPosition) : moduleName;
            int highestWeightNumber = 0;
			bool isWFParent = false;

			// Searches the docking manager's own controls. A name matches the prefix anywhere in
			// it, not only at its start, and the number after the last dot is its weight.
			foreach (DockingPanel panel in Util.Enumerate(dockingManager.Controls))
			{
				string name = panel.Name;

                //search for parent with winform parent
                if (name.IndexOf(moduleName + ".", StringComparison.InvariantCulture) != -1)
			    {
                    string tmp = name.Remove(0, name.LastIndexOf('.') + 1);
                    int weigth;
			        if (int.TryParse(tmp, out weigth)
			            && (!isWFParent || weigth > highestWeightNumber))
			        {
			            parentPanel = panel;
			            isWFParent = true;
						highestWeightNumber = weigth;
			        }
			    }
                else if (!isWFParent && (name.IndexOf(shortParentName + ".", StringComparison.InvariantCulture) != -1)) //search for module panel parent 
                {
                    string tmp = name.Remove(0, name.LastIndexOf('.') + 1);
                    int weigth;
                    if (int.TryParse(tmp, out weigth) && weigth > highestWeightNumber)
                    {
                        parentPanel = panel;
						highestWeightNumber = weigth;
                    }
                }
			}
			
			return parentPanel;
		}

		internal IModule GetActiveModule()
		{
			var socket = GetActiveModuleSocket();
			if (socket != null)
			{
				return socket.PlugIn;
			}
			return null;
		}

		internal ModuleSocket GetActiveModuleSocket()
		{
			ModuleSocket socket = null;

			// Resolution order: the socket itself, then a socket parent, then the selected tab's
			// socket when the document control is active, then a panel's socket. Anything else
			// gives null.
			if (_activeControlManual != null)
			{
				System.Windows.Forms.Control activeparent = _activeControlManual.Parent;
				if (_activeControlManual is ModuleSocket)
				{
					return _activeControlManual as ModuleSocket;
				}
				if (activeparent is ModuleSocket)
				{
					return activeparent as ModuleSocket;
				}
				if (_activeControlManual == tabDocument)
				{
					TabPageAdv activeTabPage = tabDocument.SelectedTab;
					if (activeTabPage != null)
					{
						socket = GetModuleSocketOnTab(activeTabPage);
					}
					return socket;
				}
				if (_activeControlManual is DockingPanel)
				{
					DockingPanel dp = _activeControlManual as DockingPanel;
					if (dp.GetModuleSocket() != null)
					{
						return dp.GetModuleSocket();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a value indicating whether the specified module is on this view
		/// </summary>
		/// <param name="plugIn"></param>
		/// <returns></returns>
		public bool IsModuleOnThisView(IModule plugIn)
		{
			// True when the plug-in's socket is in one of this view's tabs or panels. A plug-in
			// whose display component is not hosted in a socket gives false.
			var socket = GetModuleSocket(plugIn);
			if (socket != null)
			{
				if (tabDocument.TabPages != null)
				{
					var tabPage = tabDocument.TabPages.Cast<TabPageAdv>().FirstOrDefault(one => socket == GetModuleSocketOnTab(one));
					if (tabPage != null)
					{
						return true;
					}
				}

				var panel = _dockingPanels.FirstOrDefault(one => socket == one.GetModuleSocket());
				if (panel != null)
				{
					return true;
				}
			}
			return false;
		}

		public string GetModuleInstanceId(IModule plugIn)
		{
			// The id is the ViewID, a dot, and the tab or panel name. For example, view 7 with tab
			// "Document.Chart.0" gives "7.Document.Chart.0". FindModule reverses this.
			var socket = GetModuleSocket(plugIn);
			if (socket != null)
			{
				if (tabDocument.TabPages != null)
				{
					var tabPage = tabDocument.TabPages.Cast<TabPageAdv>().FirstOrDefault(one => socket == GetModuleSocketOnTab(one));
					if (tabPage != null)
					{
						return ViewID.ToString(CultureInfo.InvariantCulture) + "." + tabPage.Name;
					}
				}

				var panel = _dockingPanels.FirstOrDefault(one => socket == one.GetModuleSocket());
				if (panel != null)
				{
					return ViewID.ToString(CultureInfo.InvariantCulture) + "." + panel.Name;
				}
			}
			return null;
		}

		public IModule FindModule(string moduleInstanceId)
		{
			// Tabs are searched before panels, and only an owner that still has a socket returns a
			// module.
			if (tabDocument.TabPages != null)
			{
                var tabPage = tabDocument.TabPages.Cast<TabPageAdv>().FirstOrDefault(one => ViewID.ToString(CultureInfo.InvariantCulture) + "." + one.Name == moduleInstanceId);
				if (tabPage != null)
				{
					var socket = GetModuleSocketOnTab(tabPage);
					if (socket != null)
					{
						return socket.PlugIn;
					}
				}
			}

            var panel = _dockingPanels.FirstOrDefault(one => ViewID.ToString(CultureInfo.InvariantCulture) + "." + one.Name == moduleInstanceId);
			if (panel != null)
			{
				var socket = panel.GetModuleSocket();
				if (socket != null)
				{
					return socket.PlugIn;
				}
			}

			return null;
		}
        
        static public ModuleSocket GetModuleSocket(IModule plugIn)
        {
            // A WinForms display component finds its socket as its direct parent. Anything else
            // goes through the WPF lookup.
            if (plugIn == null) return null;

            var control = plugIn.DisplayComponent as System.Windows.Forms.Control;
            if (control != null)
            {
                return control.Parent as ModuleSocket;
            }

            return GetElementHostModuleSocket(plugIn.DisplayComponent);
        }

        /// <summary>
        /// The WPF half of GetModuleSocket, apart so that WinForms modules never load WPF.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private ModuleSocket GetElementHostModuleSocket(object displayComponent)
        {
            // For a WPF element, the HwndSource hosting it is found, its window handle is mapped
            // back to the WinForms ElementHost, and that host's parent is the socket. Any missing
            // link gives null.
            var uiElement = displayComponent as System.Windows.UIElement;
            if (uiElement != null)
            {
                var hwndSource = (HwndSource)System.Windows.PresentationSource.FromDependencyObject(uiElement);
                if (hwndSource != null)
                {
                    var elementHost = Control.FromChildHandle(hwndSource.Handle) as ElementHost;
                    if (elementHost != null)
                    {
                        return elementHost.Parent as ModuleSocket;
                    }
                }
            }

            return null;
        }

        #region debug

		static internal void Debug_WriteModule(string name, ModuleSocket socket, string type, string panelMode, bool visible, int width, int height, bool? selectedOnPanelTab = null)
		{
			string suspended = socket != null && socket.PlugIn != null ? (socket.PlugIn.ModuleIsSuspended ? "Suspended" : "Resumed") : "-";
            var moduleSuspended = "";
            // A null value leaves the tab marker empty. True marks the selected tab of a panel
            // group, and false marks a tab behind another tab.
            if (selectedOnPanelTab.HasValue)
            {
                moduleSuspended = selectedOnPanelTab.Value ? "tabbed+" : "tabbed";
            }
			string handle = socket != null && socket.IsHandleCreated ? string.Format("{0:x}", socket.Handle.ToInt64()) : "-";
			string msg;
			if (width != -1 || height != -1)
			{
				msg = string.Format("{2,-11} {1,-10} {4,-8} {7, -10} {8, -8} {3,-20} {0} (w={5}, h={6})", name, handle, type, panelMode, visible ? "visible" : "hidden", width, height, suspended, moduleSuspended);
			}
			else
			{
                msg = string.Format("{2,-11} {1,-10} {4,-8} {5, -10} {6, -8} {3,-20} {0}", name, handle, type, panelMode, visible ? "visible" : "hidden", suspended, moduleSuspended);
			}
		}


		internal void Debug_ShowPanelInfo()
		{
			// Writes the shell's module list first, then each panel, each document tab and each
			// former document name.
			Shell.Instance.DebugDisplayAllModulesFromShellList();

			foreach (var panel in _dockingPanels)
			{
				var socket = panel.GetModuleSocket();
				Debug_WriteModule(panel.Name, socket, "Panel" + (panel.SingletonHolder ? "(S)" : ""), panel.DockingState.ToString(), dockingManager.GetDockVisibility(panel), panel.Width, panel.Height, IsSelectedChildOfTabControl(socket));
			}
			if (tabDocument.TabPages != null)
			{
				foreach (TabPageAdv doc in tabDocument.TabPages)
				{
					var socket = GetModuleSocketOnTab(doc);
					Debug_WriteModule(doc.Name, socket, "Document", socket == null ? "SingletonHolder" : "", doc.TabVisible, -1, -1, null);
				}
			}

			foreach (string docName in _formerDocuments)
			{
				Debug_WriteModule(docName, null, "Document", "FormerDocument", false, -1, -1, null);
			}
		}
		#endregion 

		internal bool IsSingletonHolderPresent(ModuleItem moduleItem)
		{
			// A holder counts when a panel is flagged SingletonHolder, or when a tab has no
			// socket. Such an empty tab is a singleton placeholder, and its module name is
			// recovered from the tab name.
			var mh = ClientStation.Shell.Modules;

			foreach (var panel in _dockingPanels)
			{
				if (panel.SingletonHolder)
				{
					ModuleItem mf = mh.GetModuleItem(panel.ModuleName, true, null, true);
					if (mf != null && moduleItem.ModuleName == mf.ModuleName)
					{
						return true;
					}
				}
			}

			if (tabDocument.TabPages != null)
			{
				foreach (TabPageAdv doc in tabDocument.TabPages)
				{
					ModuleSocket socket = GetModuleSocketOnTab(doc);
					if (socket == null)
					{
						ModuleItem mf = mh.GetModuleItem(GetModuleNameFromTabPage(doc), true, null, true);
						if (mf != null && moduleItem.ModuleName == mf.ModuleName)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		internal void TransferSingletonModules()
		{
			var mh = ClientStation.Shell.Modules;

			// Moves running global singletons into this view's holder panels, then into its empty
			// placeholder tabs, setting the matching host each time. A failed transfer is only
			// logged.
			foreach (DockingPanel panel in _dockingPanels)
			{
				if (panel.SingletonHolder)
				{
					ModuleItem moduleItem = mh.GetModuleItem(panel.ModuleName, true, null, true);
					bool hidden;
					var should = CanModuleLaunchHere(moduleItem, this, out hidden, false);
					if (should == ModuleShould.BeTransferred)
					{
						string caption;
						ModuleSocket socket = TransferSocket(moduleItem, out caption);
						if (socket == null)
						{
							Log.Error("Could not transfer singleton module to view. Module: " + moduleItem.ModuleName);
						}
						else
						{
							panel.SetModuleSocket(socket);
							socket.Host = _plugInHostHelper;
							socket.SetDialogEnteredHandler(ModuleSocket_DialogEntered);
							dockingManager.SetDockLabel(panel, caption);
							SetPanelWindowProperties(panel);
						}
					}
				}
			}

			if (tabDocument.TabPages != null)
			{
				foreach (TabPageAdv doc in tabDocument.TabPages)
				{
					ModuleSocket socket = GetModuleSocketOnTab(doc);
					if (socket == null)
					{
						ModuleItem moduleItem = mh.GetModuleItem(GetModuleNameFromTabPage(doc), true, null, true);
						bool hidden;
						var should = CanModuleLaunchHere(moduleItem, this, out hidden, false);
						if (should == ModuleShould.BeTransferred)
						{
							string caption;
							socket = TransferSocket(moduleItem, out caption);
							if (socket == null)
							{
								Log.Error("Could not transfer singleton module to view. Module: " + moduleItem.ModuleName);
							}
							else
							{
								// A socket moved into a tab uses the document host, which differs
								// from the host given to panel sockets above.
								doc.Controls.Add(socket);
								socket.Host = _docPlugInHostHelper;
								socket.SetDialogEnteredHandler(ModuleSocket_DialogEntered);
								socket.Show();
								doc.Text = caption;
							}
						}
					}
				}
			}
		}

        private string GetModuleNameFromTabPage(TabPageAdv tabPage)
        {
            var moduleName = "";
            // Only names in the form "Document.<module>.<index>" are parsed. "Document.Foo.Bar.2"
            // gives "Foo.Bar". Any other name gives an empty string.
            if (tabPage != null && tabPage.Name != null && tabPage.Name.IndexOf("Document.", StringComparison.InvariantCulture) == 0)
            {
                moduleName = tabPage.Name.Substring("Document.".Length);
                int i = moduleName.LastIndexOf(".", StringComparison.InvariantCulture);
                moduleName = moduleName.Substring(0, i);
            }
            return moduleName;
        }

		internal void ResumeView()
		{
			// Singletons are pulled in first and floating panels shown next. Only then is the view
			// unsuspended and the sweeps run, so they see the final set of modules.
			TransferSingletonModules();
			ShowFloatingModules();
			_viewSuspended = false;
			SuspendResumeHiddenPanels();
			SuspendResumeHiddenDocuments();
		}
		internal void SuspendView()
		{
			// Suspends every panel and document module whether it is visible or not, after hiding
			// floating panels.
			_viewSuspended = true;
			HideFloatingModules();

		    foreach (var panel in _dockingPanels)
		    {
		        var socket = panel.GetModuleSocket();
		        if (socket != null)
		        {
		            socket.PlugIn.Suspend();
		        }
		    }

		    if (tabDocument.TabPages != null)
			{
				foreach (TabPageAdv doc in tabDocument.TabPages)
				{
					var socket = GetModuleSocketOnTab(doc);
					if (socket != null)
					{
						socket.PlugIn.Suspend();
					}
				}
			}
		}

		/// <summary>
		/// Hides Floating Modules on current view
		/// </summary>	
		internal void HideFloatingModules(bool changingView)
		{
		    // The layout is saved first, so the stored dock state still shows the floating panels
		    // as visible before they are hidden.
		    SaveViewDockState();
		    foreach (var panel in _dockingPanels)
		    {
		        // Each panel is hidden if it minimizes with the application, or if the view is
		        // being changed.
		        MinimizeFloatingModule(panel, panel.MinimizeWithApplication || changingView);
		    }
		}

        /// <summary>
        /// Hides the panel if the condition holds and the panel is floating and visible.
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="condition"></param>
        private void MinimizeFloatingModule(DockingPanel panel, bool condition)
        {
            // Applies only to panels that are floating and currently visible. They are marked
            // FloatingWithModule so ShowFloatingModules shows exactly these again, and so the
            // visibility handler does not treat the hide as a close.
            if (condition && panel != null && dockingManager.IsFloating(panel) && dockingManager.GetDockVisibility(panel))
            {
                panel.DockingState = DockingPanel.State.FloatingWithModule;
                dockingManager.SetDockVisibility(panel, false);
            }
        }

        /// <summary>
        /// Hides all Floating Modules on current view.
        /// </summary>	
        internal void HideFloatingModules()
		{
            // Switching views hides every floating panel, whatever its minimize setting.
            HideFloatingModules(true);
		}

		/// <summary>
		/// Shows all visible Floating Modules on current View
		/// </summary>
		internal void ShowFloatingModules()
		{
			// Makes sure the stored layout is applied first. After the first call this does
			// nothing.
			LoadInitialDockingState();

			foreach (var panel in _dockingPanels)
			{
				if (panel.DockingState == DockingPanel.State.FloatingWithModule)
				{
					ModuleSocket socket = panel.GetModuleSocket();
					if (socket != null)
					{
						panel.DockingState = DockingPanel.State.WithModule;
						dockingManager.SetDockVisibility(panel, true);
						RestoreFullScreenBounds(panel);
						SetWindowFullScreen(panel);
					}
				}
			}
		}

		private void RestoreFullScreenBounds(DockingPanel panel)
		{
			Form form = null;
			if (panel.Parent != null)
			{
				form = panel.Parent.FindForm();
			}
			// Only a full-screen panel that lives inside a form and has non-empty saved bounds
			// gets them back. The size is set through the docking manager and the position through
			// the form.
			if (panel.FullScreen && form != null)
			{
				var lastRestoreBounds = panel.LastRestoreBounds;
				if (panel.FullScreen && !lastRestoreBounds.IsEmpty)
				{
					// The flag is set only during the resize, so the size-change handler does not
					// clear FullScreen while the window is briefly not maximized.
					_suspendFloatingFormSizeChanged = true;

					dockingManager.SetControlSize(panel, new Size(lastRestoreBounds.Width, lastRestoreBounds.Height));
					_suspendFloatingFormSizeChanged = false;
					form.Location = lastRestoreBounds.Location;
				}
			}
		}

		#region event handling

		private void RaiseViewHasChanged(DockingPanel panel)
		{
			// Changes that touch only transient modules do not mark the view as changed.
			if (!SkipViewChangedEvent(panel))
			{
				RaiseViewHasChanged();
			}
		}

		private void RaiseViewHasChanged(ModuleSocket socket)
		{
			if (!SkipViewChangedEvent(socket))
			{
				RaiseViewHasChanged();
			}
		}

		private void RaiseViewHasChanged()
		{
		    ViewHasChanged.SafeInvoke(this, EventArgs.Empty);
		}

		private void RaiseSelectedModuleChanged()
		{
            // The event is raised first, and then the previous module is deactivated and the
            // current one activated.
            SelectedModuleChanged.SafeInvoke(this, EventArgs.Empty);
            UpdateActiveModule();
		}
 		#endregion event handling

		private void SetPanelWindowProperties(DockingPanel panel)
		{
			if (panel != null)
			{
				var tabbed = IsTabbed(panel);

				// Panels are registered with the docking manager if needed, so every property
				// setter below works on them.
				if (!dockingManager.GetEnableDocking(panel))
				{
					dockingManager.SetEnableDocking(panel, true);
				}

                var socket = panel.GetModuleSocket();
                // Without a socket, the panel's stored module name supplies the attributes for
                // buttons and icon.
                var moduleItem = socket != null ? socket.ModuleItem : ClientStation.Shell.Modules.GetModuleItem(panel.ModuleName, true, null, true);

				if (moduleItem != null)
				{
					// Close and auto-hide buttons appear only for modules that have the
					// LocalShellCommand attribute.
					dockingManager.SetCloseButtonVisibility(panel, moduleItem.CheckOA(ObjectAttributes.LocalShellCommand));
					dockingManager.SetDockIcon(panel, ClientStation.Resources.GetIconIndex(Math.Abs(moduleItem.IconId)));
					dockingManager.SetAutoHideButtonVisibility(panel, moduleItem.CheckOA(ObjectAttributes.LocalShellCommand));
				}

				UpdateFullScreenCaptionButton(panel);
			    UpdateModuleLinkingCaptionButton(panel);

				// The minimum of 50x24 applies to every panel, so a panel cannot be shrunk below
				// its caption.
				dockingManager.SetControlMinimumSize(panel, new Size(50, 24));
				if (dockingManager.IsFloating(panel))
				{
					dockingManager.SetDockAbility(panel, DockAbility.Tabbed);

					Form floatingHost = null;
					if (panel.Parent != null)
					{
						floatingHost = panel.Parent.FindForm();
					}
					if (floatingHost != null)
					{
						if (floatingHost is FloatingForm)
						{
							// Works out the frame sizes. For example, a form 316 wide with a
							// client area 300 wide has an 8-pixel border. If it is 240 high with a
							// client area 200 high, its caption bar is 240 - 200 - 16 = 24.
							var borderOffset = (floatingHost.Width - floatingHost.ClientSize.Width) / 2;
							var captionBarHeight = floatingHost.Height - floatingHost.ClientSize.Height - 2 * borderOffset;

							var topLeft = floatingHost.Location;
							var topRight = new Point(floatingHost.Location.X + floatingHost.Width, floatingHost.Location.Y + captionBarHeight);
							var match = false;
						    // The form counts as on screen when its top-left corner, or its
						    // top-right corner at caption height, lies in any screen's working
						    // area. Otherwise a non-full-screen form moves to the working area of
						    // its screen.
						    foreach (var screen in Screen.AllScreens)
						    {
						        if (screen.WorkingArea.Contains(topLeft))
						        {
						            match = true;
						            break;
						        }
						        if (screen.WorkingArea.Contains(topRight))
						        {
						            match = true;
						            break;
						        }
						    }
							if (!match && !panel.FullScreen)
							{
								floatingHost.Location = Screen.GetWorkingArea(floatingHost).Location;
							}
						}
						floatingHost.KeyPreview = true;
						floatingHost.TopMost = panel.TopMostWindow;
				
						// This method runs many times for the same form, so handlers are removed
						// before they are added again, leaving exactly one of each.
						floatingHost.KeyDown -= FloatingForm_KeyDown;
						floatingHost.Activated -= Form_Activated;
						floatingHost.SizeChanged -= FloatingForm_SizeChanged;

						floatingHost.KeyDown += FloatingForm_KeyDown;
						floatingHost.Activated += Form_Activated;
						floatingHost.SizeChanged += FloatingForm_SizeChanged;
					}

					if (socket != null && socket.PlugIn != null)
					{
						// A floating module first gets its frame style. A fixed-size module then
						// takes its preferred size, and a resizable one takes its minimum size.
						ModuleSetResizable(socket);
						if (!socket.PlugIn.DisplayComponent.ModuleResizable)
						{
							ModuleSetPreferredSize(socket);
						}
						else
						{
							ModuleSetMinimumSize(socket);
						}
					}

				}
				else if (socket != null && socket.ModuleItem.CheckOA(ObjectAttributes.FrameworkWithModuleMessageHandling))
				{
					//if Parent ToolStrip has not been RE-docked (RedockToolbars) then set these values
					//because there is no way to make sure that this panel is larger than the toolstrip 
					//they are always docked onto, because which are larger depends on the current DPI.
					dockingManager.SetDockAbility(panel, DockAbility.None);
					// Toolbar-like panels hide their caption and take their default height scaled
					// by the DPI factor. Resize freezing is lifted only for the moment the size is
					// set.
					if (panel.Parent is DockHost &&  ((DockHost)panel.Parent).InternalController is DockHostController)
					{
						var dwrc = ((DockHostController)((DockHost)panel.Parent).InternalController);
						dwrc.HideCaption = true;
						var size = socket.ModuleItem.DefaultSize;
						size.Height = (int)(UIHelper.Get96DpiScaleFactor(this).Width * size.Height);

						dockingManager.SetFreezeResize(panel, false);
						dockingManager.SetControlSize(panel, SizeMatters.ToSize(size));
						dockingManager.SetFreezeResize(panel, true);
					}
				}
				else
				{
					dockingManager.SetDockAbility(panel, DockAbility.Left | DockAbility.Right | DockAbility.Top | DockAbility.Bottom | DockAbility.Tabbed);
				}

                // Toolbar-like panels may not be docked to the outer edges. Every other panel may
                // dock to all four sides.
                if (socket != null && socket.ModuleItem.CheckOA(ObjectAttributes.FrameworkWithModuleMessageHandling))
                {
                    dockingManager.SetOuterDockAbility(panel, DockAbility.None);
                }
                else
                {
                    dockingManager.SetOuterDockAbility(panel, DockAbility.Left | DockAbility.Right | DockAbility.Top | DockAbility.Bottom);
                }

				// Float-only state is set last, after all other window properties are in place.
				SetPanelFloatOnlyState(panel);
			}
		}
		
		private void UpdateFullScreenCaptionButton(DockingPanel panel)
		{
			if (panel == null) return;
			var socket = panel.GetModuleSocket();
			// Only a resizable module that allows it gets the button. The button is found by name,
			// so it is added only once per panel.
			if (socket == null || socket.PlugIn == null || !socket.PlugIn.DisplayComponent.ModuleResizable || socket.PlugIn.SuppressFullScreenCaptionButton) return;
			var captionButtonCollection = dockingManager.GetCustomCaptionButtons(panel);
			if (captionButtonCollection == null) return;
			var fullScreenButton = captionButtonCollection["Full Screen Button"];

			if (fullScreenButton == null)
			{
				fullScreenButton = new Syncfusion.Windows.Forms.Tools.CaptionButton
				                   	{
				                   	    ImageIndex = ClientStation.Resources.GetIconIndex(SystemIcon.Font_Stretch_16),
				                   	    Name = "Full Screen Button",
				                   	    Type = CaptionButtonType.Custom,
				                   	    TransparentImageColor = Color.Transparent,
				                   	    ToolTip = UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuFullScreen) + " F11"
				                   	};
				fullScreenButton.Click += CaptionButton_FullScreen_Click;
				captionButtonCollection.Add(fullScreenButton);
			}
		}

        public void UpdateModuleLinkingCaptionButton(IModule module)
        {
            // Only modules that support module linking get a linking button. A panel socket
            // updates its caption button, and a tab socket goes to the document method.
            if (module == null || module.SupportedModuleLinkingVersion == 0) return;

            var socket = GetModuleSocket(module);
            if (socket == null) return;

            var panel = socket.Parent as DockingPanel;
            var tabPage = socket.Parent as TabPageAdv;
            if (panel != null)
            {
                UpdateModuleLinkingPanelCaptionButton(panel, module);
            }
            else if (tabPage != null)
            {
                UpdateModuleLinkingDocumentCaptionButton(tabPage, module);
            }
        }

        private void UpdateModuleLinkingCaptionButton(DockingPanel panel)
        {
            if (panel == null) return;

            var socket = panel.GetModuleSocket();
            if (socket == null || socket.PlugIn == null || socket.PlugIn.SupportedModuleLinkingVersion == 0) return;

            UpdateModuleLinkingPanelCaptionButton(panel, socket.PlugIn);
        }

        private void UpdateModuleLinkingPanelCaptionButton(DockingPanel panel, IModule module)
        {
            var captionButtonCollection = dockingManager.GetCustomCaptionButtons(panel);
            if (captionButtonCollection == null) return;

            var group = ClientStation.Shell.ModuleLinkingGroups.GetGroup(module);
            // A module with no group shows the unlinked icon.
            var iconId = @group != null ? group.IconId : ModuleLinkingIcon.Unlinked;

            var modLinkingButton = captionButtonCollection["Module Linking Button"];
            if (modLinkingButton == null)
            {
                modLinkingButton = new Syncfusion.Windows.Forms.Tools.CaptionButton
                {
                    ImageIndex = ClientStation.Resources.GetIconIndex(iconId),
                    Name = "Module Linking Button",
                    Type = CaptionButtonType.Custom,
                    TransparentImageColor = Color.Transparent,
                    ToolTip = UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuModuleLinking)
                };
                modLinkingButton.Click += CaptionButton_ModuleLinking_Click;
                captionButtonCollection.Add(modLinkingButton);
            }
            else
            {
                // An existing button only gets its new icon, and the panel's controller is told to
                // redraw so the icon appears.
                modLinkingButton.ImageIndex = ClientStation.Resources.GetIconIndex(iconId);
                var dockHost = panel.Parent as DockHost;
                if (dockHost == null) return;

                var controller = dockHost.InternalController as DockHostController;
                if (controller == null) return;

                controller.UpdateControl();
            }
        }

        private void UpdateModuleLinkingDocumentCaptionButton(TabPageAdv tabPage, IModule module)
        {
        }

		private void SetPanelFloatOnlyState(DockingPanel panel)
		{
			// Applies only to floating panels. A full-screen panel is never float-only and is
			// maximized again. Otherwise the window is restored to normal and becomes float-only
			// when it always floats or its module cannot float.
			if (panel != null && !_settingFloatOnly)
			{
				try
				{
					_settingFloatOnly = true;
					if (dockingManager.IsFloating(panel))
					{
						if (panel.FullScreen)
						{
							dockingManager.SetFloatOnly(panel, false);
							SetWindowFullScreen(panel);
						}
						else
						{
                            ModuleSocket socket = panel.GetModuleSocket();

                            // A panel without a socket counts as floatable.
                            bool floatable = socket == null || socket.ModuleItem.CheckOA(ObjectAttributes.Floatable);
				        	bool floatOnly = panel.AlwaysFloat || !floatable;
							SetWindowNormal(panel);
							dockingManager.SetFloatOnly(panel, floatOnly);
						}
					}
				}
				finally
				{
					_settingFloatOnly = false;
				}
			}
		}

		private void SetWindowFullScreen(DockingPanel panel)
		{
			// Needs a full-screen panel inside a FloatingForm. A form that is already full screen
			// is left as is.
			if (!panel.FullScreen || panel.Parent == null)
			{
				return;
			}

            var form = panel.Parent.FindForm() as FloatingForm;
            if (form != null)
			{
				if(!IsFullScreen(form))
				{
					// The border style and restore bounds are saved before maximizing, so
					// SetWindowNormal and RestoreFullScreenBounds can return the window to its old
					// frame and place.
					panel.LastFormBorderStyle = form.FormBorderStyle;
                    SetFullScreen(form, IsWebModule(panel));
					
					panel.LastRestoreBounds = form.RestoreBounds;
					var fullScreenWindowListener = new FullScreenWindowListener(form);
		        	// Asking to restore turns full screen off. A restore done on the window itself
		        	// clears the flag and sets the restore target to floating.
		        	fullScreenWindowListener.RequestRestore += (s, e) => SetPanelFullscreen(panel, false, false);
					fullScreenWindowListener.Restored += (s, e) => { if (panel.FullScreen) { panel.FullScreen = false; panel.FullScreenRestore = DockingPanel.FullScreenRestoreState.Floating; } };
				}
			}
		}

        private static void SetFullScreen(FloatingForm form, bool showCaptionBar)
        {
            // Web modules keep a caption bar. On Windows 8 or newer that means a sizable frame
            // without a minimize box, and older systems keep the current frame. Other modules
            // become borderless. Every form ends maximized.
            if (showCaptionBar)
            {
                if (IsWindows8OrNewer)
                {
                    form.FormBorderStyle = FormBorderStyle.Sizable;
					form.MinimizeBox = false;
                }
            }
            else
            {
                form.FormBorderStyle = FormBorderStyle.None;
            }
            form.WindowState = FormWindowState.Maximized;
        }

		private static bool IsFullScreen(FloatingForm form)
		{
			// Full screen means maximized with no border or with a sizable frame, the two styles
			// SetFullScreen produces.
			return form.WindowState == FormWindowState.Maximized && (form.FormBorderStyle == FormBorderStyle.None || form.FormBorderStyle == FormBorderStyle.Sizable);
		}

		private static bool IsNormalScreen(FloatingForm form)
		{
		    // The opposite state: a normal window whose frame is neither borderless nor sizable.
		    // Windows in neither state leave the panel's FullScreen flag as it is.
		    return form.WindowState == FormWindowState.Normal && form.FormBorderStyle != FormBorderStyle.None && form.FormBorderStyle != FormBorderStyle.Sizable;
		}

		private static void SetWindowNormal(DockingPanel panel)
		{
			if (panel.Parent == null)
			{
				return;
			}

			var form = panel.Parent.FindForm() as FloatingForm;
			if (form != null)
			{
				form.WindowState = FormWindowState.Normal;
                // A saved style of None is never put back, so this call does not leave a form
                // borderless.
                if (panel.LastFormBorderStyle != FormBorderStyle.None)
                    form.FormBorderStyle = panel.LastFormBorderStyle;
			}
		}

        private static bool IsWebModule(DockingPanel panel)
        {
            ModuleSocket socket = panel.GetModuleSocket();
            if (socket == null)
            {
                return false;
            }
            return (socket.ModuleItem.ModuleTypeId == ClientModuleType.Web);
        }

        #region synchronized context menu window

        internal List<IWindowMenuItemModel> GetWindowsMenu()
        {
            var contextMenu = new List<IWindowMenuItemModel>();
            // The menu starts with Close All and a separator, followed by one entry per visible
            // module numbered from 0. Each entry shows its linking group's name and icon when it
            // has one.
            var menuItemCloseAll = new WindowMenuItemModel(Resources.Shell.Strings.ContextMenuCloseAll, ClientStation.Resources.GetIconIndex(SystemIcon.Close_16), WindowMenuItemType.Command, ContextMenu_CloseAll_Click);
            contextMenu.Add(menuItemCloseAll);

            var sep1 = new WindowMenuItemModel(WindowMenuItemType.Separator);
            contextMenu.Add(sep1);

            var i = 0;
            foreach (var socket in GetVisibleModulesList())
            {
                var item = new WindowModuleMenuItemModel(i, socket, WindowMenuItemType.Command, ContextMenu_Module_Click);
                var group = ClientStation.Shell.ModuleLinkingGroups.GetGroup(socket.PlugIn);
                if (@group != null)
                {
                    item.SetGroup(@group.Name, ClientStation.Resources.GetIconIndex(@group.IconId));
                }
                contextMenu.Add(item);
                i++;
            }
            return contextMenu;
        }
        #endregion synchronized context menu window

        private bool? IsSelectedChildOfTabControl(ModuleSocket socket)
        {
            // Null means the answer does not apply: no parent, not tabbed, auto-hidden, or some
            // part of the tab structure is missing. True means the panel is the selected tab of
            // its group, and false means it is behind another tab.
            if (socket == null || socket.Parent == null)
            {
                return null;
            }

            var isChild = dockingManager.GetEnableDocking(socket.Parent) && dockingManager.IsTabbed(socket.Parent);
            if (isChild)
            {
                var panel = socket.Parent as DockingPanel;
                if (panel == null)
                {
                    return null;
                }

                var dockHost = panel.Parent as DockHost;
                if (dockHost == null)
                {
                    return null;
                }

                var controller = dockHost.InternalController as DockHostController;
                if (controller == null)
                {
                    return null;
                }

                if (controller.AutoHideMode)
                {
                    return null;
                }

                var tabController = controller.ParentController as DockTabController;
                if (tabController == null)
                {
                    return null;
                }

                var tabControl = tabController.TabControl;
                if (tabControl == null)
                {
                    return null;
                }

                var tabControlIndex = tabControl.SelectedIndex;
                if (tabControlIndex < 0)
                {
                    return null;
                }

                // The panel counts as selected when its tab position equals the group's selected
                // index.
                var panelIndex = dockingManager.GetTabPosition(panel);
                if (panelIndex < 0)
                {
                    return null;
                }

                var isSelectedChild = tabControlIndex == panelIndex;
                return isSelectedChild;
            }

            return null;
        }

        // Check if panel is a tabbed panel
        private bool IsTabbed(DockingPanel panel)
        {
            // A panel is tabbed when the controller of its DockHost belongs to a tab group.
            if (panel == null || panel.Parent == null)
            {
                return false;
            }

            var dockHost = panel.Parent as DockHost;
            if (dockHost == null)
            {
                return false;
            }

            var controller = dockHost.InternalController as DockHostController;
            if (controller == null)
            {
                return false;
            }

            if (controller.ParentController is DockTabController)
            {
                return true;
            }

            return false;
        }

        // Checks if plugin1 is on a floating form and in that case if plugin2 also is on the same form.
        internal bool IsSameGroup(IModule plugIn1, IModule plugIn2)
        {
            // Walks up from the first module's socket to its FloatingForm. If one is found before
            // the View, the second module is searched for in that form. Docked modules always give
            // false.
            Control currSocket = GetModuleSocket(plugIn1);

            while(currSocket != null && !(currSocket is View))
            {
                if(currSocket is FloatingForm)
                {
                    return IsModulePresent(currSocket, plugIn2);
                }
                currSocket = currSocket.Parent;
            }
            return false;
        }

        // Checks if module is present in current control
        private bool IsModulePresent(Control toTestIn, IModule toTestFor)
        {
            // Depth-first search for the module's display component among all nested child
            // controls.
            foreach (Control child in toTestIn.Controls)
            {
                if (child == toTestFor.DisplayComponent)
                {
                    return true;
                }
                if (IsModulePresent(child, toTestFor))
                {
                    return true;
                }
            }
            return false;
        }

        // Checks if plugin is in this view
        internal bool IsInView(IModule plugIn)
        {
            // Checks tabs first, then panels, and gives the same result as IsModuleOnThisView.
            ModuleSocket socket = GetModuleSocket(plugIn);
            if (socket != null)
            {
                if (tabDocument.TabPages != null && tabDocument.TabPages.Cast<TabPageAdv>().Any(one => socket == GetModuleSocketOnTab(one)))
                {
                    return true;
                }

                return _dockingPanels.Any(one => socket == one.GetModuleSocket());
            }
            return false;
        }

        private static bool IsWindows8OrNewer
        {
            get
            {
                var os = Environment.OSVersion;
                // Windows NT version 6.2 or higher.
                return os.Platform == PlatformID.Win32NT && (os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 2));
            }
        }

        private static bool IsWindows10OrNewer
        {
            get
            {
                var os = Environment.OSVersion;
                return os.Platform == PlatformID.Win32NT && os.Version.Major >= 10;
            }
        }

        /// <summary>
        /// Copies the view.
        /// </summary>
        /// <param name="originalView">The original view.</param>
        /// <returns>Returns a value indicating whether the view was copied succesfully.</returns>
        internal bool Copy(View originalView)
		{
			// Copies another view into this empty one. Tabs are copied first, then panels, then
			// the layout stream, so the layout finds every panel it names. Failed panels are
			// deleted and transient modules closed only afterwards.
			WasCopySuccessful = _isBeingCopied = true;

			// The name gets a "c" suffix and is cut to 40 characters. For example, a 40-character
			// name becomes 41 characters and loses its last character again.
			Name = originalView.Name + "c";
			if (Name.Length > 40)
			{
				Name = Name.Remove(40, Name.Length - 40);
			}

            const string cloneSuffix = "";
		    foreach (var key in originalView.Title.Strings.Keys)
		    {
		        var value = originalView.Title.Strings[key];
                // Each language's title is wrapped in the clone format unless the check finds that
                // format's text already in it. In that case the title is copied unchanged.
                if (value.IndexOf(Resources.Shell.Strings.ViewCloneView1.Replace("{0}", cloneSuffix), StringComparison.InvariantCulture) < 0)
                {
                    Title.Strings[key] = string.Format(Resources.Shell.Strings.ViewCloneView1, value);
                }
                else
                {
                    Title.Strings[key] = value;
                }
		    }
            Text = Title.ToString();

			ParentWorkspace = originalView.ParentWorkspace;
			ImageIndex = originalView.ImageIndex;
			
			tabDocument.SuspendLayout();

			CopyformerDocuments(originalView._formerDocuments);

            ICollection<CopyDocumentHelper> documents = originalView.GetDocumentsToCopy();
			// The selection is clamped to the documents that can be copied. For example, selected
			// index 3 with two copyable documents gives 1.
			int selectedIndex = Math.Min(originalView.tabDocument.SelectedIndex, documents.Count - 1);
			SetDocuments(documents, selectedIndex);

			tabDocument.ResumeLayout();

		    List<DockingPanel> faultyPanels;
			CopyDockingPanels(originalView._dockingPanels, out faultyPanels);

			SetStream(originalView.GetStream());

            #region Update module linking captionbuttons

		    // Linking buttons are refreshed after the panels are copied, because the copied
		    // modules join their groups during CopyDockingPanels.
		    _dockingPanels.ForEach(UpdateModuleLinkingCaptionButton);
            #endregion // Update module linking captionbuttons

		    // Toolbar-like panels get their window properties again once the copied layout is
		    // applied.
		    _dockingPanels.ForEach(panel => { var socket = panel.GetModuleSocket(); if (socket != null && socket.ModuleItem.CheckOA(ObjectAttributes.FrameworkWithModuleMessageHandling)){SetPanelWindowProperties(panel);}});

            foreach (var panel in faultyPanels)
            {
                DeletePanel(panel);
            }
            faultyPanels.Clear();

            // Transient modules are copied only to keep the layout complete and are closed at
            // once.
            _dockingPanels.ForEach(panel => { var socket = panel.GetModuleSocket(); if (socket != null && socket.ModuleItem.CheckOA(ObjectAttributes.Transient)){ModuleClose(socket);}});

            tabDocument.BringSelectedTabToView();
			_isBeingCopied = false;

            SuspendResumeHiddenPanels();
            SuspendResumeHiddenDocuments();

            return WasCopySuccessful;
        }

        private void CopyDockingPanels(IEnumerable<DockingPanel> dockpanels, out List<DockingPanel> faultyPanels)
        {
            faultyPanels = new List<DockingPanel>();
            // Each panel is cloned. A global singleton's socket is moved from the original view,
            // not duplicated, and the copy takes that socket's caption.
            foreach (var panel in dockpanels)
            {
                var copy = (DockingPanel)panel.Clone();

                string caption = dockingManager.GetDockLabel(panel);

                var socket = panel.GetModuleSocket();
                if (socket != null && socket.ModuleItem.CheckOA(ObjectAttributes.IsGlobalSingleton))
                {
                    var newSocket = TransferSocket(socket.ModuleItem, out caption);
                    copy.SetModuleSocket(newSocket);
                }

                _dockingPanels.Add(copy);
                SetPanelWindowProperties(copy);
 
                dockingManager.SetDockLabel(copy, caption);

                var copySocket = copy.GetModuleSocket();
                if (copySocket != null)
                {
                    copySocket.Host = _plugInHostHelper;
                    copySocket.SetDialogEnteredHandler(ModuleSocket_DialogEntered);

                    // Only non-singleton modules are started, because a moved singleton is already
                    // running. The copy joins the original's linking group when it has one.
                    if (!copySocket.ModuleItem.CheckOA(ObjectAttributes.IsGlobalSingleton))
                    {
                        try
                        {
                            InitializeModuleSocket(copySocket);

                            if (socket != null && socket.PlugIn != null && copySocket.PlugIn != null)
                            {
                                var moduleLinkingGroup = Shell.Instance.ModuleLinkingGroups.GetGroup(socket.PlugIn);
                                if (moduleLinkingGroup != null && moduleLinkingGroup.GroupId != -1)
                                {
                                    Shell.Instance.ModuleLinkingGroups.Add(moduleLinkingGroup.GroupId, copySocket.PlugIn);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            WasCopySuccessful = false;
                            if (Util.IsFatalException(e))
                            {
                                throw;
                            }
                            Log.Error(Name + ".CopyDockingPanels() - Panel module failed to initialize (" + copySocket.ModuleItem.ModuleName + ")", e);
                            // A panel that fails to start is only collected here. Copy deletes it
                            // after the layout is applied.
                            faultyPanels.Add(copy);
                        }
                    }
                }
            }
        }

        private ICollection<CopyDocumentHelper> GetDocumentsToCopy()
        {
            var list = new List<CopyDocumentHelper>();

            if (tabDocument.TabPages != null)
            {
                foreach (TabPageAdv tabPage in tabDocument.TabPages)
                {
                    var socket = GetModuleSocketOnTab(tabPage);
                    string name;
                    ModuleSettings settings;
                    ModuleItem moduleItem;
                    int? linkingGroupId = null;
                    if (socket != null)
                    {
                        // Transient documents are not copied.
                        if (socket.ModuleItem.CheckOA(ObjectAttributes.Transient))
                        {
                            continue;
                        }
                        name = socket.ModuleItem.ModuleName;
                        settings = socket.PlugIn.GetModuleState();
                        moduleItem = socket.ModuleItem;
                        linkingGroupId = ((IShell)socket.PlugIn.Shell).ModuleLinkingGroups.GetGroupId(socket.PlugIn);
                    }
                    else
                    {
                        // An empty singleton tab is copied as its module name only, with no
                        // settings.
                        name = GetModuleNameFromTabPage(tabPage);
                        moduleItem = ClientStation.Shell.Modules.GetModuleItem(name, true, null, true);
                        settings = null;
                    }
                    
                    var doc = new CopyDocumentHelper(name, settings, moduleItem.IconId, !tabPage.TabVisible, linkingGroupId);
                    list.Add(doc);
                }
            }

            return list;
        }

        private void SetDocuments(IEnumerable<CopyDocumentHelper> documents, int selectedIndex)
		{
            var toBeDeleted = new List<ModuleSocket>();

            foreach (var doc in documents)
		    {
                ModuleSocket socket = null;
                // Documents whose module no longer resolves are skipped.
                var moduleItem = ClientStation.Shell.Modules.GetModuleItem(doc.ModuleName, true, null, true);
		        if (moduleItem != null)
		        {
		            // Non-singleton documents get a fresh socket with a clone of the settings, so
		            // the two views do not share a settings object.
		            if (!moduleItem.CheckOA(ObjectAttributes.IsGlobalSingleton))
		            {

		                try
		                {
		                    socket = new ModuleSocket(moduleItem, _plugInHostHelper, Shell.Instance);
		                }
		                catch (Exception e)
		                {
		                    WasCopySuccessful = false;
		                    Log.Error(Name + ".SetDocuments() - Document module failed to load (" + moduleItem.ModuleName + ")", e);
		                    if (Util.IsFatalException(e))
		                    {
		                        throw;
		                    }

		                    if (socket != null && !socket.IsDisposed)
		                    {
		                        socket.Dispose();
		                    }
		                    continue;
		                }

		                ModuleSettings settings = null;
		                if (doc.ModuleSettings != null)
		                {
		                    settings = (ModuleSettings)doc.ModuleSettings.Clone();
		                }
		                socket.PlugIn.SetModuleState(settings);

		                AddDocument(socket);

						try
						{
                            
                            var tabPage = socket.Parent as TabPageAdv;
                            bool suspend = false;
                            if (tabPage != null)
                            {
                            	// Only the tab that will be selected starts running. Every other
                            	// copied document starts suspended.
                            	suspend = tabDocument.TabPages.IndexOf(tabPage) != selectedIndex;
                            }
							InitializeModuleSocket(socket, suspend);
                            if (doc.LinkingGroupId.HasValue)
                            {
                                ((IShell)socket.PlugIn.Shell).ModuleLinkingGroups.Add(doc.LinkingGroupId.Value, socket.PlugIn);
                            }
						}
						catch (Exception e)
						{
                            WasCopySuccessful = false;
							if (Util.IsFatalException(e))
							{
							    throw;
							}
                            Log.Error(Name + ".SetDocuments() - Document module failed to initialize (" + socket.ModuleItem.ModuleName + ")", e);
                            toBeDeleted.Add(socket);
                        }
		            }
		            else
		            {
		                // A global singleton gets only an empty placeholder tab named like a real
		                // document, so GetModuleNameFromTabPage and TransferSingletonModules can
		                // later find its module.
		                var tab = new TabPageAdv { Text = doc.ModuleName };
		                if (doc.IconId != 0)
		                {
		                    tab.ImageIndex = ClientStation.Resources.GetIconIndex(Math.Abs(doc.IconId));
		                }
		                tab.TabVisible = !doc.Hidden;

		                tabDocument.Controls.Add(tab);
		                tab.Name = "Document." + doc.ModuleName + "." + tabDocument.Controls.IndexOf(tab);
		                SetTabDocumentVisibility();
		            }
		        }
            }
			foreach (var socket in toBeDeleted)
			{
				DeleteDocument(socket);
			}
			toBeDeleted.Clear();

			// Failed documents are removed first, and then the clamped selection is applied.
			tabDocument.SelectedIndex = selectedIndex;
		}

		private void CopyformerDocuments(ArrayList documents)
		{
			_formerDocuments.AddRange(documents);
		}

		internal MemoryStream GetStream()
		{
			// Saves the current layout into a new stream and returns it. SetStream rewinds the
			// stream before reading, so its position does not matter to the caller.
			var ms = new MemoryStream(32767);
			var appStateSerializer = new AppStateSerializer(SerializeMode.BinaryFmtStream, ms);

			dockingManager.SaveDockState(appStateSerializer);
			appStateSerializer.PersistNow();

			return ms;
		}

		internal void SetStream(MemoryStream stream)
		{
			// Rewinds first, because the stream is usually still at the end of what was last
			// written into it.
			stream.Position = 0;
			var appStateSerializer = new AppStateSerializer(SerializeMode.BinaryFmtStream, stream);
			dockingManager.LoadDockState(appStateSerializer);
		}

		private void AddDocument(ModuleSocket socket, bool hidden = false, string caption = "")
		{
		    if (socket == null)
		        return;

		    var newTabPage = new TabPageAdv();
		    // An empty caption falls back to the module's display name.
		    if (caption.Length == 0)
		    {
		        caption = socket.ModuleItem.DisplayName;
		    }
		    newTabPage.Text = caption;
		    if (socket.ModuleItem.IconId != 0)
		    {
		        newTabPage.ImageIndex = ClientStation.Resources.GetIconIndex(Math.Abs(socket.ModuleItem.IconId));
		    }
		    socket.Dock = DockStyle.Fill;
		    newTabPage.Closing += DocumentTabPage_Closing;
		    newTabPage.Controls.Add(socket);
		    newTabPage.TabVisible = !hidden;
		    // The new tab becomes the selected one.
		    tabDocument.Controls.Add(newTabPage);
		    tabDocument.SelectedTab = newTabPage;
		    socket.Show();
		    // The name uses the tab's position when it is added. For example, a third tab holding
		    // "Chart" is named "Document.Chart.2". Placeholder tabs, instance ids and
		    // GetModuleNameFromTabPage all rely on this format.
		    newTabPage.Name = "Document." + socket.ModuleItem.ModuleName + "." + tabDocument.Controls.IndexOf(newTabPage);
		    SetTabDocumentVisibility();

		    socket.Host = _docPlugInHostHelper;
		    socket.SetDialogEnteredHandler(ModuleSocket_DialogEntered);

		    //remmeber that this document module has been a parent at least one time before
		    if (!HasDocumentParent(socket.ModuleItem))
		    {
		         _formerDocuments.Add(socket.ModuleItem.ModuleName);
		    }
		    RaiseViewHasChanged(socket);
		}

	    private void DocumentTabPage_Closing(object sender, TabPageAdvClosingEventArgs args)
	    {
	        var toClose = args.TabPageAdv;
	        var socket = GetModuleSocketOnTab(toClose);
            if (socket != null)
            {
                // Cancelling stops the tab control from removing the tab itself. Only
                // LocalShellCommand modules are then closed, and the close is deferred to
                // DeleteDocumentOnSelectedTab. That works because the close button appears only on
                // the active tab.
                args.Cancel = true; // Prevent TabControlAdv to select another tabpage

                if (socket.ModuleItem.CheckOA(ObjectAttributes.LocalShellCommand))
                {
                    // The handler is removed from this tab, so the deferred delete does not
                    // trigger it again.
                    toClose.Closing -= DocumentTabPage_Closing;
                    BeginInvoke(new MethodInvoker(DeleteDocumentOnSelectedTab));    // defer close until we get out of the event handlers
                }
            }
	    }

        private void DeleteDocument(ModuleSocket socket)
		{
		    if (socket == null)
		        return;

            if (socket.Parent is TabPageAdv)
            {
                var tab = socket.Parent as TabPageAdv;

                // A singleton document is handed to the shell, not disposed, when it is a holder
                // or another global holder exists. Its tab is removed in either case.
                if (socket.ModuleItem.CheckOA(ObjectAttributes.IsGlobalSingleton) || socket.ModuleItem.CheckOA(ObjectAttributes.IsSingletonHolder))
                {
                    //move singleton to shell
                    if (socket.ModuleItem.CheckOA(ObjectAttributes.IsSingletonHolder) || Shell.Instance.IsGlobalSingletonHolderPresent(socket.ModuleItem))
                    {
                        //socket's singleton holder/shell module is already locked from its hiding by view docking.
                        string caption;
                        TransferSocket(socket.ModuleItem, out caption);
                        socket.Host = null;
                        socket.SetDialogEnteredHandler(null);
                        Shell.Instance.AddShellModule(socket, caption, false, false);
                        socket = null;
                    }
                }

                if (socket != null)
                {
                    Shell.Instance.ModuleLinkingGroups.Remove(socket.PlugIn);
                    socket.Dispose();
                }

                // The tab is emptied before it is disposed, so a socket that was handed over is
                // not disposed with it.
                tab.Controls.Clear();
                tabDocument.Controls.Remove(tab);
                tab.Dispose();
            }

		    SetTabDocumentVisibility();
		}
        
        private void DeleteDocumentOnSelectedTab()
        {
            // Deletes the selected tab's module, then reports the change.
            var socket = GetModuleSocketOnTab(tabDocument.SelectedTab);
            DeleteDocument(socket);
            RaiseViewHasChanged(socket);
            Debug_ShowPanelInfo();
        }
        
        //Set visiblity property for this View control, according to the tab controls. 
		private void SetTabDocumentVisibility()
		{
			// The document area is shown only when at least one tab is visible.
			bool hasVisibleTab = false;
		    bool selectionChanged = false;

			if (tabDocument.TabPages != null)
			{
				if (tabDocument.TabPages.Cast<TabPageAdv>().Any(tab => tab.TabVisible))
				{
					hasVisibleTab = true;
				}
			}
			tabDocument.Visible = hasVisibleTab;

			// When the selected tab is hidden, the next visible tab to the right is selected, or
			// else the nearest to the left. For tabs visible, hidden, visible with index 1
			// selected, index 2 is picked. For visible, visible, hidden with index 2 selected,
			// index 1 is picked.
			if (tabDocument.SelectedTab != null && !tabDocument.SelectedTab.TabVisible && hasVisibleTab)
			{
				int selectedIndex = tabDocument.SelectedIndex;
				int index = selectedIndex;
				for (; index < tabDocument.TabCount; index++)
				{
					TabPageAdv tab = tabDocument.TabPages[index];
					if (tab.TabVisible)
					{
						tabDocument.SelectedIndex = index;
					    selectionChanged = true;
						break;
					}
				}
			    if (!selectionChanged)
			    {
			        for (index = selectedIndex; index >= 0; index--)
			        {
			            TabPageAdv tab = tabDocument.TabPages[index];
			            if (tab.TabVisible)
			            {
			                tabDocument.SelectedIndex = index;
			                break;
			            }
			        }
			    }
			}
			SetTabCloseButton();
		}
        
        private void SetTabCloseButton()
        {
            if (tabDocument.SelectedTab != null)
            {
                var selectedSocket = GetModuleSocketOnTab(tabDocument.SelectedTab);
                // The close button appears for placeholder tabs and for LocalShellCommand modules.
                tabDocument.ShowTabCloseButton = selectedSocket == null || selectedSocket.ModuleItem.CheckOA(ObjectAttributes.LocalShellCommand);
            }
        }

        private bool HasDocumentParent(ModuleItem moduleItem)
        {
            // Exact name match against every module that was ever a document here.
            return _formerDocuments.Cast<string>().Any(name => moduleItem.ModuleName == name);
        }
		
        private void DocumentPlugInClose(ModuleSocket socket)
		{
		    if (socket != null)
		    {
		        TabPageAdv tabPage = socket.Parent as TabPageAdv;
                // Singleton holders ignore close requests from their module.
                if (tabPage != null && !socket.ModuleItem.CheckOA(ObjectAttributes.IsSingletonHolder) )
		        {
		            if (socket.ModuleItem.CheckOA(ObjectAttributes.IsGlobalSingleton))
		            {
		                // A global singleton goes back to the shell when another holder exists,
		                // and its tab is removed without disposing the socket. Any other case
		                // deletes the document normally.
		                if (Shell.Instance.IsGlobalSingletonHolderPresent(socket.ModuleItem))
		                {
		                    string caption;
		                    TransferSocket(socket.ModuleItem, out caption);
		                    socket.Host = null;
		                    socket.SetDialogEnteredHandler(null);
		                    Shell.Instance.AddShellModule(socket, caption, false, false);
		                    tabDocument.TabPages.Remove(tabPage);
		                    tabPage.Dispose();
		                    SetTabDocumentVisibility();
		                    return;
		                }
                    }

                    DeleteDocument(socket);
		        }
		    }
            Debug_ShowPanelInfo();
		}
		
        private void DocumentPlugInSetCaption(ModuleSocket socket, string caption)
		{
            // A socket that is not in a tab leaves the caption unchanged.
            var tabPage = socket.Parent as TabPageAdv;
		    if (tabPage != null)
		    {
		        tabPage.Text = caption;
		    }
		}
		
        private string DocumentPlugInGetCaption(ModuleSocket socket)
		{
			var tabPage = socket.Parent as TabPageAdv;
			if (tabPage != null)
			{
				return tabPage.Text;
			}
			return String.Empty;
		}

		private void DocumentPlugInSetVisible(ModuleSocket socket, bool visible)
		{
            // Hiding a tab may move the selection and hide the document area, through
            // SetTabDocumentVisibility.
            var tabPage = socket.Parent as TabPageAdv;
            if (tabPage != null)
            {
                tabPage.TabVisible = visible;
                SetTabDocumentVisibility();
            }
		}

		private bool DocumentPlugInIsVisible(ModuleSocket socket)
        {
            var tabPage = socket.Parent as TabPageAdv;
            if (tabPage != null)
            {
                return tabPage.TabVisible;
            }
            return false;
		}

        private void DocumentPlugInSetMinimumSize(ModuleSocket socket)
        {
            // Not available for documents
        }

		private void DocumentPlugInSetResizable(ModuleSocket socket)
        {
            // Not available for documents
        }
        
		private void DocumentPlugInSetPreferredSize(ModuleSocket socket)
        {
            // Not available for documents
        }

        private void DocumentPluginSetFullScreen(ModuleSocket socket)
        {
            // Always converts the currently selected tab into a full-screen panel. The socket
            // argument is not used to find the tab.
            ConvertCurrentDocumentTabToFullScreen();
        }

		private void tabDocument_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Changing tabs resumes the new module and suspends the others, then sets the document
			// control as active.
			SuspendResumeHiddenDocuments();
			_activeControlManual = tabDocument;
            SetTabCloseButton();
            RaiseSelectedModuleChanged();
		}

		private void tabDocument_Click(object sender, EventArgs e)
		{
			_activeControlManual = tabDocument;
			RaiseSelectedModuleChanged();
		}

		private void tabDocument_MouseClick(object sender, MouseEventArgs e)
		{
			// A middle click on a tab whose module has the LocalShellCommand attribute closes it.
			// The close is deferred like the close button.
			if (e.Button == MouseButtons.Middle)
			{
                var point = new Point(e.X, e.Y);
                var tabPage = tabDocument.GetTabPageAdvByPoint(point);
                if (tabPage != null)
                {
                    var socket = GetModuleSocketOnTab(tabPage);
                    if (socket != null && socket.ModuleItem.CheckOA(ObjectAttributes.LocalShellCommand))
                    {
                        BeginInvoke(new MethodInvoker(() => { DeleteDocument(socket); RaiseViewHasChanged(socket); Debug_ShowPanelInfo(); }));    // defer close until we get out of the event handlers
                    }
                }
			}
        }

        private ModuleSocket GetModuleSocketOnTab(TabPageAdv tabPage)
        {
            if (tabPage != null)
            {
                // Returns the first socket child, or null for placeholder tabs and null input.
                return tabPage.Controls.OfType<ModuleSocket>().FirstOrDefault();
            }
            return null;
        }

		private void SuspendResumeHiddenDocuments()
		{
			// Nothing happens while the view is suspended, not ready, being copied or being
			// cleared.
			if (_viewSuspended || !IsReady || _isBeingCopied || _isBeingCleared)
			{
				return;
			}

			if (tabDocument.TabPages != null)
			{
				foreach (TabPageAdv doc in tabDocument.TabPages)
				{
					var socket = GetModuleSocketOnTab(doc);
					if (socket != null)
					{
						// Only the selected tab's module runs, and every other document module is
						// suspended.
						if(ReferenceEquals(tabDocument.SelectedTab, doc))
						{
							socket.PlugIn.Resume();
						}
						else
						{
							socket.PlugIn.Suspend();
						}
					}
				}
			}
		}

        private ToolStripItem[] BuildContextMenuUI(ModuleSocket socket)
        {
            // Builds the menu model for the socket and activates its panel, then turns the model
            // into menu items.
            var menuItemsModel = BuildContextMenu(socket, true);
            return ConvertToToolStripItems(menuItemsModel);
        }

        private static ToolStripItem[] ConvertToToolStripItems(IEnumerable<IWindowMenuItemModel> windowMenuItemModels)
        {
            var toolStripItems = new List<ToolStripItem>();
            foreach (var windowMenuItemModel in windowMenuItemModels)
            {
                WindowMenuItemAdapterBase windowMenuItemAdapter;

                // Separators and submenus get their own adapters. Every other item type is shown
                // as a command.
                switch (windowMenuItemModel.MenuItemType)
                {
                    case WindowMenuItemType.Separator:
                        windowMenuItemAdapter = new WindowSeparatorAdapter(windowMenuItemModel);
                        break;
                    case WindowMenuItemType.SubMenu:
                        windowMenuItemAdapter = new WindowSubMenuItemAdapter(windowMenuItemModel);
                        break;
                    default:
                        windowMenuItemAdapter = new WindowMenuItemAdapter(windowMenuItemModel);
                        break;
                }

                toolStripItems.Add(windowMenuItemAdapter.MenuUI);
            }

            return toolStripItems.ToArray();
        }

        private IEnumerable<IWindowMenuItemModel> BuildContextMenu(ModuleSocket socket, bool activateDockingPanel)
        {
            var topLevelContextMenuItems = new List<IWindowMenuItemModel>();

            // A null socket gives an empty menu.
            if (socket == null)
            {
                return topLevelContextMenuItems;
            }

            var moduleItem = socket.ModuleItem;
            DockingPanel panel = null;
            bool floatOnly = false;
            bool floatable = false;
            bool isFloating = false;

            bool autoHideMode = false;
            bool fullScreen = false;
            //visibility of autohide button
            bool autoHideButtonVisibility = false;
            bool minimizeWithApplication = true;

            floatable = moduleItem.CheckOA(ObjectAttributes.Floatable);

            // Panel-only settings keep their defaults for document sockets: not floating, not
            // auto-hidden, and minimizing with the application.
            if (socket.Parent is DockingPanel)
            {
                panel = socket.Parent as DockingPanel;
                floatOnly = panel.AlwaysFloat;
                fullScreen = panel.FullScreen;
                isFloating = dockingManager.IsFloating(panel);
                autoHideMode = dockingManager.GetAutoHideMode(panel);
                autoHideButtonVisibility = dockingManager.GetAutoHideButtonVisibility(panel);
                minimizeWithApplication = panel.MinimizeWithApplication;
            }

            // DocumentCapable modules get a Panel item that is checked while in a panel. The same
            // item turns a document into a panel or a panel back into a document.
            if (moduleItem.CheckOA(ObjectAttributes.DocumentCapable))
            {
                var panelMenu = new WindowMenuItemModel(Resources.Shell.Strings.ContextMenuPanel, ClientStation.Resources.GetIconIndex(SystemIcon.Dock_16), 
                    WindowMenuItemType.Command, 0) {Checked = socket.Parent is DockingPanel, Enabled = !fullScreen};
                if (panel == null)
                {
                    panelMenu.Execute += DocumentContextMenu_Panel_Click;
                }
                else
                {
                    panelMenu.Execute += ContextMenu_Panel_Click;
                }
                topLevelContextMenuItems.Add(panelMenu);
            }

            if (socket.PlugIn.DisplayComponent.ModuleResizable)
            {
                var fs = new WindowMenuItemModel(fullScreen ? ClientStation.Strings.ContextMenuFullScreenCollapse : ClientStation.Strings.ContextMenuFullScreen, ClientStation.Resources.GetIconIndex(fullScreen ? SystemIcon.Restore_24 : SystemIcon.Maximize_24), WindowMenuItemType.Command, ContextMenu_FullScreen_Click)
                {
                    Enabled = true,
                    ShortcutKeys = Keys.F11
                };
                topLevelContextMenuItems.Add(fs);
            }

            if (floatable)
            {
                // Auto-hide is enabled only for docked panels whose auto-hide button is shown.
                var autoHideMenu = new WindowMenuItemModel(Resources.Shell.Strings.ContextMenuAutoHide, ClientStation.Resources.GetIconIndex(SystemIcon.Task_16), 
                    WindowMenuItemType.Command, ContextMenu_AutoHide_Click) 
                  { Checked = autoHideMode, Enabled = !isFloating & autoHideButtonVisibility };
                topLevelContextMenuItems.Add(autoHideMenu);
            }
            
            // Checked when the panel always floats or the module cannot float. Enabled only for
            // floating modules that can float.
            var alwaysFloat = new WindowMenuItemModel(Resources.Shell.Strings.ContextMenuAlwaysFloat, ClientStation.Resources.GetIconIndex(SystemIcon.Float_16), 
                    WindowMenuItemType.Command, ContextMenu_AlwaysFloat_Click) { Checked = floatOnly || !floatable, Enabled = isFloating & floatable };
            topLevelContextMenuItems.Add(alwaysFloat);
            
            if (socket.PlugIn != null && socket.PlugIn.ModuleCanRename())
	        {
                var renameButton = new WindowMenuItemModel(Resources.Shell.Strings.ContextMenuChangeTitle, ClientStation.Resources.GetIconIndex(SystemIcon.Edit_16),
                    WindowMenuItemType.Command, 0);
	            if (panel == null)
	            {
	            	renameButton.Execute += DocumentContextMenu_RenameTitle_OnClick;
	            }
	            else
	            {
                    renameButton.Execute += ContextMenu_RenameTitle_OnClick;
	            }
	            renameButton.Enabled = true;
                topLevelContextMenuItems.Add(renameButton);
	        }

            // Checked for docked modules. Enabled only for floating ones, because only they can be
            // minimized with the application.
            var minDockMenu = new WindowMenuItemModel(Resources.Shell.Strings.ContextMenuMinimizeWithApplication, ClientStation.Resources.GetIconIndex(SystemIcon.MinimizeWithApplication_16), 
                    WindowMenuItemType.Command, ContextMenu_MinimizeWithApplication_Click) { Checked = !isFloating | minimizeWithApplication, Enabled = isFloating };
            topLevelContextMenuItems.Add(minDockMenu);

            // The linking submenu is built for the active module, and only when at least one group
            // exists.
            var activeModule = GetActiveModule();
            if (activeModule != null && activeModule.SupportedModuleLinkingVersion > 0)
            {
                var modulegroups = ClientStation.Shell.ModuleLinkingGroups.Groups;
                if (modulegroups.Count() != 0)
                {
                    var separateLinkin = new WindowMenuItemModel(WindowMenuItemType.Separator);
                    topLevelContextMenuItems.Add(separateLinkin);

                    var modGroup = ClientStation.Shell.ModuleLinkingGroups.GetGroup(activeModule);
                    var modIcon = modGroup != null ? modGroup.IconId : ModuleLinkingIcon.Unlinked;
                    var modLinkingContextMenu = new WindowMenuItemModel(ClientStation.Strings.ContextMenuModuleLinking, ClientStation.Resources.GetIconIndex(modIcon),
                        WindowMenuItemType.SubMenu, 0);
                    var entries = BuildModuleLinkingSubMenu(activeModule);
                    foreach (var item in entries)
                    {
                        modLinkingContextMenu.Add(item);
                    }
                    topLevelContextMenuItems.Add(modLinkingContextMenu);
                }
            }

            // Close is offered only for LocalShellCommand modules, after a separator.
            if (moduleItem.CheckOA(ObjectAttributes.LocalShellCommand))
            {
                var closeMenu = new WindowMenuItemModel(ClientStation.Strings.ContextMenuClose, ClientStation.Resources.GetIconIndex(SystemIcon.Delete_16),
                    WindowMenuItemType.Command, 0);
                var sep2 = new WindowMenuItemModel(WindowMenuItemType.Separator);
                if (panel == null)
                {
                    closeMenu.Execute += DocumentContextMenu_Close_Click;
                }
                else
                {
                    closeMenu.Execute += ContextMenu_Close_Click;
                }

                topLevelContextMenuItems.Add(sep2);
                topLevelContextMenuItems.Add(closeMenu);
            }

            // Activating the panel makes the menu handlers, which act on GetActivePanel, act on
            // this panel.
            if (activateDockingPanel && panel != null)
            {
                dockingManager.ActivateControl(panel);
            }
            return topLevelContextMenuItems;
        }

        private ToolStripItem[] BuildModuleLinkingMenuUI(IModule plugIn)
        {
            var menuItemsModel = BuildModuleLinkingSubMenu(plugIn);
            return ConvertToToolStripItems(menuItemsModel);
        }

        private IEnumerable<IWindowMenuItemModel> BuildModuleLinkingSubMenu(IModule plugIn)
        {
            var menuItems = new List<IWindowMenuItemModel>();
            // Modules without linking support get an empty submenu.
            if (plugIn == null || plugIn.SupportedModuleLinkingVersion == 0)
            {
                return menuItems;
            }

            var moduleLinkingGroupId = ClientStation.Shell.ModuleLinkingGroups.GetGroupId(plugIn);
            var groups = ClientStation.Shell.ModuleLinkingGroups.Groups;

            #region Module Linking Unlink option
            // The unlink item carries handle -1 and is enabled only when the module is in a group.
            // Each group item carries its group id and is checked for the current group.
            var gmItem = new WindowMenuItemModel(ClientStation.Strings.ContextMenuModuleLinkingUnlink, ClientStation.Resources.GetIconIndex(ModuleLinkingIcon.Unlinked), WindowMenuItemType.Command, -1);
            gmItem.Enabled = moduleLinkingGroupId.HasValue;
            gmItem.Execute += ContextMenu_ModuleGroups_Click;
            menuItems.Add(gmItem);
            #endregion // item 0: unlink option

            var separator = new WindowMenuItemModel(WindowMenuItemType.Separator);
            menuItems.Add(separator);

            #region Module Linking Groups
            if (groups.Count() != 0)
            {
                foreach (var group in groups)
                {
                    var item = new WindowMenuItemModel(group.Name, ClientStation.Resources.GetIconIndex(group.IconId), WindowMenuItemType.Command, group.GroupId)
                    {
                        Checked = moduleLinkingGroupId.HasValue && moduleLinkingGroupId == group.GroupId
                    };
                    item.Execute += ContextMenu_ModuleGroups_Click;
                    menuItems.Add(item);
                }
            }
            #endregion // Module Linking Groups

            return menuItems;
        }

        private void ContextMenu_ModuleGroups_Click(object sender, EventArgs e)
        {
            var menuItem = sender as WindowMenuItemModel;
            if (menuItem == null) return;
            
            // Acts on the active module, not on the menu's owner.
            var plugIn = GetActiveModule();
            if(plugIn == null) return;
            
            var currentModuleLinkingGroupId = ClientStation.Shell.ModuleLinkingGroups.GetGroupId(plugIn);

            // Handle -1 removes the module from its group. Any other handle moves it to that group
            // unless it is already there.
            if(menuItem.Handle == -1)
            {
                if(currentModuleLinkingGroupId.HasValue)
                    ClientStation.Shell.ModuleLinkingGroups.Remove((int) currentModuleLinkingGroupId, plugIn);
            }
            else
            {
                if (currentModuleLinkingGroupId != menuItem.Handle)
                    ClientStation.Shell.ModuleLinkingGroups.Move(menuItem.Handle, plugIn);
            }
            UpdateModuleLinkingCaptionButton(plugIn);
        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var od = tabDocument.SelectedTab;
            var socket = GetModuleSocketOnTab(od);
            // The menu is rebuilt only when the selected tab holds a module. Placeholder tabs keep
            // whatever items the strip already had.
            if (socket != null)
            {
                _activeControlManual = tabDocument;
                RaiseSelectedModuleChanged();
                e.Cancel = false;
                ContextMenuHelper.ResetContextMenu(documentContextMenuStrip);
                documentContextMenuStrip.Items.AddRange(BuildContextMenuUI(socket));
            }
        }

        private void DocumentContextMenu_Close_Click(object sender, EventArgs e)
        {
            DeleteDocumentOnSelectedTab();
        }

        private void DocumentContextMenu_Panel_Click(object sender, EventArgs e)
        {
        	// Converts the selected document into a normal panel under the tab's caption.
        	ConvertDocumentToPanel((socket, caption) => AddPanel(socket, false, caption));
        }

        private void ConvertDocumentToPanel(Func<ModuleSocket, string, DockingPanel> addPanel)
        {
            var selectedDocument = tabDocument.SelectedTab;
            if (selectedDocument != null)
            {
                var socket = GetModuleSocketOnTab(selectedDocument);
                if (socket != null)
                {
                    try
                    {
                        // Layout is suspended while the tab is removed and the panel built, and
                        // resumed in the finally block even if something fails.
                        socket.SuspendLayout();
                        // The focused inner control is remembered before the tab is removed, so
                        // focus can go back to it in the new panel.
                        var activeControlOnSocket = GetActiveControl(socket.PlugIn.DisplayComponent as System.Windows.Forms.Control);
                        var caption = selectedDocument.Text;
                        tabDocument.TabPages.Remove(selectedDocument);
                        selectedDocument.Controls.Clear();
                        selectedDocument.Dispose();
                        SetTabDocumentVisibility();
                        var addedPanel = addPanel(socket, caption);
                        if (activeControlOnSocket != null)
                            activeControlOnSocket.Focus();
                        // The module is no longer remembered as a former document, so later
                        // launches go to a panel. Only the first matching name is removed.
                        foreach (string docName in _formerDocuments)
                        {
                            if (socket.ModuleItem.ModuleName == docName)
                            {
                                _formerDocuments.Remove(docName);
                                break;
                            }
                        }
                    }
                    finally
                    {
                        socket.ResumeLayout();
                    }
                    
                }
            }
            RaiseSelectedModuleChanged();
            Debug_ShowPanelInfo();
        }

        private void ContextMenu_AutoHide_Click(object sender, EventArgs e)
        {
            var panel = GetActivePanel();
            if (panel != null)
            {
                // Toggles auto-hide for the active panel. The view-changed event is raised even
                // when no panel is active.
                dockingManager.SetAutoHideMode(panel, !dockingManager.GetAutoHideMode(panel));
            }
            RaiseViewHasChanged(panel);
        }

        private void ContextMenu_AlwaysFloat_Click(object sender, EventArgs e)
        {
            var panel = GetActivePanel();
            if (panel != null)
            {
                // Toggles always-float and applies the float-only state right away.
                panel.AlwaysFloat = !panel.AlwaysFloat;
                SetPanelFloatOnlyState(panel);
            }
            RaiseViewHasChanged(panel);
        }

        private void ContextMenu_Close_Click(object sender, EventArgs e)
        {
            var panel = GetActivePanel();
            if (panel != null)
            {
                // CloseRequested is set before the panel is hidden, so the visibility handler
                // treats the hide as a close and releases the module.
                panel.CloseRequested = true;
                dockingManager.SetAutoHideMode(panel, false);
                dockingManager.SetDockVisibility(panel, false);
            }
            _activeControlManual = null;

            RaiseViewHasChanged(panel);
        }

        private void ContextMenu_CloseAll_Click(object sender, EventArgs e)
        {
            // Close All removes every panel and document through Clear.
            Clear();
        }

        private void ContextMenu_Panel_Click(object sender, EventArgs e)
        {
            var panel = GetActivePanel();
            var socket = panel.GetModuleSocket();
            try
            {
                if (socket != null) 
                    socket.SuspendLayout();
                // Layout is suspended on the socket during the conversion and resumed in the
                // finally block.
                ConvertPanelToDocument(panel);
            }
            finally
            {
                if (socket != null) 
                    socket.ResumeLayout();
            }
            Debug_ShowPanelInfo();
        }

        private void ConvertPanelToDocument(DockingPanel panel)
        {
            if (panel != null)
            {
                // The caption is read and the socket released before the panel is hidden, so the
                // visibility handler works on a panel that no longer holds this module.
                string caption = dockingManager.GetDockLabel(panel);
                ModuleSocket socket = panel.ReleaseModuleSocket();
                dockingManager.SetAutoHideMode(panel, false);
                panel.CloseRequested = true;
                dockingManager.SetDockVisibility(panel, false);
                panel.FullScreen = false;
                if (socket != null)
                {
                    // The released socket becomes a tab under the panel's caption. Spare
                    // placeholders of the module are then removed.
                    AddDocument(socket, false, caption);

                    // remove any unused placeholder panels 
                    RemoveUnusedPlaceHolderPanels(socket.ModuleItem);
                }
            }
        }

        private void ContextMenu_MinimizeWithApplication_Click(object sender, EventArgs e)
        {
            var panel = GetActivePanel();
            if (panel != null)
            {
                panel.MinimizeWithApplication = !panel.MinimizeWithApplication;
                // The new setting takes effect at once. If the main window is minimized and the
                // panel now minimizes with it, the panel is hidden.
                MinimizeFloatingModule(panel, (ClientStation.Shell.MainWindow.WindowState == FormWindowState.Minimized && panel.MinimizeWithApplication));
                RaiseSelectedModuleChanged();
            }
        }
        
        private void ContextMenu_FullScreen_Click(object sender, EventArgs e)
        {
            var plugIn = GetActiveModule();
            if (plugIn != null)
            {
                if (plugIn.DisplayComponent.ModuleResizable)
                {
                    // Toggles through the module's own host, so panels and documents each use
                    // their own full-screen handling.
                    plugIn.Host.SetFullScreen(plugIn, !plugIn.Host.IsFullScreen(plugIn));
                }
            }
        }

        private void CaptionButton_ModuleLinking_Click(object sender, CancelEventArgs e)
        {
            var plugIn = GetActiveModule();
            if (plugIn == null || plugIn.SupportedModuleLinkingVersion <= 0) return;
            
            // Shows the linking menu at the mouse for the active module. Modules without linking
            // support do nothing.
            ContextMenuHelper.ResetContextMenu(panelContextMenuStrip);
            panelContextMenuStrip.Items.AddRange(BuildModuleLinkingMenuUI(plugIn));
            panelContextMenuStrip.Show(Control.MousePosition);
        }

        private void CaptionButton_FullScreen_Click(object sender, CancelEventArgs e)
        {
            var plugIn = GetActiveModule();
            if (plugIn != null)
            {
                if (plugIn.DisplayComponent.ModuleResizable)
                {
                    // Toggeling is postponed to avoid a bug when clicking on the maximized window instead of from a tab
                    BeginInvoke(new MethodInvoker(() => plugIn.Host.SetFullScreen(plugIn, !plugIn.Host.IsFullScreen(plugIn))));
                }
            }
        }

        private void ConvertCurrentDocumentTabToFullScreen()
        {
            // Converts the selected document into a new full-screen panel, without joining a
            // parent.
            ConvertDocumentToPanel((socket, caption) => AddPanel(socket, false, caption, null, false, true));            
        }

		private void SetPanelFullscreen(DockingPanel panel, bool wasDocument, bool isFullscreen)
		{
			if (panel != null)
			{
			    // Layout is suspended on the socket for the whole change. The focused inner
			    // control is saved so focus can return to it afterwards.
			    ModuleSocket socket = panel.GetModuleSocket();
			    try
			    {
			        if (socket != null) socket.SuspendLayout();
			        //Restore active panel if the selected control is a sub control (e.g. scanmap control) on the old socket
				    Control activeControl = GetActiveControl(panel);

				    panel.FullScreen = isFullscreen;
					if (panel.FullScreen)
					{
						// Full screen from a docked state records where to return to: a document,
						// auto-hidden or docked.
						if (!dockingManager.IsFloating(panel))
						{
							//apply full screen panel stuff

							//if the panel is auto hidden, switch it back before applying fullscreen
							//also, the dockhostcontroller returned by DockHost is invalid if auto hide mode is true
							var dockHost = panel.Parent as DockHost;
							DockHostController docController = null;
							DockHostController otherDocController = null;
							
							if (dockHost != null)
							{
								docController = dockHost.InternalController as DockHostController;
							}
							bool DM_AutoHidden = dockingManager.GetAutoHideMode(panel);

							DockTabController tabCont = null;
							if (docController != null)
							{
								tabCont = docController.ParentController as DockTabController;
							}

							panel.FullScreenRestore = wasDocument ? DockingPanel.FullScreenRestoreState.Document : DM_AutoHidden ? DockingPanel.FullScreenRestoreState.AutoHidden : DockingPanel.FullScreenRestoreState.Docked;
							
							// A tabbed panel is taken out of its tab group. If it was auto-hidden,
							// it is first pinned, and another tab's controller in the same group
							// is remembered so that tab can be auto-hidden again afterwards.
							if (tabCont != null)
							{
								
								if(DM_AutoHidden)
								{
									//find other dockhostcontroller for this tab
									var tabPages = tabCont.TabControl.TabPages;
									
									foreach(DockTabPage tabPage in tabPages)
									{
										if(tabPage.dhcClient != docController)
										{
											otherDocController = tabPage.dhcClient;
										}
									}

									docController.ToggleAutoHideMode();
									tabCont = docController.ParentController as DockTabController;
								}
								tabCont.RemoveDockHostFromTab(docController, true);
								SetPanelFloatOnlyState(panel);
							} 
							else
							{
								// A panel docked on its own is floated back to its last floating
								// position, then its form is maximized.
								dockingManager.SetAutoHideMode(panel, false);
								docController.TransitToPrevFloat(false);
								panel.FullScreen = true;

								var floatingForm = (panel.Parent).FindForm() as FloatingForm;
								if (floatingForm != null)
								{
									floatingForm.Enable();
									SetFullScreen(floatingForm, IsWebModule(panel));
								}
							}

							if(!DM_AutoHidden)
							{
								dockingManager.ActivateControl(panel);
							}

							// The other tab's auto-hide is toggled back only after this panel is
							// active, so this panel stays active.
							if(otherDocController != null)
							{
								//call this method after the other panel has been activated or this panel will be active afterwards
								otherDocController.ToggleAutoHideMode();
								dockingManager.ActivateControl(panel);
							}

						}
						else
						{
							// A panel that was already floating returns to floating, or to a
							// document.
							panel.FullScreenRestore = wasDocument ? DockingPanel.FullScreenRestoreState.Document : DockingPanel.FullScreenRestoreState.Floating;
							SetPanelFloatOnlyState(panel);
						}
					}
					else
					{
						// Ending full screen uses the recorded target. Docked and auto-hidden
						// panels go back to their dock, document panels become tabs again, and
						// floating panels get their saved bounds. Afterwards the target is reset
						// to None.
						switch (panel.FullScreenRestore)
						{
							case DockingPanel.FullScreenRestoreState.Docked:
							case DockingPanel.FullScreenRestoreState.AutoHidden:

								SetPanelFloatOnlyState(panel);

								var dockHost = panel.Parent as DockHost;

								if (dockHost != null)
								{
									//apply full screen panel stuff
									var controller = (DockHostController)dockHost.InternalController;
									controller.TransitToPrevDock();
								}

								dockingManager.SetAutoHideMode(panel, (panel.FullScreenRestore == DockingPanel.FullScreenRestoreState.AutoHidden));
								
								// When the panel goes back to auto-hide, the document area is
								// activated and focus is not restored to the hidden panel.
								if (panel.FullScreenRestore == DockingPanel.FullScreenRestoreState.AutoHidden)
								{
									dockingManager.ActivateControl(tabDocument);
									_activeControlManual = tabDocument;
									activeControl = null;
								}

								break;
							case DockingPanel.FullScreenRestoreState.Document:
								SetPanelFloatOnlyState(panel);
								ConvertPanelToDocument(panel);
								dockingManager.ActivateControl(tabDocument);
								_activeControlManual = tabDocument;
								break;
							default:
								RestoreFullScreenBounds(panel);
								SetPanelFloatOnlyState(panel);
								break;
						}

						panel.FullScreenRestore = DockingPanel.FullScreenRestoreState.None;
					}

					if (activeControl != null)
						activeControl.Focus();
			    }
			    finally
			    {
			        if (socket != null)
			            socket.ResumeLayout();
			    }
			}
		    // Raised whether or not a panel was given.
		    RaiseViewHasChanged(panel);
		}

        private static System.Windows.Forms.Control GetActiveControl(System.Windows.Forms.Control activeControl)
        {
            // Follows ActiveControl down nested containers to the innermost focused control. It
            // can return null.
            while (activeControl is ContainerControl)
            {
                activeControl = (((ContainerControl)activeControl).ActiveControl);
            }
            return activeControl;
        }
    
        private void ContextMenu_RenameTitle_OnClick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            
            var panel = GetActivePanel();
            if(panel != null)
            {
                var socket = panel.GetModuleSocket();
                
                if (socket != null)
                {
                    var plugIn = socket.PlugIn;
                    if (plugIn != null)
                    {
                        // Starts from the module's own title, or from its display name when the
                        // title is empty. On OK the module takes the new title and the panel label
                        // shows it.
                        using (ChangeModuleTitle rename = new ChangeModuleTitle())
                        {
                            if (plugIn.ModuleTitle != null && plugIn.ModuleTitle.Text.Length > 0)
                            {
                                rename.MultilingualTitle = plugIn.ModuleTitle;
                            }
                            else
                            {
                                rename.MultilingualTitle.Text = rename.Title = socket.ModuleOverridableDisplayName;
                            }
                            if (DialogResult.OK == rename.ShowDialog(this))
                            {
                                plugIn.ModuleTitle = rename.MultilingualTitle;
                                string title = socket.ModuleOverridableDisplayName;
                                if (plugIn.ModuleTitle != null && plugIn.ModuleTitle.Text.Length > 0)
                                {
                                    title = plugIn.ModuleTitle.Text;
                                }
                                ModuleSetCaption(socket, title);
                            }
                        }
                    }
                }
            }
            RaiseViewHasChanged(panel);
            Cursor.Current = Cursors.Default;
        }

        private void DocumentContextMenu_RenameTitle_OnClick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            var selectedDocument = tabDocument.SelectedTab;
            if (selectedDocument != null)
            {
                var socket = GetModuleSocketOnTab(selectedDocument);

                if (socket != null)
                {
                    var plugIn = socket.PlugIn;
                    if (plugIn != null)
                    {
                        // Same dialog for a document. The result goes into the tab text.
                        using (var rename = new ChangeModuleTitle())
                        {
                            if (plugIn.ModuleTitle != null  && plugIn.ModuleTitle.Text.Length > 0)
                            {
                                rename.MultilingualTitle = plugIn.ModuleTitle;
                            }
                            else
                            {
                                rename.MultilingualTitle.Text = rename.Title = socket.ModuleOverridableDisplayName;
                            }
                            if (DialogResult.OK == rename.ShowDialog(this))
                            {
                                plugIn.ModuleTitle = rename.MultilingualTitle;
                                string title = socket.ModuleOverridableDisplayName;
                                if (plugIn.ModuleTitle != null && plugIn.ModuleTitle.Text.Length > 0)
                                {
                                    title = plugIn.ModuleTitle.Text;
                                }
                                DocumentPlugInSetCaption(socket, title);
                            }
                        }
                    }
                }
                RaiseViewHasChanged(socket);
            }
            Cursor.Current = Cursors.Default;
        }

        private void ContextMenu_Module_Click(object sender, EventArgs e)
        {
            var tagObj = sender as WindowModuleMenuItemModel;
            if (tagObj != null)
            {
                // The menu may be out of date, so the socket is selected only if it is still
                // visible.
                if (GetVisibleModulesList().Contains(tagObj.ModuleSocket))
                {
                    SetSelectedModule(tagObj.ModuleSocket);
                }
            }
        }

        internal List<ModuleSocket> GetVisibleModulesList()
        {
            // Visible panels come first, then visible tabs, each only when it holds a socket.
            var modSockets = new List<ModuleSocket>();
            foreach (var panel in _dockingPanels)
            {
                if (dockingManager.GetDockVisibility(panel))
                {
                    ModuleSocket socket = panel.GetModuleSocket();
                    if (socket != null)
                    {
                        modSockets.Add(socket);
                    }
                }
            }
            if (tabDocument.TabPages != null)
            {
                foreach (TabPageAdv doc in tabDocument.TabPages)
                {
                    if (doc.TabVisible)
                    {
                        var socket = GetModuleSocketOnTab(doc);
                        if (socket != null)
                        {
                            modSockets.Add(socket);
                        }
                    }
                }
            }
            return modSockets;
        }

        private void FloatingForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys pressed in a floating window go to the shell's key actions. Handled is set from
            // the shell's answer.
            e.Handled = Shell.Instance.PerformKeyAction(e.KeyData);
        }

        private IEnumerable<DockingPanel> GetDockingPanelsFromFloatingForm(FloatingForm form)
        {
            // Finds the panels inside a floating form by looking one level into each DockHost.
            return form.Controls.OfType<DockHost>().SelectMany(dockHost => dockHost.Controls.Cast<Control>()).OfType<DockingPanel>();
        }

        private void FloatingForm_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the panel's FullScreen flag in step when the user maximizes or restores a
            // floating form. Resizes made by RestoreFullScreenBounds are ignored.
            if (_suspendFloatingFormSizeChanged)
                return;

            var form = sender as FloatingForm;
            if (form == null)
                return;

            var panels = GetDockingPanelsFromFloatingForm(form);
            foreach (var panel in panels)
            {
                if (IsFullScreen(form))
                {
                    panel.FullScreen = true;
                }
                else if (IsNormalScreen(form))
                {
                    panel.FullScreen = false;
                }
            }
        }

        private void dockingManager_DockStateChanging(object sender, DockStateChangeEventArgs arg)
        {
            foreach (Control dock in arg.Controls)
            {
                var panel = dock as DockingPanel;
                if (panel != null)
                {
                    // Runs before the library changes the dock state, so a disposed shared form is
                    // cleared first.
                    SetSharedFormToNullIfDisposed(panel);

                    var socket = panel.GetModuleSocket();
                    if (socket != null && socket.ModuleItem.CheckOA(ObjectAttributes.FrameworkWithModuleMessageHandling))
                    {
                        var host = panel.Parent as DockHost;
                        if (host != null)
                        {
                            var ctrl = host.InternalController as DockHostController;
                            if (ctrl != null)
                            {
                                // Toolbar-like panels keep their caption hidden and get drag
                                // priority 0.
                                ctrl.HideCaption = true;
                                host.DragDockInfo.nPriority = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Syncfusion doesnt nullify floating form when controller of a panel is disposed, which throws a runtime exception.
        /// This call this method before any stuff happens.
        /// </summary>
        private static void SetSharedFormToNullIfDisposed(DockingPanel panel)
        {
            // The controller's field is read by reflection. When the field or the form is missing,
            // nothing changes.
            var host = panel.Parent as DockHost;
            if (host != null)
            {
                var ctrl = host.InternalController as DockStateControllerBase;
                if (ctrl != null)
                {
                    FieldInfo fi = ctrl.GetType().GetField("m_sharedForm", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (fi != null)
                    {
                        var form = fi.GetValue(ctrl) as FloatingForm;
                        if (form != null && form.IsDisposed)
                        {
                            fi.SetValue(ctrl, null);
                        }
                    }
                }
            }
        }

        private void dockingManager_DockStateChanged(object sender, DockStateChangeEventArgs arg)
        {
            // The view-changed event is skipped only when every affected panel is transient. No
            // panels at all counts as a real change.
            bool onlyInternalChanges = true;
            bool atLeastOnePanelAffected = false;
            dockingManager.SuspendLayout();
            try
            {
                DockingPanel panel = null;
                ModuleSocket socket = null;
                foreach (var dock in arg.Controls)
                {
                    panel = dock as DockingPanel;
                    if (panel != null)
                    {
                        SetPanelWindowProperties(panel);

                        socket = panel.GetModuleSocket();
                        // Modules are told their parent changed, except during Copy.
                        if (!_isBeingCopied && socket != null && socket.PlugIn != null)
                            socket.PlugIn.ParentHierarchyChanged();

                        onlyInternalChanges &= SkipViewChangedEvent(panel);
                        atLeastOnePanelAffected = true;
                    }
                }
                // Only the last panel in the event is used to decide whether toolbars are docked
                // again.
                ModuleRedockToolbars(socket, panel);
            }
            finally
            {
                dockingManager.ResumeLayout();
            }

            // Suspend/Resume all of the docking panels
            SuspendResumeHiddenPanels();

            if (!atLeastOnePanelAffected)
            {
                onlyInternalChanges = false;
            }

            if (!onlyInternalChanges)
            {
                RaiseViewHasChanged();
            }
        }

        private void dockingManager_DockVisibilityChanged(object sender, DockVisibilityChangedEventArgs arg)
        {
            // Only a hide caused by the user or by a close request releases the module. Hides made
            // by code set panel.Hidden first, and those are ignored here.
            var panel = (DockingPanel)arg.Control;
            bool onlyInternalChanges = SkipViewChangedEvent(panel);

            // If panel is hidden by user (not by initialization), delete it if it is not a document or a shell module
            if (panel != null && !dockingManager.GetDockVisibility(panel) && !panel.Hidden)
            {
                if (arg.Action == DockingAction.Auto || panel.CloseRequested)
                {
                    var socket = panel.GetModuleSocket();
                    // Singleton holders and panels hidden with their floating windows keep their
                    // module, so ShowFloatingModules can show them again.
                    if (socket != null
                        && !socket.ModuleItem.CheckOA(ObjectAttributes.IsSingletonHolder)
                        && panel.DockingState != DockingPanel.State.FloatingWithModule
                        )
                    {
                        if (ReferenceEquals(_lastActiveModule, socket.PlugIn))
                        {
                            _lastActiveModule = null;
                        }

                        if (socket.ModuleItem != null)
                        {
                            RemoveUnusedPlaceHolderPanels(socket.ModuleItem);
                            // A global singleton goes back to the shell when another holder
                            // exists. Otherwise it is removed from module linking. The panel
                            // becomes an empty placeholder either way.
                            if (socket.ModuleItem.CheckOA(ObjectAttributes.IsGlobalSingleton))
                            {
                                panel.SingletonHolder = false;
                                if (Shell.Instance.IsGlobalSingletonHolderPresent(socket.ModuleItem))
                                {
                                    //socket's singleton holder/shell module is already locked from its hiding by view docking.
                                    panel.ReleaseModuleSocket();
                                    Shell.Instance.AddShellModule(socket, dockingManager.GetDockLabel(panel), false, false);
                                    socket = null;
                                }
                            }
                        }
                        if (socket != null)
                        {
                            Shell.Instance.ModuleLinkingGroups.Remove(socket.PlugIn);
                        }
                        panel.DockingState = DockingPanel.State.NoModule;
                        panel.CloseRequested = false;
                    }
                }
            }
            if (!onlyInternalChanges)
            {
                RaiseViewHasChanged();
            }
        }

        private void dockingManager_DockControlActivated(object sender, DockActivationChangedEventArgs arg)
        {
            // The activated control becomes the active one. A full-screen panel gets its bounds
            // and maximized form back.
            _activeControlManual = dockingManager.ActiveControl;

            var panel = _activeControlManual as DockingPanel;
            if (panel != null)
            {
                RestoreFullScreenBounds(panel);
                SetWindowFullScreen(panel);
            }
            SuspendResumeHiddenPanels();
            RaiseSelectedModuleChanged();
        }

        private void Form_Activated(object sender, EventArgs e)
        {
            _activeControlManual = dockingManager.ActiveControl;
            RaiseSelectedModuleChanged();
        }

        private void dockingManager_DockControlDeactivated(object sender, DockActivationChangedEventArgs arg)
        {
            var activeControl = arg.Control;
            var panel = activeControl as DockingPanel;
            if (panel != null)
            {
                var socket = panel.GetModuleSocket();
                if (socket != null)
                {
                    var plugIn = socket.PlugIn;
                    if (plugIn != null)
                    {
                        // Deactivating a panel also tells its module it was deactivated.
                        plugIn.ModuleDeactivated();
                    }
                }
            }
        }
        
        private void UpdateActiveModule()
        {
            // The previous module is always deactivated first, even when the same module is
            // activated again.
            if (_lastActiveModule != null)
            {
                _lastActiveModule.ModuleDeactivated();
            }
            var socket = GetActiveModuleSocket();
            if (socket != null)
            {
                var plugIn = socket.PlugIn;
                if (plugIn != null)
                {
                    plugIn.ModuleActivated();
                    _lastActiveModule = plugIn;
                }
            }
            else
            {
                _lastActiveModule = null;
            }
        }

        private void dockingManager_DockContextMenu(object sender, DockContextMenuEventArgs arg)
        {
            // Replaces the library's own caption menu with this view's menu at the mouse and
            // disposes the one the library provided.
            var panel = arg.Owner as DockingPanel;
            if (panel != null)
            {
                var socket = panel.GetModuleSocket();
                _activeControlManual = panel;
                RaiseSelectedModuleChanged();
                ContextMenuHelper.ResetContextMenu(panelContextMenuStrip);
                panelContextMenuStrip.Items.AddRange(BuildContextMenuUI(socket));
                panelContextMenuStrip.Show(Control.MousePosition);
                arg.ContextMenu.Dispose();
            }
        }

		private bool SkipViewChangedEvent(DockingPanel panel)
		{
			if (panel == null)
			{
				return false;
			}

			var socket = panel.GetModuleSocket();
			if(socket == null)
			{
				//DeleteDocument calls dockingManager_DockVisibilityChangedEvent and DockingPanel.GetModuleSocket is null.
				return panel.DockingState == DockingPanel.State.NoModule;
			}

			return SkipViewChangedEvent(socket);
		}

		private bool SkipViewChangedEvent(ModuleSocket socket)
		{
			// Only transient modules skip the view-changed event.
			if (socket == null)
			{
				return false;
			}
			
			return socket.ModuleItem.CheckOA(ObjectAttributes.Transient);
		}

		private void SuspendResumeHiddenPanels()
		{
			// Also blocked while AddPanel docks a panel into a tab group.
			if (_viewSuspended || !IsReady || _isBeingCopied || _isBeingCleared || _isDockingToParent)
			{
				return;
			}

			foreach (var panel in _dockingPanels)
			{
				var socket = panel.GetModuleSocket();
				if (socket != null && socket.PlugIn != null)
				{
                    // Tabs behind another tab are suspended. Every other panel, including those
                    // whose state is unknown, is resumed. Plug-ins are called only when their
                    // state actually changes.
                    var isSelectedChild = IsSelectedChildOfTabControl(socket);
					if (isSelectedChild.HasValue && (!isSelectedChild.Value) )
					{
						// Panel is hidden, suspend
						if (!socket.PlugIn.ModuleIsSuspended)
						{
							socket.PlugIn.Suspend();
						}
					}
					else
					{
						// Panel is visible, resume
						if (socket.PlugIn.ModuleIsSuspended)
						{
							socket.PlugIn.Resume();
						}
					}
				}
			}
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		[SuppressMessage("Microsoft.Security", "CA2123:OverrideLinkDemandsShouldBeIdenticalToBase", Justification = "Form taken care of")]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
            // transfer basic data
            info.AddValue("BasedOnWorkspaceTemplate", BasedOnWorkspaceTemplate);
            // The template fields are always written first.
            info.AddValue("BasedOnWorkspaceTemplateViewID", BasedOnWorkspaceTemplateViewID);
            info.AddValue("BasedOnWorkspaceTemplateVersion", BasedOnWorkspaceTemplateVersion);

            // special case copy & paste of workspace:  _serializationHandler has not been destroyed when we get here
		    if(!IsReady && _serializationHandler != null && _serializationHandler.Info != null)
		    {
                SerializationInfoEnumerator ie = _serializationHandler.Info.GetEnumerator();

		        while(ie.MoveNext())
		        {
		            SerializationEntry se = ie.Current;
		            if (se.Name != "BasedOnWorkspaceTemplate" && se.Name != "BasedOnWorkspaceTemplateViewID" && se.Name != "BasedOnWorkspaceTemplateVersion")
		            {
                        info.AddValue(se.Name, se.Value, se.ObjectType);
		            }
		        }
		    }
            // regular serialization
            else
            {
                var panels = new List<DockingPanel>();

                // Writes the same keys that DeSerializeView reads.
                Title.Serialize("Title_", info);
                Description.Serialize("Description_", info);

                info.AddValue("ImageId", ClientStation.Resources.GetIconId(ImageIndex));
                info.AddValue("ViewID", ViewID);
                info.AddValue("Version", Version);
                
                info.AddValue("VisibleForInstrumentTypes", VisibleForInstrumentTypes);
                info.AddValue("VisibleForTradeRegionID", VisibleForTradeRegionId);
                
                info.AddValue("FormerDocuments", _formerDocuments);

                // Transient panels are left out and the rest numbered from 1 without gaps. For
                // example, panels A, transient T, B are written as "1" for A and "2" for B, with a
                // count of 2.
                int actualPanelCount = 0;
                foreach (var panel in _dockingPanels)
                {
                    var socket = panel.GetModuleSocket();
                    if (socket != null && socket.ModuleItem.CheckOA(ObjectAttributes.Transient))
                    {
                        //panel is a spare panel that is left out of serialization
                        panels.Add(panel);
                    }
                    else
                    {
                        actualPanelCount++;
                        info.AddValue(actualPanelCount.ToString(CultureInfo.InvariantCulture), panel);
                    }
                }

                info.AddValue("DockingPanelCount", actualPanelCount);
                info.AddValue("DocumentSelectionIndex", tabDocument.SelectedIndex);

                actualPanelCount = 0;
                // Documents are numbered from 0 and transient ones are skipped. A placeholder tab
                // writes its module name with null data.
                if (tabDocument.TabPages != null)
                {
                    //skip spare documents
                    foreach (TabPageAdv tabPage in tabDocument.TabPages)
                    {
                        var socket = GetModuleSocketOnTab(tabPage);
                        if (socket == null || !socket.ModuleItem.CheckOA(ObjectAttributes.Transient))
                        {
                            info.AddValue("DocumentVisible_" + actualPanelCount, tabPage.TabVisible);
                            if (socket != null)
                            {
                                info.AddValue("Document_" + actualPanelCount, socket.ModuleItem.ModuleName);
                                info.AddValue("DocumentData_" + actualPanelCount, socket.PlugIn.GetModuleState());
                            }
                            else
                            {
                                info.AddValue("Document_" + actualPanelCount, GetModuleNameFromTabPage(tabPage));
                                info.AddValue("DocumentData_" + actualPanelCount, null);
                            }
                            actualPanelCount++;
                        }
                    }
                }
                info.AddValue("DocumentCount", actualPanelCount);
                // Only a visible view refreshes its layout stream. A hidden view writes the stream
                // it saved last.
                if (Visible)
                {
                    SaveViewDockState();
                }
                info.AddValue("DockingManager", _viewMemoryStream);
            }
		}


        internal void DebugAddXml(XmlElement parent)
        {
            // Writes a debug XML picture of the view. Every panel, tab and former document becomes
            // a module element, followed by the dock layout as XML.
            if (parent == null || parent.OwnerDocument == null) return;

            var viewElement = parent.OwnerDocument.CreateElement("view");
            parent.AppendChild(viewElement);

            ModuleSocket socket;
            foreach (var panel in _dockingPanels)
            {
                socket = panel.GetModuleSocket();
                DebugAddXmlModule(viewElement, panel.Name, socket, "Panel" + (panel.SingletonHolder ? "(S)" : ""), panel.DockingState.ToString(), dockingManager.GetDockVisibility(panel), panel.Width, panel.Height);
            }

            if (tabDocument.TabPages != null)
            {
                foreach (TabPageAdv doc in tabDocument.TabPages)
                {
                    socket = GetModuleSocketOnTab(doc);
                    DebugAddXmlModule(viewElement, doc.Name, socket, "Document", socket == null ? "SingletonHolder" : "", doc.TabVisible, -1, -1);
                }
            }

            foreach (string docName in _formerDocuments)
            {
                DebugAddXmlModule(viewElement, docName, null, "Document", "FormerDocument", false, -1, -1);
            }

            // backup current layout info
            var paOriDock = new MemoryStream();
            var paOriDockHidden = new MemoryStream();
            var listHidden = new List<DockingPanel>();

            // Transient panels are collected so the layout can also be saved without them.
            foreach (var panel in _dockingPanels)
            {
                socket = panel.GetModuleSocket();
                if (socket != null && socket.ModuleItem.CheckOA(ObjectAttributes.Transient))
                {
                   listHidden.Add(panel);
                }
            }

            var appStateSerializer = new AppStateSerializer(SerializeMode.XMLFmtStream, paOriDock);
            dockingManager.SaveDockState(appStateSerializer);
            appStateSerializer.PersistNow();

            // When transient panels exist, they are unregistered, the layout is saved again, then
            // they are registered again and the first layout is loaded back, so the view's real
            // state does not change.
            if (listHidden.Count > 0)
            {
                foreach (var panel in listHidden)
                {
                    dockingManager.SetEnableDocking(panel, false);
                }

                // backup state when some panels are hidden
                appStateSerializer = new AppStateSerializer(SerializeMode.XMLFmtStream, paOriDockHidden);
                dockingManager.SaveDockState(appStateSerializer);
                appStateSerializer.PersistNow();
            }

            string stringToInsert;

            if (listHidden.Count > 0)
            {
                paOriDockHidden.Seek(0, SeekOrigin.Begin);
                using (var sr = new StreamReader(paOriDockHidden))
                {
                    stringToInsert = sr.ReadToEnd();
                }

                foreach (var panel in listHidden)
                {
                    dockingManager.SetEnableDocking(panel, true);
                }

                paOriDock.Position = 0;
                appStateSerializer = new AppStateSerializer(SerializeMode.XMLFmtStream, paOriDock);
                dockingManager.LoadDockState(appStateSerializer);
            }
            else
            {
                paOriDock.Seek(0, SeekOrigin.Begin);
                using (var sr = new StreamReader(paOriDock))
                {
                    stringToInsert = sr.ReadToEnd();
                }
            }

            if (parent.OwnerDocument != null)
            {
                var fragment = parent.OwnerDocument.CreateDocumentFragment();
                // The saved layout text is wrapped in a syncfusion element before it is parsed as
                // XML.
                fragment.InnerXml = @"<syncfusion>" + stringToInsert + @"</syncfusion>";

                viewElement.AppendChild(fragment);
            }
        }

        private void DebugAddXmlModule(XmlElement parent, string name, ModuleSocket socket, string type, string panelMode, bool visible, int width, int height)
        {
            if (parent == null) return;
            if (parent.OwnerDocument == null) return;

            var moduleElement = parent.OwnerDocument.CreateElement("module");
            parent.AppendChild(moduleElement);

            moduleElement.SetAttribute("name", name);
            moduleElement.SetAttribute("type", type);
            moduleElement.SetAttribute("panelmode", panelMode);
            moduleElement.SetAttribute("visible", visible.ToString(CultureInfo.InvariantCulture) );

            // Width and height are written only when a size is known. -1 on both means no size.
            if (width != -1 || height != -1)
            {
                moduleElement.SetAttribute("width", width.ToString(CultureInfo.InvariantCulture));
                moduleElement.SetAttribute("height", height.ToString(CultureInfo.InvariantCulture));
            }

            if (socket != null)
            {
                // Each module setting becomes a setting element with its id, and its data as text
                // when present.
                var socketData = socket.PlugIn.GetModuleState();
                foreach (var item in socketData.SettingItems)
                {
                    if (parent.OwnerDocument != null)
                    {
                        var setting = parent.OwnerDocument.CreateElement("setting");
                        moduleElement.AppendChild(setting);
                        setting.SetAttribute("name", item.Id);
                        if (item.Data != null)
                        {
                            setting.InnerText = item.Data.ToString();
                        }
                    }
                }
            }
        }

		#region ModuleSocketToViewDelegates

		private void ModuleSocket_DialogEntered(object sender, EventArgs e)
		{
            // Avoid overwriting active module
		    if (ClientStation.Shell.IsWorkspaceClosing) return;

			var socket = sender as ModuleSocket;
			if (socket != null)
			{
                var panel = socket.Parent as DockingPanel;
				var doc = socket.Parent as TabPageAdv;
				// A dialog opened by a panel module activates that panel. One opened by a document
				// module selects its tab.
				if (panel != null)
				{
					dockingManager.ActivateControl(panel);
					_activeControlManual = dockingManager.ActiveControl;
				RaiseSelectedModuleChanged();
				}
				else if (doc != null)
				{
					_activeControlManual = tabDocument;
					tabDocument.SelectedTab = doc;
				RaiseSelectedModuleChanged();
				}
			}
		}

		private void ModuleClose(ModuleSocket socket)
		{
            // Nothing happens while the workspace is closing.
            if (!Shell.Instance.IsWorkspaceClosing)
            {
                var panel = socket.Parent as DockingPanel;
                if (panel != null)
                {
                    // For a non-holder, a global singleton goes back to the shell when another
                    // holder exists. The panel then becomes an empty, hidden placeholder.
                    if (!socket.ModuleItem.CheckOA(ObjectAttributes.IsSingletonHolder))
                    {
                        if (socket.ModuleItem.CheckOA(ObjectAttributes.IsGlobalSingleton))
                        {
                            //if local singleton holder is removed by user and module is global singleton and at least one of same module present in other view
                            {
                                panel.SingletonHolder = false;
                                if (Shell.Instance.IsGlobalSingletonHolderPresent(socket.ModuleItem))
                                {
                                    //socket's singleton holder/shell module is already locked from its hiding by view docking.
                                    panel.ReleaseModuleSocket();
                                    Shell.Instance.AddShellModule(socket, dockingManager.GetDockLabel(panel), false, false);
                                }
                            }
                        }
                        panel.DockingState = DockingPanel.State.NoModule;
                        dockingManager.SetDockVisibility(panel, false);
                    }
                    else
                    {
                        //hide the dock window wrapping the socket (only this one)
                        if (socket.ModuleItem.CheckOA(ObjectAttributes.LocalShellCommand))
                        {
                            dockingManager.SetDockVisibility(panel, false);
                        }
                    }
                }
            }
            Debug_ShowPanelInfo();
		}

		private void ModuleSetCaption(ModuleSocket socket, string caption)
		{
			if (socket.Parent != null)
			{
				// The label is set only when it differs, so no change event is raised for the same
				// text.
				string dockLabel = dockingManager.GetDockLabel(socket.Parent);
				if (dockLabel != caption)
				{
					dockingManager.SetDockLabel(socket.Parent, caption);
				}
			}
		}

		private string ModuleGetCaption(ModuleSocket socket)
		{
			if (socket.Parent == null)
			{
				return "";
			}
			return dockingManager.GetDockLabel(socket.Parent);
		}

		private void ModuleSetVisible(ModuleSocket socket, bool visible)
		{
			// Hidden modules cannot change their own visibility.
			if (socket.ModuleItem.CheckOA(ObjectAttributes.Hidden))
			{
				return;
			}

			var panel = socket.Parent as DockingPanel;
			if (panel != null)
			{
				// Hidden is set before visibility changes, so the visibility handler does not
				// treat the hide as a close.
				panel.Hidden = !visible;
				dockingManager.SetDockVisibility(socket.Parent, visible);
			}
		}

		private bool ModuleIsVisible(ModuleSocket socket)
		{
			if (socket.Parent != null)
			{
				return dockingManager.GetDockVisibility(socket.Parent);
			}
			return false;
		}

		private void ModuleSetMinimumSize(ModuleSocket socket)
		{
			if(socket == null || socket.PlugIn == null)
				return;

			var panel = socket.Parent as DockingPanel;
            if (panel == null || panel.Parent == null)
            {
                return;
            }
            // Only floating panels get a minimum size, and it is set on the floating form.
            if (dockingManager.IsFloating(panel))
            {
                Form form = panel.Parent.FindForm();
                if(form != null)
                {
                    //calculate framesize difference
                    int diffHeight = form.Size.Height - form.ClientSize.Height;
                    int diffWidth = form.Size.Width - form.ClientSize.Width;

                    int minimumHeight;
                    int minimumWidth;

                    // The module's own minimum size wins over the module item's.
                    if (socket.PlugIn.DisplayComponent.ModuleMinimumSize != ModuleSize.Empty)
                    {
                        minimumHeight = socket.PlugIn.DisplayComponent.ModuleMinimumSize.Height;
                        minimumWidth = socket.PlugIn.DisplayComponent.ModuleMinimumSize.Width;
                    }
                    else
                    {
                        minimumHeight = socket.ModuleItem.MinimumSize.Height;
                        minimumWidth = socket.ModuleItem.MinimumSize.Width;
                    }

                    //change for expected framesize
                    minimumWidth += diffWidth;
                    minimumHeight += diffHeight;

                    // A negative result clears the minimum size.
                    if (minimumWidth < 0 || minimumHeight < 0)
                    {
                        form.MinimumSize = Size.Empty;
                    }
                    else
                    {
                        form.MinimumSize = new Size(minimumWidth, minimumHeight);
                    }
                }
            }
		}
		
		private void ModuleSetResizable(ModuleSocket socket)
		{
			if (socket == null || socket.PlugIn == null)
				return;

			var panel = socket.Parent as DockingPanel;
            if (panel == null || panel.Parent == null)
                return;
			// Full-screen panels keep their frame. Other floating panels get a sizable or fixed
			// tool-window frame that matches the module.
			if (dockingManager.IsFloating(panel) && !panel.FullScreen)
			{
				
				Form form = panel.Parent.FindForm();
                if (form != null && form is FloatingForm)
                {
                    var desiredBorderStyle = (socket.PlugIn.DisplayComponent.ModuleResizable ? FormBorderStyle.SizableToolWindow : FormBorderStyle.FixedToolWindow);
                    if (form.FormBorderStyle != desiredBorderStyle)
                    {
						//Dialogbox/toolwindow are cut off at screen border if floatingform is modified after formload on application sizing frame
						if(UIHelper.TargetsNet40())
						{
							var loc = form.Location;
							if (socket.PlugIn.DisplayComponent.ModuleResizable)
							{
								if (form.FormBorderStyle == FormBorderStyle.FixedToolWindow || form.FormBorderStyle == FormBorderStyle.FixedSingle || form.FormBorderStyle == FormBorderStyle.FixedDialog)
								{
									loc.Offset(-5, -5);
								}
							}
							else
							{
								if(form.FormBorderStyle == FormBorderStyle.SizableToolWindow || form.FormBorderStyle == FormBorderStyle.Sizable)
								{
									loc.Offset(5, 5);
								}
							}
							form.Location = loc;
						}
						form.FormBorderStyle = desiredBorderStyle;
                    }
                }
			}
		}

		private void ModuleSetPreferredSize(ModuleSocket socket)
		{
			if (socket != null)
			{
				var panel = (DockingPanel)socket.Parent;
				if (panel != null)
				{
                    // Only floating, non-full-screen panels take the module's preferred size, and
                    // an empty preferred size changes nothing.
                    if (!panel.FullScreen && dockingManager.IsFloating(panel) && socket.ModulePreferredSize != ModuleSize.Empty)
					{
						dockingManager.SetControlSize(panel, SizeMatters.ToSize(socket.ModulePreferredSize));
					}
				}
			}
		}

        private bool ModuleIsFullScreen(ModuleSocket socket)
        {
            if (socket == null)
                return false;
            var panel = (DockingPanel)socket.Parent;
            if (panel == null)
                return false;
            return panel.FullScreen;
        }

        private void ModuleSetFullScreen(ModuleSocket socket, bool fullScreen)
        {
            if (socket == null)
                return;
            var panel = (DockingPanel)socket.Parent;
            if (panel == null)
                return;
            // Full screen changes only when the state actually differs.
            if (panel.FullScreen == fullScreen)
                return;
            SetPanelFullscreen(panel, false, fullScreen);
        }

		private void ModuleSetCenterParent(ModuleSocket socket)
		{
			if (socket != null)
			{
				var panel = socket.Parent as DockingPanel;
				if (panel != null)
				{
					// Centres a floating, non-full-screen window on the shell window.
					if (!panel.FullScreen && dockingManager.IsFloating(panel))
					{
						var form = panel.Parent.FindForm() as FloatingForm;
						if (form != null)
						{
							form.Location = new Point(Shell.Instance.Left + (Shell.Instance.Width - form.Width) / 2, Shell.Instance.Top + (Shell.Instance.Height - form.Height) / 2);
						}
					}
				}
			}
		}
		
		private ControlLocation GetScreenLocation(ModuleSocket socket)
		{
			if (socket == null)
			{
				return null;
			}
			var panel = socket.Parent as DockingPanel;
			// Floating panels report their form's bounds. On .NET 4 targets, fixed frames are
			// grown by 5 pixels on each side, so 300x200 becomes 310x210. Docked panels report
			// their DockHost. Everything else reports the socket itself.
			if (panel != null && !panel.FullScreen)
			{
				if (dockingManager.IsFloating(panel))
				{
					var form = panel.Parent.FindForm() as FloatingForm;
                    if (form != null)
                    {
                        var moduleLocation = form.Bounds;
						if(UIHelper.TargetsNet40())
						{
							if(form.FormBorderStyle == FormBorderStyle.FixedToolWindow || form.FormBorderStyle == FormBorderStyle.FixedDialog)
							{
								moduleLocation.Inflate(5,5);
							}
						}
                        return new ControlLocation(moduleLocation.Location, moduleLocation.Size);
                    }
                }
				else
				{
					var host = panel.Parent as DockHost;
					if (host != null)
					{
						return new ControlLocation(host.PointToScreen(Point.Empty), host.Size);
					}
				}
			}
			return new ControlLocation(socket.PointToScreen(Point.Empty), socket.Size);
		}

		private void ModuleRedockToolbars(ModuleSocket socket, DockingPanel panel)
		{

			// Runs after a normal module is docked. Every visible toolbar-like module is docked
			// against the view again, sized by the moved module's default height.
			if (socket == null || panel == null)
			{
				return;
			}

			//Skip if module is FrameworkWithModuleMessageHandling
			if (!socket.ModuleItem.CheckOA(ObjectAttributes.FrameworkWithModuleMessageHandling))
			{
				var host = panel.Parent as DockHost;
				var toolbars = GetVisibleModulesList().FindAll(m => m.ModuleItem.CheckOA(ObjectAttributes.FrameworkWithModuleMessageHandling));
				
				foreach (var tool in toolbars)
				{
					// Skipped when the moved panel floats or is auto-hidden, and for the toolbar's
					// own panel.
					if (host != null && !host.GetController().Floating && !dockingManager.GetAutoHideMode(panel) && tool.Parent != panel)
					{
						dockingManager.DockControl(tool.Parent, this, GetModuleDockingStyle(tool), socket.ModuleItem.DefaultSize.Height);
					}
				}
			} 
		}

		private static DockingStyle GetModuleDockingStyle(ModuleSocket socket)
		{
			// Bottom is the default. Each matching flag replaces the previous one, so the last
			// check wins. For example, DockRight with DockUp gives Top.
			var dockStyle = DockingStyle.Bottom;
			if ((socket.ModuleItem.DefaultDocking & PanelCreationModes.DockRight) == PanelCreationModes.DockRight)
			{
				dockStyle = DockingStyle.Right;
			}
			if ((socket.ModuleItem.DefaultDocking & PanelCreationModes.DockDown) == PanelCreationModes.DockDown)
			{
				dockStyle = DockingStyle.Left;
			}
			if ((socket.ModuleItem.DefaultDocking & PanelCreationModes.DockUp) == PanelCreationModes.DockUp)
			{
				dockStyle = DockingStyle.Top;
			}
			return dockStyle;
		}
		#endregion ModuleSocketToViewDelegates

		#region drag/drop method

		private void tabDocument_DragEnter(object sender, DragEventArgs e)
		{
			var thisDragAssist = new DragAssist();
		    // A copy drop is accepted only when the data holds persist objects.
		    if (thisDragAssist.ArePersistObjectsPresent(e.Data))
		    {
		        e.Effect = DragDropEffects.Copy;
		    }
		}

		private void tabDocument_DragOver(object sender, DragEventArgs e)
		{
            // Hovering over a tab selects it. Anywhere else the drop is refused.
            System.Drawing.Point dropLocation = tabDocument.PointToClient(new Point(e.X, e.Y));
            TabPageAdv documentTabPage = tabDocument.GetTabPageAdvByPoint(dropLocation);
            if (documentTabPage != null)
            {
                tabDocument.SelectedTab = documentTabPage;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
		}

		#endregion drag/drop method

		#region debug method

		[Conditional("DEBUG")]
		static private void DebugPrint(string name, object variable)
		{
		}

		[Conditional("DEBUG")]
		static private void DebugPrint(string text)
		{
        }
        #endregion debug method

        internal List<ModuleSocket> GetSimilarModules(ModuleItem moduleItem)
        {
            // Visible modules similar to the given module item, in panels or tabs.
            var modSockets = GetVisibleModulesList();
            return modSockets.FindAll(o => o.PlugIn.IsSimilarTo(moduleItem));
        }

		/// <summary>
		/// Builds the form's controls. tabDocument starts hidden, and SetTabDocumentVisibility
		/// shows it once a visible tab exists.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View));
            this.dockingManager = new Syncfusion.Windows.Forms.Tools.DockingManager(this.components);
            this.pnlClientArea = new Syncfusion.Windows.Forms.Tools.DockingClientPanel();
            this.tabDocument = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
            this.documentContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.panelContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dockingManager)).BeginInit();
            this.pnlClientArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabDocument)).BeginInit();
            this.SuspendLayout();
            // 
            // dockingManager
            // 
            this.dockingManager.ActiveCaptionFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.dockingManager.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
            this.dockingManager.DockLayoutStream = ((System.IO.MemoryStream)(resources.GetObject("dockingManager.DockLayoutStream")));
            this.dockingManager.HostControl = this;
            this.dockingManager.InActiveCaptionFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            //      0,   <-- Close
            //      1,   <-- Pin
            //      2,   <-- Menu
            //      3,   <-- Maximize
            //      4,   <-- Restore 
            this.dockingManager.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Close, "CloseButton"));
            this.dockingManager.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Pin, "PinButton"));
            this.dockingManager.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Menu, "MenuButton"));
            this.dockingManager.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Maximize, "MaximizeButton"));
            this.dockingManager.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Restore, "RestoreButton"));
            // 
            // pnlClientArea
            // 
            this.pnlClientArea.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pnlClientArea.Controls.Add(this.tabDocument);
            this.pnlClientArea.Location = new System.Drawing.Point(16, 16);
            this.pnlClientArea.Name = "pnlClientArea";
            this.pnlClientArea.Size = new System.Drawing.Size(280, 208);
            this.pnlClientArea.TabIndex = 0;
            // 
            // tabDocument
            //
            this.tabDocument.ActiveTabFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tabDocument.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tabDocument.AllowDrop = true; //must be set for drag and drop events to tabDocument.
            this.tabDocument.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabDocument.FocusOnTabClick = false;
            this.tabDocument.FixedSingleBorderColor = System.Drawing.SystemColors.ControlDark;
            this.tabDocument.HotTrack = true;
            this.tabDocument.Location = new System.Drawing.Point(0, 0);
            this.tabDocument.Name = "tabDocument";
            this.tabDocument.Padding = new System.Drawing.Point(6, 0);
            this.tabDocument.Size = new System.Drawing.Size(280, 208);
            this.tabDocument.TabIndex = 0;
            this.tabDocument.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.OneNoteStyleRenderer);
            this.tabDocument.TextAlignment = System.Drawing.StringAlignment.Near;
            this.tabDocument.ThemesEnabled = false;
            this.tabDocument.UserMoveTabs = true;
            this.tabDocument.Visible = false;
            this.tabDocument.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tabDocument_MouseClick);
            this.tabDocument.SelectedIndexChanged += new System.EventHandler(this.tabDocument_SelectedIndexChanged);
            this.tabDocument.Click += new System.EventHandler(this.tabDocument_Click);
            this.tabDocument.DragEnter += new System.Windows.Forms.DragEventHandler(this.tabDocument_DragEnter);
            this.tabDocument.DragOver += new System.Windows.Forms.DragEventHandler(this.tabDocument_DragOver);
            // 
            // documentContextMenuStrip
            // 
            this.documentContextMenuStrip.Name = "contextMenuStrip";
            this.documentContextMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.documentContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // panelContextMenuStrip
            // 
            this.panelContextMenuStrip.Name = "panelContextMenuStrip";
            this.panelContextMenuStrip.Size = new System.Drawing.Size(61, 4);
            // 
            // View
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(2564, 1002);
            this.Controls.Add(this.pnlClientArea);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "View";
            this.Text = "View";
            ((System.ComponentModel.ISupportInitialize)(this.dockingManager)).EndInit();
            this.pnlClientArea.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabDocument)).EndInit();
            this.ResumeLayout(false);
		}

		#endregion private methods

		#region serialization class
		// Object for serializing TabPageAdvs in copy/paste scenarios (hold proper data)
		private class CopyDocumentHelper
		{
			public string ModuleName { get; private set; }
			public ModuleSettings ModuleSettings { get; private set; }
			public bool Hidden { get; private set; }
		    public int IconId { get; private set; }
            public int? LinkingGroupId { get; private set; }
            /// <summary>
            /// Holds one document's copy data. Hidden means the tab was not visible, and
            /// LinkingGroupId is null when the module was in no group.
            /// </summary>
            public CopyDocumentHelper(string moduleName, ModuleSettings moduleSettings, int iconId, bool hidden, int? linkingGroupId)
			{
				ModuleName = moduleName;
				ModuleSettings = moduleSettings;
				IconId = iconId;
				Hidden = hidden;
                LinkingGroupId = linkingGroupId;
			}
		}
		#endregion serialization class

		#region document resurrection class
		// Object used similarly to CopyDocumemntHelper for object used when resurrecting a view (deserializing)
		private class DocumentResurrector
		{
			/// <summary>
			/// One stored document: module name, settings and tab visibility, read by
			/// ResurrectDocuments.
			/// </summary>
			public string Name { get; set; }
			public ModuleSettings Settings { get; set; }
			public bool Visible { get; set; }
		}
		#endregion document resurrection class

		#region view plugInHost classes

		internal class PluginHostHelper : IModuleSocketHost
		{

			/// <summary>
			/// The view whose panel methods this host forwards to.
			/// </summary>
			private readonly View _view;

			public PluginHostHelper(View view)
			{
				_view = view;
			}


			public string GetCaption(ModuleSocket socket)
			{
				return _view.ModuleGetCaption(socket);
			}

			public void SetCaption(ModuleSocket socket, string caption)
			{
				_view.ModuleSetCaption(socket, caption);
			}

			public void SetVisible(ModuleSocket socket, bool visible)
			{
				_view.ModuleSetVisible(socket, visible);
			}

			public bool IsVisible(ModuleSocket socket)
			{
				return _view.ModuleIsVisible(socket);
			}

			public void Close(ModuleSocket socket)
			{
				_view.ModuleClose(socket);
			}

			public void SetPreferredSize(ModuleSocket socket)
			{
				_view.ModuleSetPreferredSize(socket);
			}

			public void SetMinimumSize(ModuleSocket socket)
			{
				_view.ModuleSetMinimumSize(socket);
			}

			public void SetResizable(ModuleSocket socket)
			{
				_view.ModuleSetResizable(socket);
			}

			public bool IsFullScreen(ModuleSocket socket)
			{
				return _view.ModuleIsFullScreen(socket);
			}

			public void SetFullScreen(ModuleSocket socket, bool fullScreen)
			{
				_view.ModuleSetFullScreen(socket, fullScreen);
			}

			public void SetCenterParent(ModuleSocket socket)
			{
				_view.ModuleSetCenterParent(socket);
			}

		    public void ModuleLinkingNotify(IModule caller, NotifyEventArgs e)
		    {
		        // Module linking notices go to the shell. When Shell.Instance is null they are
		        // dropped.
		        if (Shell.Instance != null)
		        {
					Shell.Instance.Notify(caller, e);
		        }
		    }

		    public IStatisticsContext GetStatisticsContext()
		    {
		        return _view.Statistics;
		    }

		    public event NotifyEventHandler Notification
		    {
		        // Subscriptions are passed on to the shell's event. When Shell.Instance is null
		        // they are dropped without error.
		        add
		        {
		            if (Shell.Instance != null)
		            {
		                Shell.Instance.Notification += value;
		            }
		        }
		        remove
		        {
		            if (Shell.Instance != null)
		            {
		                Shell.Instance.Notification -= value;
		            }
		        }
		    }

			public ControlLocation GetScreenLocation(ModuleSocket socket)
			{
				return _view.GetScreenLocation(socket);
			}
		}

		/// <summary>
		/// Host for sockets in document tabs. Caption and visibility go to the tab, and size
		/// settings do nothing.
		/// </summary>
		internal class DocumentPluginHostHelper : IModuleSocketHost
		{

			private readonly View _view;

			public DocumentPluginHostHelper(View view)
			{
				_view = view;
			}


			public string GetCaption(ModuleSocket socket)
			{
				return _view.DocumentPlugInGetCaption(socket);
			}

			public void SetCaption(ModuleSocket socket, string caption)
			{
				_view.DocumentPlugInSetCaption(socket, caption);
			}

			public void SetVisible(ModuleSocket socket, bool visible)
			{
				_view.DocumentPlugInSetVisible(socket, visible);
			}

			public bool IsVisible(ModuleSocket socket)
			{
				return _view.DocumentPlugInIsVisible(socket);
			}

			public void Close(ModuleSocket socket)
			{
				_view.DocumentPlugInClose(socket);
			}

			public void SetPreferredSize(ModuleSocket socket)
			{
				_view.DocumentPlugInSetPreferredSize(socket);
			}

			public void SetMinimumSize(ModuleSocket socket)
			{
				_view.DocumentPlugInSetMinimumSize(socket);
			}

			public void SetResizable(ModuleSocket socket)
			{
				_view.DocumentPlugInSetResizable(socket);
			}

			public bool IsFullScreen(ModuleSocket socket)
			{
				// Documents are never full screen.
				return false;
			}

			public void SetFullScreen(ModuleSocket socket, bool fullScreen)
			{
				// Only a request to turn full screen on does anything. It converts the selected
				// tab into a full-screen panel.
				if (fullScreen)
				{
					_view.DocumentPluginSetFullScreen(socket);
				}
			}

			public void SetCenterParent(ModuleSocket socket)
			{
				_view.DocumentPlugInSetPreferredSize(socket);
			}

            public void ModuleLinkingNotify(IModule caller, NotifyEventArgs e)
            {
                if (Shell.Instance != null)
                {
					Shell.Instance.Notify(caller, e);
                }
            }

            public IStatisticsContext GetStatisticsContext()
            {
                return _view.Statistics;
            }

            public event NotifyEventHandler Notification
            {
                add
                {
                    if (Shell.Instance != null)
                    {
                        Shell.Instance.Notification += value;
                    }
                }
                remove
                {
                    if (Shell.Instance != null)
                    {
                        Shell.Instance.Notification -= value;
                    }
                }
            }

			public ControlLocation GetScreenLocation(ModuleSocket socket)
			{
				// Documents always report the socket's own screen bounds.
				return new ControlLocation(socket.PointToScreen(Point.Empty), socket.Size);
			}
        }

		/// <summary>
		/// Result of CanModuleLaunchHere, which tells callers where a module should run: in the
		/// shell, as a new socket, moved from elsewhere, nowhere, or outside the view.
		/// </summary>
		public enum ModuleShould
		{
			BeLaunchedInShell,
			BeLaunched,
			BeTransferred,
			NotBeLaunched,
            BeLaunchedExternally
		}
        #endregion
	}
}
