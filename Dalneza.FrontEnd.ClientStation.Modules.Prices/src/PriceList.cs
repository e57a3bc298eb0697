/*
 * Runs a price list module that shows a set of instruments in an embedded DisplayHost, either as a
 * grid or as a board of tiles, and lets the user add instruments, pick an account and allocation
 * key, and trade from the prices. The module lifecycle overrides restore persisted state and
 * parameters, then build the view through LoadDisplayComponent, which also chooses the price feed
 * fields the visible columns need. Shell notifications, host selection and amount events, and four
 * form timers drive the revalidation of each instrument's buy and sell sides against the selected
 * account, allocation key, net positions and net orders. Amount changes are throttled through a
 * queue, and the trade maker flash animation follows the shell's flash timer while the setting is
 * Animated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.PriceFeed;
using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary />
	public partial class PriceList : PricesModuleBase
	{
		#region Fields
		/// <summary>
		/// Net position entries searched by GetNetPositionInfo and GetNetPosition.
		/// UpdateNetPositionList replaces the whole list and substitutes an empty one for null, so
		/// lookups never iterate a null list.
		/// </summary>
		private NetPositionInfoList _netPositions = new NetPositionInfoList();
		/// <summary>
		/// Net order details searched by GetNetOrdersDetails. UpdateNetOrdersList replaces them
		/// wholesale and also maps null to an empty list.
		/// </summary>
		private IEnumerable<NetOrdersDetails> _netOrders = new List<NetOrdersDetails>();
		/// <summary>
		/// Set by Host_SelectionChanged only when exactly one instrument is selected, otherwise
		/// null. It is the instrument published to linked modules and the one used in account
		/// validation.
		/// </summary>
		private PriceListInstrument _currentInstrument;
		/// <summary>
		/// Guards StartFlashTimer so that the Shell.TimerFlash handler is attached at most once.
		/// StopFlashTimer clears it after detaching the handler.
		/// </summary>
		private bool _timerFlashSubscribed;

		/// <summary>
		/// Current instrument read from persisted state in ModuleInitializeState. ModuleInitialize
		/// passes it to DisplayHost.SetSelectedInstrument together with whichever instrument list
		/// it restores.
		/// </summary>
		private PriceListInstrument _localCurrentInstrument;

		// View mode button images
		private Image _tradeBoardImage;
		/// <summary>
		/// Both images are loaded in ModuleInitialize. LoadDisplayComponent puts the image of the
		/// other view on btnViewMode, so the grid view shows _tradeBoardImage and the board view
		/// shows _gridImage.
		/// </summary>
		private Image _gridImage;

		// Amount update control
		private const int MinAmountChangeTicks = 250;
		/// <summary>
		/// Environment.TickCount value of the last amount change that was seen or sent. It is
		/// compared with MinAmountChangeTicks, in milliseconds, to decide whether to send a change
		/// now or queue it.
		/// </summary>
		private int _lastAmountChangeTicks;
		/// <summary>
		/// Instruments whose amount change is waiting to be sent. Each instrument appears at most
		/// once, and tmrAmountChanged_Tick drains the whole queue in one go.
		/// </summary>
		private readonly List<PriceListInstrument> _amountUpdateInstruments = new List<PriceListInstrument>();

		// Module properties
		private readonly PriceListModuleProperties _moduleProperties;

		// Instruments read in local settings
		private List<PriceListInstrument> _localSelectedInstruments = new List<PriceListInstrument>(); 
		#endregion //Fields

		#region Constructors
		/// <summary />
		public PriceList()
		{
			// InitializeComponent must run first, because every statement below uses timers,
			// panels and selectors that it creates.
			InitializeComponent();
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;

			tmrAccount.Enabled = false;
			tmrAccount.Interval = 2000;
			// The tick handler of tmrAccount is attached here rather than in InitializeComponent,
			// which only sets its interval; the timer stays off until an account is selected.
			tmrAccount.Tick += tmrAccount_Tick;

			// Debounce timer for selection changes: Host_SelectionChanged restarts it on every
			// change, so it fires once, 500 ms after the last one.
			tmrInstrumentChange.Enabled = false;
			tmrInstrumentChange.Interval = 500;

			// Polls the queued amount changes every 100 ms once SendAmountChange has started it.
			tmrAmountChanged.Enabled = false;
			tmrAmountChanged.Interval = 100;

			// This timer runs every 10 seconds from construction on. Its tick returns at once
			// until ModuleInitialized is set and while the connection is not logged in, so ticks
			// before initialization do nothing.
			tmrSpotValueDate.Interval = 10 * 1000;
			tmrSpotValueDate.Enabled = true;

			// The module properties are created before UpdatePanelVisibility, which reads
			// HeaderPanelVisible and HeaderPanelCollapsed from them.
			_moduleProperties = new PriceListModuleProperties(this);
			UpdatePanelVisibility();

			// These four subscriptions route the host's amount, slippage, selection and
			// persistence events into this module; Dispose removes the same four.
			DisplayHost.CurrentAmountChanged += Host_CurrentAmountChanged;
			DisplayHost.CurrentMaxSlippageSetupChanged += Host_CurrentMaxSlippageSetupChanged;
			DisplayHost.SelectionChanged += Host_SelectionChanged;
			DisplayHost.PersistenceStateChanged += Host_PersistentSettingsChanged;

			// Load current component of host
			DisplayHost.Dock = DockStyle.Fill;
			// A Form must have TopLevel set to false before it can be added to another control's
			// Controls collection, since WinForms refuses to parent a top-level control.
			// DisplayHost is then embedded in pnlDisplay and fills it by docking.
			DisplayHost.TopLevel = false;
			pnlDisplay.Controls.Add(DisplayHost);
			DisplayHost.Show();

		}
		#endregion //Constructors

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The IsDisposed check keeps a second Dispose(true) from unhooking everything again;
			// base.Dispose runs in every case.
			if (disposing && !IsDisposed)
			{
				if (components != null)
				{
					components.Dispose();
				}

				if (Shell != null)
				{
					// Detaches the flash handler whether or not StartFlashTimer attached it, so
					// the shell no longer holds this module through that event.
					Shell.TimerFlash -= Shell_TimerFlash;
				}

				if (pnlDisplay != null)
				{
					// DisplayHost is taken out of pnlDisplay first; Control.Dispose disposes child
					// controls, so leaving it in the panel would tie its disposal to the panel's.
					pnlDisplay.Controls.Remove(DisplayHost);
				}

				if (DisplayHost != null)
				{
					DisplayHost.CurrentAmountChanged -= Host_CurrentAmountChanged;
					DisplayHost.CurrentMaxSlippageSetupChanged -= Host_CurrentMaxSlippageSetupChanged;
					DisplayHost.SelectionChanged -= Host_SelectionChanged;
					DisplayHost.PersistenceStateChanged -= Host_PersistentSettingsChanged;
				}
			}

			base.Dispose(disposing);
		}
		#endregion //Dispose

		#region Module Overrides
		/// <summary />
		public override bool ModuleCanRename()
		{
			// Renaming is allowed for every instance of this module.
			return true;
		}

		/// <summary />
		public override void ModuleDefaultDataReady()
		{
			// Default settings stored under PriceListSettings are applied only when something was
			// persisted; otherwise the module properties keep the values they were created with.
			IPersistedDataGetter persistedData = PriceListSettings.PersistedData;
			if (persistedData != null && persistedData.HasValues())
			{
				_moduleProperties.ImportModuleState(persistedData);
			}

			// Case-insensitive, culture-invariant comparison: a module item named
			// "Price.All.Board" always starts in board view, overriding any ViewMode just
			// imported.
			if (string.Compare(ModuleItem.ModuleName, "Price.All.Board", true, CultureInfo.InvariantCulture) == 0)
			{
				_moduleProperties.ViewMode = PriceListViewMode.Board;
			}
		}

		/// <summary />
		public override void ModuleInitializeState(IPersistedDataGetter data)
		{
			base.ModuleInitializeState(data);
			// Reads the persisted selection into _localSelectedInstruments and
			// _localCurrentInstrument. ModuleInitialize applies them later, once a display
			// component exists.
			ReadPersistedSelectedInstruments(data, out _localSelectedInstruments, out _localCurrentInstrument);
		}

		/// <summary />
		public override int SupportedModuleLinkingVersion
		{
			get { return 1; }
		}

		/// <summary />
		public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
		{
			get
			{
				// Linked modules receive two notifications: the current instrument contract, which
				// is null unless exactly one instrument is selected, and the selected account.
				return new[]
				       	{
				       		new NotifyEventArgs(ClientStationEvent.InstrumentContractChanged, GetCurrentInstrumentContract()),
				       		new NotifyEventArgs(ClientStationEvent.AccountSelected, clientAccountSelector.SelectedAccount)
				       	};
			}
		}

		/// <summary />
		protected override void ModuleInitialize()
		{
			base.ModuleInitialize();
			// EnableNotify stays off for the whole initialization, while parameters are imported
			// and the view is built, and is switched back on as the very last step.
			_moduleProperties.EnableNotify = false;

			// The host accepts dropped instruments only of the types this module item supports.
			DisplayHost.DragDropInstrumentTypes = InstrumentTypes;
			UpdatePanelVisibility();

			// The images must be loaded before LoadDisplayComponent below, which assigns one of
			// them to btnViewMode.
			_tradeBoardImage = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Dalneza.FrontEnd.ClientStation.Modules.TradeBoard.png"));
			_gridImage = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Dalneza.FrontEnd.ClientStation.Modules.PriceList.png"));

			SetupNetPositionsCache();

			// The selector lists instruments of InstrumentTypesForSelector, which strips the
			// untradeable and non-priceable groups from the module's types.
			instrumentSelector.Initialize(Shell, null, Shell.Instruments, InstrumentTypesForSelector, ForexOptionStrategyTypes.None, Shell.InstrumentDisplayMode, null);

			_moduleProperties.ImportParameters(Parameters);
			// True when module parameters produced instruments and they were added; it decides
			// below whether those instruments or the persisted selection get selected.
			SelectInstrumentsInList = AddInstrumentsFromModuleParameters(Parameters, true);
			if (InstrumentList.Count > 0)
			{
				SubscriptionPending = true;
			}

			DisableButtonsAfterTradeIfNotTwoClickDirectTrade = true;

			SetTitle();
			// LoadDisplayComponent creates the grid or board view from ViewMode, pushes settings
			// into it and sets the feed fields; the selection restore below goes through
			// DisplayHost only after that view exists.
			LoadDisplayComponent();
			InitializeValidation();
			SetProviderSpecificInformation();

			MinimumSize = new Size(200, 100);

			// A selection from module parameters wins. The persisted selection is used only when
			// no parameters were added, and its list is cleared afterwards so it is applied once.
			if (SelectInstrumentsInList)
			{
				DisplayHost.SetSelectedInstrument(InstrumentList, _localCurrentInstrument);
			}
			else if (_localSelectedInstruments.Count > 0)
			{
				DisplayHost.SetSelectedInstrument(_localSelectedInstruments, _localCurrentInstrument);
				_localSelectedInstruments.Clear();
			}

			// Focus goes to the instrument selector only when the header panel is shown and
			// expanded, since its controls cannot take focus otherwise.
			if (_moduleProperties.HeaderPanelVisible && !_moduleProperties.HeaderPanelCollapsed)
			{
				SelectNextControl(btnViewMode, true, true, true, true);
				instrumentSelector.Focus();
			}

			// SetupAccounts hooks the account and client events on its first call and reconciles
			// the stored account with what the selector picked.
			SetupAccounts();
			allocationKeySelector.ClientInformation = ServiceProvider.GetService<IClientInformation>();

			// The animation starts only when the shell setting is Animated; ModuleOnNotify starts
			// or stops it later when that setting changes.
			if (Shell.Settings.TradeMakerAdvertisingAnimation == FrontEnd.ClientStation.TradeMakerAdvertisingAnimation.Animated)
			{
				StartFlashTimer();
			}

			// Without futures among the client's legal instruments, the forward date, spot and
			// swap displays are forced off and pushed to the view, whatever was persisted.
			if ((ServerConnection.ClientLegalInstruments & InstrumentTypes.Futures) != InstrumentTypes.Futures)
			{
				_moduleProperties.ShowForwardDate = false;
				_moduleProperties.ShowSpotPrice = false;
				_moduleProperties.ShowSwapPrice = false;
				UpdateDisplaySettings();
			}

			ModuleInitialized = true;
			_moduleProperties.EnableNotify = true;
		}

		private void InitializeValidation()
		{
			// The account key maps validation errors to the account combo inside
			// clientAccountSelector, while both the allocation key and position build-up keys show
			// their error on allocationKeySelector.
			UIHelper.InitializeValidationProvider(validationProvider);
			validationProvider.AddMapping("Account", clientAccountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2);
			validationProvider.AddMapping("AllocationKey", allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
			validationProvider.AddMapping("PositionBuildUp", allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
		}

		/// <summary />
		protected override PriceListInstrument CurrentInstrument
		{
			get { return _currentInstrument; }
		}

		/// <summary />
		public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
		{
			// The live view's settings are written into _moduleProperties first, so the export
			// contains the current view state; EnableNotify is off for both steps and restored
			// afterwards.
			_moduleProperties.EnableNotify = false;
			SaveDisplaySettings();
			_moduleProperties.ExportModuleState(data);
			_moduleProperties.EnableNotify = true;

			// The instrument list and the selection are persisted apart from the module
			// properties; ModuleInitializeState reads the selection back.
			PersistInstrumentList(data);
			PersistSelectedInstruments(data);
		}

		/// <summary />
		protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
		{
			switch (e.EventType)
			{
				// Net value feeds are subscribed on connect and again at the end of the reconnect
				// branch below.
				case ClientStationEvent.Connected:
					SubscribeNetValuesFeeds();
					break;

				case ClientStationEvent.Disconnected:
					// On disconnect every instrument's values are reset and redrawn, view states
					// cleared, and UpdateUI disables the display and selectors because
					// IsDisconnected is now true.
					IsDisconnected = true;
					UnsubscribeNetPositionFeed();
					foreach (PriceListInstrument instrument in InstrumentList)
					{
						instrument.ResetValues();
					}
					DisplayHost.RefreshAllInstruments();
					DisplayHost.CurrentView.ResetStates();
					UpdateUI();
					break;

				case ClientStationEvent.Reconnected:
					IsDisconnected = false;
					// Re-running the selection handler republishes the current instrument to
					// linked modules and restarts the selection timer.
					Host_SelectionChanged(this, EventArgs.Empty);
					foreach (PriceListInstrument instrument in InstrumentList)
					{
						// Each instrument's TradeEnabled is cleared and IsTradingEnabled taken
						// from the module before ValidateTrade recomputes its buy and sell
						// results.
						instrument.TradeEnabled = false;
						instrument.IsTradingEnabled = IsTradingEnabled;
						ValidateTrade(instrument);
					}
					DisplayHost.RefreshAllInstruments();
					DisplayHost.CurrentView.ResetStates();
					UpdateUI();
					SubscribeNetValuesFeeds();
					break;

				case ClientStationEvent.SettingsChanged:
					// e.Data names the setting that changed; names not listed here are ignored.
					switch (e.Data.ToString())
					{
						case "TradeMakerAdvertisingAnimation":
							// Switching animation on marks every instrument already in a trade
							// maker alert as Flashing before the handler is attached; switching it
							// off detaches the handler and leaves a steady Flash state, as
							// StopFlashTimer sets it.
							if (Shell.Settings.TradeMakerAdvertisingAnimation == FrontEnd.ClientStation.TradeMakerAdvertisingAnimation.Animated)
							{
								foreach (PriceListInstrument instrument in InstrumentList)
								{
									if (instrument.TradeMakerRecommendationInAlert)
									{
										instrument.Flashing = true;
									}
								}
								StartFlashTimer();
							}
							else
							{
								StopFlashTimer();
							}
							break;
						case "ShowForexSpread":
							UpdateDisplaySettings();
							break;
						case "DisplayDateTimeInLocalZone":
							DisplayHost.Refresh();
							break;
						case "UseSecondAlternativePriceColors":
							DisplayHost.RefreshAllInstruments();
							break;
					}
					break;

				case ClientStationEvent.InstrumentContractChanged:
					// The as-cast yields null when the data is of another type, and
					// HandleNotification receives that null.
					HandleNotification(e.Data as InstrumentContract);
					break;

				case ClientStationEvent.TradingEnabledChanged:
					// Same revalidation as after a reconnect, without republishing the selection
					// or resubscribing feeds.
					foreach (PriceListInstrument instrument in InstrumentList)
					{
						instrument.TradeEnabled = false;
						instrument.IsTradingEnabled = IsTradingEnabled;
						ValidateTrade(instrument);
					}
					DisplayHost.RefreshAllInstruments();
					DisplayHost.CurrentView.ResetStates();
					break;

				case ClientStationEvent.RecentlyTradedInstrumentsChanged:
					instrumentSelector.RefreshRecentlyTradedInstruments();
					break;

				case ClientStationEvent.InstrumentDisplayModeChanged:
				case ClientStationEvent.InstrumentDescriptionsChanged:
					instrumentSelector.SetDisplayMode(Shell.InstrumentDisplayMode);
					break;

				case ClientStationEvent.AccountsChanged:
				case ClientStationEvent.TradingPermissionsChanged:
					// Account or permission changes can change any instrument's validation result,
					// so all are revalidated and redrawn.
					foreach (PriceListInstrument instrument in InstrumentList)
					{
						ValidateTrade(instrument);
					}
					DisplayHost.RefreshAllInstruments();
					DisplayHost.CurrentView.ResetStates();
					break;

				case ClientStationEvent.AllocationKeysChanged:
					// Allocation data is refreshed only once ModuleInitialize has given the
					// selector its client information.
					if (allocationKeySelector != null && allocationKeySelector.ClientInformation != null)
					{
						allocationKeySelector.ClientInformation.RefreshAllocationData();
					}
					break;

				case ClientStationEvent.AccountSelected:
					HandleNotification(e.Data as Account);
					break;

				case ClientStationEvent.ModuleLinkingGroupChanged:
					UpdateDisplaySettings();
					instrumentSelector.ModuleLinkingGroup = Shell.ModuleLinkingGroups.GetGroup(this);
					break;
			}
		}

		/// <summary />
		protected override void ModuleSuspend()
		{
			// Transient view states are reset before the base suspension runs.
			DisplayHost.CurrentView.ResetStates();
			base.ModuleSuspend();
		}

		/// <summary />
		protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
		{
			// Reuse feeds the new parameters into the list without suppressing notifications; when
			// they form a real-time instrument group, the current list is replaced instead of
			// extended.
			AddInstrumentsFromModuleParameters(parameters, false);
			UpdatePanelVisibility();
			return true;
		}

		/// <summary />
		protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
		{
			DisplayHost.RefreshAllInstruments();
		}

		/// <summary />
		protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
		{
			IList<PriceListInstrument> selectedInstruments = DisplayHost.GetSelectedInstruments();
			// There is a selection when a current instrument exists or at least one instrument is
			// selected; copy, cut, delete and add-to-favorites depend on it.
			bool hasSelection = _currentInstrument != null || (selectedInstruments != null && selectedInstruments.Count > 0);

			ToolStripMenuItem instrumentMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuInstrumentSubMenu);
			ToolStripMenuItem exportMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSubMenu);
			ToolStripMenuItem settingsMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);

			ToolStripMenuItem addNewInstrumentItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddNewInstrument, null, ContextMenuAddNewInstrument_OnClick);
			ToolStripMenuItem addToFavoritesItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddToFavorites, null, ContextMenuAddToFavorites_OnClick);
			ToolStripMenuItem dissolveGroupItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuDissolveInstrumentGroup, null, ContextMenuDissolveGroup_OnClick);
			ToolStripMenuItem defaultSettingsItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuDefaultSettings, null, ContextMenuDefaultSettings_OnClick);
			ToolStripMenuItem copyItem = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
			ToolStripMenuItem cutItem = ContextMenuHelper.MakeModuleMenuCutItem(ContextMenuEditCut_OnClick);
			ToolStripMenuItem pasteItem = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);
			ToolStripMenuItem deleteItem = ContextMenuHelper.MakeModuleMenuDeleteItem(ContextMenuEditRemove_OnClick);
			ToolStripMenuItem headerPanelItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuHeaderPanel, null, ContextMenuHeaderPanel_OnClick);
			ToolStripMenuItem viewBoardItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuViewBoard, null, ContextMenuViewBoard_OnClick);
			ToolStripMenuItem viewGridItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuViewGrid, null, ContextMenuViewGrid_OnClick);
			ToolStripMenuItem deleteAllItem = ContextMenuHelper.MakeModuleMenuDeleteAllItem(ContextMenuEditRemoveAll_OnClick);

			DragAssist dragAssist = new DragAssist();
			// Paste is enabled only when the clipboard holds objects that DragAssist recognises as
			// persisted instruments.
			bool canPaste = dragAssist.ArePersistObjectsPresent(Clipboard.GetDataObject());
			// The non-short-circuit & evaluates both sides; the result is true only when futures
			// are legal for the client and the theme is not Modern, and it adds the forward, spot
			// and swap toggles to the board settings.
			bool showForwardItems = (ServerConnection.ClientLegalInstruments & InstrumentTypes.Futures) == InstrumentTypes.Futures &
			                        ClientStation.Resources.ThemeStyle != ThemeStyle.Modern;

			// Adding through the menu is disabled once the list holds 50 instruments.
			addNewInstrumentItem.Enabled = InstrumentList.Count < 50;
			addToFavoritesItem.Enabled = hasSelection;
			dissolveGroupItem.Enabled = InstrumentMode == PriceListInstrumentMode.Group;
			copyItem.Enabled = hasSelection;
			cutItem.Enabled = hasSelection;
			pasteItem.Enabled = canPaste;
			deleteItem.Enabled = hasSelection;
			deleteAllItem.Enabled = InstrumentList.Count > 0;
			headerPanelItem.Checked = _moduleProperties.HeaderPanelVisible;
			viewBoardItem.Checked = _moduleProperties.ViewMode == PriceListViewMode.Board;
			viewGridItem.Checked = _moduleProperties.ViewMode == PriceListViewMode.Grid;
			// The active view's item is checked and disabled, so only the other view can be
			// chosen.
			viewBoardItem.Enabled = _moduleProperties.ViewMode != PriceListViewMode.Board;
			viewGridItem.Enabled = _moduleProperties.ViewMode != PriceListViewMode.Grid;

			settingsMenu.DropDown.ImageList = menu.ImageList;
			// Board view gets grouping, net position and high/low toggles; grid view gets column
			// selection, highlight duration, font and price movement items.
			if (_moduleProperties.ViewMode == PriceListViewMode.Board)
			{
				ToolStripMenuItem groupingItem = new ToolStripMenuItem_WithClickCleanup(Strings.GroupSelectorTitle + "...", null, ContextMenuChooseColumnsOrGrouping_OnClick);
				ToolStripMenuItem showNetPositionItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowNetPosition, null, ContextMenuShowNetPosition_OnClick);
				ToolStripMenuItem showHighLowItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowHighLow, null, ContextMenuShowHighLow_OnClick);
				showNetPositionItem.Checked = _moduleProperties.ShowNetPosition;
				showHighLowItem.Checked = _moduleProperties.ShowHighLow;

				if (showForwardItems)
				{
					ToolStripMenuItem showForwardItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowForwardInfo, null, ContextMenuShowForward_OnClick);
					ToolStripMenuItem showSpotItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowForwardSpot, null, ContextMenuShowForwardSpot_OnClick);
					ToolStripMenuItem showSwapItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowForwardSwap, null, ContextMenuShowForwardSwap_OnClick);
					showForwardItem.Checked = _moduleProperties.ShowForwardDate;
					showSpotItem.Checked = _moduleProperties.ShowSpotPrice;
					showSwapItem.Checked = _moduleProperties.ShowSwapPrice;
					settingsMenu.DropDownItems.AddRange(new ToolStripItem[] { groupingItem, showForwardItem, showNetPositionItem, showHighLowItem, showSpotItem, showSwapItem });
				}
				else
				{
					settingsMenu.DropDownItems.AddRange(new ToolStripItem[] { groupingItem, showNetPositionItem, showHighLowItem });
				}
			}
			else
			{
				ToolStripMenuItem columnsItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ColumnAndGroupSelectorTitle + "...", null, ContextMenuChooseColumnsOrGrouping_OnClick);
				ToolStripMenuItem highlightDurationItem = ContextMenuHelper.GetHighlightDurationMenuSection(_moduleProperties.HighlightDuration, ContextMenuHighlightDuration_OnClick, _moduleProperties.HighlightFade);
				highlightDurationItem.Visible = true;
				ToolStripMenuItem fontItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuFont, null, ContextMenuFont_OnClick);
				fontItem.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Font);
				ToolStripMenuItem showPriceMovementItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowPriceMovement, null, ContextMenuShowPriceMovement_OnClick);
				showPriceMovementItem.Checked = _moduleProperties.ShowPriceMovement;
				settingsMenu.DropDownItems.AddRange(new ToolStripItem[] { columnsItem, highlightDurationItem, fontItem, showPriceMovementItem });
			}

			// Amount editing is offered only when every selected instrument is tradable. For one
			// instrument the title carries its symbol, or its option root's symbol; for several
			// the item is disabled with a tooltip unless HaveSameInstrumentType holds.
			if (selectedInstruments.Count == 1 && AreTradable(selectedInstruments))
			{
				ToolStripMenuItem editAmountItem = new ToolStripMenuItem_WithClickCleanup(
					string.Format(ClientStation.Strings.AmountEditAmount1, Shell.Instruments.GetOptionRootOrInstrument(selectedInstruments[0].InstrumentData).Symbol),
					null, ContextMenuEditAmounts_OnClick);
				settingsMenu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(), editAmountItem });
			}
			else if (selectedInstruments.Count > 1 && AreTradable(selectedInstruments))
			{
				ToolStripMenuItem editAmountsItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.AmountEditAmounts, null, ContextMenuEditAmounts_OnClick);
				if (!HaveSameInstrumentType(selectedInstruments))
				{
					editAmountsItem.Enabled = false;
					editAmountsItem.ToolTipText = ClientStation.Strings.AmountEditAmountsNotAllowedTooltip;
				}
				settingsMenu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(), editAmountsItem });
			}

			settingsMenu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(), viewGridItem, viewBoardItem, new ToolStripSeparator(), headerPanelItem });
			settingsMenu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(), defaultSettingsItem });

			instrumentMenu.DropDown.ImageList = menu.ImageList;
			instrumentMenu.DropDownItems.AddRange(new ToolStripItem[] { addNewInstrumentItem, addToFavoritesItem, dissolveGroupItem });
			// Select all exists only in grid view; the board keeps at most one selected
			// instrument, as LoadDisplayComponent enforces.
			if (_moduleProperties.ViewMode == PriceListViewMode.Grid)
			{
				ToolStripMenuItem selectAllItem = ContextMenuHelper.MakeModuleMenuSelectAllItem(ContextMenuEditSelectAll_OnClick);
				selectAllItem.Enabled = InstrumentList.Count > 0;
				instrumentMenu.DropDownItems.AddRange(new ToolStripItem[] { selectAllItem });
			}
			instrumentMenu.DropDownItems.AddRange(new ToolStripItem[] { deleteAllItem });
			menu.Items.AddRange(new ToolStripItem[] { instrumentMenu });

			// The module launch and user grouping sections need the selection as InstrumentData;
			// the instrument-group state provider is passed only when an alert provider exists.
			if (selectedInstruments.Count > 0)
			{
				List<InstrumentData> instruments = new List<InstrumentData>();
				foreach (PriceListInstrument instrument in selectedInstruments)
				{
					instruments.Add(instrument.InstrumentData);
				}

				IInstrumentStateProvider stateProvider = null;
				if (AlertProvider != null)
				{
					stateProvider = AlertProvider.GetStateProvider(AlertType.InstrumentGroup);
				}

				ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, instruments, ContextMenuModule_OnClick, ModuleItem, stateProvider);
				menu.Items.Add(new ToolStripSeparator());
				menu.Items.Add(ContextMenuHelper.GetUserGroupingMenuSection(DisplayHost.ViewModel, selectedInstruments, ContextMenuUserGrouping_OnClick));
			}

			menu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), cutItem, copyItem, pasteItem, deleteItem });

			// CSV export appears only in grid view, since both export handlers need a GridDisplay.
			if (_moduleProperties.ViewMode == PriceListViewMode.Grid)
			{
				exportMenu.DropDown.ImageList = menu.ImageList;
				ToolStripMenuItem exportSelectedItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSelectedToCSV, null, ContextMenuExportToCSV_OnClick);
				exportSelectedItem.Enabled = selectedInstruments.Count > 0;
				ToolStripMenuItem exportAllItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportAllToCSV, ClientStation.Resources.GetIcon(84).ToBitmap(), ContextMenuExportAllToCSV_OnClick);
				exportMenu.DropDownItems.AddRange(new ToolStripItem[] { exportSelectedItem, exportAllItem });
				menu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), exportMenu });
			}

			menu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), settingsMenu });
		}

		/// <summary />
		public override void BuildContextMenu(object sender, ContextMenuStrip menu)
		{
			// ModulePostBuildContextMenu runs only after the module's own items are in place.
			ModuleBuildContextMenu(sender, menu);
			ModulePostBuildContextMenu(sender, menu);
		}

		private static bool HaveSameInstrumentType(IList<PriceListInstrument> selected)
		{
			// Zero or one instrument counts as the same type. Otherwise each instrument after the
			// first is compared with the first by icon id, so icon ids 7, 7, 9 fail at the third
			// instrument.
			if (selected.Count <= 1)
			{
				return true;
			}

			return selected.Skip(1).All(x =>
				UIHelper.GetInstrumentIconId(selected.FirstOrDefault().InstrumentData) == UIHelper.GetInstrumentIconId(x.InstrumentData));
		}

		private static bool AreTradable(IEnumerable<PriceListInstrument> selected)
		{
			// All returns true for an empty sequence; the callers check the selection count first.
			return selected.All(x => x.InstrumentData.IsTradable);
		}

		/// <summary />
		protected override void UpdateAfterTrade(PriceListInstrument instrument)
		{
			// The amount is reset after a trade only when ResetAmountAfterTrade is set:
			// ResetAmountToZero picks 0, otherwise the instrument's default amount, and the change
			// goes through the throttled SendAmountChange.
			if ((Shell.Settings.TradingSafetySettings & TradingSafetyFlags.ResetAmountAfterTrade) != 0)
			{
				if ((Shell.Settings.TradingSafetySettings & TradingSafetyFlags.ResetAmountToZero) != 0)
				{
					instrument.Amount = 0;
				}
				else
				{
					instrument.Amount = Shell.Instruments.GetDefaultAmount(instrument.InstrumentData);
				}

				SendAmountChange(instrument);
			}

			// The allocation key is cleared after every trade, whatever the safety settings.
			allocationKeySelector.SelectedAllocationKey = null;
		}

		/// <summary />
		protected override void ShowInstrumentSelector()
		{
			instrumentSelector.ShowSelector();
		}

		/// <summary />
		protected override void SetForexState(InstrumentData instrument)
		{
		}

		/// <summary />
		public override bool IsValidToAdd(InstrumentData instrument)
		{
			return true;
		}

		/// <summary />
		protected override PriceListInstrument GetInstrumentFromPersistData(InstrumentPersistData ipd, ContractParameters cp)
		{
			// Up to three lookups: first across all types; an option root is looked up again among
			// this module's types without option roots or strategies; an instrument whose type
			// lies outside this module's types is looked up again restricted to them.
			InstrumentData instrumentData = Shell.Instruments.GetInstrument(ipd, InstrumentTypes.All, InstrumentOptions.None);
			if (instrumentData.IsValid)
			{
				if (instrumentData.IsOptionRoot)
				{
					instrumentData = Shell.Instruments.GetInstrument(ipd, InstrumentTypes & ~InstrumentTypes.OptionRootOrStrategy, InstrumentOptions.None);
				}

				if (instrumentData.IsValid && (instrumentData.Type & InstrumentTypes) == InstrumentTypes.InstrumentTypeNone)
				{
					instrumentData = Shell.Instruments.GetInstrument(ipd, InstrumentTypes, InstrumentOptions.None);
				}
			}

			if (!instrumentData.IsValid)
			{
				// Null tells the caller the persisted instrument could not be resolved.
				return null;
			}

			// A restored instrument takes the module account and trading flag, a future gets its
			// forward date from cp or the default, and SetDefaultAmount runs last.
			PriceListInstrument item = ConvertInstrument(new PriceListInstrument(instrumentData, Shell.Instruments, ServiceProvider.GetService<IClientInformation>()));
			item.Account = _moduleProperties.Account;
			item.IsTradingEnabled = IsTradingEnabled;
			EnsureForwardDate(item, cp);
			SetDefaultAmount(item);
			return item;
		}

		/// <summary />
		protected override AllocationParameters GetAllocationKeyParameters()
		{
			// Null means the order carries no allocation; otherwise the key id and the position
			// build-up flag go with it.
			if (allocationKeySelector.SelectedAllocationKey == null)
			{
				return null;
			}

			return new AllocationParameters
			       	{
			       		AllocationKeyId = allocationKeySelector.SelectedAllocationKey.Id,
			       		PositionBuildUp = allocationKeySelector.PositionBuildUpChecked
			       	};
		}

		/// <summary />
		public override void MoveFocus(bool forward)
		{
			// Header shown but collapsed: focus moves to the next control after it. Shown and
			// expanded: the instrument selector. Header hidden: focus moves backwards from the
			// header.
			if (pnlHeader.Visible)
			{
				if (pnlHeader.Collapsed)
				{
					SelectNextControl(pnlHeader, true, true, true, true);
					return;
				}

				instrumentSelector.Focus();
				return;
			}

			SelectNextControl(pnlHeader, false, true, true, true);
		}

		/// <summary />
		public override void HandleClick(PriceListGridColumn column, PriceListInstrument instrument)
		{
			if (instrument == null)
			{
				return;
			}

			// Alert columns run the alert action only when the instrument has an instrument-group
			// state; otherwise the click falls through to the news check and then to launching a
			// trade module.
			if (column == PriceListGridColumn.InstrumentAlert || column == PriceListGridColumn.TradeMakerNotification)
			{
				if (AlertProvider != null)
				{
					IInstrumentStateProvider stateProvider = AlertProvider.GetStateProvider(AlertType.InstrumentGroup);
					int state;
					string text;
					if (stateProvider != null && stateProvider.GetInstrumentState(instrument.InstrumentData, out state, out text))
					{
						stateProvider.DoAction(instrument.InstrumentData);
						return;
					}
				}
			}

			// A news column click marks the instrument's news read, runs the news action and
			// redraws the row, without opening a trade module.
			if (column == PriceListGridColumn.NewsAlert && AlertProvider != null)
			{
				IInstrumentStateProvider newsStateProvider = AlertProvider.GetStateProvider(AlertType.News);
				if (newsStateProvider != null)
				{
					AlertProvider.MarkRead(AlertType.News, instrument.InstrumentData, true);
					newsStateProvider.DoAction(instrument.InstrumentData);
					DisplayHost.RefreshInstrument(instrument);
					return;
				}
			}

			// Any other click on a tradable instrument opens the add-position module for its
			// preferred type, carrying the instrument, account, client and amount.
			if (instrument.InstrumentData != null && instrument.InstrumentData.IsTradable)
			{
				ModuleParameters parameters = new ModuleParameters
				                              	{
				                              		Account = instrument.Account,
				                              		ClientId = _moduleProperties.ClientId,
				                              		Amount = instrument.Amount
				                              	};
				parameters.Instruments.Add(instrument.InstrumentData);

				string moduleName = ModuleNames.GetAddPositionModuleName(InstrumentData.GetPreferredInstrumentType(instrument.InstrumentData.Type), false);
				Shell.LaunchModule(moduleName, parameters, LaunchState.Normal, ModuleStatistics, null);
			}
		}

		/// <summary />
		public override bool CurrentAccountIsDMA
		{
			get { return clientAccountSelector.SelectedAccount.IsDmaAccount; }
		}

		/// <summary />
		public override void AddInstrumentGroup(InstrumentPersistData pd, bool suppressNotification, bool reuseExistingInstruments)
		{
			// Nothing happens when the shell knows neither an instrument group nor a group
			// collection for pd.
			if (Shell.Instruments.GetInstrumentGroup(pd) == null && Shell.Instruments.GetInstrumentGroupCollection(pd) == null)
			{
				return;
			}

			List<PriceListInstrument> groupInstruments = new List<PriceListInstrument>();
			// Real-time instruments are tried first and the delayed variant only when none result.
			// A delayed list is loaded in normal mode with no group mode; a real-time list
			// switches the module to group mode for pd.
			CreateInstrumentGroup(pd, InstrumentOptions.None, groupInstruments);

			bool useDelayedInstruments = !groupInstruments.Any();
			if (useDelayedInstruments)
			{
				CreateInstrumentGroup(pd, InstrumentOptions.Delayed, groupInstruments);
				if (!groupInstruments.Any())
				{
					useDelayedInstruments = false;
				}
			}

			// The current list is cleared whether or not the group produced any instruments.
			if (InstrumentList.Count > 0)
			{
				RemoveAllInstruments(suppressNotification);
			}

			if (useDelayedInstruments)
			{
				InstrumentMode = PriceListInstrumentMode.Normal;
				InstrumentGroupMode = PriceListInstrumentGroupMode.None;
				SetTitle();
			}
			else
			{
				SwitchGroupMode(pd);
			}

			AddInstrument(groupInstruments, suppressNotification);
		}
		#endregion //Module Overrides

		#region Event Handlers
		private void Host_CurrentAmountChanged(object sender, InstrumentChangedEventArgs e)
		{
			// The shell learns that module state changed; the amount change is then sent for the
			// event's instrument, or the current instrument when the event carries none.
			Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleStateChanged, null));
			SendAmountChange(e.Instrument ?? _currentInstrument);
		}

		private void Host_CurrentMaxSlippageSetupChanged(object sender, InstrumentChangedEventArgs e)
		{
			if (e.Instrument != null)
			{
				// A changed slippage setup can change the trade validation result, so the affected
				// instrument is revalidated.
				ValidateTrade(e.Instrument);
			}

			Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleStateChanged, null));
		}

		private void Host_SelectionChanged(object sender, EventArgs e)
		{
			IList<PriceListInstrument> selectedInstruments = DisplayHost.GetSelectedInstruments();
			PriceListInstrument selected = null;
			// Only a single selection becomes current; several selected instruments clear it just
			// like an empty selection.
			if (selectedInstruments.Count == 1)
			{
				selected = selectedInstruments[0];
			}

			if (selected == null)
			{
				// Clearing here first means an emptied selection skips the revalidation below and
				// still notifies linked modules with a null contract.
				_currentInstrument = null;
			}

			// Reselecting the same instrument, compared by UniqueId, changes nothing: no
			// notification and no timer restart.
			if (selected != null && _currentInstrument != null && selected.UniqueId == _currentInstrument.UniqueId)
			{
				return;
			}

			if (_currentInstrument != null)
			{
				// The outgoing instrument is revalidated before the new one replaces it.
				ValidateTrade(_currentInstrument);
			}

			_currentInstrument = selected;
			ModuleLinkingNotifyChanged(GetCurrentInstrumentContract());

			// Stop followed by Start restarts the 500 ms countdown, so rapid selection changes
			// lead to a single tick after the last one.
			tmrInstrumentChange.Stop();
			tmrInstrumentChange.Start();
		}

		private void Host_PersistentSettingsChanged(object sender, EventArgs e)
		{
			// A persistence change saves the view settings, resubscribes feed fields to match the
			// visible columns and refreshes the provider information panel.
			SaveDisplaySettings();
			AdaptSubscriptionChange();
			SetProviderSpecificInformation();
		}

		private InstrumentContract GetCurrentInstrumentContract()
		{
			return GetInstrumentContract(_currentInstrument);
		}

		private static InstrumentContract GetInstrumentContract(PriceListInstrument instrument)
		{
			InstrumentContract contract = null;
			if (instrument != null && instrument.InstrumentData != null)
			{
				// A new ContractParameters is constructed from the instrument's own, and null
				// stays null; a null instrument or null InstrumentData gives a null contract.
				ContractParameters contractParameters = instrument.ContractParameters != null
					? new ContractParameters(instrument.ContractParameters)
					: null;
				contract = new InstrumentContract(instrument.InstrumentData, contractParameters);
			}

			return contract;
		}

		private void ContextMenuAddToFavorites_OnClick(object sender, EventArgs e)
		{
			AddToFavorites();
		}

		private void ContextMenuAddNewInstrument_OnClick(object sender, EventArgs e)
		{
			AddNewInstruments();
		}

		private void ContextMenuChooseColumnsOrGrouping_OnClick(object sender, EventArgs e)
		{
			IViewModelDisplay view = DisplayHost.CurrentView;
			if (view != null)
			{
				view.ShowColumnAndGroupSelector(ClientStation.Strings.SettingsTabVisibleColumns);
			}
		}

		private void ContextMenuDefaultSettings_OnClick(object sender, EventArgs e)
		{
			// Opens the default settings page registered for PriceListSettings.
			string pageId = ShellGetDefaultSettingsPageId(typeof(PriceListSettings), false);
			Shell.LaunchModuleDefaultSettings(pageId);
		}

		private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
		{
			DisplayHost.CurrentView.CopySelectedInstrumentsToClipboard();
		}

		private void ContextMenuEditCut_OnClick(object sender, EventArgs e)
		{
			// Cut copies the selection to the clipboard first and then removes the same selection.
			CopySelectionToClipboard();
			RemoveInstruments(DisplayHost.GetSelectedInstruments());
		}

		private void ContextMenuEditRemove_OnClick(object sender, EventArgs e)
		{
			RemoveInstruments(DisplayHost.GetSelectedInstruments());
		}

		private void ContextMenuEditRemoveAll_OnClick(object sender, EventArgs e)
		{
			RemoveAllInstruments(false);
			// The list is empty now, so no instrument can stay current.
			_currentInstrument = null;
		}

		private void ContextMenuEditSelectAll_OnClick(object sender, EventArgs e)
		{
			DisplayHost.SetSelectedInstrument(DisplayHost.GetAllInstrumentsManuallyOrdered());
		}

		private void ContextMenuExportToCSV_OnClick(object sender, EventArgs e)
		{
			// Export works only from a grid view; the board view silently does nothing.
			GridDisplay gridDisplay = DisplayHost.CurrentView as GridDisplay;
			if (gridDisplay != null)
			{
				ExportUtils.ShowCSVExportDialog(ModuleDisplayName, gridDisplay.GetGridExportViewForCSV(), DisplayHost.ViewModel.SelectedRowItems);
			}
		}

		private void ContextMenuExportAllToCSV_OnClick(object sender, EventArgs e)
		{
			GridDisplay gridDisplay = DisplayHost.CurrentView as GridDisplay;
			if (gridDisplay != null)
			{
				ExportUtils.ShowCSVExportDialog(ModuleDisplayName, gridDisplay.GetGridExportViewForCSV(), DisplayHost.ViewModel.DisplayList);
			}
		}

		private void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
		{
			PasteInstrumentsFromClipboard();
		}

		private void ContextMenuFont_OnClick(object sender, EventArgs e)
		{
			// The wait cursor covers creating the font dialog; the dialog starts from the stored
			// font configuration and its specific-font flag.
			Cursor.Current = Cursors.WaitCursor;
			using (SelectFont selectFont = new SelectFont())
			{
				selectFont.FontSelection.SelectedFont = _moduleProperties.FontConfiguration.ToFont(9.75f);
				selectFont.FontSelection.UseSpecificFont = _moduleProperties.FontConfiguration.UseSpecificFont;
				if (selectFont.ShowDialog(this) == DialogResult.OK)
				{
					_moduleProperties.FontConfiguration = FontConfiguration.FromFont(selectFont.FontSelection.SelectedFont, selectFont.FontSelection.UseSpecificFont);
					UpdateDisplaySettings();
				}
			}
			Cursor.Current = Cursors.Default;
		}

		private void ContextMenuHeaderPanel_OnClick(object sender, EventArgs e)
		{
			_moduleProperties.HeaderPanelVisible = !_moduleProperties.HeaderPanelVisible;
			UpdatePanelVisibility();
		}

		private void ContextMenuHighlightDuration_OnClick(object sender, HighlightDurationEventArgs e)
		{
			// The event carries either a fade toggle or a new duration, never both here: a value
			// in EnableFade means the fade item was clicked.
			if (e.EnableFade.HasValue)
			{
				_moduleProperties.HighlightFade = e.EnableFade.Value;
			}
			else
			{
				_moduleProperties.HighlightDuration = e.SelectedDuration;
			}

			UpdateDisplaySettings();
		}

		private void ContextMenuUserGrouping_OnClick(object sender, UserGroupingEventArgs e)
		{
			// Existence is checked before adding, because adding creates the group; a group that
			// did not exist before is opened for editing afterwards.
			bool groupExists = DisplayHost.ViewModel.GetAllUserGroupNames().Contains(e.GroupName);

			if (e.Remove)
			{
				DisplayHost.RemoveInstrumentsFromUserGroup(DisplayHost.GetSelectedInstruments());
			}
			else
			{
				DisplayHost.AddInstrumentsToUserGroup(DisplayHost.GetSelectedInstruments(), e.GroupName);
			}

			Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleStateChanged, null));

			if (!e.Remove && !groupExists)
			{
				DisplayHost.CurrentView.EditUserGroup(e.GroupName);
			}
		}

		private void ContextMenuModule_OnClick(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			if (menuItem == null)
			{
				return;
			}

			IList<PriceListInstrument> selectedInstruments = DisplayHost.GetSelectedInstruments();
			if (selectedInstruments.Count > 0)
			{
				List<InstrumentData> instruments = new List<InstrumentData>();
				IList<ContractParameters> contracts = new List<ContractParameters>();

				foreach (PriceListInstrument instrument in selectedInstruments)
				{
					instruments.Add(instrument.InstrumentData);

					ContractParameters contract;
					// Futures carry their forward date, every other instrument an empty contract;
					// each contract is made read-only before being passed on.
					if (instrument.InstrumentData.Type == InstrumentTypes.Futures)
					{
						contract = new ContractParameters(instrument.ContractParameters.ForwardDate);
					}
					else
					{
						contract = new ContractParameters();
					}

					contracts.Add(contract.AsReadOnly());
				}

				ControlLocation location;
				BoardDisplay boardDisplay = DisplayHost.CurrentView as BoardDisplay;
				// In board view the launched module is placed relative to the first selected
				// instrument's tile, otherwise relative to this module.
				if (boardDisplay != null && selectedInstruments.Count > 0)
				{
					location = ModuleLaunchHelper.LocationOf(boardDisplay.GetTileForInstrument(selectedInstruments[0]));
				}
				else
				{
					location = ModuleLaunchHelper.LocationOf(this);
				}

				// The amount is passed only for a single selection; with several instruments 0 is
				// passed.
				UIHelper.LaunchModule(menuItem, instruments, contracts, allocationKeySelector.SelectedAllocationKey, _moduleProperties.Account,
					selectedInstruments.Count == 1 ? selectedInstruments[0].Amount : 0, ModuleStatistics, location,
					AmountInputFormat.Default, double.NaN, _moduleProperties.ClientId);
			}
		}

		private void ContextMenuShowPriceMovement_OnClick(object sender, EventArgs e)
		{
			_moduleProperties.ShowPriceMovement = !_moduleProperties.ShowPriceMovement;
			// Turning price movement off also clears the movements stored on every instrument.
			if (!_moduleProperties.ShowPriceMovement)
			{
				ResetPriceMovements();
			}

			UpdateDisplaySettings();
		}

		private void ContextMenuEditAmounts_OnClick(object sender, EventArgs e)
		{
			InstrumentDataList instruments = DisplayHost.GetSelectedInstrumentDatas();
			if (instruments == null || instruments.Count == 0)
			{
				return;
			}

			InstrumentData currentInstrumentData = null;
			Func<OrderType, bool> isSupportedOrderType = null;
			TradeSubTypes tradeSubType = TradeSubTypes.None;
			bool allowDecimalPips = false;

			if (DisplayHost.CurrentView != null && DisplayHost.CurrentView.CurrentInstrument != null)
			{
				currentInstrumentData = DisplayHost.CurrentView.CurrentInstrument.InstrumentData;
				isSupportedOrderType = DisplayHost.CurrentView.CurrentInstrument.IsSupportedOrderType;
				tradeSubType = DisplayHost.CurrentView.CurrentInstrument.TradeSubType;
				allowDecimalPips = DisplayHost.CurrentView.CurrentInstrument.InstrumentData.AllowDecimalPips;
			}

			// Put the current instrument first in the list
			if (currentInstrumentData != null)
			{
				// The current instrument is swapped with the first entry, not rotated: selection
				// A, B, C with C current becomes C, B, A.
				int index = instruments.FindIndex(x => x == currentInstrumentData);
				if (index > 0)
				{
					InstrumentData first = instruments[0];
					instruments[0] = instruments[index];
					instruments[index] = first;
				}
			}

			// The dialog is modal and disposed when closed.
			using (EditAmountsForm form = new EditAmountsForm(instruments, tradeSubType, isSupportedOrderType, allowDecimalPips, false, AmountInputFormat.Quantity))
			{
				form.ShowDialog();
			}
		}

		private void ContextMenuShowNetPosition_OnClick(object sender, EventArgs e)
		{
			_moduleProperties.ShowNetPosition = !_moduleProperties.ShowNetPosition;
			UpdateDisplaySettings();
			// Invalidate(true) repaints pnlDisplay and all its child controls.
			pnlDisplay.Invalidate(true);
		}

		private void ContextMenuShowHighLow_OnClick(object sender, EventArgs e)
		{
			_moduleProperties.ShowHighLow = !_moduleProperties.ShowHighLow;
			UpdateDisplaySettings();
			pnlDisplay.Invalidate(true);
		}

		private void ContextMenuViewBoard_OnClick(object sender, EventArgs e)
		{
			ChangeView(PriceListViewMode.Board);
		}

		private void ContextMenuViewGrid_OnClick(object sender, EventArgs e)
		{
			ChangeView(PriceListViewMode.Grid);
		}

		private void ContextMenuDissolveGroup_OnClick(object sender, EventArgs e)
		{
			DissolveCurrentInstrumentGroup();
			LoadDisplayComponent();
			// The previous current instrument is selected again after the view is rebuilt.
			DisplayHost.SetSelectedInstrument(_currentInstrument);
			Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleStateChanged, null));
		}

		private void ContextMenuShowForward_OnClick(object sender, EventArgs e)
		{
			_moduleProperties.ShowForwardDate = !_moduleProperties.ShowForwardDate;
			UpdateDisplaySettings();
			pnlDisplay.Invalidate(true);
			// The forward, spot and swap toggles also notify ModuleStateChanged; the net position
			// and high/low toggles above do not.
			Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleStateChanged, null));
		}

		private void ContextMenuShowForwardSpot_OnClick(object sender, EventArgs e)
		{
			_moduleProperties.ShowSpotPrice = !_moduleProperties.ShowSpotPrice;
			UpdateDisplaySettings();
			pnlDisplay.Invalidate(true);
			Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleStateChanged, null));
		}

		private void ContextMenuShowForwardSwap_OnClick(object sender, EventArgs e)
		{
			_moduleProperties.ShowSwapPrice = !_moduleProperties.ShowSwapPrice;
			UpdateDisplaySettings();
			pnlDisplay.Invalidate(true);
			Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleStateChanged, null));
		}

		/// <summary />
		protected override void SelectAccount(Account item)
		{
			clientAccountSelector.SetSelectedAccount(item);
		}

		private void SetupAccounts()
		{
			// The first call hooks the selector's events and initializes it with client
			// information, module types and the stored account and client; later calls only push
			// the stored account id.
			if (!clientAccountSelector.IsInitialized)
			{
				clientAccountSelector.AccountSelected += accountSelector_AccountSelected;
				clientAccountSelector.ClientSelected += clientAccountSelector_ClientSelected;
				clientAccountSelector.Initialize(ServiceProvider.GetService<IClientInformation>(), InstrumentTypes, _moduleProperties.Account, _moduleProperties.ClientId, -3);
			}
			else
			{
				clientAccountSelector.SetSelectedAccountId(_moduleProperties.Account, false);
			}

			// When the selector settled on a different non-empty account than the stored one,
			// compared case-insensitively, the stored account is cleared.
			if (clientAccountSelector.SelectedAccountId != string.Empty &&
			    string.Compare(clientAccountSelector.SelectedAccountId, _moduleProperties.Account, true, CultureInfo.InvariantCulture) != 0)
			{
				_moduleProperties.Account = string.Empty;
			}

			SetHeaderPanelText();
		}

		private void accountSelector_AccountSelected(object sender, EventArgs e)
		{
			ShellHideMessage(false);
			// The selector is disabled until tmrAccount ticks 2 seconds later. The account change
			// then flows to the header text, the allocation key selector, validation, panel
			// height, since allocation visibility depends on the account, and linked modules.
			clientAccountSelector.Enabled = false;
			_moduleProperties.ClientId = clientAccountSelector.SelectedClientId;
			ChangeAccount(clientAccountSelector.SelectedAccountId);
			SetHeaderPanelText();
			allocationKeySelector.Account = clientAccountSelector.SelectedAccount;
			ValidateAccountSelection();
			UpdatePanelVisibility();
			tmrAccount.Start();
			ModuleLinkingNotifyChanged(clientAccountSelector.SelectedAccount);
		}

		private void clientAccountSelector_ClientSelected(object sender, EventArgs e)
		{
			_moduleProperties.ClientId = clientAccountSelector.SelectedClientId;
		}

		private void allocationKeySelector_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
		{
			ShellHideMessage(false);

			// The create item opens the allocation key editor modally; afterwards everything is
			// revalidated and redrawn.
			if (e.IsCreateItemSelected)
			{
				Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.Modal, ModuleStatistics, null);
			}

			ValidateAccountSelection();
			foreach (PriceListInstrument instrument in InstrumentList)
			{
				ValidateTrade(instrument);
			}

			DisplayHost.RefreshAllInstruments();
			DisplayHost.CurrentView.ResetStates();
		}

		private void tmrAccount_Tick(object sender, EventArgs e)
		{
			if (IsDisposed)
			{
				return;
			}

			// The timer stops itself, so each account selection re-enables the selector exactly
			// once.
			tmrAccount.Stop();
			clientAccountSelector.Enabled = true;
		}

		private void tmrSpotValueDate_Tick(object sender, EventArgs e)
		{
			if (IsDisposed)
			{
				return;
			}

			if (!ModuleInitialized) return;

			if (!ServerConnection.IsLoggedInStandard) return;

			try
			{
				// Convert.ToInt32 rounds to nearest, so the value is 5 from roughly 4.5 to 5.5
				// minutes past each hour and half hour. For 09:35:10, TotalMinutes is 575.17 and
				// the remainder 5.17 rounds to 5; ticks every 10 seconds hit this window about six
				// times.
				int minutesInPeriod = Convert.ToInt32(DateTime.Now.TimeOfDay.TotalMinutes % 30);
				if (minutesInPeriod == 5)
				{
					foreach (PriceListInstrument instrument in InstrumentList)
					{
						if (instrument.InstrumentData == null)
						{
							continue;
						}

						// Only forex and futures instruments whose spot value date was already
						// requested are re-requested; DateTime.MinValue means no request was made
						// yet.
						if (instrument.InstrumentData.Type == InstrumentTypes.Forex || instrument.InstrumentData.Type == InstrumentTypes.Futures)
						{
							if (instrument.SpotValueDateRequestTime != DateTime.MinValue)
							{
								int elapsedMinutes = DateTime.Now.Subtract(instrument.SpotValueDateRequestTime).Minutes;
								if (elapsedMinutes > 0)
								{
									RequestSpotValueDateUpdate(instrument);
								}
							}
						}
					}
				}
			}
			catch (OverflowException ex)
			{
				// An overflow is logged as a warning instead of escaping the timer tick.
				Log.Warn("Overflow exception watchlist timer. Do not trust any stack trace. Flash player is probably running and causing exceptions, that somehow ends up being handled wrong.", ex);
			}
		}
		#endregion //Event Handlers

		#region Net Values
		/// <summary />
		protected override void ClearNetValuesList()
		{
			// New empty lists replace the old ones rather than clearing them in place.
			_netPositions = new NetPositionInfoList();
			_netOrders = new List<NetOrdersDetails>();
		}

		private NetPosition GetNetPosition(InstrumentData instrument, ContractParameters contract)
		{
			double longAmount = 0;
			double shortAmount = 0;
			double longValue = 0;
			double shortValue = 0;

			// Options add up long and short entries separately, with amount-weighted average
			// prices. Entries +10 at 2.0, +30 at 3.0 and -5 at 4.0 give long 40 at (20 + 90) / 40
			// = 2.75 and short 5 at 4.0; a side with no entries divides 0 by 0 and its average is
			// NaN.
			if (instrument.IsOption)
			{
				foreach (NetPositionInfo info in _netPositions)
				{
					if (info.Instrument == instrument && info.Contract.SameContractAs(contract, info.Instrument.Type))
					{
						if (info.Amount >= 0)
						{
							longAmount += info.Amount;
							longValue += info.Amount * info.AverageOpenPrice;
						}
						else
						{
							shortAmount += -info.Amount;
							shortValue += -info.Amount * info.AverageOpenPrice;
						}
					}
				}

				return new NetPosition(longAmount, shortAmount, longValue / longAmount, shortValue / shortAmount);
			}

			// Other instruments use the first matching entry; no match gives NetPosition.Zero.
			NetPositionInfo netPositionInfo = GetNetPositionInfo(instrument, contract);
			if (netPositionInfo != null)
			{
				return new NetPosition(netPositionInfo.Amount, netPositionInfo.AverageOpenPrice);
			}

			return NetPosition.Zero;
		}

		private NetPositionInfo GetNetPositionInfo(InstrumentData instrument, ContractParameters contract)
		{
			foreach (NetPositionInfo info in _netPositions)
			{
				// An entry matches on the same instrument and the same contract, as judged for
				// that instrument's type.
				if (info.Instrument == instrument && info.Contract.SameContractAs(contract, info.Instrument.Type))
				{
					return info;
				}
			}

			return null;
		}

		private NetOrdersDetails GetNetOrdersDetails(InstrumentData instrument, ContractParameters contract, string account)
		{
			foreach (NetOrdersDetails details in _netOrders)
			{
				// Matching is delegated to NetOrdersAlerter.NetOrdersMatches, which also receives
				// the account.
				if (NetOrdersAlerter.NetOrdersMatches(details, instrument, contract, account))
				{
					return details;
				}
			}

			return null;
		}

		/// <summary />
		protected override bool GetNetValues(InstrumentData instrument, ContractParameters contract, string account,
		                                     out double amount, out double averageOpenPrice, out double toCover)
		{
			amount = 0;
			averageOpenPrice = 0;
			toCover = 0;
			bool found = false;

			NetPositionInfo netPositionInfo = GetNetPositionInfo(instrument, contract);
			if (netPositionInfo != null)
			{
				amount = netPositionInfo.Amount;
				averageOpenPrice = netPositionInfo.AverageOpenPrice;
				found = true;
			}

			NetOrdersDetails netOrdersDetails = GetNetOrdersDetails(instrument, contract, account);
			if (netOrdersDetails != null)
			{
				// toCover adds the net orders' ToCover to the position amount: a position of 1000
				// with ToCover -400 gives 600, and with no position only the orders' value counts.
				toCover = amount + netOrdersDetails.NetOrders.ToCover;
				found = true;
			}

			// True when either a net position or net order details were found; every output stays
			// 0 when neither was.
			return found;
		}

		/// <summary />
		protected override void UpdateNetPositionList(NetPositionInfoList rawNetPositions)
		{
			_netPositions = rawNetPositions;
			if (_netPositions == null)
			{
				_netPositions = new NetPositionInfoList();
			}

			// Per-instrument net values are recomputed from the new list before all rows are
			// redrawn.
			UpdateNetValuesInInstrumentList();
			DisplayHost.RefreshAllInstruments();
		}

		/// <summary />
		protected override void UpdateNetOrdersList(IList<NetOrdersDetails> rawNetOrders)
		{
			_netOrders = rawNetOrders;
			if (_netOrders == null)
			{
				_netOrders = new List<NetOrdersDetails>();
			}

			UpdateNetValuesInInstrumentList();
			DisplayHost.RefreshAllInstruments();
		}
		#endregion //Net Values

		#region Non-Public Methods
		/// <summary />
		protected override InstrumentTypes InstrumentTypes
		{
			get
			{
				// Without a module item all instrument types are accepted.
				return ModuleItem == null ? InstrumentTypes.All : ModuleItem.CompatibleInstruments;
			}
		}

		private InstrumentTypes InstrumentTypesForSelector
		{
			get
			{
				// The module's types minus the non-derivative untradeable or unpriceable group and
				// the extended untradeable group.
				return
					InstrumentTypes &
					~InstrumentTypes.AllNonDerivativeAndNotTradeableOrPriceable &
					~InstrumentTypes.AllUntradeableEx;
			}
		}

		/// <summary />
		protected override ModulePropertiesCommon ModuleProperties
		{
			get { return _moduleProperties; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		private bool AllocationPanelVisible
		{
			// Pre-allocation accounts show the allocation key panel; this drives the header height
			// and the header text.
			get { return clientAccountSelector.SelectedAccount.IsPreAllocationAccount; }
		}

		private void AdaptSubscriptionChange()
		{
			// The field list is rebuilt each time: each visible column maps to a feed field,
			// Unknown and duplicates are skipped, then fixed fields are appended, and the result
			// replaces the current subscription.
			UpdateNewsSubscription();

			List<PriceListGridColumn> visibleColumns = DisplayHost.CurrentView.VisibleColumns;
			List<PriceFeedField> subscribedFields = new List<PriceFeedField>();
			foreach (PriceListGridColumn item in visibleColumns)
			{
				PriceFeedField field = ColumnToFeedFieldMapper.MapGridColumnToFeedField(item);
				if (field != PriceFeedField.Unknown && !subscribedFields.Contains(field))
				{
					subscribedFields.Add(field);
				}
			}

			// Always subscribe to Dividend Amount for Equities
			if (!subscribedFields.Contains(PriceFeedField.DividendAmount))
			{
				subscribedFields.Add(PriceFeedField.DividendAmount);
			}

			// Always subscribe to Exchange Symbol for Futures and Equities
			if (!subscribedFields.Contains(PriceFeedField.ExchangeSymbol))
			{
				subscribedFields.Add(PriceFeedField.ExchangeSymbol);
			}

			// Always subscribe to DefaultExpiryDate for Futures
			if (!subscribedFields.Contains(PriceFeedField.DefaultExpiryDate))
			{
				subscribedFields.Add(PriceFeedField.DefaultExpiryDate);
			}

			// Always subscribe to PriceAttributes.PriceIndicatorTypes for FX Options Consolid. Prices
			if (!subscribedFields.Contains(PriceFeedField.ForexOptionsRtcPriceAttributesStd))
			{
				subscribedFields.Add(PriceFeedField.ForexOptionsRtcPriceAttributesStd);
			}

			// Always subscribe to ValidTime for FX Options RTC Prices
			if (!subscribedFields.Contains(PriceFeedField.ForexOptionsRtcValidTimeStd))
			{
				subscribedFields.Add(PriceFeedField.ForexOptionsRtcValidTimeStd);
			}

			// Always subscribe to InactivationReason for FX Options RTC Prices
			if (!subscribedFields.Contains(PriceFeedField.ForexOptionsRtcInactivationReasonStd))
			{
				subscribedFields.Add(PriceFeedField.ForexOptionsRtcInactivationReasonStd);
			}

			// Always subscribe to Strike
			if (!subscribedFields.Contains(PriceFeedField.OptionStrikePrice))
			{
				subscribedFields.Add(PriceFeedField.OptionStrikePrice);
			}

			// Always subscribe to FixingMethodUnicode
			if (!subscribedFields.Contains(PriceFeedField.FixingMethodUnicode))
			{
				subscribedFields.Add(PriceFeedField.FixingMethodUnicode);
			}

			// Always subscribe to ClientIntUnicode
			if (!subscribedFields.Contains(PriceFeedField.ClientIntUnicode))
			{
				subscribedFields.Add(PriceFeedField.ClientIntUnicode);
			}

			// Always subscribe to ClientIntExtUnicode
			if (!subscribedFields.Contains(PriceFeedField.ClientIntExtUnicode))
			{
				subscribedFields.Add(PriceFeedField.ClientIntExtUnicode);
			}

			// Always subscribe to PriceUnitFul
			if (!subscribedFields.Contains(PriceFeedField.PriceQuotingUnitFul))
			{
				subscribedFields.Add(PriceFeedField.PriceQuotingUnitFul);
			}

			// Always subscribe to PriceUnitUnicode
			if (!subscribedFields.Contains(PriceFeedField.PriceQuotingUnitUnicode))
			{
				subscribedFields.Add(PriceFeedField.PriceQuotingUnitUnicode);
			}

			// Always subscribe to InstrumentID
			if (!subscribedFields.Contains(PriceFeedField.InstrumentId))
			{
				subscribedFields.Add(PriceFeedField.InstrumentId);
			}

			// Always subscribe to the trading state that trading from a price needs
			subscribedFields.Add(PriceFeedField.Tradable);
			subscribedFields.Add(PriceFeedField.TradingFrozen);

			ChangeSubscribedFieldsTo(subscribedFields);
		}

		private void ChangeView(PriceListViewMode viewMode)
		{
			// A view switch stores the new mode, updates the title and saves the outgoing view's
			// settings before LoadDisplayComponent builds the new view.
			Cursor = Cursors.WaitCursor;
			_moduleProperties.ViewMode = viewMode;
			SetTitle();
			SaveDisplaySettings();

			LoadDisplayComponent();
			Cursor = Cursors.Default;

		}

		private void LoadDisplayComponent()
		{
			string displayText = Strings.TooltipViewGrid;

			// The outgoing view's settings are captured so the new view can load them in
			// UpdateDisplaySettings below.
			if (DisplayHost.CurrentView != null)
			{
				// Grab current settings
				SaveDisplaySettings();
			}

			try
			{
				switch (_moduleProperties.ViewMode)
				{
					case PriceListViewMode.Grid:
						// In grid view limit orders are switched off on every instrument, ordered
						// or not.
						DisplayHost.CurrentView = new GridDisplay();
						displayText = Strings.TooltipViewBoard;
						btnViewMode.Image = _tradeBoardImage;
						foreach (PriceListInstrument instrument in DisplayHost.GetAllInstrumentsNotOrdered())
						{
							instrument.AllowLimitOrder = false;
						}

						break;
					case PriceListViewMode.Board:
						DisplayHost.CurrentView = new BoardDisplay();
						displayText = Strings.TooltipViewGrid;
						btnViewMode.Image = _gridImage;

						IList<PriceListInstrument> selectedInstruments = DisplayHost.GetSelectedInstruments();
						// Switching to the board drops a multi-selection entirely rather than
						// keeping one instrument.
						if (selectedInstruments != null && selectedInstruments.Count > 1)
						{
							// The board only supports a single selected instrument
							DisplayHost.SetSelectedInstrument(new PriceListInstrument[0]);
						}
						break;
					default:
						// An unknown mode is reported, then corrected to Grid in the properties,
						// so the wrong value is not persisted again.
						UserMessage.Error(Strings.ErrorIllegalDisplayMode);
						_moduleProperties.ViewMode = PriceListViewMode.Grid;
						DisplayHost.CurrentView = new GridDisplay();
						displayText = Strings.TooltipViewBoard;
						btnViewMode.Image = _tradeBoardImage;
						break;
				}

				// Each new view gets the module tooltip, context menu and, when an alert provider
				// exists, the instrument-group and news state providers.
				DisplayHost.CurrentView.TooltipProvider = ModuleToolTip;
				DisplayHost.CurrentView.ContextMenuProvider = ModuleContextMenuStrip;
				if (AlertProvider != null)
				{
					DisplayHost.CurrentView.InstrumentStateProvider = AlertProvider.GetStateProvider(AlertType.InstrumentGroup);
					DisplayHost.CurrentView.NewsStateProvider = AlertProvider.GetStateProvider(AlertType.News);
				}
			}
			catch (Exception ex)
			{
				// Critical exceptions are rethrown; others are logged and shown, and the steps
				// after the catch still run against DisplayHost.CurrentView.
				if (Util.IsCriticalException(ex))
				{
					throw;
				}

				Log.Error("Error loading Price List display component.", ex);
				UserMessage.Error(Strings.ErrorLoadingDisplayComponent, ex);
			}

			// Select view button is shown to switch from current view to other view,
			// so its tooltip is the opposite of the current view
			ModuleSetToolTip(btnViewMode, UIHelper.StripAcceleratorKeys(displayText));

			// Fire settings change to components
			UpdateDisplaySettings();
			UpdateFilterAndHighlightControl();

			// The feed subscription follows the new view's visible columns, and every instrument
			// is redrawn in it.
			AdaptSubscriptionChange();
			DisplayHost.RefreshAllInstruments();

			Shell.CheckMachineResources(false);
		}

		private void UpdateDisplaySettings()
		{
			// Display a component with current view settings
			DisplayHost.CurrentView.LoadSettings(_moduleProperties);
		}

		private void SaveDisplaySettings()
		{
			// Persist current view settings
			DisplayHost.CurrentView.SaveSettings(_moduleProperties);
			
		}

		private void UpdatePanelVisibility()
		{
			// Make sure the allocation key panel is shown/hidden accordingly
			if (!pnlHeader.Collapsed)
			{
				// Height is the account and instrument panel plus the allocation panel when shown:
				// 30 and 24 give 54, used as both height and minimum height. A collapsed header
				// keeps its height.
				panelAllocationKey.Visible = AllocationPanelVisible;

				int ht = panelAccountInstrument.Height;
				if (AllocationPanelVisible)
				{
					ht += panelAllocationKey.Height;
				}
				pnlHeader.Height = ht;
				pnlHeader.MinimumHeight = ht;
			}

			// Visibility and collapse state come from the module properties after the height is
			// set.
			pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
			pnlHeader.Collapsed = _moduleProperties.HeaderPanelCollapsed;
		}

		private void UpdateFilterAndHighlightControl()
		{
			// In our grid we can only filter data in columns that have been assigned
			// a sorting column number.
			filterAndHighlightControl.MatchedProperty = new[]
			                                            	{
			                                            		PriceListGridColumn.Symbol.ToString(),
			                                            		PriceListGridColumn.Description.ToString(),
			                                            		PriceListGridColumn.Instrument.ToString(),
			                                            		PriceListGridColumn.Amount.ToString(),
			                                            		PriceListGridColumn.Bid.ToString(),
			                                            		PriceListGridColumn.Ask.ToString(),
			                                            		PriceListGridColumn.High.ToString(),
			                                            		PriceListGridColumn.Low.ToString(),
			                                            		PriceListGridColumn.NetChange.ToString(),
			                                            		PriceListGridColumn.PctChange.ToString(),
			                                            		PriceListGridColumn.AskSize.ToString(),
			                                            		PriceListGridColumn.BidSize.ToString(),
																PriceListGridColumn.AskYield.ToString(),
			                                            		PriceListGridColumn.BidYield.ToString(),
			                                            		PriceListGridColumn.LastClose.ToString(),
			                                            		PriceListGridColumn.Open.ToString(),
			                                            		PriceListGridColumn.LotSize.ToString(),
			                                            		PriceListGridColumn.ExpiryDate.ToString(),
			                                            		PriceListGridColumn.Volume.ToString(),
			                                            		PriceListGridColumn.LastUpdatedDate.ToString(),
			                                            		PriceListGridColumn.LastUpdated.ToString(),
			                                            		PriceListGridColumn.LastTraded.ToString(),
			                                            		PriceListGridColumn.Currency.ToString(),
			                                            		PriceListGridColumn.Exchange.ToString(),
			                                            		PriceListGridColumn.ExchangeMarket.ToString(),
			                                            		PriceListGridColumn.Market.ToString(),
			                                            		PriceListGridColumn.NetPosition.ToString(),
			                                            		PriceListGridColumn.Spread.ToString(),
																PriceListGridColumn.ValueDate.ToString(),
																PriceListGridColumn.OpenInterest.ToString(),
																PriceListGridColumn.NoticeDate.ToString(),
																PriceListGridColumn.LastPriceUpdated.ToString(),
			                                            		PriceListGridColumn.VolatilityMid.ToString(),
			                                            		PriceListGridColumn.GreekDelta.ToString(),
			                                            		PriceListGridColumn.GreekGamma.ToString(),
			                                            		PriceListGridColumn.GreekRho.ToString(),
			                                            		PriceListGridColumn.GreekTheta.ToString(),
			                                            		PriceListGridColumn.GreekVega.ToString()
			                                            	};

			// Setup current view for localized strings
			DisplayHost.CurrentView.SetupFilterHighlightControl(filterAndHighlightControl);
			// The view model is attached after the view has set up the control.
			filterAndHighlightControl.ViewModel = DisplayHost.ViewModel;
		}

		private void pnlHeader_CollapsedChanged(object sender, EventArgs e)
		{
			// Persist state
			_moduleProperties.HeaderPanelCollapsed = pnlHeader.Collapsed;

			// The summary text is refreshed only on collapse, when it is what the header shows.
			if (_moduleProperties.HeaderPanelCollapsed)
			{
				SetHeaderPanelText();
			}

			// Make sure the allocation key panel is shown/hidden accordingly
			if (!pnlHeader.Collapsed)
			{
				panelAllocationKey.Visible = AllocationPanelVisible;

				int adjacentHeight = panelAccountInstrument.Height;
				if (AllocationPanelVisible)
				{
					adjacentHeight += panelAllocationKey.Height;
				}
				pnlHeader.Height = adjacentHeight;
				pnlHeader.MinimumHeight = adjacentHeight;
			}

		}

		private void PriceList_DragDrop(object sender, DragEventArgs e)
		{
			IList<PriceListInstrument> selectedInstruments;
			try
			{
				// Raised events are suppressed while the dropped instruments are added; finally
				// restores them even when adding throws, and the new instruments are then selected
				// and focused.
				DisplayHost.ViewModel.StateHelper.SuppressRaisedEvents(true);
				selectedInstruments = AddInstrumentsFromDataObject(e.Data);
			}
			finally
			{
				DisplayHost.ViewModel.StateHelper.SuppressRaisedEvents(false);
			}

			DisplayHost.CurrentView.SelectAndFocusInstruments(selectedInstruments, true);
		}

		/// <summary>
		/// Call from ModuleInitializeState and NOT from ModuleInitialize as the items must be
		/// added before the properties are read so that the user zoom can be applied correctly
		/// (a bit a hack perhaps)
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="suppressNotification"></param>
		private bool AddInstrumentsFromModuleParameters(ModuleParameters parameters, bool suppressNotification)
		{
			// Returns AddInstrument's result only when instruments were created; a real-time group
			// replaces the current list first.
			List<PriceListInstrument> allInstruments = new List<PriceListInstrument>();

			InstrumentPersistData groupPersistData;
			bool isConvertible = CreateInstrumentsFromModuleParameters(parameters, ref allInstruments, out groupPersistData);
			if (allInstruments.Count > 0)
			{
				if ((isConvertible) && (InstrumentList.Count > 0))
				{
					RemoveAllInstruments(suppressNotification);
				}

				// SwitchGroupMode receives null unless a real-time group was found.
				SwitchGroupMode(groupPersistData);

				// The returnVal must not come from AddInstrument() as it will be false in
				// the cases where replacing a group with another and the new group has the
				// same instruments as the old group there will be a violation
				// (was not checking in AddInstrument when replacing the instruments,
				// by the time ModuleLoadState will be called the instruments in the module will have changed)
				return AddInstrument(allInstruments, suppressNotification);
			}

			return false;
		}

		/// <summary>
		/// Pass back a List
		/// </summary>
		/// <param name="parameters"></param>
		/// /// <param name="retInstruments"></param>
		/// <param name="groupPersistData"></param>
		private bool CreateInstrumentsFromModuleParameters(ModuleParameters parameters, ref List<PriceListInstrument> retInstruments, out InstrumentPersistData groupPersistData)
		{
			bool returnValue = false;
			groupPersistData = null;
			List<PriceListInstrument> allInstruments = new List<PriceListInstrument>();

			IList<ContractParameters> contracts = null;
			// Contracts are used only when the parameters mark them valid; otherwise futures get
			// the default forward date.
			if (parameters.AreContractsValid)
			{
				contracts = parameters.ContractParameters;
			}

			if (parameters.IsInstrumentPersistDataValid)
			{
				IList<InstrumentPersistData> instrumentPersistData = parameters.InstrumentPersistDataList;

				for (int i = 0; i < instrumentPersistData.Count; i++)
				{
					var ipd = instrumentPersistData[i];

					// The loop stops at the first group entry, whether or not it resolves; entries
					// after it are ignored.
					if (Shell.Instruments.IsInstrumentGroupOrCollection(ipd))
					{
						// Incoming persist objects are instrument groups, so we get the current values from the server
						// If it is not there anymore then break

						var ig = Shell.Instruments.GetInstrumentGroup(ipd);
						var igc = Shell.Instruments.GetInstrumentGroupCollection(ipd);

						if (ig == null && igc == null)
						{
							break;
						}

						CreateInstrumentGroup(ipd, InstrumentOptions.None, allInstruments);

						// The emptiness check covers the whole list, including single instruments
						// added before the group.
						bool noInstrumentsInEvenInDelayedGroup = !allInstruments.Any();

						if (noInstrumentsInEvenInDelayedGroup)
						{
							CreateInstrumentGroup(ipd, InstrumentOptions.Delayed, allInstruments);
						}
						else
						{
							// Only a real-time group marks the result convertible and hands back
							// its persist data; a delayed fallback leaves both unset.
							returnValue = true;
							groupPersistData = ipd;
						}

						break;
					}

					var instrument = Shell.Instruments.GetInstrument(ipd);

					if (instrument.IsValid)
					{
						// It is an InstrumentData-object so we add it
						if (instrument.IsOptionRoot)
						{
							// An option root is replaced by a lookup among this module's types
							// excluding option roots and strategies.
							instrument = Shell.Instruments.GetInstrument(instrument,
								InstrumentTypes & ~InstrumentTypes.OptionRootOrStrategy, InstrumentOptions.None);
						}

						if (instrument.IsValid)
						{
							PriceListInstrument item = new PriceListInstrument(instrument, Shell.Instruments, ServiceProvider.GetService<IClientInformation>());
							item.IsTradingEnabled = IsTradingEnabled;

							// Contract i applies to instrument i only when the contract count
							// equals the persist data count.
							EnsureForwardDate(contracts, instrumentPersistData.Count, i, item);

							allInstruments.Add(ConvertInstrument(item));
						}
					}
				}
			}
			else if (parameters.AreInstrumentsValid)
			{
				InstrumentDataList idl;
				if (UIHelper.GetInstrumentsFromModuleParameters(parameters, InstrumentTypes.All, InstrumentOptions.None, -1,
																out idl))
				{
					for (int i = 0; i < idl.Count; i++)
					{
						if (idl[i].IsValid)
						{
							if (idl[i].IsOptionRoot)
							{
								idl[i] = Shell.Instruments.GetInstrument(idl[i],
									InstrumentTypes & ~InstrumentTypes.OptionRootOrStrategy, InstrumentOptions.None);
							}

							// An instrument whose type is outside this module's types is looked up
							// again, restricted to them.
							if ((idl[i].Type & InstrumentTypes) == InstrumentTypes.InstrumentTypeNone)
							{
								idl[i] = Shell.Instruments.GetInstrument(parameters.Instruments[i], InstrumentTypes, InstrumentOptions.None);
							}
						}

						if (idl[i].IsValid)
						{
							PriceListInstrument instrument = new PriceListInstrument(idl[i], Shell.Instruments, ServiceProvider.GetService<IClientInformation>());
							instrument.IsTradingEnabled = IsTradingEnabled;

							// Apply Contract Parameters (if any)
							EnsureForwardDate(contracts, idl.Count, i, instrument);

							allInstruments.Add(ConvertInstrument(instrument));
						}
					}
				}
			}

			if (allInstruments.Count > 0)
			{
				// A single instrument takes the amount from the parameters; when that amount is 0
				// the loop below still gives it the default.
				if (allInstruments.Count == 1)
				{
					// A single instrument should have the amount set, otherwise the default amount will be used
					allInstruments[0].Amount = parameters.Amount;
				}

				for (int i = 0; i < allInstruments.Count; i++)
				{
					allInstruments[i].Account = _moduleProperties.Account;

					// Instruments with amount 0 get a fresh UniqueId and the default amount; those
					// with an amount keep their id.
					if (allInstruments[i].Amount == 0)
					{
						allInstruments[i].UniqueId = GetUniqueId();
						SetDefaultAmount(allInstruments[i]);
					}
				}
			}

			if (allInstruments.Count > 0)
			{
				retInstruments.AddRange(allInstruments);
			}

			return returnValue;
		}

		private static void EnsureForwardDate(IList<ContractParameters> contracts, int numInstrumentsInList,
		                                      int currentContractIndex, PriceListInstrument instrument)
		{
			if (instrument.InstrumentData.Type == InstrumentTypes.Futures)
			{
				// Contracts line up by index only when their count equals the instrument count:
				// three instruments with three contracts use contract i, three with two contracts
				// all get the default forward date.
				EnsureForwardDate(instrument,
					contracts != null && numInstrumentsInList == contracts.Count ? contracts[currentContractIndex] : null);
			}
		}

		private static void EnsureForwardDate(PriceListInstrument instrument, ContractParameters contract)
		{
			if (instrument.InstrumentData.Type == InstrumentTypes.Futures)
			{
				if (contract != null)
				{
					// A valid forward date from the contract wins; a missing contract or invalid
					// date falls back to GetDefaultForwardDate.
					if (contract.ForwardDate.IsValid)
					{
						instrument.ContractParameters.ForwardDate = contract.ForwardDate;
						return;
					}
				}

				instrument.ContractParameters.ForwardDate = GetDefaultForwardDate();
			}
		}

		private void PriceList_DragEnter(object sender, DragEventArgs e)
		{
			// Accept instruments only
			if (DisplayHost.CurrentView.IsDragInProgress)
			{
				// A drag started inside the current view is refused here; external data is
				// accepted as a copy only when it holds instruments of this module's types.
				e.Effect = DragDropEffects.None;
			}
			else if (UIHelper.HasInstruments(e.Data, InstrumentTypes, InstrumentOptions.None, ForexOptionStrategyTypes.None))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void instrumentSelector_InstrumentSelected(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A selector event without a chosen instrument is ignored.
			if (instrumentSelector.SelectedInstrumentData == null)
			{
				return;
			}

			// Changing the list when a group is active isn't allowed so any grouping must be dissolved
			DissolveCurrentInstrumentGroup();

			PriceListInstrument item = ConvertInstrument(new PriceListInstrument(instrumentSelector.SelectedInstrumentData, Shell.Instruments, ServiceProvider.GetService<IClientInformation>()));
			item.IsTradingEnabled = IsTradingEnabled;
			// Forward contract parameters are adjusted from the selected instrument before the
			// default amount is set.
			AdjustContractParametersForForwards(instrumentSelector.SelectedInstrumentData, item);
			SetDefaultAmount(item);
			AddInstrument(item);
			// The selector is cleared so the next selection starts empty.
			instrumentSelector.SetSelectedInstrumentData(null);

			// Make sure it is seen in the case of uninitialized sort order and new instrument is placed in overflow due to filtering...
			DisplayHost.CurrentView.SelectAndFocusInstruments(new List<PriceListInstrument> { item }, true);
		}

		private void tmrInstrumentChange_Tick(object sender, EventArgs e)
		{
			if (IsDisposed)
			{
				return;
			}

			if (!ModuleInitialized) return;

			tmrInstrumentChange.Stop();

			// AutoOpenedTradePanel is set only when a single instrument stays selected for the
			// full 500 ms; nothing here sets it back to false.
			if (_currentInstrument != null)
			{
				_moduleProperties.AutoOpenedTradePanel = true;
			}
		}

		private void tmrAmountChanged_Tick(object sender, EventArgs e)
		{
			if (IsDisposed)
			{
				return;
			}

			// Check if we should send any
			if (_amountUpdateInstruments.Count > 0)
			{
				int ticks = Environment.TickCount;
				// TickCount is in milliseconds, and the int subtraction gives the right difference
				// even when TickCount wraps past int.MaxValue.
				int elapsed = ticks - _lastAmountChangeTicks;
				// The queue is sent only after more than 250 ms without an amount change: with the
				// last change at 1000, ticks at 1100 and 1200 wait and the tick at 1300 sends. The
				// timer keeps ticking afterwards, and ticks with an empty queue do nothing.
				if (elapsed > MinAmountChangeTicks)
				{
					// The queue is copied and cleared before sending, so it is empty after every
					// flush.
					List<PriceListInstrument> instruments = new List<PriceListInstrument>(_amountUpdateInstruments);
					_amountUpdateInstruments.Clear();
					foreach (PriceListInstrument instrument in instruments)
					{
						// Send it off
						DoSendAmountChange(instrument);
					}
				}
			}
		}

		private void SendAmountChange(PriceListInstrument instrument)
		{
			int ticks = Environment.TickCount;
			// Every call records its time, so a burst keeps postponing the flush: at 0 the change
			// goes straight out, at 100 and 200 it is queued and the row redrawn, and the queue
			// flushes on the first timer tick more than 250 ms after 200.
			int elapsed = ticks - _lastAmountChangeTicks;
			_lastAmountChangeTicks = ticks;
			if (elapsed < MinAmountChangeTicks)
			{
				if (!_amountUpdateInstruments.Contains(instrument))
				{
					_amountUpdateInstruments.Add(instrument);
				}

				DisplayHost.RefreshInstrument(instrument);

				// First time - otherwise just about to send
				if (!tmrAmountChanged.Enabled)
				{
					// The timer is started only once; later queued changes reuse the running
					// timer.
					tmrAmountChanged.Start();
				}
			}
			else
			{
				DoSendAmountChange(instrument);
			}
		}

		protected override void AlertProvider_AlertsChanged(object sender, AlertEventArgs e)
		{
			// Instruments with Alerts
			List<Instrument> alertInstrumentGroups = new List<Instrument>();
			Dictionary<Instrument, bool> alertInstrumentNews = new Dictionary<Instrument, bool>();

			List<List<AlertDetail>> extractDetails = new List<List<AlertDetail>>();
			// Added, changed, removed and cleared alerts are scanned alike; a null list or a
			// detail without instruments is skipped.
			extractDetails.Add(e.AlertsAdded);
			extractDetails.Add(e.AlertsChanged);
			extractDetails.Add(e.AlertsRemoved);
			extractDetails.Add(e.InstrumentsCleared);

			foreach (List<AlertDetail> alertDetails in extractDetails)
			{
				if (alertDetails == null)
				{
					continue;
				}

				foreach (AlertDetail detail in alertDetails)
				{
					if (detail.Instruments == null)
					{
						continue;
					}

					foreach (Instrument instrumentContainer in detail.Instruments)
					{
						switch (detail.AlertType)
						{
							case AlertType.News:
								// The stored flag ends up as the OR of IsRead over all news
								// details for that instrument: false then true gives true, and
								// true stays true whatever follows.
								if (!alertInstrumentNews.ContainsKey(instrumentContainer))
								{
									// News alerting is true all over, until a read one is encountered.
									alertInstrumentNews.Add(instrumentContainer, detail.IsRead);
								}
								else if (!alertInstrumentNews[instrumentContainer])
								{
									alertInstrumentNews[instrumentContainer] = detail.IsRead;
								}
								break;
							case AlertType.InstrumentGroup:
								if (!alertInstrumentGroups.Contains(instrumentContainer))
								{
									alertInstrumentGroups.Add(instrumentContainer);
								}
								break;
						}
					}
				}
			}

			// First reset the values to the default value for all instruments in the list
			List<PriceListInstrument> list = new List<PriceListInstrument>(InstrumentList);
			foreach (PriceListInstrument instrument in list)
			{
				bool refreshInstrument = false;

				// Instrument-group alerts are matched through a new Instrument built from the
				// row's data; such rows reload their alert details and are always refreshed.
				if (alertInstrumentGroups.Contains(new Instrument(instrument.InstrumentData, true)))
				{
					RefreshAlertDetailsForInstrument(instrument);
					refreshInstrument = true;
				}
				else
				{
					// Check for news alerts. If the object is found all instruments with this symbol must be refreshed
					foreach (KeyValuePair<Instrument, bool> pair in alertInstrumentNews)
					{
						// A news entry applies to rows with the same symbol whose types share at
						// least one flag; rows with no matching entry keep their NewsAlerting
						// value.
						if (pair.Key.Symbol != instrument.InstrumentData.Symbol ||

							// check for intersection (a ^ b != 0), for separate cash pair alerts
							((pair.Key.Type & instrument.InstrumentData.Type) == InstrumentTypes.InstrumentTypeNone))
						{
							continue;
						}

						// If read then stop alerting, if not read then ask for the news state provider to say if it really has news
						bool newAlertState = !pair.Value;
						if (!pair.Value)
						{
							IInstrumentStateProvider newsStateProvider = AlertProvider.GetStateProvider(AlertType.News);
							if (newsStateProvider != null)
							{
								int state;
								string text;
								newAlertState = newsStateProvider.GetInstrumentState(pair.Key, out state, out text);
							}
						}

						// Only the first matching news entry is used, and the row is refreshed
						// only when its alerting state actually changed.
						refreshInstrument = newAlertState != instrument.NewsAlerting;
						instrument.NewsAlerting = newAlertState;

						break;
					}
				}

				// Before initialization the values are still updated, but nothing is redrawn.
				if ((ModuleInitialized) && (refreshInstrument))
				{
					// In case an OnNewsAlertChange event is not generated, but a RefreshInstrument event
					DisplayHost.RefreshInstrument(instrument);
				}
			}
		}

		private void DoSendAmountChange(PriceListInstrument instrument)
		{
			// Instruments removed from the list while queued are dropped silently; a send also
			// resets the throttle clock.
			if (instrument != null && (InstrumentList.IndexOf(instrument) != -1))
			{
				_lastAmountChangeTicks = Environment.TickCount;
				AmountChanged(instrument);
				DisplayHost.RefreshInstrument(instrument);
			}
		}

		private void ResetPriceMovements()
		{
			foreach (PriceListInstrument instrument in InstrumentList)
			{
				instrument.ResetPriceMovements();
			}
			DisplayHost.RefreshAllInstruments();
		}

		private void UpdateUI()
		{
			// Disconnection disables the display, filter, instrument selector and account selector
			// together; reconnection enables them again.
			pnlDisplay.Enabled = filterAndHighlightControl.Enabled = !IsDisconnected;
			instrumentSelector.Enabled = clientAccountSelector.Enabled = !IsDisconnected;
		}

		private void btnViewMode_Click(object sender, EventArgs e)
		{
			switch (_moduleProperties.ViewMode)
			{
				// The button toggles: grid switches to the board, and board or any other mode
				// switches to the grid.
				case PriceListViewMode.Grid:
					ChangeView(PriceListViewMode.Board);
					break;
				default:
					ChangeView(PriceListViewMode.Grid);
					break;
			}
		}

		private void StopFlashTimer()
		{
			// Without the flash handler, instruments in a trade maker alert show Flash steadily on
			// and all others off; only rows whose state changes are redrawn.
			Shell.TimerFlash -= Shell_TimerFlash;
			_timerFlashSubscribed = false;
			foreach (PriceListInstrument instrument in InstrumentList)
			{
				if (instrument.TradeMakerRecommendationInAlert)
				{
					if (!instrument.Flash)
					{
						instrument.Flash = true;
						DisplayHost.RefreshInstrument(instrument);
					}
				}
				else if (instrument.Flash)
				{
					instrument.Flash = false;
					DisplayHost.RefreshInstrument(instrument);
				}
			}
		}

		private void StartFlashTimer()
		{
			// Attaches only while the setting is Animated and the handler is not attached yet.
			if ((Shell.Settings.TradeMakerAdvertisingAnimation == FrontEnd.ClientStation.TradeMakerAdvertisingAnimation.Animated)
			    && (!_timerFlashSubscribed))
			{
				Shell.TimerFlash += Shell_TimerFlash;
				_timerFlashSubscribed = true;
			}
		}

		private void Shell_TimerFlash(object sender, TimerFlashEventArgs e)
		{
			foreach (PriceListInstrument instrument in InstrumentList)
			{
				if (instrument.TradeMakerRecommendationInAlert)
				{
					if (!instrument.Flashing)
					{
						instrument.Flashing = true;
					}

					// Flash is on while DeciSec is below 5 and off otherwise; only instruments in
					// a trade maker alert take part.
					bool state = e.DeciSec < 5;
					if (state != instrument.Flash)
					{
						instrument.Flash = state;

						// Only update module if state is current
						if (state == instrument.Flash)
						{
							DisplayHost.RefreshInstrument(instrument);
						}
					}
				}
			}
		}
		#endregion //Non-Public Methods

		#region Public Methods

		/// <summary>
		/// Called from the IOrderEntry derived classes to send a direct trade.
		/// </summary>
		public override void RequestPlaceOrder(PriceListInstrument instrument, BuySellType buySell)
		{
			ShellHideMessage(false);  // Hide our warning messages

			// When the instrument refuses the order, the row is redrawn and nothing is sent.
			if (!instrument.CanPlaceOrder(buySell))
			{
				DisplayHost.RefreshInstrument(instrument);
				return;
			}

			// Quick-trade order parameters for the side are sent together with the current
			// allocation key, or null when none is selected.
			OrderParameters orderParameters = instrument.GetQuickTradeOrderParameters(buySell);

			AllocationParameters allocationParameters;
			allocationParameters = GetAllocationKeyParameters();

			RequestPlaceOrder(instrument, orderParameters, allocationParameters);
		}

		#region Validation of data
		// ****************************

		/// <inheritdoc />
		/// <remarks>Passing null here will revalidate account selection only</remarks>
		protected override void ValidateTrade(PriceListInstrument instrument)
		{
			// Null revalidates only the module-level account and allocation selection.
			if (instrument == null)
			{
				ValidateAccountSelection();
				return;
			}

			if (instrument.InstrumentData != null && instrument.InstrumentData.IsTradable)
			{
				TradeValidationMarketData marketData = GetTradeValidationMarketData(instrument);

				// Direct trades, quotes, or instruments that cannot place orders use one trade
				// validation shared by both sides; otherwise each side is validated as an order
				// built from its own quick-trade parameters.
				if (instrument.SupportsDirectTrade || instrument.SupportsRequestQuote || (!instrument.SupportsPlaceOrder))
				{
					var result = new ValidationResult();
					var tradeParameters = instrument.GetTradeParameters();
					var data = GetTradeValidationData(instrument);
					instrument.Validator.ValidateTrade(tradeParameters, marketData, data, ref result);
					instrument.ValidationResultBuy = instrument.ValidationResultSell = result;
				}
				else
				{
					var data = GetOrderValidationData(instrument);

					var buySideResult = new ValidationResult();
				    var orderParamsModifyBuy = instrument.GetQuickTradeOrderParameters(BuySellType.Buy);
					instrument.Validator.ValidateOrder(orderParamsModifyBuy, marketData, data, ref buySideResult);
					instrument.ValidationResultBuy = buySideResult;

					var sellSideResult = new ValidationResult();
                    var orderParamsModifySell = instrument.GetQuickTradeOrderParameters(BuySellType.Sell);
					instrument.Validator.ValidateOrder(orderParamsModifySell, marketData, data, ref sellSideResult);
					instrument.ValidationResultSell = sellSideResult;
				}
			}
			else
			{
				// Non-tradable instruments, or those without data, get empty results on both
				// sides.
				instrument.ValidationResultBuy = instrument.ValidationResultSell = ValidationResult.Empty;
			}
		}

		private void ValidateAccountSelection()
		{
			// Skip validating module-level settings if the validation information has been overridden by the module supporting module linking
			if (validationProvider.Validator != null)
			{
				return;
			}

			// Validation uses the current instrument when one exists, with a validator for no
			// instrument type, and checks only the allocation selection against non-group
			// accounts.
			var instrument = _currentInstrument != null ? _currentInstrument.InstrumentData : null;
			var validator = TradeValidator.Create(InstrumentTypes.InstrumentTypeNone);
			var data = new TradeValidationData
			           	{
							Account = clientAccountSelector.SelectedAccount,
							Instrument = instrument,
							AllocationKey = allocationKeySelector.SelectedAllocationKey,
							PositionBuildUp = allocationKeySelector.PositionBuildUpChecked,
							AllocatedAccounts = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList()
			           	};
			var result = new ValidationResult();
			validator.ValidateAllocationSelection(data, ref result);

			validationProvider.ValidationResult = result;
		}

		private TradeValidationData GetTradeValidationData(PriceListInstrument instrument)
		{
			TradeValidationData retData;
			if ((instrument.InstrumentData.Type & InstrumentTypes.GroupForex) != InstrumentTypes.InstrumentTypeNone)
			{
				double availableLiquidity;

				if (instrument.IsForexDmaPrice)
				{
					// DMA forex prices limit liquidity to the smaller side, so bid 5,000,000 and
					// ask 3,000,000 give 3,000,000; other forex prices give NaN.
					availableLiquidity = Math.Min(instrument.BidMarketLiquidity, instrument.AskMarketLiquidity);
				}
				else
				{
					availableLiquidity = Double.NaN;
				}

				OrderParameters orderParameters = instrument.GetQuickTradeOrderParameters(BuySellType.Buy);

				retData = new ForexTradeValidationData
				          	{
				          		AvailableLiquidity = availableLiquidity,
				          		MarketOrderDurationType = orderParameters.OrderDuration.Duration,
								Contract = instrument.InstrumentData.Type == InstrumentTypes.Futures ? new ContractParameters(instrument.ContractParameters.ForwardDate) : new ContractParameters(),
				          	};
			}
			else
			{
				retData = new TradeValidationData();
			}

			// Max slippage is validated when the instrument enables it and always for futures;
			// RTC-priced forex options and single barrier options skip exchange commission.
			retData.TradeValidationOptions = (instrument.EnableMaxSlippage ||
			                                  instrument.InstrumentData.Type == InstrumentTypes.Futures)
			                                 	? TradeValidationOptions.MaxSlippage
			                                 	: TradeValidationOptions.None;

			retData.TradeValidationOptions |= ((instrument.HasForexRtcPrices ||
				(instrument.InstrumentData != null && instrument.InstrumentData.Type == InstrumentTypes.ForexOptionsBarrier))
					// Exchange commissions are not supported for FX Options with RTC Prices and FX Options Single Barrier
				? TradeValidationOptions.NoExchangeCommission
				: TradeValidationOptions.None);

			retData.Account = clientAccountSelector.SelectedAccount;
			retData.Instrument = instrument.InstrumentData;
			retData.AllocationKey = allocationKeySelector.SelectedAllocationKey;
			retData.PositionBuildUp = allocationKeySelector.PositionBuildUpChecked;
			retData.SupportedInstrumentTypes = InstrumentTypes;
			retData.IsTradingEnabled = IsTradingEnabled;
			retData.MaxAmount = instrument.InstrumentData.MaxAmount;
			// Trade validation gets NaN as maximum order amount, while order validation below uses
			// the instrument's MaxAmount for both limits.
			retData.MaxOrderAmount = Double.NaN;
			retData.AmountValueFormat = AmountInputFormat.Quantity;
			retData.IsTradeDataValid = instrument.GetTradeDataValid(MarketSide.Bid) || instrument.GetTradeDataValid(MarketSide.Offer);
			retData.AllocatedAccounts = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();
			retData.LargeOrderValueWarning = instrument.InstrumentPrice.LargeOrderValueWarning;
			retData.LargeOrderAmountError = instrument.InstrumentPrice.LargeOrderAmountError;
			retData.NetPosition = GetNetPosition(instrument.InstrumentData, instrument.ContractParameters);
			retData.ClientProductAreaList = ServerConnection?.ClientProductAreaList;

			return retData;
		}

		private OrderValidationData GetOrderValidationData(PriceListInstrument instrument)
		{
			OrderValidationData retData;
			if ((instrument.InstrumentData.Type & InstrumentTypes.GroupForex) != InstrumentTypes.InstrumentTypeNone)
			{
				double availableLiquidity;

				if (instrument.IsForexDmaPrice)
				{
					availableLiquidity = Math.Min(instrument.BidMarketLiquidity, instrument.AskMarketLiquidity);
				}
				else
				{
					availableLiquidity = Double.NaN;
				}

				retData = new ForexOrderValidationData
				          	{
				          		AvailableLiquidity = availableLiquidity
				          	};
			}
			else if (instrument.InstrumentData.IsOption)
			{
				var netOrdersDetails = GetNetOrdersDetails(instrument.InstrumentData, instrument.ContractParameters, instrument.Account);
	            // Options carry their matching net orders, or NetOrders.Zero when none match.
	            retData = new ContractOptionValidationData { NetOrders = netOrdersDetails?.NetOrders ?? Netting.NetOrders.Zero };
            }
			else
			{
				retData = new OrderValidationData();
			}

			retData.TradeValidationOptions = (instrument.EnableMaxSlippage ||
			                                  instrument.InstrumentData.Type == InstrumentTypes.Futures)
			                                 	? TradeValidationOptions.MaxSlippage
			                                 	: TradeValidationOptions.None;

			retData.TradeValidationOptions |= ((instrument.HasForexRtcPrices ||
				(instrument.InstrumentData != null && instrument.InstrumentData.Type == InstrumentTypes.ForexOptionsBarrier))
					// Exchange commissions are not supported for FX Options with RTC Prices and FX Options Single Barrier
				? TradeValidationOptions.NoExchangeCommission
				: TradeValidationOptions.None);

			// Every order is validated as a basket; options and OptionMMW instruments also check
			// client capacity.
			retData.Options = OrderValidationOptions.Basket |
				(((instrument.InstrumentData.Type & (InstrumentTypes.Options | InstrumentTypes.OptionMMW)) != InstrumentTypes.InstrumentTypeNone)
					? OrderValidationOptions.ClientCapacity
					: OrderValidationOptions.None);

			retData.Account = clientAccountSelector.SelectedAccount;
			retData.Instrument = instrument.InstrumentData;
			retData.AllocationKey = allocationKeySelector.SelectedAllocationKey;
			retData.PositionBuildUp = allocationKeySelector.PositionBuildUpChecked;
			retData.SupportedInstrumentTypes = InstrumentTypes;
			retData.IsTradingEnabled = IsTradingEnabled;
			retData.MaxAmount = instrument.InstrumentData.MaxAmount;
			retData.MaxOrderAmount = instrument.InstrumentData.MaxAmount;
			retData.AmountValueFormat = AmountInputFormat.Quantity;
			retData.IsTradeDataValid = instrument.GetTradeDataValid(MarketSide.Bid) || instrument.GetTradeDataValid(MarketSide.Offer);
			retData.AllocatedAccounts = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();
			retData.SupportedOrderTypes = instrument.InstrumentData.GetOrderTypes(instrument.TradeSubType);
			retData.SupportedOrderDurations = instrument.InstrumentData.GetDurationTypes(instrument.TradeSubType);
			retData.EntryOrderInfo = RelatedOrderInfo.None;
			retData.TickSize = instrument.InstrumentData.GetTickSize(0, TickSizeType.IncrementsOnEntry);
			retData.NetPosition = GetNetPosition(instrument.InstrumentData, instrument.ContractParameters);
			retData.ClientProductAreaList = ServerConnection?.ClientProductAreaList;

			return retData;
		}

		private TradeValidationMarketData GetTradeValidationMarketData(PriceListInstrument instrument)
		{
			// Only bid, ask, their price types and the price attributes go into the market data
			// used by both validations.
			var retData = new TradeValidationMarketData
				              	{
				              		BidPrice = instrument.Bid,
				              		AskPrice = instrument.Ask,
				              		BidPriceType = instrument.PriceTypeBid,
				              		AskPriceType = instrument.PriceTypeAsk,
				              		PriceAttributes = instrument.PriceAttributes,
				              	};
			return retData;
			
		}

		#endregion //Validation of data
		// ****************************


		private void SetHeaderPanelText()
		{
			// The header shows the stored account, plus the allocation key name, or a placeholder
			// text, when the allocation panel applies to the selected account.
			string text = string.Format(Strings.ShowingAccount1, _moduleProperties.Account);

			if (AllocationPanelVisible)
			{
				AllocationKeyInfo info = allocationKeySelector.SelectedAllocationKey;
				string name = Equals(info, null)
					? ClientStation.Strings.NoAllocationKeySelected
					: info.Name;

				text = text + " " + string.Format(ClientStation.Strings.AllocationKeySummaryTitle1, name);
			}

			pnlHeader.Text = text;
		}
		#endregion //Public Methods
	}
}
