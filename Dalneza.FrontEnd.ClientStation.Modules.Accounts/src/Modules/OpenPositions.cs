/*
 * Shows open positions and net positions for the selected client or account in a grid, and keeps
 * them current from a positions-and-orders cache. ModuleInitialize resolves the services and calls
 * SetupAccounts; the client-information refresh callbacks then set two readiness flags, and once
 * the account selector and both flags are ready, Subscribe asks the cache for positions, net
 * positions and orders. Each successful cache callback ORs one bit into
 * _ordersPositionsCacheUpdateStatus. When all three bits are set, a debounced timer runs
 * RefreshView, which filters and merges the data into rows nested under net positions and hands
 * them to _positionsList. List changes then drive exchange-rate and cut-percentage subscriptions,
 * whose callbacks update the rows and notify the grid, while settings persist through
 * ModuleProperties and user groups through one delimited string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Modules.OpenPositionDetailsComponents;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.ExchangeRates;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Positions Grid that manages and updates open or cash positions.
	/// </summary>
	public partial class OpenPositions : ModulePlugIn
	{
		/// <summary>
		/// Shortcut to the shell-wide resource handler; here it is only used to fetch icons for
		/// menu items.
		/// </summary>
		private static ResourceHandler Resources => ClientStation.Resources;
		#region Private consts

		/// <summary>
		/// Key and separators for the single persisted string that SaveGroupsMap writes and
		/// LoadGroupsMap splits: one token per group, a name part split from a value part, and item
		/// ids split from each other. The three separators must differ from each other and must not
		/// occur inside group names or item ids, or a split cuts in the wrong place. Changing any
		/// of them stops strings saved with the old values from splitting the same way.
		/// </summary>
		static class PrivateConsts
		{
			public const string GroupsMapKey = "GroupsMap";
			public const string TokensSeparator = "\0x1";
			public const string NameValuesSeparator = "\0x2";
			public const string ValuesSeparator = "\0x3";
		}

		/// <summary>
		/// One bit per kind of cache callback, ORed together after each Subscribe.
		/// EverythingUpdated is 2 | 4 | 8 = 14. With positions (4) and net positions (8) received
		/// the status is 12, and ReadyForGridRefresh stays false until the orders callback adds 2.
		/// None (0) is the reset value, and since value 1 is not used, no single callback can reach
		/// 14 on its own.
		/// </summary>
		[Flags]
		private enum OrdersPositionsCacheUpdateEventTypes
		{
			None = 0,
			OrdersUpdated = 2,
			PositionsUpdated = 4,
			NetPositionsUpdated = 8,
			EverythingUpdated = OrdersUpdated | PositionsUpdated | NetPositionsUpdated
		}

		#endregion

		#region Constants
		/// <summary>
		/// Delays in milliseconds that RefreshViewSafe gives the grid refresh timer. The normal
		/// 1000 ms collects a burst of cache callbacks into one RefreshView, and 50 ms is used when
		/// a caller forces a near-immediate refresh after a selection or client change. Both
		/// replace the 2000 ms interval the designer sets.
		/// </summary>
		private const int GridRefreshWaitingPeriod = 1000;
		private const int GridRefreshShortWaitingPeriod = 50;

		#endregion

		#region Properties

		/// <summary>
		/// Obtained from ServiceProvider in ModuleInitialize and null before that, which is why
		/// Dispose, ModuleOnNotify and RefreshView test it. Dispose unsubscribes, disposes and
		/// clears it.
		/// </summary>
		private Mits2.Communication.Clients.IClientInformation _clientInformation;
		/// <summary>
		/// Source of the position, net position and order lists. Subscribe registers this module's
		/// callbacks on it, and Unsubscribe drops all of them with UnsubscribeAll(this).
		/// </summary>
		private IPositionsAndOrdersCache _positionsAndOrdersCache;
		/// <summary>
		/// Built over _positionsList in ModuleInitialize, so it works on the same rows the grid
		/// shows. It is suspended and resumed together with the module.
		/// </summary>
		private PriceManager<PositionModelItemBase> _priceManager;

		private readonly PrintHelper _printHelper;
		#endregion

		#region Private fields
		/// <summary>
		/// Turns the open orders that pass the client and account filter into the NetOrdersDetails
		/// entries kept in _netOrdersCache.
		/// </summary>
		private PositionsAndOrdersNetter _netter;
		private IExchangeRateManager _exchangeRateManager;
		private IExchangeRateCutPercentageManager _exchangeRateCutPercentageManager;
		/// <summary>
		/// Maps a net position id to its resolved instrument. GetInstrumentData fills an entry on
		/// the first miss and returns the stored value afterwards, so each key is looked up in the
		/// shell's instrument list only once per module instance.
		/// </summary>
		private readonly Dictionary<string, InstrumentData> _netPositionInstrumentDataCache;

		/// <summary>
		/// Holds every persisted setting. Event handlers write to it, and
		/// InitializeFromModuleProperties copies it onto the controls.
		/// </summary>
		private readonly ModuleProperties _moduleProperties;
		/// <summary>
		/// The model list handed to the grid in the constructor. RefreshView replaces its contents
		/// with Update, and its ListChanged event drives the per-pair exchange-rate and
		/// cut-percentage subscriptions.
		/// </summary>
		private readonly OpenPositionsList _positionsList;

		/// <summary>
		/// Two of the three conditions in ReadyForSubscription. InitializeAccountsAndClientFilter
		/// and InitializeClientType set them once the client-information refresh callbacks arrive,
		/// and nothing in this class sets them back to false.
		/// </summary>
		private bool _accountsAndClientFilterInitialialized;
		private bool _clientTypeInitialized;

		/// <summary>
		/// Open orders keyed by OrderId, used to attach related orders to position rows. Subscribe
		/// clears it so stale orders are not matched, and UpdateOpenOrdersCache swaps in a new
		/// dictionary on every orders callback.
		/// </summary>
		private Dictionary<int, OrderInfo> _openOrdersCache;
		/// <summary>
		/// Null until the first successful orders callback runs UpdateOpenOrdersCache. The
		/// conversion methods read it without a null test, so every path into RefreshView first
		/// checks ReadyForGridRefresh, and the orders bit that check needs is set in the same
		/// callback that fills this field.
		/// </summary>
		private IList<NetOrdersDetails> _netOrdersCache;

		/// <summary>
		/// Bits of OrdersPositionsCacheUpdateEventTypes received since the last Subscribe.
		/// Subscribe resets it to None, and between subscriptions bits are only ever added.
		/// </summary>
		private OrdersPositionsCacheUpdateEventTypes _ordersPositionsCacheUpdateStatus;
		/// <summary>
		/// The single position details drop-down, or null. ShowPositionDetails opens a new one only
		/// when this is null, and the FormClosed handler clears it again.
		/// </summary>
		private PositionDetailsForm _positionDetailsForm;
		/// <summary>
		/// Applies an account pushed by another module through NotifyAccountModule by selecting
		/// that account id in the account selector.
		/// </summary>
		private readonly IModuleLinkingNotificationHelper<Mits2.Communication.Clients.Account> _accountNotifier;
		#endregion

		/// <summary>
		/// InitializeComponent must run first because it creates _positionsGridView and
		/// _clientAccountSelector, which the following lines use. Only setup that needs no services
		/// happens here; services, subscriptions and persisted settings wait for ModuleInitialize.
		/// </summary>
		public OpenPositions()
		{
			InitializeComponent();

			_printHelper = new PrintHelper();
			_netPositionInstrumentDataCache = new Dictionary<string, InstrumentData>();
			_openOrdersCache = new Dictionary<int, OrderInfo>();
			_moduleProperties = new ModuleProperties(this);
			_positionsList = new OpenPositionsList();
			_positionsGridView.PositionsList = _positionsList;
			_accountNotifier = new ModuleLinkingNotificationHelper<Mits2.Communication.Clients.Account>(account => _clientAccountSelector.SetSelectedAccountId(account.AccountId));
		}

		/// <summary>
		/// Disposes to release unmanaged resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only managed clean-up runs, and only when disposing is true. Each service field is
			// null until ModuleInitialize runs, hence the null tests. Each service is unsubscribed
			// before it is disposed, then cleared so later calls see null.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				if (_positionsGridView != null)
				{
					_positionsGridView.SelectionChanged -= PositionsGridView_SelectionChanged;
					_positionsGridView.PersistenceStateChanged -= StatefulControl_PersistenceStateChanged;
					_positionsGridView.ContextMenuNeeded -= ContextMenuNeeded;
					_positionsGridView.ItemButtonClicked -= PositionsGridView_ItemButtonClicked;
					_positionsGridView.ItemDoubleClicked -= PositionsGridView_ItemDoubleClicked;
				}
				if (_exchangeRateManager != null)
				{
					// Drops every exchange-rate subscription made for this module before the
					// manager is disposed.
					_exchangeRateManager.UnsubscribeAll(this);
					_exchangeRateManager.Dispose();
					_exchangeRateManager = null;
				}
				if (_exchangeRateCutPercentageManager != null)
				{
					_exchangeRateCutPercentageManager.ExchangeRateCutPercentageUpdate -= ExchangeRateCutPercentageManager_CutPercentageChanged;
					_exchangeRateCutPercentageManager.Dispose();
					_exchangeRateCutPercentageManager = null;
				}
				if (_clientAccountSelector != null)
				{
					_clientAccountSelector.AccountSelected -= ClientAccountSelector_AccountSelected;
				}
				if (_clientInformation != null)
				{
					_clientInformation.UnsubscribeAll(this);
					_clientInformation.Dispose();
					_clientInformation = null;
				}
				if (_positionsAndOrdersCache != null)
				{
					_positionsAndOrdersCache.UnsubscribeAll(this);
					_positionsAndOrdersCache.Dispose();
					_positionsAndOrdersCache = null;
				}
				if (_priceManager != null)
				{
					_priceManager.Dispose();
					_priceManager = null;
				}
			}
			base.Dispose(disposing);
		}

		#region ModulePlugIn overrides
		/// <summary>
		/// Performs the module initialization.
		/// </summary>
		protected override void ModuleInitialize()
		{
			// Services are resolved before anything uses them; the price manager also needs
			// _positionsList and the provider at construction.
			_positionsAndOrdersCache = ServiceProvider.GetService<IPositionsAndOrdersCache>();
			_clientInformation = ServiceProvider.GetService<IClientInformation>();
			_priceManager = new PriceManager<PositionModelItemBase>(_positionsList, ServiceProvider, true, false);
			_exchangeRateManager = ServiceProvider.GetService<IExchangeRateManager>();
			_exchangeRateCutPercentageManager = ServiceProvider.GetService<IExchangeRateCutPercentageManager>();

			// The netter reads the same cache that feeds the grid, with the default net-instrument
			// lookup.
			_netter = new PositionsAndOrdersNetter(_positionsAndOrdersCache, new DefaultNetInstrumentLookUp());
			// The list is hooked before any data arrives, so the very first Update already reaches
			// the exchange-rate subscription logic.
			_positionsList.ListChanged += PositionsList_ListChanged;
			_exchangeRateCutPercentageManager.ExchangeRateCutPercentageUpdate += ExchangeRateCutPercentageManager_CutPercentageChanged;

			// EnableNotify is off while saved parameters are imported and applied to the controls,
			// and is switched back on only at the end. Writes made during setup, such as the
			// checkbox handler storing ShowSquaredPositions, therefore happen while it is off.
			_moduleProperties.EnableNotify = false;
			_moduleProperties.ImportParameters(Parameters);

			// The grid gets the shell instrument handler and is initialized before
			// InitializeFromModuleProperties applies the font and the saved grid state to it.
			_positionsGridView.ProvideInstrumentHandler(Shell.Instruments);
			_positionsGridView.Initialize();

			InitializeFromModuleProperties();
			// SetupAccounts starts the client and account refreshes; their callbacks finish
			// initialization and trigger the first real Subscribe.
			SetupAccounts();

			// Grid events are attached only after the saved state has been applied, so any event
			// raised while that state is applied is not handled here.
			_positionsGridView.PersistenceStateChanged += StatefulControl_PersistenceStateChanged;
			_positionsGridView.ContextMenuNeeded += ContextMenuNeeded;
			_positionsGridView.SelectionChanged += PositionsGridView_SelectionChanged;
			_positionsGridView.ItemButtonClicked += PositionsGridView_ItemButtonClicked;
			_positionsGridView.ItemDoubleClicked += PositionsGridView_ItemDoubleClicked;
			_positionsGridView.GridView.ViewModel.ViewModelChanged += ViewModel_ViewModelChanged;

			UpdateButtonEnabledState();

			_moduleProperties.EnableNotify = true;

			UpdateCaption();
		}

		/// <summary>
		/// Reuse resets every setting to its default before importing, so values missing from the
		/// new parameters do not carry over. The selector is already initialized at this point, so
		/// SetupAccounts only changes its selection. InitializeAccountsAndClientFilter is called
		/// directly to store that selection and resubscribe, and returning true accepts the reuse.
		/// </summary>
		protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
		{
			_moduleProperties.ResetParameters();
			_moduleProperties.ImportParameters(parameters);

			InitializeFromModuleProperties();
			SetupAccounts();
			InitializeAccountsAndClientFilter();

			return true;
		}

		protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
		{
			// Items that need grid rows (details, plugin modules, grouping, copy, export) are
			// added only when the grid itself asked for the menu. Other senders get refresh, the
			// single-selection actions and the settings sub-menu.
			var gridSender = sender == _positionsGridView;

			var subMenuExportItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSubMenu);

			var settingsSubMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);
			var chooseColumnsMenuItem = new ToolStripMenuItem_WithClickCleanup(
				ClientStation.Strings.ColumnAndGroupSelectorTitle + "...", null, ContextMenuChooseColumns_OnClick);
			var fontMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuFont, null, ContextMenuFont_OnClick);
			fontMenuItem.ImageIndex = Resources.GetIconIndex(OtherIcon.BigF);

			// The highlight section reflects the grid's current duration and fade setting.
			// ContextMenuHighlightDuration_OnClick writes the choice back to both the grid and the
			// properties.
			var highlightSettingsMenuItem = ContextMenuHelper.GetHighlightDurationMenuSection(_positionsGridView.HighlightDuration, ContextMenuHighlightDuration_OnClick, _positionsGridView.HighlightFade);

			var headerPanelMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowHeaderPanel, null, ContextMenuHeaderPanel_OnClick);
			headerPanelMenuItem.Checked = _moduleProperties.HeaderPanelVisible;
			var buttonPanelMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowButtonPanel, null, ContextMenuButtonPanel_OnClick);
			buttonPanelMenuItem.Checked = _moduleProperties.ButtonPanelVisible;

			var progressBarsMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowProgressBarsOnRelatedOrders, null, ContextMenuShowProgressBarsOnRelatedOrders_OnClick);
			progressBarsMenuItem.Checked = _positionsGridView.ShowProgressBarsOnRelatedOrders;

			settingsSubMenu.DropDown.ImageList = menu.ImageList;
			settingsSubMenu.DropDownItems.AddRange(
				new ToolStripItem[] { 
					chooseColumnsMenuItem, fontMenuItem, highlightSettingsMenuItem, progressBarsMenuItem, new ToolStripSeparator(),
					headerPanelMenuItem, buttonPanelMenuItem });

			var selectedItemsHighlightedOnly = _positionsGridView.SelectedItemsHighlightedOnly;

			// Refresh is offered only while the refresh button is enabled, so the menu follows the
			// button's state.
			if (_btnRefresh.Enabled)
			{
				var mnuRefresh = new ToolStripMenuItem_WithClickCleanup(_btnRefresh.Text, null, MnuRefresh_Click);
				menu.Items.Add(mnuRefresh);
			}

			// Details need exactly one highlighted row, a request from the grid, and the grid
			// view's confirmation that details exist for that row. A separator is inserted only
			// when something already precedes it.
			if (HasSelection && selectedItemsHighlightedOnly.Count == 1 && gridSender && OpenPositionsGridView.IsPositionDetailsAvailable(selectedItemsHighlightedOnly[0]))
			{
				if (menu.Items.Count > 0)
				{
					menu.Items.Add(new ToolStripSeparator());
				}
				menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(
					Strings.ContextMenuShowDetails, Resources.Icons.Images[Resources.GetIconIndex(OtherIcon.OpenPositionDetails)], ContextMenuShowDetails_OnClick));
			}

			if (selectedItemsHighlightedOnly.Count == 1)
			{
				// Changing the exercise method is offered only for one open row whose exercise
				// method is Spot or Cash. The Forex category icon is reused for this item.
				if (selectedItemsHighlightedOnly[0].ExerciseMethod == ExerciseMethodType.Spot || selectedItemsHighlightedOnly[0].ExerciseMethod == ExerciseMethodType.Cash)
				{
					if (selectedItemsHighlightedOnly[0].IsOpen)
					{
						var icon = Resources.GetIcon(UIHelper.GetCategoryIconId(Mits2.Communication.Clients.InstrumentCategory.Forex));
						menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(Strings.ChangeExerciseMethod, icon.ToBitmap(), MnuChangeExerciseMethod_Click));
					}
				}
			}

			// Delta hedging is offered for one open row that is a plain position, not a net
			// position, on an instrument whose type includes the ForexOption flag.
			if (selectedItemsHighlightedOnly.Count == 1 && selectedItemsHighlightedOnly[0].InstrumentType.HasFlag(InstrumentTypes.ForexOption)
				&& selectedItemsHighlightedOnly[0].PositionType == PositionModelItemBase.PositionTypes.Position && selectedItemsHighlightedOnly[0].IsOpen)
			{
				menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(Strings.PlaceDeltaHedgePosition, null, MnuDeltaHedgePosition_Click));
			}

			// Exercise appears for one open row whose CanExercise is true, whether that row is a
			// position or a net position.
			if (selectedItemsHighlightedOnly.Count == 1 && selectedItemsHighlightedOnly[0].IsOpen && selectedItemsHighlightedOnly[0].CanExercise)
			{
				var icon = Resources.GetIcon((int)SystemIcon.Exercise);
				menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(Strings.ExercisePosition, icon.ToBitmap(), MnuExercisePosition_Click));
			}

			// Closes the action section. When no action was added, no leading separator is
			// written.
			if (menu.Items.Count > 0)
			{
				menu.Items.Add(new ToolStripSeparator());
			}

			// Build the modules plugin menu
			if (gridSender && selectedItemsHighlightedOnly.Count > 0)
			{
				// Plugin entries get the instruments of all highlighted rows. A separator follows
				// only when the helper reports that it added at least one entry.
				var instruments = selectedItemsHighlightedOnly.ConvertAll(i => i.InstrumentData);
				int moduleItemsCount = ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, instruments, ContextMenuModule_OnClick, ModuleItem, item => ModulePlacementInMenu.Default);
				if (moduleItemsCount > 0)
				{
					menu.Items.Add(new ToolStripSeparator());
				}
			}

			// User grouping is offered when refresh is enabled, the grid asked for the menu, and
			// IsSelectionCustomGroupable accepts the highlighted rows: at least one row, and none
			// with a parent position.
			if (_btnRefresh.Enabled && gridSender
				&& IsSelectionCustomGroupable(_positionsGridView.SelectedItemsHighlightedOnly))
			{
				// Ensure that an separator exists after the last module entry if it contains entries.
				if (menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator))
				{
					menu.Items.Add(new ToolStripSeparator());
				}

				menu.Items.Add(ContextMenuHelper.GetUserGroupingMenuSection(
					_positionsGridView.GridView.ViewModel, _positionsGridView.SelectedItemsHighlightedOnly,
					ContextMenuUserGrouping_OnClick));

				// More than one item means the grouping section is not the only content, so a
				// closing separator goes in before the edit items.
				if (menu.Items.Count > 1)
				{
					// Close the section
					menu.Items.Add(new ToolStripSeparator());
				}
			}

			// Select all is enabled only when the list has rows, and copy and export-selected only
			// when rows are selected. Export-all is always enabled.
			if (gridSender)
			{
				subMenuExportItem.DropDown.ImageList = menu.ImageList;

				var mnuSelectAll = ContextMenuHelper.MakeModuleMenuSelectAllItem(ContextMenuEditSelectAll_OnClick);
				mnuSelectAll.Enabled = _positionsList.AllItems.Any();

				var mnuCopy = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
				mnuCopy.Enabled = HasSelection;

				var mnuExport = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSelectedToCSV, null, ContextMenuExportToCSV_OnClick);
				mnuExport.Enabled = HasSelection;
				var mnuExportAll = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportAllToCSV,
					(Bitmap)Resources.GetIcon((int)SystemIcon.ExportToExcel).ToBitmap(), 
					ContextMenuExportAllToCSV_OnClick);

				menu.Items.AddRange(new ToolStripItem[] { mnuCopy, new ToolStripSeparator(), mnuSelectAll, new ToolStripSeparator() });

				subMenuExportItem.DropDownItems.AddRange(new ToolStripItem[] { mnuExport, mnuExportAll });

				menu.Items.AddRange(new ToolStripItem[] { subMenuExportItem, new ToolStripSeparator() });
			}
			// The settings sub-menu is always the last item, for every sender.
			menu.Items.Add(settingsSubMenu);
		}

		/// <summary>
		/// Initialize state.
		/// </summary>
		/// <param name="data"></param>
		public override void ModuleInitializeState(IPersistedDataGetter data)
		{
			// Module properties are imported first. The saved user groups are then applied to the
			// grid view model by item id.
			_moduleProperties.ImportModuleState(data);
			SetUserGroupToRelatedItemIdMap(LoadGroupsMap(data));
		}

		/// <summary>
		/// Persist state.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="workspaceClosing"></param>
		public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
		{
			// Groups are read from the grid view model at save time and written next to the module
			// properties.
			SaveGroupsMap(GetUserGroupToRelatedItemIdMap(), data); 
			_moduleProperties.ExportModuleState(data);
		}

		/// <summary>
		/// Notification callback.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
		{
			// A disconnect only disables the module. A reconnect enables it again, requests all
			// data again and rechecks the buttons. A login calls Subscribe, which does nothing
			// until the selector and client data are ready.
			switch (e.EventType)
			{
				case ClientStationEvent.ServerDisconnected:
					Enabled = false;
					break;
				case ClientStationEvent.ServerConnected:
					Enabled = true;
					RefreshAll();
					UpdateButtonEnabledState();
					break;
				case ClientStationEvent.ServerLogin:
					Subscribe();
					break;
				case ClientStationEvent.TradingPermissionsChanged:
					UpdateButtonEnabledState();
					break;
				case ClientStationEvent.ShellInstrumentManagerUpdated:
					// A change in the shell's instruments only needs a repaint of the grid, not a
					// new data request.
					_positionsGridView.GridView.Invalidate();
					break;
				case ClientStationEvent.ClientAllocationKeyChanged:
					if (_clientInformation != null)
						_clientInformation.RefreshAllocationData();
					break;
				case ClientStationEvent.NotifyAccountModule:
				{
					if (_accountNotifier != null)
					{
						_accountNotifier.HandleNotification(e.Data as Account);
					}
					break;
				}
			}
		}

		protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
		{
			_positionsGridView.GridView.Invalidate();
		}

		/// <summary>
		/// Event handler called when the module needs to 'Suspend'.
		/// </summary>
		protected override void ModuleSuspend()
		{
			// Unsubscribe drops the cache callbacks and stops both timers, and prices and exchange
			// rates pause. UpdateCaption leaves out counts and the client name while the module
			// reports itself as suspended.
			Unsubscribe();
			_priceManager.Suspend();
			_exchangeRateManager.SuspendAll(this);
			UpdateCaption();
		}

		/// <summary>
		/// Event handler called when the module needs to 'Resume'.
		/// </summary>
		protected override void ModuleResume()
		{
			// Subscribe returns early unless the module is ready, not disposed and not suspended;
			// when it passes, it requests fresh lists. Prices and exchange rates resume alongside.
			Subscribe();
			_priceManager.Resume();
			_exchangeRateManager.ResumeAll(this);
			UpdateCaption();
		}

		/// <summary>
		/// Event handler called when the module should print itself.
		/// </summary>
		public override void ModulePrint()
		{
			// Print and print preview both render the grid's HTML export view under the module's
			// display name.
			_printHelper.Print(Shell, ModuleDisplayName, _positionsGridView.GetGridExportViewForHTML());
		}

		/// <summary>
		/// Event handler called when the module should show print preview.
		/// </summary>
		public override void ModulePrintPreview()
		{
			_printHelper.PrintPreview(Shell, ModuleDisplayName, _positionsGridView.GetGridExportViewForHTML());
		}

		#endregion

		/// <summary>
		/// Checks if the module has all the information required to subscribe to the position and orders cache service.
		/// </summary>
		private bool ReadyForSubscription
		{
			// Subscribe returns silently until all three hold. InitializeAccountsAndClientFilter
			// and InitializeClientType each call RefreshAll right after setting their flag, so
			// whichever of them completes last performs the actual subscription.
			get { return _clientAccountSelector.IsInitialized && _accountsAndClientFilterInitialialized && _clientTypeInitialized; }
		}

		/// <summary>
		/// Checks if the UI grid can be refreshed - e.g. all caches have been updated after a position/order update request.
		/// </summary>
		private bool ReadyForGridRefresh
		{
			// Strict equality: every bit of EverythingUpdated must have arrived since the last
			// Subscribe. A partial set such as 12 blocks both the timer tick and the
			// checkbox-driven refresh.
			get { return _ordersPositionsCacheUpdateStatus == OrdersPositionsCacheUpdateEventTypes.EverythingUpdated; }
		}

		private void OrdersPositionsCacheUpdateReceived(OrdersPositionsCacheUpdateEventTypes eventType)
		{
			// OR keeps earlier bits, so repeated callbacks of one kind are harmless and the order
			// in which the three kinds arrive does not matter.
			_ordersPositionsCacheUpdateStatus = _ordersPositionsCacheUpdateStatus | eventType;
		}

		/// <summary>
		/// Subscribes for updates on positions.
		/// </summary>
		private void Subscribe()
		{
			// Together, the three early returns let any event call Subscribe: during setup, after
			// disposal or while suspended, no requests are sent.
			if (!ReadyForSubscription)
			{
				return; // Module is still initializing
			}

			if (IsDisposed) // Module has been disposed
			{
				return;
			}

			if (ModuleIsSuspended)
			{
				return;
			}

			// Same rule as SelectedClientId: the selected client, else the client of the selected
			// account, else the logged-in client. For example, with no client selected (-1) and an
			// account chosen, the requests use that account's ClientId.
			int selectedClientId = _clientAccountSelector.SelectedClientId != -1
				? _clientAccountSelector.SelectedClientId
				: (!String.IsNullOrEmpty(_clientAccountSelector.SelectedAccountId) ? _clientAccountSelector.SelectedAccount.ClientId : ServerConnection.ClientId);

			// Clearing the bits first makes the grid wait for fresh answers to all three requests
			// below, not for results left over from an earlier subscription.
			_ordersPositionsCacheUpdateStatus = OrdersPositionsCacheUpdateEventTypes.None;

			// Request initial position list
			_openOrdersCache.Clear(); // Reset open orders so they get refreshed too
			// The positions request registers PositionsAndOrdersCache_PositionsCacheUpdated, whose
			// success sets the positions bit.
			CacheResult result = _positionsAndOrdersCache.RefreshPositionsList(SelectedAccount, PositionsAndOrdersCache_PositionsCacheUpdated, null, false, selectedClientId);
			// Only the three failure results are handled; any other result falls through, and the
			// callback reports later. A failure shows the shell message, logs the result and
			// starts the error timer, which runs RefreshAll after its 30 second designer interval.
			switch (result)
			{
				case CacheResult.InternalError:
				case CacheResult.ServerUnavailable:
				case CacheResult.RequestTimedOut:
					ShellShowMessage(Strings.ErrorRetrievingPositionData, 305);
					Log.Warn("OpenPositions.Subscribe(): Unable to refresh position list. Cache result = " + result);
					_errorRefreshTimer.Start();
					break;
			}

			// Request initial net position list
			CacheResult netPositionResult = _positionsAndOrdersCache.RefreshNetPositionsList(SelectedAccount, PositionsAndOrdersCache_NetPositionsCacheUpdated, false, selectedClientId);
			// The net positions request is handled the same way. All three requests share one
			// error timer, so several failures still lead to a single retry.
			switch (netPositionResult)
			{
				case CacheResult.InternalError:
				case CacheResult.ServerUnavailable:
				case CacheResult.RequestTimedOut:
					ShellShowMessage(Strings.ErrorRetrievingPositionData, 305);
					Log.Warn("OpenPositions.Subscribe(): Unable to refresh net position list. Cache result = " + netPositionResult);
					_errorRefreshTimer.Start();
					break;
			}

			// Request initial orders list
			CacheResult orderResult = _clientAccountSelector.AllAccountsSelected || SelectedAccount.IsGroup
				? _positionsAndOrdersCache.RefreshOrdersList(selectedClientId, PositionsAndOrdersCache_OrdersCacheUpdated, null, false)
				: _positionsAndOrdersCache.RefreshOrdersList(SelectedAccount.AccountId, PositionsAndOrdersCache_OrdersCacheUpdated, null, false, false);
			// Orders were requested by client id when all accounts or an account group is
			// selected, and by the single account id otherwise. Failures are handled as for the
			// two position lists.
			switch (orderResult)
			{
				case CacheResult.InternalError:
				case CacheResult.ServerUnavailable:
				case CacheResult.RequestTimedOut:
					ShellShowMessage(Strings.ErrorRetrievingPositionData, 305);
					Log.Warn("OpenPositions.Subscribe(): Unable to refresh orders list. Cache result = " + orderResult);
					_errorRefreshTimer.Start();
					break;
			}
		}

		/// <summary>
		/// Unsubscribes from price update events.
		/// </summary>
		private void Unsubscribe()
		{
			// The cache may be null before ModuleInitialize. Both timers are stopped so that no
			// refresh or retry fires while the module is unsubscribed.
			if (_positionsAndOrdersCache != null)
			{
				_positionsAndOrdersCache.UnsubscribeAll(this);
			}
			_errorRefreshTimer.Stop();
			_gridRefreshTimer.Stop();
		}

		/// <summary>
		/// Unsubscribes and has the position and order updates requested again from the grids' point of view from scratch.
		/// </summary>
		private void RefreshAll()
		{
			// Because Subscribe resets the update bits, the grid is not redrawn from partial data
			// until all three lists have been answered again.
			Unsubscribe();
			Subscribe();
		}

		/// <summary>
		/// Refreshes the data in the view using the data currently in the orders and position caches.
		/// </summary>
		private bool RefreshView(bool highlightNewItems)
		{
			// The header panel stays hidden until the selector is initialized. This applies the
			// saved visibility on the first refresh after that point.
			if (_clientAccountSelector.IsInitialized)
			{
				_pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
			}

			// Without client information, its accounts and its client info, nothing is built.
			// Returning false keeps the refresh timer running for another attempt.
			if (_clientInformation != null && _clientInformation.Accounts != null && _clientInformation.ClientInfo != null)
			{
				ShellHideMessage();

				// Becomes false when a net position's amount disagrees with its open positions, so
				// the caller keeps the refresh timer running.
				var allRefreshed = true;

				int errorCode;

				var viewItems = new List<PositionModelItemBase>();
				// Records net position ids. FilterPositionsForClientAndAccount adds an id with
				// false when a visible position points to it, and
				// FilterNetPositionsForClientAndAccount sets it to true only for net positions
				// that pass their own filter. Both filters are lazy, so the positions filter must
				// be enumerated first, which happens in ConvertPositionsIntoViewItems below;
				// otherwise no net position would pass.
				var existingNetPositions = new Dictionary<string, bool>();

				// An error code is only logged. The grid then gets no plain positions, and since
				// no ids are recorded, no net positions either.
				PositionInfoList positionInfos = _positionsAndOrdersCache.GetPositionInfoList(SelectedAccount, null, 0, out errorCode, SelectedClientId);
				IList<PositionModelItemBase> positionViewItems = null;
				if (errorCode != ErrorCode.NoError)
				{
					string errorDescription = UIHelper.GetServerErrorCodeText(errorCode);
					Log.Error(errorDescription);
				}
				else if (positionInfos != null)
				{
					Dictionary<int, PositionInfo> positionMap;
					Dictionary<int, int> relatedPositionIdMap;

					// positionMap lets IsPositionOpen find a position's related position.
					// relatedPositionIdMap lets the merge step find a closing position from an
					// opening one.
					BuildPositionInfoMaps(positionInfos, out positionMap, out relatedPositionIdMap);

					IEnumerable<PositionInfo> filteredPositions = FilterPositionsForClientAndAccount(positionInfos, existingNetPositions, positionMap);
					// Enumerating the filter here fills existingNetPositions before the net
					// positions are filtered.
					positionViewItems = ConvertPositionsIntoViewItems(filteredPositions, relatedPositionIdMap, _openOrdersCache, _netOrdersCache);
				}

				#region NetPosition calculation
				// Read after the positions, so existingNetPositions already lists the net
				// positions that have visible positions.
				NetPositionInfoList netPositionInfos = _positionsAndOrdersCache.GetNetPositionInfoList(SelectedAccount, null, 0, out errorCode, SelectedClientId);
				if (errorCode != ErrorCode.NoError)
				{
					string errorDescription = UIHelper.GetServerErrorCodeText(errorCode);
					Log.Error(errorDescription);
				}
				else if (netPositionInfos != null)
				{
					IEnumerable<NetPositionInfo> filteredNetPositions = FilterNetPositionsForClientAndAccount(netPositionInfos, existingNetPositions);

					// The net position rows are built against the selected account, or against the
					// client's default account when no account id is selected.
					string usedAccountId = SelectedAccount.AccountId;
					if (string.IsNullOrEmpty(usedAccountId))
					{
						usedAccountId = _clientInformation.ClientInfo.DefaultAccountId;
					}

					IEnumerable<PositionModelItemBase> netPositionViewItems = ConvertNetPositionsIntoViewItems(filteredNetPositions, usedAccountId, _netOrdersCache);
					if (netPositionViewItems != null)
					{
						viewItems.AddRange(netPositionViewItems);
					}
				}
				#endregion

				#region Related orders and positions splicing
				// Splices the two lists: each kept position is grouped under its net position, and
				// a net position with only one position is dropped so that position stands on its
				// own.
				if (positionViewItems != null)
				{
					var netPositionsRelatedItemCount = new Dictionary<string, int>();
					var netPositionsToRelatedPositionItems = new Dictionary<string, List<PositionModelItem>>();
					var tradeMakerNetPositionIds = new List<string>();
					var socialTradeNetPositionIds = new List<string>();

					// Remove without related net position
					for (int i = 0; i < positionViewItems.Count; i++)
					{
						// A position is kept only if its net position passed its own filter (true
						// in existingNetPositions). Otherwise it is removed and the index is
						// stepped back so the next item is not skipped.
						PositionModelItemBase lpmi = positionViewItems[i];
						bool isNetPositionIncluded;
						if (existingNetPositions.TryGetValue(lpmi.NetPositionId, out isNetPositionIncluded) && isNetPositionIncluded)
						{
							int count;
							// Counts and collects the kept positions per net position id.
							// TryGetValue leaves count at 0 for a new id, so the first position
							// stores 1.
							netPositionsRelatedItemCount.TryGetValue(lpmi.NetPositionId, out count);
							netPositionsRelatedItemCount[lpmi.NetPositionId] = count + 1;

							List<PositionModelItem> currentRelatedList;
							netPositionsToRelatedPositionItems.TryGetValue(lpmi.NetPositionId, out currentRelatedList);
							if (currentRelatedList == null) currentRelatedList = new List<PositionModelItem>();

							currentRelatedList.Add((PositionModelItem)lpmi);
							netPositionsToRelatedPositionItems[lpmi.NetPositionId] = currentRelatedList;

							// The trade maker and social trade flags of any child are remembered
							// per net position, so the parent row can carry them.
							if (lpmi.TradeMakerRelated && tradeMakerNetPositionIds.Contains(lpmi.NetPositionId) == false)
							{
								tradeMakerNetPositionIds.Add(lpmi.NetPositionId);
							}
							if (lpmi.SocialTradeRelated && socialTradeNetPositionIds.Contains(lpmi.NetPositionId) == false)
							{
								socialTradeNetPositionIds.Add(lpmi.NetPositionId);
							}
						}
						else
						{
							// Should be removed since it is in a delayed netting mode and has no related net position.
							positionViewItems.RemoveAt(i); i--; // item was removed
						}
					}

					// Remove net positions that have as only related position
					for (int i = 0; i < viewItems.Count; i++)
					{
						int netPositionCount;
						// A net position with exactly one kept position is removed, and that
						// position stays as a top-level row; the index is stepped back after the
						// removal.
						if (viewItems[i].PositionType == PositionModelItemBase.PositionTypes.NetPosition
						    && netPositionsRelatedItemCount.TryGetValue(viewItems[i].NetPositionId, out netPositionCount)
						    && netPositionCount == 1)
						{
							viewItems.RemoveAt(i);
							i--; // item was removed
						}
						else
						{
							// Updating Social Trade meta data
							if (socialTradeNetPositionIds.Contains(viewItems[i].NetPositionId))
							{
								// Social trade takes precedence over trade maker when the children
								// carry both flags.
								viewItems[i].SocialTradeRelated = true;
							}
							else if (tradeMakerNetPositionIds.Contains(viewItems[i].NetPositionId))
							{
								viewItems[i].TradeMakerRelated = true;
							}

							List<PositionModelItem> relatedPositions;

							// A net position without kept positions stays as a parent row with no
							// children.
							if (netPositionsToRelatedPositionItems.TryGetValue(viewItems[i].NetPositionId, out relatedPositions))
							{
								((NetPositionModelItem)viewItems[i]).SetRelatedPositions(relatedPositions);

								// Signed sum of the open children, with sells counted as negative.
								// Buy 100 and Sell 30 give 70, which matches a Buy 70 net
								// position; against a Sell 70 net position (-70) the amounts
								// differ.
								double relatedSum = 0;
								foreach (var position in relatedPositions)
								{
									if (position.IsOpen)
									{
										relatedSum += (position.BuySell == BuySellType.Sell ? -1 : 1) * position.Amount;
									}
								}

								// On a mismatch the rows are still shown, but false is returned,
								// so the grid refresh timer ticks again and rebuilds from newer
								// cache data.
								if (MathHelper.DoublesDiffer(relatedSum, (viewItems[i].BuySell == BuySellType.Sell ? -1 : 1) * viewItems[i].Amount))
								{
									// Something is wrong... So we can not trust this data right now. We should update on next timer tick.
									Log.Warn("Amounts did not match for net position " + viewItems[i].NetPositionId + " - will refresh again on next timer tick");

									allRefreshed = false;
								}

								// A net position is hidden only under non-realtime netting, with
								// squared positions hidden, all accounts selected, all children in
								// one account and a net amount of zero. Both the net position and
								// all its positions are then removed.
								if (_clientAccountSelector.SelectedNettingMode != PositionNettingMode.RealtimeNetting && !_moduleProperties.ShowSquaredPositions
									&& _clientAccountSelector.AllAccountsSelected && ((NetPositionModelItem)viewItems[i]).AllOneAccount && viewItems[i].Amount == 0)
								{
									var netPositionIdToRemove = viewItems[i].NetPositionId;

									// Should be hidden since it is per account mode on, only one related order and it is completely squared
									viewItems.RemoveAt(i);
									i--; // item was removed

									// remove the related pos items as well
									for (int j = 0; j < positionViewItems.Count; j++)
									{
										// Removes every position under the hidden net position id,
										// stepping the index back after each removal.
										if (positionViewItems[j].NetPositionId == netPositionIdToRemove)
										{
											positionViewItems.RemoveAt(j);
											j--; // item was removed
										}
									}
								}
							}
							// else leave net position as a parent without an open order...
						}
					}
					// Net positions come first in viewItems, followed by the positions that
					// remain.
					viewItems.AddRange(positionViewItems);
				}
				#endregion

				// The list gets the new rows first, so RefreshExchangeRates and the base currency
				// below work on what is now shown.
				_positionsList.Update(viewItems, highlightNewItems);
				RefreshExchangeRates();
				_positionsGridView.BaseCurrency = GetCurrentBaseCurrency();

				return allRefreshed; // False if something was wrong
			}

			return false;
		}

		/// <summary>
		/// Debounces refreshes through the grid refresh timer. A normal call starts a 1000 ms
		/// countdown only when the timer is idle, so three callbacks in quick succession cause one
		/// RefreshView. Later calls while the timer runs change nothing, including the highlight
		/// flag in Tag, so the first caller's flag wins. A forced call restarts the timer with 50
		/// ms and its own flag.
		/// </summary>
		private void RefreshViewSafe(bool highlightNewItems, bool forceGridRefresh = false)
		{
			if (forceGridRefresh || !_gridRefreshTimer.Enabled)
			{
				_gridRefreshTimer.Stop();
				_gridRefreshTimer.Interval = forceGridRefresh ? GridRefreshShortWaitingPeriod : GridRefreshWaitingPeriod;
				_gridRefreshTimer.Tag = highlightNewItems;
				_gridRefreshTimer.Start();
			}
		}

		/// <summary>
		/// Refreshes the exchange rates used in the display list. Subscribes to the exchange rate manager
		/// with the missing currency pairs.
		/// </summary>
		private void RefreshExchangeRates()
		{
			// Given the "to client base" currency, the following exchange rates may be missing
			// for a given row item:
			// For PositionModelItem:
			// 1) From instrument account base currency to account base currency
			// 2) From account base currency to client base currency
			// For NetPositionModelItem:
			// 1) If account-based - same as above
			// 2) If not account-based, from instrument currency to client base currency

			var clientBaseCurrency = GetClientBaseCurrency();
			// Collects every pair any row still lacks into one set and subscribes them together.
			// Example: a JPY instrument in a EUR account for a USD client needs JPY/EUR and
			// EUR/USD. A net position with no account currency and a JPY instrument needs JPY/USD.
			var currencyPairsToSubscribeTo = new HashSet<CurrencyPair>();
			foreach (var item in _positionsList.AllItems)
			{
				// Keeps each row's all-accounts mode in line with the current selection.
				item.IsInAllAccountsMode = IsInAllAccountsMode;

				// Same currency needs no feed, so the rate is 1. Otherwise it starts as NaN until
				// ExchangeRateManager_PriceChanged stores a mid rate.
				if (item.InstrumentCurrencyCode == item.AccountBaseCurrencyCode) // For FX
				{
					item.CurrentExchangeRateInstrumentToAccountRaw = 1d;
				}
				else
				{
					// Start from nothing
					item.CurrentExchangeRateInstrumentToAccountRaw = Double.NaN;

					// Without an account base currency no instrument-to-account pair can be
					// formed, and the row keeps NaN.
					if (!String.IsNullOrEmpty(item.AccountBaseCurrencyCode))
					{
						var pair1 = new CurrencyPair(item.InstrumentCurrencyCode, item.AccountBaseCurrencyCode);
						if (!currencyPairsToSubscribeTo.Contains(pair1))
						{
							currencyPairsToSubscribeTo.Add(pair1);
						}
					}
				}

				// Account 2 client base

				if (item.AccountBaseCurrencyCode == clientBaseCurrency)
				{
					// Account to client base follows the same rule: 1 when the currencies are
					// equal, otherwise NaN until the feed delivers.
					item.ExchangeRateAccountToClientBase = 1d;
				}
				else
				{
					// Start from nothing
					item.ExchangeRateAccountToClientBase = Double.NaN;

					if (!String.IsNullOrEmpty(item.AccountBaseCurrencyCode))
					{
						var pair2 = new CurrencyPair(item.AccountBaseCurrencyCode, clientBaseCurrency);
						if (!currencyPairsToSubscribeTo.Contains(pair2))
						{
							currencyPairsToSubscribeTo.Add(pair2);
						}
					}
				}

				// Instrument to client base

				if (item.InstrumentCurrencyCode != clientBaseCurrency
				    && item is NetPositionModelItem && String.IsNullOrEmpty(item.AccountBaseCurrencyCode))
				{
					// Only net positions without an account currency convert straight from the
					// instrument currency to the client base currency.
					var pair3 = new CurrencyPair(item.InstrumentCurrencyCode, clientBaseCurrency);
					if (!currencyPairsToSubscribeTo.Contains(pair3))
					{
						currencyPairsToSubscribeTo.Add(pair3);
					}
				}
			}

			// Subscribes the whole set in one call, with ExchangeRateManager_PriceChanged as the
			// handler.
			_exchangeRateManager.SubscribeList(ExchangeRateManager_PriceChanged, currencyPairsToSubscribeTo);
		}

		/// <summary>
		/// Converts NetPositionInfo object into PositionModelItemBase and adjusts those objects for what positions grid wants to see.
		/// OpenPositions.cs module creates all the NetPositions that represent client's cached data with this method.
		/// </summary>
		private IEnumerable<PositionModelItemBase> ConvertNetPositionsIntoViewItems(
				IEnumerable<NetPositionInfo> netPositions, string accountId, IList<NetOrdersDetails> netOrdersCache)
		{
			// One account, looked up from accountId, is shared by all net position rows. Each row
			// gets the first net orders entry that matches its instrument, contract and account,
			// or null orders when none matches.
			List<PositionModelItemBase> result = new List<PositionModelItemBase>();

			if (netPositions != null)
			{
				Account account = _clientInformation.GetAccount(accountId);
				foreach (NetPositionInfo positionInfo in netPositions)
				{
					var instrumentData = GetInstrumentData(positionInfo.NetPositionId, positionInfo.Instrument);
					var netOrdersDetails = netOrdersCache.FirstOrDefault(no => NetOrdersAlerter.NetOrdersMatches(no, instrumentData, positionInfo.Contract, positionInfo.AccountId));
					var viewItem = new NetPositionModelItem(positionInfo, instrumentData, account, GetClientBaseCurrency(), ((IShell)Shell).UseSidedProfitLossCalculations, netOrdersDetails?.NetOrders);
					var positionAccount = _clientInformation.GetAccount(positionInfo.AccountId);
					result.Add(viewItem);
				}
			}
			return result;
		}

		/// <summary>
		/// Builds position rows, attaches their related orders, and merges an opening position with
		/// its closing position when their amounts are equal. possibleMatchingPositions holds rows
		/// seen so far, by opening position id, until their partner appears.
		/// </summary>
		private IList<PositionModelItemBase> ConvertPositionsIntoViewItems(
			IEnumerable<PositionInfo> positions, Dictionary<int, int> relatedPositionIdMap,
			Dictionary<int, OrderInfo> openOrdersCache, IList<NetOrdersDetails> netOrdersCache)
		{
			List<PositionModelItemBase> result = new List<PositionModelItemBase>();
			Dictionary<int, PositionModelItem> possibleMatchingPositions = new Dictionary<int, PositionModelItem>();

			if (positions != null)
			{
				foreach (PositionInfo positionInfo in positions)
				{
					var instrumentData = GetInstrumentData(positionInfo.NetPositionId, positionInfo.Instrument);
					var account = _clientInformation.GetAccount(positionInfo.Account);
					// The allocation key is looked up only for ids above zero; otherwise the row
					// gets null.
					var allocationKey = positionInfo.AllocationKeyId > 0 ? _clientInformation.GetAllocationKey(positionInfo.AllocationKeyId) : null;

					var netOrdersDetails = netOrdersCache.FirstOrDefault(no => NetOrdersAlerter.NetOrdersMatches(no, instrumentData, positionInfo.Contract, positionInfo.Account));
					var viewItem = new PositionModelItem(positionInfo, instrumentData, account, allocationKey, GetClientBaseCurrency(), ((IShell)Shell).UseSidedProfitLossCalculations, netOrdersDetails?.NetOrders);

					// A related order missing from _openOrdersCache is logged and a debounced
					// refresh is scheduled. The row is still added, without that order.
					if (positionInfo.RelatedOrderId != 0)
					{
						OrderInfo order;
						openOrdersCache.TryGetValue(positionInfo.RelatedOrderId, out order);
						if (order != null)
						{
							SetRelatedOrderOnItem(viewItem, order);
						}
						else
						{
							Log.WarnFormat("OpenOrders cache didn't have an entry for related order {0} on position {1}", positionInfo.RelatedOrderId, positionInfo.PositionId);
							RefreshViewSafe(false);	// Orders could be missing in the cache because of timing,
													// but we don't want a persistent ordercache state mismatch, so refresh the orders in the cache.
						}
					}

					if (positionInfo.SecondRelatedOrderId != 0)
					{
						OrderInfo order;
						openOrdersCache.TryGetValue(positionInfo.SecondRelatedOrderId, out order);
						if (order != null)
						{
							SetRelatedOrderOnItem(viewItem, order);
						}
						else
						{
							Log.WarnFormat("OpenOrders cache didn't have an entry for second related order {0} on position {1}", positionInfo.SecondRelatedOrderId, positionInfo.PositionId);
							RefreshViewSafe(false);	// Orders could be missing in the cache because of timing,
													// but we don't want a persistent ordercache state mismatch, so refresh the orders in the cache.
						}
					}

					#region Opening - Closing Merge
					bool addPositionItem = true;
					// The row's own related id is used first. If it has none, relatedPositionIdMap
					// is checked for a position that names this row's opening position as its
					// related one.
					int relatedPositionId = viewItem.RelatedPositionId;

					if (relatedPositionId == 0)
					{
						int possibleRelatedPositionId;
						if (relatedPositionIdMap.TryGetValue(viewItem.OpeningPositionId, out possibleRelatedPositionId))
						{
							relatedPositionId = possibleRelatedPositionId;
						}
					}

					// Example: row A (opening id 10), which relatedPositionIdMap links to row B,
					// arrives first, finds no partner and is stored under 10. B relates to 10 and
					// finds A. If A has no closing position yet, the two are linked. With equal
					// amounts only one row stays: B replaces A if B opened earlier or only B has
					// an allocation key, otherwise B is dropped.
					if (relatedPositionId > 0)
					{
						// See if this is the related opening position
						PositionModelItem related;
						if (possibleMatchingPositions.TryGetValue(relatedPositionId, out related))
						{
							if (related.HasClosingPosition == false)
							{
								viewItem.SetRelatedPosition(related);
								related.SetRelatedPosition(viewItem);

								if (related.Amount == viewItem.Amount)
								{
									if (DateTime.Compare(viewItem.OpenExecutionTime, related.OpenExecutionTime) < 0 ||
										(viewItem.AllocationKey != null && related.AllocationKey == null)) // More than one opening position in the close related position
									{
										result.Remove(related);
									}
									else // We combined the two already, just remove the second position
									{
										addPositionItem = false;
									}
								}
							}
						}
						else
						{
							// A row is stored only when no partner has been found yet. A row whose
							// partner already has a closing position is added but not stored.
							possibleMatchingPositions[viewItem.OpeningPositionId] = viewItem;
						}

					}
					#endregion

					if (addPositionItem)
					{
						result.Add(viewItem);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Updates the open orders cache maintained by this module instance.
		/// </summary>
		private void UpdateOpenOrdersCache()
		{
			// Rebuilds both order caches from the cache's order list for the current client.
			var allOrders = _positionsAndOrdersCache.GetOrderInfoList(SelectedClientId, true, null, 0);
			var openOrders = new Dictionary<int, OrderInfo>(allOrders != null ? allOrders.Count : 0);
			if (allOrders != null)
			{
				foreach(OrderInfo oi in allOrders)
				{
					// Add throws if two orders share an OrderId.
					openOrders.Add(oi.OrderId, oi);
				}
			}
			// Replaced in one assignment, so readers see either the old or the new dictionary,
			// never a half-filled one.
			_openOrdersCache = openOrders;
			// Net orders use only orders that pass the selector's client and account filter, while
			// _openOrdersCache keeps every order returned.
			_netOrdersCache = _netter.NetOrders(FilterOrdersForClientAndAccount(allOrders), false);
		}

		private bool HasSelection
		{
			// Based on SelectedItems, not on SelectedItemsHighlightedOnly, which the single-row
			// actions use.
			get { return _positionsGridView.SelectedItems.Count > 0; }
		}

		private bool IsInAllAccountsMode
		{
			// Also true when the selector holds no account id.
			get { return _clientAccountSelector.AllAccountsSelected || String.IsNullOrEmpty(_clientAccountSelector.SelectedAccountId); }
		}

		private Account SelectedAccount
		{
			get { return _clientAccountSelector.SelectedAccount; }
		}

		private int SelectedClientId
		{
			// -1 means no client is selected. The selected account's client is used then, and with
			// no account either, the logged-in client.
			get
			{
				if (_clientAccountSelector.SelectedClientId != -1)
				{
					return _clientAccountSelector.SelectedClientId;
				}
				if (!String.IsNullOrEmpty(_clientAccountSelector.SelectedAccountId))
				{
					return _clientAccountSelector.SelectedAccount.ClientId;
				}
				return ServerConnection.ClientId;
			}
		}

		#region Event handlers

		/// <summary>
		/// Called when context menu is requested for a grid.
		/// </summary>
		/// <param name="sender">The grid that requested the menu.</param>
		/// <param name="e">Additional data.</param>
		private void ContextMenuNeeded(object sender, ContextMenuEventArgs e)
		{
			// The module adds its own items first, then the base post-build step runs on the same
			// menu.
			ModuleBuildContextMenu(sender, e.ContextMenuStrip);
			ModulePostBuildContextMenu(sender, e.ContextMenuStrip);
		}

		private void ContextMenuChooseColumns_OnClick(object sender, EventArgs e)
		{
			_positionsGridView.ShowColumnAndGroupSelector(ClientStation.Strings.SettingsTabVisibleColumns);
		}

		private void ContextMenuHeaderPanel_OnClick(object sender, EventArgs e)
		{
			// The toggle is stored in the properties and applied to the panel at once.
			_moduleProperties.HeaderPanelVisible = !_moduleProperties.HeaderPanelVisible;
			_pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
		}

		private void ContextMenuButtonPanel_OnClick(object sender, EventArgs e)
		{
			_moduleProperties.ButtonPanelVisible = !_moduleProperties.ButtonPanelVisible;
			_pnlBottom.Visible = _moduleProperties.ButtonPanelVisible;
		}

		private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
		{
			_positionsGridView.CopySelectedItemsToClipboard();
		}

		private void ContextMenuExportToCSV_OnClick(object sender, EventArgs e)
		{
			// Exporting the selected rows runs between UpdatePositionsInView(true) and
			// UpdatePositionsInView(false); only rows that pass DisplayItemSelectorPredicate are
			// written.
			_positionsGridView.UpdatePositionsInView(true);
			ExportUtils.ShowCSVExportDialog(ModuleDisplayName, _positionsGridView.GetGridExportViewForCSV(), 
				_positionsGridView.GridView.ViewModel.GetDisplayListForSelectedRowItems(DisplayItemSelectorPredicate));
			_positionsGridView.UpdatePositionsInView(false);
		}

		private void ContextMenuExportAllToCSV_OnClick(object sender, EventArgs e)
		{
			_positionsGridView.UpdatePositionsInView(true);
			ExportUtils.ShowCSVExportDialog(ModuleDisplayName, _positionsGridView.GetGridExportViewForCSV(),
				_positionsGridView.GridView.ViewModel.DisplayList.Where(DisplayItemSelectorPredicate));
			_positionsGridView.UpdatePositionsInView(false);
		}

		/// <summary>
		/// Allow only known common position types. Group items have no data, so we have to filter them specially.
		/// </summary>
		private bool DisplayItemSelectorPredicate(IGridItem item)
		{
			// Plain rows always pass. A group row passes only if at least one child wraps a
			// PositionModelItemBase of one of the listed instrument types, with contract options
			// also needing valid instrument data. A group with no such child, or with no children
			// at all, is left out.
			var gridGroupItem = item as IGridGroupItem;
			if (gridGroupItem != null)
			{
				foreach (var childItem in gridGroupItem.ChildItems)
				{
					var positionModelItemExportRow = childItem.WrappedObject as PositionModelItemBase;
					if (positionModelItemExportRow != null)
					{
						if (positionModelItemExportRow.InstrumentType.HasFlag(InstrumentTypes.Future)
						    || (positionModelItemExportRow.InstrumentType & (InstrumentTypes.NonDeliverableForward |
						                                                     InstrumentTypes.Outright | InstrumentTypes.Spot |
						                                                     InstrumentTypes.FxSwap)) != 0
						    || positionModelItemExportRow.InstrumentType.HasFlag(InstrumentTypes.CurrencyFuture)
						    || positionModelItemExportRow.InstrumentType.HasFlag(InstrumentTypes.CommodityFuture)
						    || (positionModelItemExportRow.InstrumentType & InstrumentTypes.NonDeliverableFxSwap) != 0
						    || positionModelItemExportRow.InstrumentType.HasFlag(InstrumentTypes.CreditSwap)
						    || (positionModelItemExportRow.InstrumentType.HasFlag(InstrumentTypes.ContractOption)
						        && positionModelItemExportRow.InstrumentData != null
						        && positionModelItemExportRow.InstrumentData.IsValid))
						{
							return true;
						}
					}
				}

				return false;
			}
			return true;
		}

		private void ContextMenuEditSelectAll_OnClick(object sender, EventArgs e)
		{
			_positionsGridView.SelectAll();
		}

		private void ContextMenuModule_OnClick(object sender, EventArgs e)
		{
			// Only ToolStripMenuItem senders launch anything.
			var menuItem = sender as ToolStripMenuItem;
			if (menuItem != null)
			{
				var selectedItems = _positionsGridView.SelectedItemsHighlightedOnly;
				var instruments = selectedItems.ConvertAll(i => i.InstrumentData);
				// Contracts are passed as copies with ContractId 0, so the launched module gets
				// the contract parameters without a specific contract id.
				var contracts = selectedItems.ConvertAll(i => new ContractParameters(i.ContractParameters) { ContractId = 0 });

				// The amount is only passed on when a single row is selected
				double amount = selectedItems.Count == 1 ? selectedItems[0].Amount : Double.NaN;

				const AllocationKeyInfo nullAllocationKey = null;
				// Account and client are taken from the rows through GetCommonValueOrDefault, with
				// the selector's values as the default.
				string defaultAccount = Util.GetCommonValueOrDefault(selectedItems, i => i.AccountID, _clientAccountSelector.SelectedAccountId);
				int clientIdOrDefault = Util.GetCommonValueOrDefault(selectedItems, i => i.ClientId, _clientAccountSelector.SelectedClientId);
				const Mits2.Communication.Clients.AmountInputFormat defaultInputFormat = Mits2.Communication.Clients.AmountInputFormat.Default;
				const double defaultForwardPoints = Double.NaN; // Nothing to pass here

				// Launch client position and order module with the modules's name as the client data
				UIHelper.LaunchModule(menuItem, instruments, contracts, nullAllocationKey, defaultAccount, amount,
					ModuleStatistics, ModuleLaunchHelper.LocationOf(this), defaultInputFormat, defaultForwardPoints, clientIdOrDefault);
			}
		}

		private void ContextMenuHighlightDuration_OnClick(object sender, HighlightDurationEventArgs e)
		{
			// Fade and duration arrive as separate choices: a set EnableFade means the fade
			// toggle, otherwise the selected duration is used. Each choice goes to both the grid
			// and the properties.
			if (e.EnableFade != null)
			{
				_positionsGridView.HighlightFade = e.EnableFade.Value;
				_moduleProperties.HighlightFade = _positionsGridView.HighlightFade;
			}
			else
			{
				_positionsGridView.HighlightDuration = e.SelectedDuration;
				_moduleProperties.HighlightDuration = e.SelectedDuration;
			}
		}

		private void ContextMenuFont_OnClick(object sender, EventArgs e)
		{
			// The dialog is disposed after use. The font and the stored font configuration change
			// only when the user confirms with OK.
			using (var selectFontForm = new Controls.SelectFont())
			{
				selectFontForm.FontSelection.SelectedFont = _moduleProperties.FontConfiguration.ToFont();
				selectFontForm.FontSelection.UseSpecificFont = _moduleProperties.FontConfiguration.UseSpecificFont;

				if (selectFontForm.ShowDialog(this) == DialogResult.OK)
				{
					var fontConfiguration = FontConfiguration.FromFont(selectFontForm.FontSelection.SelectedFont, selectFontForm.FontSelection.UseSpecificFont);
					_moduleProperties.FontConfiguration = fontConfiguration;
					_positionsGridView.CurrentFont = selectFontForm.FontSelection.SelectedFont;
				}
			}
		}

		private void ContextMenuUserGrouping_OnClick(object sender, UserGroupingEventArgs e)
		{
			// When grouping finishes, GroupProcessingNotificationCallback tells the shell with
			// GroupProcessingFinished.
			_positionsGridView.ProcessUserGroupAdditionOrRemoval(_positionsGridView.SelectedItemsHighlightedOnly, e.GroupName,
				e.Remove, GroupProcessingNotificationCallback);
		}

		private void ContextMenuShowProgressBarsOnRelatedOrders_OnClick(object sender, EventArgs e)
		{
			// Flips the stored setting and copies it onto the grid.
			_moduleProperties.ShowProgressBarsOnRelatedOrders = !_moduleProperties.ShowProgressBarsOnRelatedOrders;
			_positionsGridView.ShowProgressBarsOnRelatedOrders = _moduleProperties.ShowProgressBarsOnRelatedOrders;
		}

		private void ContextMenuShowDetails_OnClick(object sender, EventArgs e)
		{
			// Needs exactly one highlighted row; the row that is shown is SelectedItems[0].
			if (_positionsGridView.SelectedItemsHighlightedOnly.Count == 1)
			{
				var modelItem = _positionsGridView.SelectedItems[0];
				if (modelItem != null)
				{
					ShowPositionDetails(modelItem);
				}
			}
		}
            
		private void MnuRefresh_Click(Object sender, EventArgs e)
		{
			RefreshAll();
		}

		private void MnuChangeExerciseMethod_Click(Object sender, EventArgs e)
		{
			// Launches the exercise-method dialog modally, only for one selected row that is a
			// PositionModelItem, passing its opening position id and client.
			var moduleParameters = new ModuleParameters();

			PositionModelItem modelItem = null;
			if (_positionsGridView.SelectedItems.Count == 1)
			{
				modelItem = _positionsGridView.SelectedItems[0] as PositionModelItem;
			}

			if (modelItem != null)
			{
				moduleParameters.PositionId = modelItem.OpeningPositionId;
				moduleParameters.ClientId = modelItem.ClientId;

				Shell.LaunchModule("Trade.Forex.ChangePosition", moduleParameters, LaunchState.RunModalDialog, ModuleStatistics);
			}
		}

		private void MnuDeltaHedgePosition_Click(object sender, EventArgs e)
		{
			// Delta hedging passes the opening position, account, side, amount, delta and put/call
			// of one selected position row, and runs as a modal dialog.
			if (_positionsGridView.SelectedItems.Count == 1)
			{
				var modelItem = _positionsGridView.SelectedItems[0] as PositionModelItem;
				if (modelItem != null)
				{
					var moduleParams = ModuleParameterHelper.CreateParametersForDeltaHedgeForexOptions(modelItem.OpeningPositionId,
						modelItem.AccountID, modelItem.BuySell, modelItem.Amount, modelItem.FxoSpecialFields.Delta, modelItem.PutCall);
					Shell.LaunchModule("Trade.Forex.DeltaHedgePosition", moduleParams, LaunchState.RunModalDialog, ModuleStatistics);
				}
			}
		}

		private void MnuExercisePosition_Click(Object sender, EventArgs e)
		{
			// Uses the first selected row, even when more rows are selected.
			PositionModelItemBase modelItem = null;
			if (_positionsGridView.SelectedItems.Count >= 1)
			{
				modelItem = _positionsGridView.SelectedItems[0];
			}

			if (modelItem != null)
			{
				ShowExercisePositionDialog(modelItem, ModuleLaunchHelper.LocationOf(this));
			}
		}

		private void PositionsAndOrdersCache_NetPositionsCacheUpdated(object sender, CacheUpdatedEventArgs e)
		{
			// A failed callback shows the message and returns without setting its bit, so no grid
			// refresh follows until a later successful callback. This path does not start the
			// error timer.
			if (e.ErrorCode != ErrorCode.NoError)
			{
				ShellShowMessage(Strings.ErrorRetrievingPositionData, 305);
				Log.Warn("OpenPositions.Cache_NetPositionsCacheUpdated(): Unable to handle net position list update notification. Error code=" + e.ErrorCode);
				return;
			}

			OrdersPositionsCacheUpdateReceived(OrdersPositionsCacheUpdateEventTypes.NetPositionsUpdated);

			if(ReadyForGridRefresh)
			{
				RefreshViewSafe(true);
			}
		}


		private void PositionsAndOrdersCache_PositionsCacheUpdated(object sender, CacheUpdatedEventArgs e)
		{
			if (e.ErrorCode != ErrorCode.NoError)
			{
				ShellShowMessage(Strings.ErrorRetrievingPositionData, 305);
				Log.Warn("OpenPositions.Cache_PositionsCacheUpdated(): Unable to handle position list update notification. Error code=" + e.ErrorCode);
				return;
			}

			OrdersPositionsCacheUpdateReceived(OrdersPositionsCacheUpdateEventTypes.PositionsUpdated);

			if (ReadyForGridRefresh)
			{
				RefreshViewSafe(true);
			}
		}

		private void PositionsAndOrdersCache_OrdersCacheUpdated(object sender, CacheUpdatedEventArgs e)
		{
			if (e.ErrorCode != ErrorCode.NoError)
			{
				ShellShowMessage(Strings.ErrorRetrievingPositionData, 305);
				Log.Warn("OpenPositions.Cache_OrdersCacheUpdated(): Unable to handle order list update notification. Error code=" + e.ErrorCode);
				return;
			}

			// The orders bit is set and the order caches are rebuilt before the refresh check, so
			// a refresh scheduled here sees the new orders.
			OrdersPositionsCacheUpdateReceived(OrdersPositionsCacheUpdateEventTypes.OrdersUpdated);
			UpdateOpenOrdersCache();

			if (ReadyForGridRefresh)
			{
				RefreshViewSafe(true);
			}
		}


		private void PositionsList_ListChanged(object sender, OpenPositionsListChangedEventArgs e)
		{
			// Added rows subscribe their missing rates one pair at a time. Removed rows drop pairs
			// that no remaining row still needs, and cut percentages are then requested for all
			// current rows.
			var clientBaseCurrency = GetClientBaseCurrency();
			foreach (var addedPosition in e.AddedPositions)
			{
				addedPosition.IsInAllAccountsMode = IsInAllAccountsMode;
				// Without an account currency, only a net position whose instrument currency
				// differs from the client's needs a pair, converting straight to the client
				// currency.
				if (String.IsNullOrEmpty(addedPosition.AccountBaseCurrencyCode))
				{
					if (addedPosition.InstrumentCurrencyCode != clientBaseCurrency
					    && addedPosition is NetPositionModelItem) // NetPosition
					{
						var pair = new CurrencyPair(addedPosition.InstrumentCurrencyCode, clientBaseCurrency);
						_exchangeRateManager.AddSubscription(pair, ExchangeRateManager_PriceChanged);
					}
				}
				else
				{
					// With an account currency, instrument-to-account and account-to-client pairs
					// are each needed only when the two currencies differ.
					if (addedPosition.InstrumentCurrencyCode != addedPosition.AccountBaseCurrencyCode)
					{
						var pair = new CurrencyPair(addedPosition.InstrumentCurrencyCode, addedPosition.AccountBaseCurrencyCode);
						_exchangeRateManager.AddSubscription(pair, ExchangeRateManager_PriceChanged);
					}

					if (addedPosition.AccountBaseCurrencyCode != clientBaseCurrency)
					{
						var pair = new CurrencyPair(addedPosition.AccountBaseCurrencyCode, clientBaseCurrency);
						_exchangeRateManager.AddSubscription(pair, ExchangeRateManager_PriceChanged);
					}
				}
			}
			// For each removed row, the one or two pairs it used are worked out by the same rules
			// as for added rows.
			foreach (var removedPosition in e.RemovedPositions)
			{																					// == Way ==
				// Available options: Instrument -  Account  |  |  Instrument -       Client
				CurrencyPair removedAccountPair = null;		// | ▲  AccountBaseCurrency    |  | AccountBaseCurrency
				CurrencyPair removedClientPair = null;		// | ▼  ClientBaseCurrency     |  |  ClientBaseCurrency
															// ▼ Part of pair            ▼  ▼

				if (String.IsNullOrEmpty(removedPosition.AccountBaseCurrencyCode))
				{
					if (removedPosition.InstrumentCurrencyCode != clientBaseCurrency
					    && removedPosition is NetPositionModelItem) // NetPosition
					{
						removedClientPair = new CurrencyPair(removedPosition.InstrumentCurrencyCode, clientBaseCurrency);
					}
				}
				else
				{
					if (removedPosition.InstrumentCurrencyCode != removedPosition.AccountBaseCurrencyCode)
					{
						removedAccountPair = new CurrencyPair(removedPosition.InstrumentCurrencyCode, removedPosition.AccountBaseCurrencyCode);
					}

					if (removedPosition.AccountBaseCurrencyCode != clientBaseCurrency)
					{
						removedClientPair = new CurrencyPair(removedPosition.AccountBaseCurrencyCode, clientBaseCurrency);
					}
				}

				// A removed row that used no pair needs no unsubscribe check.
				if (removedAccountPair == null && removedClientPair == null)
				{
					continue;
				}
				// Not existing or don't exist in the list of visible positions or code branches in conditions
				CurrencyPair[] allCurrencyPairS = new[] {removedAccountPair, removedClientPair};
				// Marks which of the removed row's pairs a remaining row still uses. A pair counts
				// as used whichever slot it appears in, since instrument-to-client pairs land in
				// accountPair in this loop but in removedClientPair above.
				bool[] pairInUse = new bool[allCurrencyPairS.Length];
				foreach (PositionModelItemBase item in _positionsList.AllItems)
				{
					// Have the same calculation as a above
					// Available options: Instrument -  Account  |  |  Instrument -       Client
					CurrencyPair accountPair = null;			// | ▲  AccountBaseCurrency    |  | AccountBaseCurrency
					CurrencyPair clientPair = null;				// | ▼  ClientBaseCurrency     |  |  ClientBaseCurrency
																// ▼ Part of pair            ▼  ▼

					if (String.IsNullOrEmpty(item.AccountBaseCurrencyCode))
					{
						if (item.InstrumentCurrencyCode != clientBaseCurrency
						    && item is NetPositionModelItem) // NetPosition
						{
							accountPair = new CurrencyPair(item.InstrumentCurrencyCode, clientBaseCurrency);
						}
					}
					else
					{
						if (item.InstrumentCurrencyCode != item.AccountBaseCurrencyCode)
						{
							accountPair = new CurrencyPair(item.InstrumentCurrencyCode, item.AccountBaseCurrencyCode);
						}

						if (item.AccountBaseCurrencyCode != clientBaseCurrency)
						{
							clientPair = new CurrencyPair(item.AccountBaseCurrencyCode, clientBaseCurrency);
						}
					}

					for (int i = 0; i < allCurrencyPairS.Length; i++)
					{
						CurrencyPair pair = allCurrencyPairS[i];
						// A removed pair is matched against both pairs of the current row with ==.
						if (pair != null && (pair == accountPair || pair == clientPair))
						{
							pairInUse[i] = true;
						}
					}
				}
				// Unsubscribes only the pairs that no remaining row uses.
				for (int i = 0; i < allCurrencyPairS.Length; i++)
				{
					if (allCurrencyPairS[i] != null && !pairInUse[i])
					{
						_exchangeRateManager.Unsubscribe(allCurrencyPairS[i], ExchangeRateManager_PriceChanged);
					}
				}
			}

			// Rows whose account currency differs from their instrument currency, and whose
			// account has a non-zero cut profile id, get one cut request per pair, profile and
			// contract type. The set is sent only when it is not empty.
			var currencyCutPercentagesToSubscribeTo = new HashSet<ExchangeRateCutRequest>();
			foreach (var item in _positionsList.AllItems)
			{
				item.IsInAllAccountsMode = IsInAllAccountsMode;

				if (!String.IsNullOrEmpty(item.AccountBaseCurrencyCode) && item.InstrumentCurrencyCode != item.AccountBaseCurrencyCode)
				{
					var currencyPair = new CurrencyPair(item.InstrumentCurrencyCode, item.AccountBaseCurrencyCode);
					var account = _clientInformation.GetAccount(item.AccountID);
					if (account.CurrencyCutProfileId != 0)
					{
						currencyCutPercentagesToSubscribeTo.Add(new ExchangeRateCutRequest
						{
							CurrencyPair = currencyPair,
							CurrencyCutProfileId = account.CurrencyCutProfileId,
							ContractTypeOfPosition = InstrumentData.GetContractType(item.InstrumentType)
						});
					}
				}
			}
			if (currencyCutPercentagesToSubscribeTo.Count > 0)
			{
				_exchangeRateCutPercentageManager.RequestExchangeRateCutPercentages(currencyCutPercentagesToSubscribeTo);
			}
		}

		private void ExchangeRateManager_PriceChanged(object sender, ExchangeRateUpdateEventArgs args)
		{
			Log.TraceFormat("Exchange rate feed update for {0}/{1}: {2}", args.CurrencyPair.FromCurrency, args.CurrencyPair.ToCurrency, args.Mid);

			// Receive updates for exchange rates from instrument currency to client base currency
			// and from instrument currency to account base currency. Assign data to model items.
			var clientBaseCurrency = GetClientBaseCurrency();
			// Updates are skipped without client info or with a NaN mid, so a NaN rate never
			// overwrites a stored one. Plain positions are handled first, then net positions.
			if (_clientInformation != null && _clientInformation.ClientInfo != null && !Double.IsNaN(args.Mid))
			{
				foreach (PositionModelItemBase positionModelItem in _positionsList.AllItems)
				{
					// Position rows take the instrument-to-account and account-to-client rates. A
					// row is reported to the grid only when one of its stored values actually
					// changed.
					if (positionModelItem.PositionType == PositionModelItemBase.PositionTypes.Position)
					{
						var modified = false;

						if (args.CurrencyPair.FromCurrency == positionModelItem.InstrumentCurrencyCode
							&& args.CurrencyPair.ToCurrency == positionModelItem.AccountBaseCurrencyCode
							&& !String.IsNullOrEmpty(positionModelItem.AccountBaseCurrencyCode)
							&& positionModelItem.CurrentExchangeRateInstrumentToAccountRaw != args.Mid)
						{
							positionModelItem.CurrentExchangeRateInstrumentToAccountRaw = args.Mid;
							modified = true;
						}
						if (args.CurrencyPair.FromCurrency == positionModelItem.AccountBaseCurrencyCode
							&& args.CurrencyPair.ToCurrency == clientBaseCurrency
							&& !String.IsNullOrEmpty(positionModelItem.AccountBaseCurrencyCode)
							&& positionModelItem.ExchangeRateAccountToClientBase != args.Mid)
						{
							positionModelItem.ExchangeRateAccountToClientBase = args.Mid;
							modified = true;
						}
						if (modified)
						{
							_positionsGridView.NotifyExchangeRateChanged(positionModelItem);
						}
					}
				}

				foreach (PositionModelItemBase positionModelItem in _positionsList.AllItems)
				{
					// Net position
					if (positionModelItem.PositionType == PositionModelItemBase.PositionTypes.NetPosition)
					{
						var modified = false;

						if (args.CurrencyPair.FromCurrency == positionModelItem.InstrumentCurrencyCode
							&& args.CurrencyPair.ToCurrency == positionModelItem.AccountBaseCurrencyCode
							&& !String.IsNullOrEmpty(positionModelItem.AccountBaseCurrencyCode)
							&& positionModelItem.CurrentExchangeRateInstrumentToAccountRaw != args.Mid)
						{
							positionModelItem.CurrentExchangeRateInstrumentToAccountRaw = args.Mid;
							modified = true;
						}
						if (args.CurrencyPair.FromCurrency == positionModelItem.AccountBaseCurrencyCode
							&& args.CurrencyPair.ToCurrency == clientBaseCurrency
							&& !String.IsNullOrEmpty(positionModelItem.AccountBaseCurrencyCode)
							&& positionModelItem.ExchangeRateAccountToClientBase != args.Mid)
						{
							positionModelItem.ExchangeRateAccountToClientBase = args.Mid;
							modified = true;
						}
						// Net positions without an account currency take the instrument-to-client
						// rate directly. An unchanged rate is skipped.
						if (args.CurrencyPair.FromCurrency == positionModelItem.InstrumentCurrencyCode
							&& args.CurrencyPair.ToCurrency == clientBaseCurrency
							&& String.IsNullOrEmpty(positionModelItem.AccountBaseCurrencyCode) // Because of GV scale, this will be empty if account base exists here
							&& ((NetPositionModelItem)positionModelItem).CurrentExchangeRateInstrumentToClientBaseRaw != args.Mid)
						{
							((NetPositionModelItem)positionModelItem).CurrentExchangeRateInstrumentToClientBaseRaw = args.Mid;
							modified = true;
						}
						if (modified)
						{
							_positionsGridView.NotifyExchangeRateChanged(positionModelItem);
						}
					}
				}
			}
		}

		private void ExchangeRateCutPercentageManager_CutPercentageChanged(object sender, ExchangeRateCutPercentageUpdateEventArgs args)
		{
			// A cut update is matched to rows by pair, by the account's non-zero cut profile and
			// by contract type (ordinal comparison). The percentage is stored divided by 100, and
			// the row is reported only when the value changed; positions are handled first, then
			// net positions.
			foreach (PositionModelItemBase item in _positionsList.AllItems)
			{
				if (item.PositionType == PositionModelItemBase.PositionTypes.Position)
				{
					var account = _clientInformation.GetAccount(item.AccountID);
					if (args.CutRequest.CurrencyPair == new CurrencyPair(item.InstrumentCurrencyCode, item.AccountBaseCurrencyCode)
						&& account.CurrencyCutProfileId != 0
						&& args.CutRequest.CurrencyCutProfileId == account.CurrencyCutProfileId
						&& String.CompareOrdinal(args.CutRequest.ContractTypeOfPosition, InstrumentData.GetContractType(item.InstrumentType)) == 0
						&& item.CurrentExchangeRateInstrumentToAccountCutPercent != (args.CutPercentage / 100))
					{
						item.CurrentExchangeRateInstrumentToAccountCutPercent = args.CutPercentage / 100;

						_positionsGridView.NotifyExchangeRateChanged(item);
					}
				}
			}
			foreach (PositionModelItemBase item in _positionsList.AllItems)
			{
				// Net position
				if (item.PositionType == PositionModelItemBase.PositionTypes.NetPosition)
				{
					var account = _clientInformation.GetAccount(item.AccountID);
					if (args.CutRequest.CurrencyPair == new CurrencyPair(item.InstrumentCurrencyCode, item.AccountBaseCurrencyCode)
						&& account.CurrencyCutProfileId != 0
						&& args.CutRequest.CurrencyCutProfileId == account.CurrencyCutProfileId
						&& String.CompareOrdinal(args.CutRequest.ContractTypeOfPosition, InstrumentData.GetContractType(item.InstrumentType)) == 0
						&& item.CurrentExchangeRateInstrumentToAccountCutPercent != (args.CutPercentage / 100))
					{
						item.CurrentExchangeRateInstrumentToAccountCutPercent = args.CutPercentage / 100;

						_positionsGridView.NotifyExchangeRateChanged(item);
					}
				}
			}
		}

		private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
		{
			// The caption shows displayed and total counts, so it is rebuilt whenever the view
			// model changes.
			UpdateCaption();
		}

		private void ClientInformation_AccountsUpdated(object sender, EventArgs e)
		{
			// Changes to the account list re-run the filter initialization, which also
			// resubscribes.
			InitializeAccountsAndClientFilter();
		}

		private void ClientInformation_ClientsUpdated(object sender, EventArgs e)
		{
			// The clients answer sets the client type (which may subscribe), updates the netting
			// header, and then forces a refresh after 50 ms.
			InitializeClientType();
			UpdateHeaderbar();
			RefreshViewSafe(false, forceGridRefresh: true);
		}

		private void ClientInformation_AllocationKeyListUpdated(object sender, EventArgs e)
		{
			// We need to update the ui here since view items need new allocation key references/contents
			RefreshViewSafe(true);
		}
		#endregion

		#region UI event handlers
		private void PositionsGridView_ItemDoubleClicked(object sender, OpenPositionsGridView.ItemClickedEventArgs e)
		{
			// Double clicking opens the close dialog when possible and otherwise does nothing at all.
			if (e.ModelItem.Closable || e.ModelItem.Squarable)
			{
				// Show close dialog
				ShowClosePositionDialog(e.ModelItem, null);
			}
		}

		private void ClientAccountSelector_ClientSelected(object sender, EventArgs e)
		{
			// Stores the chosen client, which the position filter and the base currency read, and
			// updates the netting header.
			_moduleProperties.ClientId = _clientAccountSelector.SelectedClientId;
			UpdateHeaderbar();
		}

		/// <summary>
		/// Called when user selects a new account to be shown. Needs to refresh the grid view.
		/// </summary>
		/// <param name="sender">sender is Filter object.</param>
		/// <param name="e">e is generic EventArgs</param>
		private void ClientAccountSelector_AccountSelected(object sender, EventArgs e)
		{
			// The header is updated for every selection; the rest runs only once the filter
			// initialization is done.
			UpdateHeaderbar();

			if (_accountsAndClientFilterInitialialized)
			{
				// When the client changes, the rows are cleared at once, since all of them would
				// be replaced anyway.
				if (_moduleProperties.ClientId != _clientAccountSelector.SelectedClientId)
				{
					_positionsList.Update(null, false); // Clear contents since all these rows will be removed at once anyway
				}

				// Hide error message since we can assume mits is up if the user can change the filter selection
				ShellHideMessage();

				RefreshAll();

				// The selection is stored after RefreshAll. This is in time because RefreshAll
				// only sends requests, and the filtering that reads these properties runs later,
				// from the grid refresh timer. A selection that is not a group stores -3 as the
				// group id.
				_moduleProperties.ClientId = _clientAccountSelector.SelectedClientId;
				_moduleProperties.Account = _clientAccountSelector.SelectedAccountId;
				_moduleProperties.AccountGroupId = _clientAccountSelector.SelectedAccount.IsGroup ? _clientAccountSelector.SelectedAccount.AccountGroup.GroupId : -3;

				UpdateAccountColumnState();
				_positionsGridView.CollapseAll();

				// Forces a refresh after 50 ms, with new rows not highlighted.
				RefreshViewSafe(false, forceGridRefresh: true);
			}
		}

		private void BtnClosePosition_Click(object sender, EventArgs e)
		{
			// Uses SelectedItems[0]. The button is enabled only for exactly one open position row
			// that can be closed or squared.
			PositionModelItemBase modelItem = _positionsGridView.SelectedItems[0];
			ShowClosePositionDialog(modelItem, null);
		}

		private void ShowClosePositionDialog(PositionModelItemBase modelItem, ControlLocation controlLocation)
		{
			string moduleName = "";
			// Closable is tried first, with the close-position module, then Squarable, with the
			// close-net-position module. When neither holds, the module name stays empty and
			// nothing is launched.
			if (modelItem.Closable)
			{
				moduleName = ModuleNames.GetClosePositionModuleName(modelItem.InstrumentType);
			}
			else if (modelItem.Squarable)
			{
				moduleName = ModuleNames.GetCloseNetPositionModuleName(modelItem.InstrumentType);
			}

			if (moduleName != "")
			{
				ModuleParameters moduleParameters = new ModuleParameters();
				moduleParameters.Account = modelItem.AccountID;
				// A closable position row passes its opening position id; a squarable row passes
				// its net position id.
				if (modelItem.Closable)
				{
					var item = modelItem as PositionModelItem;
					if (item != null)
					{
						moduleParameters.PositionId = item.OpeningPositionId;
					}
				}
				else if (modelItem.Squarable)
				{
					moduleParameters.NetPositionId = modelItem.NetPositionId;
				}
				Shell.LaunchModule(moduleName, moduleParameters, LaunchState.RunDialog, ModuleStatistics, controlLocation);
			}
		}

		private void ShowExercisePositionDialog(PositionModelItemBase modelItem, ControlLocation controlLocation)
		{
			// Account, client and instrument always go to the exercise dialog.
			ModuleParameters moduleParameters = new ModuleParameters();
			moduleParameters.Account = modelItem.AccountID;
			moduleParameters.ClientId = modelItem.ClientId;
			moduleParameters.Instruments.Add(modelItem.InstrumentData);
			var positionModelItem = modelItem as PositionModelItem;
			// The opening position id is passed only for a PositionModelItem whose owner is not in
			// intraday netting mode.
			if (positionModelItem != null && !positionModelItem.IsOwnerInIntradayNettingMode)
			{
				moduleParameters.PositionId = positionModelItem.OpeningPositionId;
			}

			// Partial exercise is allowed only for rows without a parent position, and is passed
			// as the text "True" or "False".
			bool allowPartialExercise = !modelItem.HasParentPosition;
			moduleParameters.AddExtendedParameters(new Dictionary<string, string> { { "AllowPartialExercise", allowPartialExercise.ToString() } });

			Shell.LaunchModule("Trade.ContractOptions.Exercise", moduleParameters, LaunchState.RunDialog, ModuleStatistics, controlLocation);
		}

		private void ShowTradeMakerDialog(PositionModelItemBase modelItem)
		{
			// A position row opens the trade maker dialog by its TradeMakerId; any other row
			// passes its instrument instead.
			var parameters = new ModuleParameters();
			parameters.Account = modelItem.AccountID;
			var positionItem = modelItem as PositionModelItem;
			if (positionItem != null)
			{
				parameters.TradeMakerId = positionItem.TradeMakerId;
			}
			else
			{
				parameters.Instruments.Add(modelItem.InstrumentData);
			}
			Shell.LaunchModule("Trade.All.TradeMakerDialog", parameters, LaunchState.RunDialog, ModuleStatistics);
		}

		private void ShowAddEditOrdersDialog(PositionModelItemBase modelItem, string mode, ControlLocation controlLocation)
		{
			string moduleName = "";
			ModuleParameters moduleParameters = new ModuleParameters();
			// A position row opens the related-orders module for its position in the given mode. A
			// net position row opens order cancellation for every take-profit and stop-loss order
			// of its child positions.
			var modelItemCast = modelItem as PositionModelItem;
			if (modelItemCast != null)
			{
				moduleName = ModuleNames.GetAddEditRelatedOrdersModuleName(modelItemCast.PositionInfo);
				moduleParameters.Account = modelItemCast.AccountID;
				moduleParameters.PositionId = modelItemCast.OpeningPositionId;
				moduleParameters["Mode"] = mode;
			}
			else
			{
				var item = modelItem as NetPositionModelItem;
				if (item != null)
				{
					moduleName = "Trade.All.CancelOrders";
					moduleParameters.Account = item.AccountID;
					moduleParameters["RelatedOrderWarnings"] = "true";
					foreach (PositionModelItem modelItemForward in item.RelatedPositions)
					{
						if (modelItemForward.HasRelatedTakeProfitOrder)
						{
							moduleParameters.OrderIds.Add(modelItemForward.TakeProfitOrderId);
						}
						if (modelItemForward.HasRelatedStopLossOrder)
						{
							moduleParameters.OrderIds.Add(modelItemForward.StopLossOrderId);
						}
					}
				}
				
			}
			
			if (moduleName != "")
			{
				Shell.LaunchModule(moduleName, moduleParameters, LaunchState.RunDialog, ModuleStatistics, controlLocation);
			}
		}

		private void ShowCancelOrdersDialog(PositionModelItemBase modelItem)
		{
			string moduleName = "";
			ModuleParameters moduleParameters = new ModuleParameters();
			// Cancels a position's own take-profit and stop-loss orders, or all such orders of a
			// net position's children, with related-order warnings switched on.
			var modelItemCast = modelItem as PositionModelItem;
			if (modelItemCast != null)
			{
				moduleName = "Trade.All.CancelOrders";
				moduleParameters.Account = modelItemCast.AccountID;
				moduleParameters["RelatedOrderWarnings"] = "true";
				if (modelItemCast.HasRelatedTakeProfitOrder)
				{
					moduleParameters.OrderIds.Add(modelItemCast.TakeProfitOrderId);
				}
				if (modelItemCast.HasRelatedStopLossOrder)
				{
					moduleParameters.OrderIds.Add(modelItemCast.StopLossOrderId);
				}
			}
			else
			{
				var item = modelItem as NetPositionModelItem;
				if (item != null)
				{
					moduleName = "Trade.All.CancelOrders";
					moduleParameters.Account = item.AccountID;
					moduleParameters["RelatedOrderWarnings"] = "true";
					foreach (PositionModelItem modelItemForward in item.RelatedPositions)
					{
						if (modelItemForward.HasRelatedTakeProfitOrder)
						{
							moduleParameters.OrderIds.Add(modelItemForward.TakeProfitOrderId);
						}
						if (modelItemForward.HasRelatedStopLossOrder)
						{
							moduleParameters.OrderIds.Add(modelItemForward.StopLossOrderId);
						}
					}
				}
			}
			
			if (moduleName != "")
			{
				Shell.LaunchModule(moduleName, moduleParameters, LaunchState.RunDialog, ModuleStatistics);
			}
		}

		private void ShowNetPositionOrders(PositionModelItemBase modelItem)
		{
			var moduleParameters = new ModuleParameters();
			
			// Uses the selector's current client and account or group, not the row's, together
			// with the row's instrument and contract.
			int clientId = _clientAccountSelector.SelectedClientId;

			moduleParameters.ClientId = clientId;

			if (_clientAccountSelector.SelectedAccount.IsGroup)
			{
				moduleParameters.AccountGroupId = _clientAccountSelector.SelectedAccount.AccountGroup.GroupId;
			}
			else
			{
				moduleParameters.Account = _clientAccountSelector.SelectedAccountId;
			}

			moduleParameters.Instruments.Add(modelItem.InstrumentData);
			moduleParameters.ContractParameters[0] = modelItem.ContractParameters;

			Shell.LaunchModule("Account.OpenOrders.RelatedList", moduleParameters, LaunchState.RunDialog, ModuleStatistics);
		}
		private void BtnRefresh_Click(object sender, EventArgs e)
		{
			RefreshAll();
		}

		private void CbShowSquarePositions_CheckedChanged(object sender, EventArgs e)
		{
			// Stores the choice, then refreshes at once, bypassing the timer, but only when all
			// three lists are in. The caption title depends on this setting.
			_moduleProperties.ShowSquaredPositions = _cbShowSquaredPositions.Checked;

			if (ReadyForGridRefresh)
			{
				RefreshView(false);
			}

			UpdateCaption();
		}

		private void StatefulControl_PersistenceStateChanged(object sender, EventArgs e)
		{
			// Persists the grid layout whenever the grid reports a change.
			_moduleProperties.GridViewState = _positionsGridView.GetGridState();
		}

		private void PositionsGridView_SelectionChanged(object sender, EventArgs e)
		{
			UpdateButtonEnabledState();
		}

		private void PositionsGridView_ItemButtonClicked(object sender, OpenPositionsGridView.GridButtonClickedEventArgs e)
		{
			// Dispatches on the clicked column name; columns not listed do nothing. The limit and
			// stop columns edit orders on position rows but cancel related orders on net position
			// rows.
			switch (e.Column)
			{
				case "LimitPrice":
					switch (e.ModelItem.PositionType)
					{
						case PositionModelItemBase.PositionTypes.Position:
							ShowAddEditOrdersDialog(e.ModelItem, "TakeProfit", e.ControlLocation);
							break;
						case PositionModelItemBase.PositionTypes.NetPosition:
							ShowCancelOrdersDialog(e.ModelItem);
							break;
					}
					break;
				case "StopPrice":
					switch (e.ModelItem.PositionType)
					{
						case PositionModelItemBase.PositionTypes.Position:
							ShowAddEditOrdersDialog(e.ModelItem, "StopLoss", e.ControlLocation);
							break;
						case PositionModelItemBase.PositionTypes.NetPosition:
							ShowCancelOrdersDialog(e.ModelItem);
							break;
					}
					break;
				case "ClosePrice":
					ShowClosePositionDialog(e.ModelItem, e.ControlLocation);
					break;
				case "TradeIdea":
					ShowTradeMakerDialog(e.ModelItem);
					break;
				case "Exercise":
					ShowExercisePositionDialog(e.ModelItem, e.ControlLocation);
					break;
				case "OpenPositionDetails":
					ShowPositionDetails(e.ModelItem);
					break;
				case "OrderCount":
					ShowNetPositionOrders(e.ModelItem);
					break;
			}
		}

		private void GridRefreshTimer_Tick(object sender, EventArgs e)
		{
			// The timer keeps ticking until all three lists have arrived. The Tag set by
			// RefreshViewSafe says whether new rows are highlighted.
			if (!ReadyForGridRefresh)
			{
				return;
			}

			// The timer stops only after a fully consistent refresh; a false result means another
			// tick after the same interval.
			bool allRefreshed = RefreshView((bool)_gridRefreshTimer.Tag);
			if (allRefreshed)
			{
				_gridRefreshTimer.Stop();
			}
		}

		private void PositionDetailsForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			_positionDetailsForm = null;
		}

		private void ErrorRefreshTimer_Tick(object sender, EventArgs e)
		{
			// The timer stops itself first. If RefreshAll fails again, Subscribe restarts it,
			// giving another retry after 30 seconds.
			_errorRefreshTimer.Stop();
			RefreshAll();
		}

		private void _linkRealTimeNetting_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Shell.LaunchTradingSettings();
		}

		#endregion

		/// <summary>
		/// Updates the title area of the header panel.
		/// </summary>
		private void UpdateHeaderbar()
		{
			// The squared-positions checkbox is hidden under realtime netting. The link text
			// follows the selected netting mode, with a third text for any other mode.
			_cbShowSquaredPositions.Visible = _clientAccountSelector.SelectedNettingMode != PositionNettingMode.RealtimeNetting;
			_linkRealTimeNetting.Text = _clientAccountSelector.SelectedNettingMode == PositionNettingMode.RealtimeNetting
				? Strings.RealTimeNettingEnabled
				: (_clientAccountSelector.SelectedNettingMode == PositionNettingMode.DelayedNetting
					? Strings.RealTimeNettingDisabled
					: Strings.RealTimeNettingUnknown);
			// The link is shown when the partner allows netting mode switching or the client is a
			// providing-server dealing office or demo. It is clickable only when switching is
			// allowed and the module shows the logged-in client.
			_linkRealTimeNetting.Visible = ServerConnection.PartnerInfo.AllowNettingModeSwitching
			                               || _clientInformation.ClientInfo.ClientType == ClientTypes.ProvidingServerDealingOffice
			                               || _clientInformation.ClientInfo.ClientType == ClientTypes.ProvidingServerDemo;
			_linkRealTimeNetting.Enabled = ServerConnection.PartnerInfo.AllowNettingModeSwitching && SelectedClientId == ServerConnection.ClientId;
		}

		/// <summary>
		/// Updates the enabled-state of the close position button according to current selection.
		/// </summary>
		private void UpdateButtonEnabledState()
		{
			// Requires exactly one open highlighted row that is a PositionModelItem and can be
			// closed or squared.
			var enablePositionDetailsPopup = _positionsGridView.SelectedItemsHighlightedOnly.Count == 1
			                                 && _positionsGridView.SelectedItemsHighlightedOnly[0].IsOpen;

			var gridModelItem = enablePositionDetailsPopup ? (_positionsGridView.SelectedItemsHighlightedOnly[0] as PositionModelItem) : null;

			_btnClosePosition.Enabled = enablePositionDetailsPopup && gridModelItem != null && (gridModelItem.Closable || gridModelItem.Squarable);
		}

		private void UpdateAccountColumnState()
		{
			// The account column appears when the user has several accounts and views all of them
			// or a group. Trading is then blocked if any account is an allocation account;
			// otherwise only if the selected account is one.
			bool hierarchal = _clientAccountSelector.IsMultipleAccounts
			&& (_clientAccountSelector.AllAccountsSelected
			|| (_clientAccountSelector.SelectedAccount != null && _clientAccountSelector.SelectedAccount.IsGroup));

			_positionsGridView.AccountColumnEnabled = hierarchal;
			if (hierarchal)
			{
				_positionsGridView.BlockTradingAccount = _clientAccountSelector.Accounts.FirstOrDefault(a => a.IsAllocationAccount) != null;
			}
			else
			{
				_positionsGridView.BlockTradingAccount = _clientAccountSelector.SelectedAccount != null && _clientAccountSelector.SelectedAccount.IsAllocationAccount;
			}
		}

		/// <summary>
		/// Updates the window text of the header panel.
		/// </summary>
		private void UpdateCaption()
		{
			// The title says open positions only when squared positions are hidden outside
			// realtime netting.
			string caption = "";
			if (!_moduleProperties.ShowSquaredPositions && _clientAccountSelector.SelectedNettingMode != PositionNettingMode.RealtimeNetting)
			{
				caption += Strings.ModuleNamePositionsOpen;
			}
			else
			{
				caption += Strings.ModuleNamePositions;
			}

			if (!ModuleIsSuspended) // Not when suspended since numbers don't matter then
			{
				// Only PositionModelItem rows are counted. With 12 in the list and 8 displayed,
				// CountFilterCaption2 gets 8 and 12; equal counts use CountFilterCaption1.
				int totalItemCount = _positionsList.AllItems.OfType<PositionModelItem>().Count();
				int displayedItemCount = _positionsGridView.DisplayRowCount;

				if (totalItemCount == displayedItemCount)
				{
					caption += String.Format(Strings.CountFilterCaption1, totalItemCount);
				}
				else
				{
					caption += String.Format(Strings.CountFilterCaption2, displayedItemCount, totalItemCount);
				}
			}

			// The selected account or group name is appended only when the user has several
			// accounts.
			if (_clientAccountSelector.IsMultipleAccounts)
			{
				caption += String.Format(Strings.AccountFilterCaption1, StringHelper.GetString(_clientAccountSelector.SelectedAccount));
			}

			if (_clientInformation != null && _clientInformation.ClientInfo != null && _clientInformation.ClientInfo.ClientType == ClientTypes.ProvidingServerDealingOffice
				&& !ModuleIsSuspended)
				// Not when suspended since clients doesn't matter then
			{
				var selectedClientId = _clientAccountSelector.SelectedClientId;
				// Dealing office users see the selected client id and name, except when no client
				// is selected (-1).
				if (selectedClientId != -1)
				{
					caption += String.Format(Strings.ClientFilterCaption2, selectedClientId,
						_clientInformation.GetClient(selectedClientId).Name);
				}
			}

			ShellSetCaption(caption);
		}

		private void InitializeFromModuleProperties()
		{
			// Header visibility waits for an initialized selector; until then, RefreshView applies
			// it later.
			if (_clientAccountSelector.IsInitialized)
			{
				_pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
			}
			_pnlBottom.Visible = _moduleProperties.ButtonPanelVisible;

			_positionsGridView.CurrentFont = _moduleProperties.FontConfiguration.ToFont();
			// The saved grid state is applied only when one exists; otherwise the grid keeps its
			// defaults.
			if (_moduleProperties.GridViewState != null)
			{
				_positionsGridView.SetGridState(_moduleProperties.GridViewState);
			}
			_positionsGridView.HighlightDuration = _moduleProperties.HighlightDuration;
			_positionsGridView.HighlightFade = _moduleProperties.HighlightFade;

			// Setting Checked raises CbShowSquarePositions_CheckedChanged when the value changes,
			// which writes the same value back to the properties.
			_cbShowSquaredPositions.Checked = _moduleProperties.ShowSquaredPositions;

			_positionsGridView.ShowProgressBarsOnRelatedOrders = _moduleProperties.ShowProgressBarsOnRelatedOrders;
		}

		private void SetupAccounts()
		{
			_clientInformation.AllocationKeysUpdated += ClientInformation_AllocationKeyListUpdated;
			
			// On the first call the selector is initialized with the saved account, client and
			// group, and its events are hooked. On later calls the selection is restored by
			// priority: account id, then group (-3 means none), then client (-1 means none).
			if(!_clientAccountSelector.IsInitialized)
			{
				_clientAccountSelector.HideAllTrialAccountsOnNormalClient = true;
				_clientAccountSelector.AccountSelected += ClientAccountSelector_AccountSelected;
				_clientAccountSelector.ClientSelected += ClientAccountSelector_ClientSelected;
				_clientAccountSelector.Initialize(_clientInformation, InstrumentTypes.Other, _moduleProperties.Account, _moduleProperties.ClientId, _moduleProperties.AccountGroupId);
			}
			else
			{
				if (!String.IsNullOrEmpty(_moduleProperties.Account))
				{
					_clientAccountSelector.SetSelectedAccountId(_moduleProperties.Account, false);
				}
				else if (_moduleProperties.AccountGroupId != -3)
				{
					_clientAccountSelector.SetSelectedAccountGroupId(_moduleProperties.AccountGroupId, _moduleProperties.ClientId);
				}
				else if (_moduleProperties.ClientId != -1)
				{
					_clientAccountSelector.SetSelectedClientId(_moduleProperties.ClientId);
				}
			}

			// The two refreshes report back through callbacks that set the readiness flags and
			// then subscribe.
			_clientInformation.RefreshClients(ClientInformation_ClientsUpdated);
			_clientInformation.RefreshAccounts(ClientInformation_AccountsUpdated);
		}

		/// <summary>
		/// Initializes the client type and the enabled state of the accounts and client filters.
		/// </summary>
		private void InitializeAccountsAndClientFilter()
		{
			// Copies the selector's current selection into the properties, so both agree before
			// resubscribing.
			if (_clientAccountSelector.IsInitialized)
			{
				// Update module properties to match the current selections otherwise there will be a mismatch between them.
				_moduleProperties.ClientId = _clientAccountSelector.SelectedClientId;
				_moduleProperties.Account = _clientAccountSelector.SelectedAccountId;
				_moduleProperties.AccountGroupId = _clientAccountSelector.SelectedAccount.IsGroup ? _clientAccountSelector.SelectedAccount.AccountGroup.GroupId : -3;
			}

			UpdateAccountColumnState();

			// The flag is set before RefreshAll so Subscribe can pass. Only on later calls is an
			// extra refresh scheduled, since after the first subscription the cache callbacks
			// schedule one anyway.
			bool initialized = _accountsAndClientFilterInitialialized;
			_accountsAndClientFilterInitialialized = true;
			RefreshAll();

			if (initialized)
			{
				RefreshViewSafe(false);
			}
		}

		private void InitializeClientType()
		{
			// Runs once. The flag is set even without client info, in which case the grid's base
			// currency and multi-client mode keep their current values.
			if (!_clientTypeInitialized)
			{
				if (_clientInformation != null && _clientInformation.ClientInfo != null)
				{
					_positionsGridView.BaseCurrency = GetCurrentBaseCurrency();
					_positionsGridView.MultiClient = _clientInformation.ClientInfo.ClientType == ClientTypes.ProvidingServerDealingOffice;
				}

				_clientTypeInitialized = true;
				RefreshAll();
			}
		}

		private void SetRelatedOrderOnItem(PositionModelItem viewItem, OrderInfo order)
		{
			// Market-type orders only set a flag, limit and entry orders become LimitOrder, and
			// stop and the other listed types become StopOrder; any other type is ignored. When
			// both related orders fall into the same group, the second overwrites the first.
			switch (order.OrderType)
			{
				case OrderType.FxMarketOrder:
				case OrderType.Market:
				case OrderType.MarketMaker:
					viewItem.HasRelatedMarketOrder = true;
					break;
				case OrderType.Limit:
				case OrderType.EntryOrder:
					viewItem.LimitOrder = order;
					break;
				case OrderType.Stop:
				case OrderType.TrailingStop:
				case OrderType.Oco:
				case OrderType.FxTrailingStop:
				case OrderType.DualAfterTouch:
				case OrderType.DualOneCancelsOther:
				case OrderType.DualBeforeTouch:
				case OrderType.FxDualAfterTouch:
				case OrderType.FxDualEntryAfter:
				case OrderType.FxDualEntryBefore:
				case OrderType.FxExitOrder:
				case OrderType.NonTradable:
				case OrderType.OnClose:
				case OrderType.OnOpen:
				case OrderType.OnTheClose:
				case OrderType.OnTheOpen:
					viewItem.StopOrder = order;
					break;
			}
		}

		private InstrumentData GetInstrumentData(string key, Mits2.Communication.Clients.Instrument instrument)
		{
			InstrumentData result;
			// Callers pass the NetPositionId as key, so all positions under one net position share
			// one cached instrument.
			_netPositionInstrumentDataCache.TryGetValue(key, out result);
			if (result == null)
			{
				result = ((IShell)Shell).Instruments.GetInstrument(instrument);

				// A Spot | Backward position must not be shown as a plain Spot instrument
				if (instrument.Type == Mits2.Communication.InstrumentTypes.SpotBackward
					&& result.Type == Mits2.Communication.InstrumentTypes.Spot)
				{
					// A SpotBackward instrument that resolves to a plain Spot is replaced by
					// NoInstrument, and that result is cached too.
					result = InstrumentData.NoInstrument;
				}

				_netPositionInstrumentDataCache.Add(key, result);
			}

			return result;
		}


		private IEnumerable<NetPositionInfo> FilterNetPositionsForClientAndAccount(
			IEnumerable<NetPositionInfo> netPositions, Dictionary<string, bool> existingNetPositions)
		{
			// Lazy iterator: existingNetPositions is only updated while the caller enumerates the
			// result.
			if (netPositions != null)
			{
				foreach (NetPositionInfo positionInfo in netPositions)
				{
					// Only net positions that have at least one visible position are considered.
					if (existingNetPositions.ContainsKey(positionInfo.NetPositionId))
					{
						// A squared net position (zero amount) is kept when squared positions are
						// shown or when all accounts or a group is selected; in every other case a
						// non-zero amount is needed.
						if (Math.Abs(positionInfo.Amount) > Double.Epsilon
							|| _moduleProperties.ShowSquaredPositions
							|| _clientAccountSelector.AllAccountsSelected
							|| _clientAccountSelector.SelectedAccount.IsGroup)
						{
							existingNetPositions[positionInfo.NetPositionId] = true;
							yield return positionInfo;
						}
					}
				}
			}
		}

		private IEnumerable<PositionInfo> FilterPositionsForClientAndAccount(
			IEnumerable<PositionInfo> positions, Dictionary<string, bool> existingNetPositions, Dictionary<int, PositionInfo> positionMap)
		{
			if (positions != null)
			{
				foreach (PositionInfo positionInfo in positions)
				{
					// A stored client id of -1 or less means any client.
					if((_moduleProperties.ClientId <= -1 || (_moduleProperties.ClientId == positionInfo.ClientId)))
					{
						if (_clientAccountSelector.AccountIncludedInSelection(positionInfo.Account))
						{
							// A closed position passes only when squared positions are shown or
							// IsPositionOpen still treats it as open.
							if(_moduleProperties.ShowSquaredPositions || IsPositionOpen(positionMap, positionInfo))	// Squared positions hidden?
							{
								// Records the net position id as referenced but not yet passed by
								// the net position filter.
								existingNetPositions[positionInfo.NetPositionId] = false;
								yield return positionInfo;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds an helper map and related positions map.
		/// </summary>
		private static void BuildPositionInfoMaps(IEnumerable<PositionInfo> positions, out Dictionary<int, PositionInfo> positionMap,
			out Dictionary<int, int> relatedPositionIdMap)
		{
			// Example: position 20 with RelatedPositionId 10 gives positionMap[20] and
			// relatedPositionIdMap[10] = 20. A later position with the same related id overwrites
			// that entry.
			relatedPositionIdMap = new Dictionary<int, int>();
			positionMap = new Dictionary<int, PositionInfo>();
			foreach (PositionInfo pi in positions)
			{
				positionMap[pi.PositionId] = pi;
				if (pi.RelatedPositionId != 0)
				{
					relatedPositionIdMap[pi.RelatedPositionId] = pi.PositionId;
				}
			}
		}

		/// <summary>
		/// Returns true if the position -info is open, or has an opening position with different amount.
		/// </summary>
		private bool IsPositionOpen(Dictionary<int, PositionInfo> dict, PositionInfo info)
		{
			// Simple way
			if (info.IsOpen)
				return true;

			// More complicated, has an opening position with different amount?
			PositionInfo opening;
			// A closed position still counts as open when its related position has a different
			// amount, for example 40 against 100. A missing related position means the position
			// counts as closed.
			if (dict.TryGetValue(info.RelatedPositionId, out opening) && info.Amount != opening.Amount)
				return true;

			return false;
		}

		private IList<OrderInfo> FilterOrdersForClientAndAccount(IEnumerable<OrderInfo> orders)
		{
			List<OrderInfo> ordersNew = new List<OrderInfo>();
			if (orders != null)
			{
				// The result is empty when orders are null or the selector is not initialized. A
				// selected client of -1 matches any client.
				if (_clientAccountSelector.IsInitialized)
				{
					foreach (OrderInfo orderInfo in orders)
					{
						if ((_clientAccountSelector.SelectedClientId == -1 || _clientAccountSelector.SelectedClientId == orderInfo.ClientId) &&
							_clientAccountSelector.AccountIncludedInSelection(orderInfo.Account))
						{
							ordersNew.Add(orderInfo);
						}
					}
				}
			}
			return ordersNew;
		}

		[System.Diagnostics.Conditional("DEBUG")]
		private static void DebugPrint(String message)
		{
			// Because of the Conditional attribute, calls are dropped unless DEBUG is defined; a
			// null message is printed as the text null.
			System.Diagnostics.Debug.WriteLine(String.Format("[{0}] {1}", typeof(OpenPositions).Name, (message ?? "null")));
		}

		private string GetCurrentBaseCurrency()
		{
			// All-accounts mode uses the client's base currency; otherwise the selected account's
			// base currency is used.
			if (IsInAllAccountsMode)
			{
				return GetClientBaseCurrency();
			}
			return _clientAccountSelector.SelectedAccount.BaseCurrency;
		}

		
		/// <summary>
		/// Returns the base currency for the client whose positions are being viewed - either the current client for any type
		/// of client or the client of the selected account.
		/// </summary>
		private string GetClientBaseCurrency()
		{
			// Uses the stored client id, or the logged-in client when that id is -1.
			return _clientInformation.GetClient((_moduleProperties.ClientId == -1)
				? ServerConnection.ClientId : _moduleProperties.ClientId).DefaultBaseCurrency;
		}
		
		/// <summary>
		/// Returns the nettings mode on the client level, which has to be either RealtimeNetting or DelayedNetting.
		/// </summary>
		private PositionNettingMode GetClientNettingMode()
		{
			// -1 returns Unknown without looking up any client.
			if (_moduleProperties.ClientId == -1)
			{
				return PositionNettingMode.Unknown;
			}
			return _clientInformation.GetClient(_moduleProperties.ClientId).NettingMode;
		}

		private void ShowPositionDetails(PositionModelItemBase mi)
		{
			// While the form is open, further requests are ignored. A new form is placed at the
			// row's details rectangle in the grid.
			if (_positionDetailsForm == null)
			{
				_positionDetailsForm = new PositionDetailsForm();
				_positionDetailsForm.FormClosed += PositionDetailsForm_FormClosed;
				_positionDetailsForm.SetPositionModelItem(mi, GetClientBaseCurrency(), GetClientNettingMode());
				_positionDetailsForm.ShowDropDown(this, _positionsGridView.GetPositionDetailsRectangle(mi), _positionDetailsForm.Size);
			}
		}

		private bool IsSelectionCustomGroupable(List<PositionModelItemBase> list)
		{
			// True only for a non-null, non-empty list in which no row has a parent position.
			bool isOk = (list != null);
			if (isOk)
			{
				if (list.Count > 0)
				{
					if (list.Any(item => item.HasParentPosition))
						isOk = false;
				}
				else
					isOk = false;
			}
			return isOk;
		}

		private void GroupProcessingNotificationCallback()
		{
			Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.GroupProcessingFinished, null));
		}

		private Dictionary<string, List<string>> GetUserGroupToRelatedItemIdMap()
		{
			// Group names are compared ignoring case. Each name maps to the ItemIds of its items,
			// which must all be PositionModelItemBase for the cast to succeed.
			var map = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
			var allGroupNames = _positionsGridView.GridView.ViewModel.GetAllUserGroupNames();
			foreach (var groupName in allGroupNames)
			{
				var itemsInGroup = _positionsGridView.GridView.ViewModel.GetAllItemsInGroup(groupName);
				var itemsInGroupIds = itemsInGroup.Select(item => ((PositionModelItemBase)item).ItemId).ToList();
				map.Add(groupName, itemsInGroupIds);
			}
			return map;
		}

		private void SetUserGroupToRelatedItemIdMap(Dictionary<string, List<string>> map)
		{
			foreach (var entry in map)
			{
				// Groups are restored without raising change notifications for each group.
				_positionsGridView.GridView.ViewModel.AddItemIdsToUserGroup(entry.Value, entry.Key, notifyChanges: false);
			}
		}

		private static Dictionary<string, List<string>> LoadGroupsMap(IPersistedDataGetter data)
		{
			var loadGroupsMap = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
			var groupsMapValue = String.Empty;
			// A read failure is logged and treated as having no saved groups.
			try
			{
				groupsMapValue = data.GetValue(PrivateConsts.GroupsMapKey);
			}
			catch(Exception ex)
			{
				ClientStation.Log.WarnFormat("Failed to read groups mapping data for the OpenPositions module from workspace. Exception occured: {0}.", ex.Message);
			}
			if (!String.IsNullOrEmpty(groupsMapValue))
			{
				// Each split drops empty entries. A token without both a name and at least one
				// value is skipped.
				var tokens = groupsMapValue.Split(new[] { PrivateConsts.TokensSeparator}, StringSplitOptions.RemoveEmptyEntries);
				foreach (var token in tokens)
				{
					List<string> relatedItems = null;
					string groupName = null;
					var nameValueArray = token.Split(new[] { PrivateConsts.NameValuesSeparator}, StringSplitOptions.RemoveEmptyEntries);
					if (nameValueArray.Length > 1)
					{
						var values = nameValueArray[1].Split(new[] { PrivateConsts.ValuesSeparator}, StringSplitOptions.RemoveEmptyEntries);
						if (values.Length > 0)
						{
							groupName = nameValueArray[0].Trim();
							relatedItems = new List<string>(values);
						}
					}
					if (relatedItems != null && !String.IsNullOrEmpty(groupName))
					{
						// Add throws when two tokens share a name ignoring case. SaveGroupsMap
						// writes from a case-insensitive dictionary, so the names it writes are
						// distinct.
						loadGroupsMap.Add(groupName, relatedItems);
					}
				}
			}

			return loadGroupsMap;
		}

		private static void SaveGroupsMap(Dictionary<string, List<string>> groupsMap, IPersistedDataSetter data)
		{
			// Example: group "Hedges" with ids a and b becomes "Hedges", the name separator, "a",
			// the value separator, "b" and the token separator. Tokens are concatenated in the
			// dictionary's order.
			var groupsMapString = String.Empty;
			foreach (var groupsMapEntry in groupsMap)
			{
				var values = new string[groupsMapEntry.Value.Count];
				groupsMapEntry.Value.CopyTo(values, 0);
				var valuesSeparatedByComma = String.Join(PrivateConsts.ValuesSeparator, values);
				groupsMapString += String.Format("{0}{1}{2}{3}", groupsMapEntry.Key, PrivateConsts.NameValuesSeparator, valuesSeparatedByComma, PrivateConsts.TokensSeparator);
			}

			// Written even when empty, which replaces any earlier groups string.
			data.SetValue(PrivateConsts.GroupsMapKey, groupsMapString);
		}
	}
}
