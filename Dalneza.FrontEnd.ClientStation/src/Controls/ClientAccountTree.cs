/*
 * Shows clients and accounts as a filterable tree, with buttons to switch between owner, client
 * and account views and to choose how deeply the tree is expanded. Initialize connects the control
 * to the shell's client information service and builds the tree. Filter edits and client or
 * account update events only record a tick count, and the timer rebuilds the tree once 500 ms pass
 * with no new change, so a burst of changes causes one rebuild. BuildClientTree and SetExpandLevel
 * store a shallow copy of the selected element, which lets a view switch reselect a similar
 * element. Drag and drop, context menus and module launches find the account or client through the
 * selected node's store element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.ClientStation.Helpers;

namespace Dalneza.FrontEnd.ClientStation.Controls {
	public class ClientAccountTree : UserControl {
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
		/// <summary>
		/// The numeric order matters because levels are compared with &lt; and &gt;, and
		/// BuildClientTree keeps whichever of the default and the last level is higher.
		/// </summary>
		private enum ExpandLevel {
			Undefined = -1,
			CollapsedAll,
			CollapsedOneDown,
			CollapsedToClients,
			ExpandedAll
		}

		/// <summary>
		/// Keys used by InitializeState and PersistState to store the filter text and the view
		/// state.
		/// </summary>
		private const string Filter = "Filter";
		private const string ViewState = "ViewState";

		#region Fields
		/// <summary>
		/// Stays false until Initialize has built the tree once, and until then StateChanged and
		/// SelectionChanged are not raised.
		/// </summary>
		private bool _treeLoaded = false;
		private ClientAccountTreeBuilder _clientAccountTreeBuilder = null;
		private ClientAccountTreeBuilder.ViewState _viewState = ClientAccountTreeBuilder.ViewState.Accounts;
		/// <summary>
		/// Top-level elements from the latest build, which the filter search and the selection
		/// restore walk through.
		/// </summary>
		private List<DynamicStoreTreeElement> _treeElements = new List<DynamicStoreTreeElement>();
		/// <summary>
		/// Shallow copy of the last selected element, kept across rebuilds so it can be matched
		/// with IsSimilar against the new elements.
		/// </summary>
		private DynamicStoreTreeElement _persistedElement = null;
		private IShellMethods _shell = null;
		private Dalneza.FrontEnd.ClientStation.Statistics.IStatisticsContext _moduleStatistics = null;
		private ModuleItem _thisItem = null;
		/// <summary>
		/// Zero means no rebuild is pending, and any other value is the Environment.TickCount of
		/// the most recent filter or data change.
		/// </summary>
		private int _lastTickCountClientAccountTreeInvalidated = 0;
		/// <summary>
		/// Undefined is -1, below every real level, so before any level has been recorded it never
		/// wins over the default level.
		/// </summary>
		private ExpandLevel _lastExpandLevel = ExpandLevel.Undefined;
		/// <summary>
		/// Taken from the shell's services in Initialize, and Dispose unsubscribes this control
		/// from it and disposes it.
		/// </summary>
		private IClientInformation _clientInformation = null;

		private IContainer components = null;
		private InfoFilter infoFilter1;
		private DynamicTreeView treeViewClientAccount;
		private SearchBox.SearchTextBox txtFilterClientAccount;
		private ToolStrip toolStripClientAccount;
		private ToolStripButton tsbOwnerMode;
		private ToolStripButton tsbClientsMode;
		private ToolStripButton tsbAccountMode;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton tsbCollapseToOwners;
		private ToolStripButton tsbCollapseToClients;
		private ToolStripButton tsbExpand;
		private Timer timer;
		#endregion


		#region Events
		[Category("Behavior")]
		public event EventHandler StateChanged;
		[Category("Behavior")]
		public event EventHandler SelectionChanged;
		#endregion


		#region Constructor, Destructor
		/// <summary>
		/// InitializeComponent must run first because SetupToolbar sets icons and tooltips on the
		/// buttons it creates.
		/// </summary>
		public ClientAccountTree() {
			InitializeComponent();

			SetupToolbar();

			treeViewClientAccount.ImageList = ClientStation.Resources.Icons;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && !this.IsDisposed) {
				// Stopping the timer first keeps a late tick from rebuilding the tree while the
				// control is being torn down.
				timer.Enabled = false;
				TeardownToolbar();

				// Clearing the builder makes any later BuildClientTree call return at once.
				_clientAccountTreeBuilder = null;

				if (_clientInformation != null) {
					_clientInformation.UnsubscribeAll(this);
					_clientInformation.Dispose();
					_clientInformation = null;
				}
				
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion


		#region Methods
		/// <summary>
		/// The steps run in a fixed order: the service is fetched and subscribed to, the builder is
		/// made from it, the toolbar reflects the view state, and then the tree is built before the
		/// timer starts.
		/// </summary>
		public void Initialize(IShellMethods shell, IStatisticsContext moduleStatistics, ModuleItem thisItem) {
			this._shell = shell;
			this._moduleStatistics = moduleStatistics;
			this._thisItem = thisItem;

			this._clientInformation = shell.Services.GetService<IClientInformation>();
			this._clientInformation.AccountsUpdated += _clientInformation_AccountsUpdated;
			this._clientInformation.ClientsUpdated += _clientInformation_ClientsUpdated;

			this._clientAccountTreeBuilder = new ClientAccountTreeBuilder(this._clientInformation);

			this.Refresh();

			UpdateToolbar();
			BuildClientTree();
			_treeLoaded = true;
			// Clears any stamp from earlier text changes, such as the one InitializeState causes
			// when it sets the filter box, so the tree just built is not rebuilt again.
			_lastTickCountClientAccountTreeInvalidated = 0;
			timer.Enabled = true;
		}

		/// <summary>
		/// If this runs before Initialize, the restored filter and view state shape the first
		/// build. A missing view state falls back to 0 cast to the builder's enum.
		/// </summary>
		public void InitializeState(IPersistedDataGetter data) {
			txtFilterClientAccount.Text = data.GetValue(Filter);
			_viewState = (ClientAccountTreeBuilder.ViewState)data.GetValue(ViewState, 0);
		}

		public void PersistState(IPersistedDataSetter data, bool workspaceClosing) {
			data.SetValue(Filter, txtFilterClientAccount.Text);
			data.SetValue(ViewState, (int) _viewState);
		}

		public Control GetControlToFocusOnCreation() {
			return txtFilterClientAccount;
		}

		/// <summary>
		/// While the timer is suspended, changes still stamp the tick count, so the first tick
		/// after Resume rebuilds if more than 500 ms have passed.
		/// </summary>
		public void Resume() {
			timer.Enabled = true; // This starts message timer
		}

		public void Suspend() {
			timer.Enabled = false; // This ends message timer
		}

		/// <summary>
		/// Acts on the node under the last mouse-down point rather than the selected node. An
		/// account node drags its Account, a client or owner node drags its Client, and any other
		/// element type starts no drag.
		/// </summary>
		private void DragSelected() {
			DynamicTreeNode node = treeViewClientAccount.GetNodeAt(treeViewClientAccount.MousePoint) as DynamicTreeNode;
			if (node == null) return;

			DynamicStoreTreeElement storageElement;
			ElementType elementType = DynamicTreeHelper.GetNodeElementType(node, out storageElement);
			switch (elementType) {
				case ElementType.Account: {
					DynamicStoreAccountBranchElement storageElementAccount = storageElement as DynamicStoreAccountBranchElement;
					if (storageElementAccount != null) DoDragDrop(storageElementAccount.Account, DragDropEffects.Copy);
					break;
				}
				case ElementType.Client:
				case ElementType.Owner: {
					DynamicStoreClientBranchElement storageElementClient = storageElement as DynamicStoreClientBranchElement;
					if (storageElementClient != null) DoDragDrop(storageElementClient.Client, DragDropEffects.Copy);
					break;
				}
			}
		}

		/// <summary>
		/// restoreState is passed through to SetExpandLevel: when true, the previous selection is
		/// looked for in the new elements and the expand level is not recorded as the user's
		/// choice.
		/// </summary>
		private void BuildClientTree(bool restoreState = false) {
			if (_clientAccountTreeBuilder == null) return;

			// Layout and painting stay suspended while nodes are cleared and re-added, and are
			// resumed at the end.
			Cursor = Cursors.WaitCursor;
			treeViewClientAccount.SuspendLayout();
			treeViewClientAccount.BeginUpdate();

			_treeElements.Clear();
			treeViewClientAccount.Nodes.Clear();
			
			long totalCount;
			long filteredCount;
			// The builder applies the view state and the filter text, and reports total and
			// filtered counts that the info strip at the bottom displays.
			_treeElements = _clientAccountTreeBuilder.BuildClientAccountTreeElements(_viewState, txtFilterClientAccount.Text, out totalCount, out filteredCount);
			List<DynamicTreeNode> baseItems = new List<DynamicTreeNode>();
			foreach (DynamicStoreTreeElement element in this._treeElements) {
				baseItems.Add(new DynamicTreeNode(element));
			}
			treeViewClientAccount.AddDynamicNodes(baseItems);
			baseItems.Clear();

			this.infoFilter1.SetInfoText(totalCount, filteredCount, Strings.FilterShortTextAccount2, Strings.FilterLongTextAccount2);

			// Example: with an empty filter the default is CollapsedOneDown (1). If the user last
			// chose ExpandedAll (3), then 3 > 1 and the tree opens fully expanded.
			var expandLevel = GetDefaultExpandLevel();
			if (_lastExpandLevel > expandLevel) {	// If first search is small then default would be too small then restore last expand level.
				expandLevel = _lastExpandLevel;
			}

			DynamicTreeNode nodeToSelect = null;
			if (treeViewClientAccount.Nodes.Count > 0) {
				// With a filter set, the element matching the filter text is chosen and the path
				// down to it is opened. Otherwise, or if no match is found, the first root node is
				// chosen.
				if (txtFilterClientAccount.Text.Length > 0) {
					DynamicStoreTreeElement searchedElement = ClientAccountTreeBuilder.FindElementFromString(_treeElements, txtFilterClientAccount.Text);
					nodeToSelect = DynamicTreeHelper.GetAndDrillPathToNode(searchedElement);
				}

				if (nodeToSelect == null) nodeToSelect = treeViewClientAccount.Nodes[0] as DynamicTreeNode;
				SetExpandLevel(expandLevel, nodeToSelect, restoreState);
				// SetExpandLevel can change the selection, for example by restoring the persisted
				// element, so the selection is read back from the tree.
				nodeToSelect = treeViewClientAccount.DynamicSelectedNode;
			}
			treeViewClientAccount.DynamicSelectedNode = nodeToSelect;
			// The snapshot is taken from the final selection so that the next rebuild or view
			// switch can find it again.
			_persistedElement = (nodeToSelect != null && nodeToSelect.DynamicStoreElement != null) ? nodeToSelect.DynamicStoreElement.ShallowCopy() : null;

			treeViewClientAccount.EndUpdate();
			treeViewClientAccount.ResumeLayout();
			treeViewClientAccount.EnsureSelectedNodeIsVisible();
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// A menu opened by mouse first selects the node under the pointer, so mnuModule_Click and
		/// the switch-account handler, which read the selection, act on that node. Without a mouse
		/// point the current selection is used.
		/// </summary>
		public void ModuleBuildContextMenu(object sender, ContextMenuStrip menu) {
			DynamicTreeNode node;
			if (treeViewClientAccount.MousePoint.IsEmpty == false) {
				node = treeViewClientAccount.GetNodeAt(treeViewClientAccount.MousePoint) as DynamicTreeNode;
				if (treeViewClientAccount.DynamicSelectedNode != node) {
					treeViewClientAccount.DynamicSelectedNode = node;
				}
			} else {
				node = treeViewClientAccount.DynamicSelectedNode;
			}

			if (node != null) {
				DynamicStoreTreeElement storageElement;
				ElementType elementType = DynamicTreeHelper.GetNodeElementType(node, out storageElement);
				switch (elementType) {
					case ElementType.Account:
					case ElementType.AccountCollection: {
						DynamicStoreAccountBranchElement storageElementAccount = storageElement as DynamicStoreAccountBranchElement;
						if (storageElementAccount != null) {
							// Only single accounts, not account groups, get the switch-account
							// entry, and it is placed above the module entries.
							if (storageElementAccount.Account.IsGroup == false) {
								ContextMenuAddSwitchAccountClient(menu, storageElementAccount.Account as Account);
							}
							ContextMenuAddModules(menu, storageElementAccount.Account as Account);
						}
						break;
					}
					case ElementType.Client:  // client in "client first" view
					case ElementType.Owner: {
						DynamicStoreClientBranchElement storageElementClient = storageElement as DynamicStoreClientBranchElement;
						if (storageElementClient != null) {
							ContextMenuAddModules(menu, storageElementClient.Client);
						}
						break;
					}
				}
			}
		}
		#endregion


		#region Event handlers
		#region Form event handlers
		/// <summary>
		/// Builds ModuleParameters from the selected node. A group account sets AccountGroupId, a
		/// single account sets Account, and in both cases ClientId comes from the account's client.
		/// Client and owner nodes set only ClientId.
		/// </summary>
		private void mnuModule_Click(object sender, EventArgs e) {
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			ModuleItem mod = null;
			if (menuItem != null) {
				mod = menuItem.Tag as ModuleItem;
			}
			if (mod != null) {
				ModuleParameters mpi = new ModuleParameters();

				DynamicTreeNode node = treeViewClientAccount.DynamicSelectedNode;
				DynamicStoreTreeElement storageElement;
				ElementType elementType = DynamicTreeHelper.GetNodeElementType(node, out storageElement);
				switch (elementType) {
					case ElementType.Account:
					case ElementType.AccountCollection: {
						DynamicStoreAccountBranchElement storageElementAccount = storageElement as DynamicStoreAccountBranchElement;
						if (storageElementAccount != null) {
							if (storageElementAccount.Account.IsGroup) {
								mpi.AccountGroupId = storageElementAccount.Account.AccountGroup.GroupId;
							} else {
								mpi.Account = storageElementAccount.Account.AccountId;
							}
							mpi.ClientId = storageElementAccount.Account.Client.ClientId;
						}
						break;
					}
					case ElementType.Client: {
						DynamicStoreClientBranchElement storageElementClient = storageElement as DynamicStoreClientBranchElement;
						if (storageElementClient != null) {
							mpi.ClientId = storageElementClient.Client.ClientId;
						}
						break;
					}
					case ElementType.Owner: {
						DynamicStoreClientBranchElement storageElementClient = storageElement as DynamicStoreClientBranchElement;
						if (storageElementClient != null) {
							mpi.ClientId = storageElementClient.Client.ClientId;
						}
						break;
					}
				}

				// Holding Shift alone asks the shell for a new module instance. The comparison is
				// exact, so Shift combined with other modifiers gives LaunchState.Ok.
				LaunchState launchState = ((ModifierKeys == Keys.Shift) ? LaunchState.New : LaunchState.Ok);
				_shell.LaunchModule(mod.ModuleName, mpi, launchState, _moduleStatistics, ModuleLaunchHelper.LocationOf(this));
			}
		}

		/// <summary>
		/// Debounce: with a stamp at 10000, a tick at 10300 does nothing and a tick at 10600
		/// (difference 600 &gt; 500) rebuilds. The unchecked subtraction keeps the difference
		/// correct when TickCount wraps past int.MaxValue.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e) {
			if (_lastTickCountClientAccountTreeInvalidated != 0) {
				if (unchecked(Environment.TickCount - _lastTickCountClientAccountTreeInvalidated) > 500) {
					_lastTickCountClientAccountTreeInvalidated = 0;
					// The stamp is cleared before the rebuild, so a change that arrives during the
					// rebuild stamps again and causes one more rebuild.
					BuildClientTree();
					OnStateChanged();
				}
			}
		}

		private void treeViewClientAccount_AfterCollapse(object sender, TreeViewEventArgs e) {
			OnSelectionChanged();
		}

		private void treeViewClientAccount_AfterExpand(object sender, TreeViewEventArgs e) {
			OnSelectionChanged();
		}

		private void treeViewClientAccount_AfterSelect(object sender, TreeViewEventArgs e) {
			// Selections made in code arrive with Action Unknown and do not raise
			// SelectionChanged. Only user selections do.
			if (e.Action != TreeViewAction.Unknown) OnSelectionChanged();
		}

		/// <summary>
		/// Records the element the user is moving to. Selections made in code are skipped, because
		/// the build and expand methods take their own snapshot.
		/// </summary>
		private void treeViewClientAccount_BeforeSelect(object sender, TreeViewCancelEventArgs e) {
			DynamicTreeNode node = e.Node as DynamicTreeNode;
			if (node != null) {
				if (e.Action == TreeViewAction.Unknown) return;

				DynamicStoreTreeElement storageElement = node.DynamicStoreElement;
				_persistedElement = (storageElement != null) ? storageElement.ShallowCopy() : null;
			}
		}

		private void treeViewClientAccount_MouseDown(object sender, MouseEventArgs e) {
			// Stored for later use by drag, the context menu and node lookups, which all work from
			// the last press point.
			treeViewClientAccount.MousePoint = new Point(e.X, e.Y);
		}
		
		private void treeViewClientAccount_ItemDrag(object sender, ItemDragEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				DragSelected();
			}
		}

		private void txtFilterClientAccount_TextChanged(object sender, EventArgs e) {
			// Only stamps the time, and timer_Tick does the rebuild, so each keystroke does not
			// rebuild the tree.
			_lastTickCountClientAccountTreeInvalidated = Environment.TickCount;
		}

		private void tsbOwnerMode_Click(object sender, EventArgs e) {
			SetViewState(ClientAccountTreeBuilder.ViewState.Owners);
		}

		private void tsbClientsMode_Click(object sender, EventArgs e) {
			SetViewState(ClientAccountTreeBuilder.ViewState.Clients);
		}

		private void tsbAccountMode_Click(object sender, EventArgs e) {
			SetViewState(ClientAccountTreeBuilder.ViewState.Accounts);
		}

		private void tsbCollapseToOwners_Click(object sender, EventArgs e) {
			// Toolbar expand buttons pass restoreState false, so the chosen level is stored in
			// _lastExpandLevel and carried into later rebuilds.
			SetExpandLevel(ExpandLevel.CollapsedOneDown, null, false);
		}

		private void tsbCollapseToClients_Click(object sender, EventArgs e) {
			SetExpandLevel(ExpandLevel.CollapsedToClients, null, false);
		}

		private void tsbExpand_Click(object sender, EventArgs e) {
			SetExpandLevel(ExpandLevel.ExpandedAll, null, false);
		}
		#endregion
		
		#region Client account event handlers
		private void _clientInformation_ClientsUpdated(object sender, EventArgs e) {
			_lastTickCountClientAccountTreeInvalidated = Environment.TickCount;
		}

		private void _clientInformation_AccountsUpdated(object sender, EventArgs e) {
			_lastTickCountClientAccountTreeInvalidated = Environment.TickCount;
		}
		#endregion

		#region ContextMenuStrip event handlers
		/// <summary>
		/// Tells the shell to switch to the account of the selected node. Nothing happens if the
		/// node is not an account element.
		/// </summary>
		private void ContextMenuSwitchAccount_OnClick(object sender, EventArgs e) {
			DynamicTreeNode node = treeViewClientAccount.DynamicSelectedNode;
			if (node == null) return;

			DynamicStoreTreeElement storageElement;
			DynamicTreeHelper.GetNodeElementType(node, out storageElement);
			DynamicStoreAccountBranchElement storageElementAccount = storageElement as DynamicStoreAccountBranchElement;
			if (storageElementAccount == null) return;

			_shell.Notify(this, new NotifyEventArgs(ClientStationEvent.SwitchClient, storageElementAccount.Account));
		}
		#endregion
		#endregion


		#region Miscellaneous methods
		private void SetupToolbar() {
			UIHelper.InitializeToolStrip(this.toolStripClientAccount);

			this.tsbOwnerMode.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.IBClient);
			this.tsbOwnerMode.ToolTipText = Strings.ClientAccountTreeOrganizeByOwners;
			this.tsbClientsMode.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Client);
			this.tsbClientsMode.ToolTipText = Strings.ClientAccountTreeOrganizeByClients;
			this.tsbAccountMode.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Account);
			this.tsbAccountMode.ToolTipText = Strings.ClientAccountTreeOrganizeByAccounts;

			this.tsbCollapseToOwners.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.CollapseToContractTypes);
			this.tsbCollapseToOwners.ToolTipText = Strings.ClientAccountTreeCollapseToTopFolders;
			this.tsbCollapseToClients.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.CollapseToSectors);
			this.tsbCollapseToClients.ToolTipText = Strings.ClientAccountTreeCollapseToFolders;
			this.tsbExpand.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.ExpandAll);
			this.tsbExpand.ToolTipText = Strings.ClientAccountTreeExpandFull;
		}

		/// <summary>
		/// The active view button is checked and disabled, so the current view cannot be selected
		/// again to trigger a pointless rebuild.
		/// </summary>
		private void UpdateToolbar() {
			this.tsbOwnerMode.Checked = (_viewState == ClientAccountTreeBuilder.ViewState.Owners);
			this.tsbClientsMode.Checked = (_viewState == ClientAccountTreeBuilder.ViewState.Clients);
			this.tsbAccountMode.Checked = (_viewState == ClientAccountTreeBuilder.ViewState.Accounts);

			this.tsbOwnerMode.Enabled = (this.tsbOwnerMode.Checked == false);
			this.tsbClientsMode.Enabled = (this.tsbClientsMode.Checked == false);
			this.tsbAccountMode.Enabled = (this.tsbAccountMode.Checked == false);
		}

		private void TeardownToolbar() {
			UIHelper.TearDownToolStrip(this.toolStripClientAccount);
		}

		/// <summary>
		/// Adds two sections: modules linked to the account, and then instrument modules for each
		/// instrument type the account allows, each marked true. In the second section, two modules
		/// named in code and any module flagged Hidden are hidden.
		/// </summary>
		private void ContextMenuAddModules(ContextMenuStrip menu, Account selected) {
			ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, selected, mnuModule_Click, _thisItem, o => ModulePlacementInMenu.NoChange, false);
			List<KeyValuePair<InstrumentTypes, bool>> instrumentDic = new List<KeyValuePair<InstrumentTypes, bool>>();
			List<InstrumentTypes> instrumentTypes = InstrumentData.GetInstrumentTypes(selected.LegalInstrumentTypes);
			foreach (InstrumentTypes instrumentType in instrumentTypes) {
				instrumentDic.Add(new KeyValuePair<InstrumentTypes, bool>(instrumentType, true));
			}
			ContextMenuHelper.AddModulesMenuSection(
				menu.Items,
				menu.ImageList,
				instrumentDic,
				InstrumentTypes.All,
				true,
				mnuModule_Click,
				_thisItem,
				CompatibleParameters.DataNeeded_Instrument_EnablesOnlyAtToolbarLinking,
				CompatibleParameters.DataNeeded_Instrument_EnablesOnlyAtAccountLinking,
				CompatibleParameters.DataNeeded_Account_EnablesOnlyAtDirectLaunch,
				o => (string.CompareOrdinal(o.ModuleName, "Account.OpenOrders.RelatedList") == 0
				|| string.CompareOrdinal(o.ModuleName, "MyAccount.Reports.TradingConditions") == 0
				|| o.CompatibleParameters.HasFlag(CompatibleParameters.Hidden) == true)
				? ModulePlacementInMenu.Hide
				: ModulePlacementInMenu.NoChange,
				null,
				false,
				ModuleInstrumentMenuCategorys.TradeRelated);
		}

		/// <summary>
		/// The client variant adds one section, with the same two named modules and any
		/// Hidden-flagged module hidden.
		/// </summary>
		private void ContextMenuAddModules(ContextMenuStrip menu, Client selected) {
			ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, selected, mnuModule_Click, _thisItem,
				o => (string.CompareOrdinal(o.ModuleName, "Account.OpenOrders.RelatedList") == 0
				|| string.CompareOrdinal(o.ModuleName, "MyAccount.Reports.TradingConditions") == 0
				|| o.CompatibleParameters.HasFlag(CompatibleParameters.Hidden) == true)
				? ModulePlacementInMenu.Hide : ModulePlacementInMenu.NoChange, false);
		}

		private void ContextMenuAddSwitchAccountClient(ContextMenuStrip menu, Account selected) {
			var menuItem = ContextMenuHelper.MakeModuleMenuSwitchAccount(ContextMenuSwitchAccount_OnClick, selected);
			menuItem.Enabled = true;
			// The leading separator is added only when the menu already has items, so an empty
			// menu does not start with a separator.
			if (menu.Items.Count > 0) menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add(menuItem);
			menu.Items.Add(new ToolStripSeparator());
		}

		/// <summary>
		/// The rebuild uses restoreState true, so a similar element is reselected in the new view
		/// and the level chosen automatically does not replace the user's expand level.
		/// </summary>
		private void SetViewState(ClientAccountTreeBuilder.ViewState viewState) {
			_viewState = viewState;
			UpdateToolbar();
			BuildClientTree(true);
			OnStateChanged();
		}

		/// <summary>
		/// Returns CollapsedOneDown for an empty filter and CollapsedToClients when the filter has
		/// text, so filtered results are opened deeper.
		/// </summary>
		private ExpandLevel GetDefaultExpandLevel() {
			var expandLevel = ExpandLevel.CollapsedOneDown;
			if (string.IsNullOrEmpty(txtFilterClientAccount.Text) == false && expandLevel < ExpandLevel.CollapsedToClients) {
				expandLevel = ExpandLevel.CollapsedToClients;
			}
			return expandLevel;
		}

		private void SetExpandLevel(ExpandLevel expandLevel, DynamicTreeNode nodeToSelect, bool restoreState) {
			Cursor = Cursors.WaitCursor;
			treeViewClientAccount.SuspendLayout();
			treeViewClientAccount.BeginUpdate();
			
			// With restoreState the level is applied but not recorded, so _lastExpandLevel keeps
			// only levels from the toolbar and from ordinary builds.
			if (restoreState == false) {
				_lastExpandLevel = expandLevel;
			}

			if (expandLevel == ExpandLevel.ExpandedAll) {
				treeViewClientAccount.ExpandAll();
			} else if (expandLevel == ExpandLevel.CollapsedAll) {
				treeViewClientAccount.CollapseAll();
			} else if (expandLevel == ExpandLevel.CollapsedOneDown) {
				// Each root is expanded with its children collapsed, which shows exactly one level
				// below the roots.
				foreach (DynamicTreeNode node in treeViewClientAccount.Nodes) {
					foreach (TreeNode childNode in node.DynamicNodes) {
						childNode.Collapse();
					}
					node.Expand();
				}
			} else {
				CollapsedToClients(treeViewClientAccount.Nodes);
			}

			// Toolbar buttons pass no node. In restore mode a similar element is looked up and
			// drilled open. Otherwise the current selection is kept, or the first root is used
			// when nothing is selected.
			DynamicTreeNode persistedNode = nodeToSelect;
			if (restoreState && _persistedElement != null) {
				DynamicStoreTreeElement persistedClientTreeElement = DynamicTreeHelper.FindDynamicElement(_treeElements, element => _persistedElement.IsSimilar(element));
				if (persistedClientTreeElement != null) persistedNode = DynamicTreeHelper.GetAndDrillPathToNode(persistedClientTreeElement);
				if (persistedNode != null) treeViewClientAccount.DynamicSelectedNode = persistedNode;
			}
			if (treeViewClientAccount.Nodes.Count > 0 && persistedNode == null) {
				if (treeViewClientAccount.DynamicSelectedNode == null) persistedNode = treeViewClientAccount.Nodes[0] as DynamicTreeNode;
				else persistedNode = treeViewClientAccount.SelectedNode as DynamicTreeNode;
			}
			treeViewClientAccount.DynamicSelectedNode = persistedNode;
			_persistedElement = (persistedNode != null && persistedNode.DynamicStoreElement != null) ? persistedNode.DynamicStoreElement.ShallowCopy() : null;

			treeViewClientAccount.EndUpdate();
			treeViewClientAccount.ResumeLayout();
			treeViewClientAccount.EnsureSelectedNodeIsVisible();
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Recursively expands a node only if at least one child element is not an Account, so
		/// expansion stops at the last level above account lists. For example, an owner holding
		/// clients is expanded, while a client holding only accounts stays collapsed. Plain
		/// TreeNodes are always collapsed.
		/// </summary>
		private static void CollapsedToClients(TreeNodeCollection nodes) {
			foreach (TreeNode node in nodes) {
				DynamicTreeNode dtn = node as DynamicTreeNode;

				if (dtn == null) {
					node.Collapse();
				} else {
					bool expandFurther = false;
					DynamicStoreBranchElement storageElement = dtn.DynamicStoreElement as DynamicStoreBranchElement;
					if (storageElement != null && storageElement.Children != null && storageElement.Children.Count > 0) {
						foreach (DynamicStoreTreeElement subelement in storageElement.Children) {
							if (subelement != null && subelement.ElementType != ElementType.Account) {
								expandFurther = true;
								break;
							}
						}
					}

					if (expandFurther) {
						dtn.Expand();
						CollapsedToClients(dtn.DynamicNodes);
					} else {
						dtn.Collapse();
					}
				}
			}
		}

		/// <summary>
		/// Both events are raised with null event arguments, and only after the first load has
		/// finished.
		/// </summary>
		private void OnStateChanged() {
			if (this._treeLoaded) StateChanged.SafeInvoke(this, null);
		}

		private void OnSelectionChanged() {
			if (this._treeLoaded) SelectionChanged.SafeInvoke(this, null);
		}
		#endregion


		#region Component Designer generated code
		/// <summary>
		/// The timer is created inside components, so components.Dispose in Dispose also disposes
		/// it. No Interval is set, so it uses the WinForms default of 100 ms, and a rebuild follows
		/// the 500 ms quiet period within about one more tick.
		/// </summary>
		private void InitializeComponent() {
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ClientAccountTree));
			this.infoFilter1 = new InfoFilter();
			this.treeViewClientAccount = new DynamicTreeView();
			this.txtFilterClientAccount = new SearchBox.SearchTextBox();
			this.toolStripClientAccount = new ToolStrip();
			this.tsbOwnerMode = new ToolStripButton();
			this.tsbClientsMode = new ToolStripButton();
			this.tsbAccountMode = new ToolStripButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.tsbCollapseToOwners = new ToolStripButton();
			this.tsbCollapseToClients = new ToolStripButton();
			this.tsbExpand = new ToolStripButton();
			this.timer = new Timer(this.components);
			this.toolStripClientAccount.SuspendLayout();
			this.SuspendLayout();
			// 
			// infoFilter1
			// 
			this.infoFilter1.Dock = DockStyle.Bottom;
			this.infoFilter1.Location = new Point(0, 537);
			this.infoFilter1.Name = "infoFilter1";
			this.infoFilter1.Padding = new Padding(0, 1, 0, 0);
			this.infoFilter1.Size = new Size(295, 22);
			this.infoFilter1.TabIndex = 7;
			this.infoFilter1.TabStop = false;
			this.infoFilter1.Visible = false;
			// 
			// treeViewClientAccount
			// 
			this.treeViewClientAccount.Dock = DockStyle.Fill;
			this.treeViewClientAccount.Location = new Point(0, 54);
			this.treeViewClientAccount.HideSelection = false;
			this.treeViewClientAccount.ItemHeight = 17;
			this.treeViewClientAccount.Name = "treeViewClientAccount";
			this.treeViewClientAccount.Size = new Size(295, 505);
			this.treeViewClientAccount.TabIndex = 6;
			this.treeViewClientAccount.AfterCollapse += new TreeViewEventHandler(this.treeViewClientAccount_AfterCollapse);
			this.treeViewClientAccount.AfterExpand += new TreeViewEventHandler(this.treeViewClientAccount_AfterExpand);
			this.treeViewClientAccount.AfterSelect += new TreeViewEventHandler(this.treeViewClientAccount_AfterSelect);
			this.treeViewClientAccount.BeforeSelect += new TreeViewCancelEventHandler(this.treeViewClientAccount_BeforeSelect);
			this.treeViewClientAccount.ItemDrag += new ItemDragEventHandler(this.treeViewClientAccount_ItemDrag);
			this.treeViewClientAccount.MouseDown += new MouseEventHandler(this.treeViewClientAccount_MouseDown);
			// 
			// txtFilterClientAccount
			// 
			this.txtFilterClientAccount.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.txtFilterClientAccount.BackColor = Color.Transparent;
			this.txtFilterClientAccount.CueText = "Search accounts and clients";
			this.txtFilterClientAccount.Dock = DockStyle.Top;
			this.txtFilterClientAccount.ImeMode = ImeMode.Off;
			this.txtFilterClientAccount.Location = new Point(0, 27);
			this.txtFilterClientAccount.Margin = new Padding(0, 3, 0, 3);
			this.txtFilterClientAccount.Name = "txtFilterClientAccount";
			this.txtFilterClientAccount.Padding = new Padding(0, 3, 0, 3);
			this.txtFilterClientAccount.Size = new Size(295, 27);
			this.txtFilterClientAccount.TabIndex = 5;
			this.txtFilterClientAccount.TextChanged += new EventHandler(this.txtFilterClientAccount_TextChanged);
			// 
			// toolStripClientAccount
			// 
			this.toolStripClientAccount.BackColor = Color.Transparent;
			this.toolStripClientAccount.GripStyle = ToolStripGripStyle.Hidden;
			this.toolStripClientAccount.Items.AddRange(new ToolStripItem[] {
				this.tsbOwnerMode,
				this.tsbClientsMode,
				this.tsbAccountMode,
				this.toolStripSeparator1,
				this.tsbCollapseToOwners,
				this.tsbCollapseToClients,
				this.tsbExpand});
			this.toolStripClientAccount.Location = new Point(0, 0);
			this.toolStripClientAccount.Name = "toolStripClientAccount";
			this.toolStripClientAccount.Padding = new Padding(0, 4, 1, 0);
			this.toolStripClientAccount.Size = new Size(295, 27);
			this.toolStripClientAccount.TabIndex = 4;
			// 
			// tsbOwnerMode
			// 
			this.tsbOwnerMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbOwnerMode.Image = (Image)resources.GetObject("tsbOwnerMode.Image");
			this.tsbOwnerMode.ImageTransparentColor = Color.Magenta;
			this.tsbOwnerMode.Name = "tsbOwnerMode";
			this.tsbOwnerMode.Size = new Size(23, 20);
			this.tsbOwnerMode.Text = "toolStripButton1";
			this.tsbOwnerMode.Click += new EventHandler(this.tsbOwnerMode_Click);
			// 
			// tsbClientsMode
			// 
			this.tsbClientsMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbClientsMode.Image = (Image)resources.GetObject("tsbClientsMode.Image");
			this.tsbClientsMode.ImageTransparentColor = Color.Magenta;
			this.tsbClientsMode.Name = "tsbClientsMode";
			this.tsbClientsMode.Size = new Size(23, 20);
			this.tsbClientsMode.Text = "toolStripButton2";
			this.tsbClientsMode.Click += new EventHandler(this.tsbClientsMode_Click);
			// 
			// tsbAccountMode
			// 
			this.tsbAccountMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbAccountMode.Image = (Image)resources.GetObject("tsbAccountMode.Image");
			this.tsbAccountMode.ImageTransparentColor = Color.Magenta;
			this.tsbAccountMode.Name = "tsbAccountMode";
			this.tsbAccountMode.Size = new Size(23, 20);
			this.tsbAccountMode.Text = "toolStripButton3";
			this.tsbAccountMode.Click += new EventHandler(this.tsbAccountMode_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(6, 23);
			// 
			// tsbCollapseToOwners
			// 
			this.tsbCollapseToOwners.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbCollapseToOwners.Image = (Image)resources.GetObject("tsbCollapseToOwners.Image");
			this.tsbCollapseToOwners.ImageTransparentColor = Color.Magenta;
			this.tsbCollapseToOwners.Name = "tsbCollapseToOwners";
			this.tsbCollapseToOwners.Size = new Size(23, 20);
			this.tsbCollapseToOwners.Text = "toolStripButton4";
			this.tsbCollapseToOwners.Click += new EventHandler(this.tsbCollapseToOwners_Click);
			// 
			// tsbCollapseToClients
			// 
			this.tsbCollapseToClients.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbCollapseToClients.Image = (Image)resources.GetObject("tsbCollapseToClients.Image");
			this.tsbCollapseToClients.ImageTransparentColor = Color.Magenta;
			this.tsbCollapseToClients.Name = "tsbCollapseToClients";
			this.tsbCollapseToClients.Size = new Size(23, 20);
			this.tsbCollapseToClients.Text = "toolStripButton5";
			this.tsbCollapseToClients.Click += new EventHandler(this.tsbCollapseToClients_Click);
			// 
			// tsbExpand
			// 
			this.tsbExpand.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbExpand.Image = (Image)resources.GetObject("tsbExpand.Image");
			this.tsbExpand.ImageTransparentColor = Color.Magenta;
			this.tsbExpand.Name = "tsbExpand";
			this.tsbExpand.Size = new Size(23, 20);
			this.tsbExpand.Text = "toolStripButton6";
			this.tsbExpand.Click += new EventHandler(this.tsbExpand_Click);
			// 
			// timer
			// 
			this.timer.Tick += new EventHandler(this.timer_Tick);
			// 
			// ClientAccountTree
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.infoFilter1);
			this.Controls.Add(this.treeViewClientAccount);
			this.Controls.Add(this.txtFilterClientAccount);
			this.Controls.Add(this.toolStripClientAccount);
			this.Name = "ClientAccountTree";
			this.Size = new Size(295, 559);
			this.toolStripClientAccount.ResumeLayout(false);
			this.toolStripClientAccount.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
