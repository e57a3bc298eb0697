/*
 * Base for price list modules. It keeps the list rows (PriceListInstrument objects) in a
 * ViewModelDisplayHost and subscribes them to an IPriceFeed under integer unique ids. Every price,
 * rejection and trade event comes back carrying such an id and is matched to its row by
 * GetInstrument. On top of that shared id scheme sit several features: direct trades and order
 * placement, net position and order caches, news and trade idea alerts, forex spot date updates,
 * instrument groups and collections, clipboard copy and paste, session persistence and module
 * linking. Derived classes supply the instrument type mask, account handling, net value lists,
 * trade validation and how persisted entries become rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.PriceFeed;
using Dalneza.Mits2.Communication.Clients.Trade;

using Communication=Dalneza.Mits2.Communication;
using Clients=Dalneza.Mits2.Communication.Clients;
using Controls3=Dalneza.FrontEnd.ClientStation.Controls.Grid;


namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// The base owns the feed subscription, the unique ids and the field list every row is
	/// subscribed with. Subclasses fill in the abstract members for display, account, validation
	/// and trade ticket behaviour.
	/// </summary>
	public abstract class PricesModuleBase : ModulePlugIn, IPricesModule
	{
        /// <summary>
        /// Used when a unique Id isn't required.
        /// </summary>
        private const int NoUniqueKey = -1;

		/// <summary>
		/// Hard cap on rows, checked by AddNewInstruments before the selector opens and by
		/// AddInstrument for each row added. With 48 rows and 5 new ones, the first two fit
		/// (positions 48 and 49), the third would make 50, so a message is shown and the rest are
		/// dropped.
		/// </summary>
		protected const int MaxInstruments = 50;

        /// <summary>
        /// Delay interval to postpone handling instrument contract notification.
        /// </summary>
        private const int DelayInterval = 300;

        /// <summary>
        /// Disposed and cleared in Dispose when it has been set.
        /// </summary>
        private Dialogs.InstrumentSelectionForm _selector;

		/// <summary>
		/// Connection used to receive spot date updates.
		/// </summary>
        private IForexTrade _forexTrade;

        /// <summary>
        /// Connection used to receive price feed updates
        /// </summary>
        private IPriceFeed _priceFeed;

        /// <summary>
        /// Host that handles the view logic stuff.
        /// </summary>
        private readonly ViewModelDisplayHost _host;

		/// <summary>
		/// When in InstrumentGroup mode, this holds the instrument group persist data
		/// </summary>
		private Clients.InstrumentPersistData _persistData;

		/// <summary>
		/// Holds current instrument value of PriceListInstrumentMode
		/// </summary>
		private PriceListInstrumentMode _instrumentMode;

		/// <summary>
		/// Holds current instrument group value of PriceListInstrumentGroupMode
		/// </summary>
		private PriceListInstrumentGroupMode _instrumentGroupMode;

        /// <summary>
        /// Indicates whether the module has subscribed to news alerts
        /// </summary>
        private bool _newsSubscriptionActive;

        /// <summary>
        /// Iterator variable for generating unique ids.
        /// </summary>
        private int _uniqueIdIterator;

		/// <summary>
		/// Holds a reference to the instrument group to which we are currently listening to for
		/// InstrumentListChanged events. This is important so that instruments may be added to
		/// a group or a collection if instruments are manually added or removed by the user.
		/// </summary>
		private Dalneza.Mits2.Communication.Clients.InstrumentGroup _listenedToInstrumentGroup;

        /// <summary>
        /// Provider of alerts
        /// </summary>
        private IInstrumentAlertProvider _alertProvider;

        /// <summary>
        /// Is an active net position cache subscription present?
        /// </summary>
        private bool _isNetPositionSubscribedTo;

        /// <summary>
        /// Cache of net positions and orders
        /// </summary>
        private IPositionsAndOrdersCache _netPositionsCache;

        /// <summary>
        /// Netter of positions and orders into net positions and orders
        /// </summary>
        private PositionsAndOrdersNetter _netter;

        /// <summary>
        /// Object to manage notification of need to change instrument
        /// </summary>
        private IModuleLinkingNotificationHelper<Dalneza.Mits2.Communication.Clients.InstrumentContract> _instrumentNotifier;

        /// <summary>
        /// Object to manage notification of need to change account
        /// </summary>
        private IModuleLinkingNotificationHelper<Dalneza.Mits2.Communication.Clients.Account> _accountNotifier;

        /// <summary>
        /// Registered for RecommendationSent alerts in CreateTradeMakerAlerter and for News alerts
        /// in UpdateNewsSubscription. Dispose removes it for both types.
        /// </summary>
        protected abstract void AlertProvider_AlertsChanged(object sender, AlertEventArgs e);

        /// <summary>
        /// Mask of instrument types this module shows, used by CreateInstrumentGroup and
        /// FindInstrument to filter or convert instruments. The property has the same name as its
        /// enum type, so inside this class a member access such as InstrumentTypes.Forex still
        /// resolves to the enum value, while a bare InstrumentTypes reads this property.
        /// </summary>
        protected abstract Dalneza.Mits2.Communication.InstrumentTypes InstrumentTypes
        {
            get;
        }

        /// <summary>
        /// Copied into each row's IsDmaAccount when rows are added and when the account changes.
        /// </summary>
        public abstract bool CurrentAccountIsDMA
        {
            get;
        }

        /// <summary>
        /// Holds the current Account and the Title. The Account is read again on every
        /// subscription, account change and net value refresh.
        /// </summary>
        protected abstract ModulePropertiesCommon ModuleProperties
        {
            get;
        }

        /// <summary>
        /// Public two-argument entry point. The protected overload further down does the actual
        /// order placement from full order parameters.
        /// </summary>
        public abstract void RequestPlaceOrder(PriceListInstrument instrument, Communication.BuySellType buySell);

        /// <summary>
        /// Callback passed to the account linking helper in the constructor.
        /// </summary>
        protected abstract void SelectAccount(Clients.Account item);

        /// <summary>
        /// Called by ChangeAccount between dropping the old account's net feeds and subscribing the
        /// new ones.
        /// </summary>
        protected abstract void ClearNetValuesList();

        /// <summary>
        /// Receives the list read in NetPositionsUpdated. It is null when that read threw a
        /// non-critical exception.
        /// </summary>
        protected abstract void UpdateNetPositionList(NetPositionInfoList rawNetPositions);

        /// <summary>
        /// Receives the netted orders read in OrdersUpdated.
        /// </summary>
        protected abstract void UpdateNetOrdersList(IList<NetOrdersDetails> rawNetOrders);

        public abstract void HandleClick(PriceListGridColumn column, PriceListInstrument instrument);

        /// <summary>
        /// Gets values used in the net position and orders grid for the given instrument and contract
        /// </summary>
        protected abstract bool GetNetValues(InstrumentData instrument, ContractParameters contract, string account,
            out double netPosition, out double averageOpenPrice, out double toCover);

        /// <summary>
        /// Called with different flag pairs: (true, false) from persistence, (false, false) when a
        /// group is pasted or dropped, and (true, true) when the listened-to group's contents
        /// change.
        /// </summary>
        public abstract void AddInstrumentGroup(InstrumentPersistData pd, bool suppressNotification, bool reuseExistingInstruments);

        /// <summary>
        /// Read by Trade and LaunchTradeTicket. A null result leaves the ticket's allocation
        /// defaults untouched.
        /// </summary>
        protected abstract Clients.AllocationParameters GetAllocationKeyParameters();

        public abstract void MoveFocus(bool forward);

        public abstract void BuildContextMenu(object sender, ContextMenuStrip menu);

        /// <summary>
        /// Filter applied by the private overload to each row during AddInstrument. Rows it rejects
        /// are silently skipped.
        /// </summary>
        public abstract bool IsValidToAdd(InstrumentData instrument);

        /// <summary>
        /// Called after each price update, so trade state follows the latest prices.
        /// </summary>
        protected abstract void ValidateTrade(PriceListInstrument instrument);

        /// <summary>
        /// TryFindInstrument prefers this row over any other match.
        /// </summary>
        protected abstract PriceListInstrument CurrentInstrument { get; }

        /// <summary>
        /// Used by paste and by FindInstrument. A null result is skipped by both.
        /// </summary>
        protected abstract PriceListInstrument GetInstrumentFromPersistData(InstrumentPersistData ipd, ContractParameters cp);

        /// <summary>
        /// Called after a trade executes or an order is placed, once the row has been refreshed.
        /// </summary>
        protected abstract void UpdateAfterTrade(PriceListInstrument one);
        /// <summary>
        /// AddNewInstruments calls this under a wait cursor after the row limit check.
        /// </summary>
        protected abstract void ShowInstrumentSelector();

        /// <summary>
        /// Set once, when CreateTradeMakerAlerter first runs with no provider, from the shell's
        /// animation setting.
        /// </summary>
        protected bool TradeMakerAdvertisingAnimation { get; set; }

        protected ViewModelDisplayHost DisplayHost { get { return _host; } }

        #region Properties

        #region InstrumentMode
		/// <summary>
		/// gets / sets value of PriceListInstrumentMode
		/// </summary>
		[ DefaultValue( null ) ]
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public PriceListInstrumentMode InstrumentMode
		{
			get { return _instrumentMode; }
			set { _instrumentMode = value; }
		}
		#endregion

		#region InstrumentGroupMode
		/// <summary>
		/// gets / sets value of PriceListInstrumentGroupMode
		/// </summary>
		[ DefaultValue( null ) ]
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public PriceListInstrumentGroupMode InstrumentGroupMode
		{
			get { return _instrumentGroupMode; }
			set { _instrumentGroupMode = value; }
		}
		#endregion

		#region IsDisconnected
		/// <summary> 
		/// indicates whether client connection has been lost or can't be reached
		/// </summary>
		[ DefaultValue( false ) ]
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public bool IsDisconnected { get; set; }
		#endregion

		/// <summary>
		/// Read live from the shell. Rows receive a copy of the value when created, converted or
		/// moved to another account, so a row keeps the value it was given until then.
		/// </summary>
		public bool IsTradingEnabled
		{
			get { return Shell.IsTradingEnabled; }
		}

        #region DisableButtonsAfterTradeIfNotTwoClickDirectTrade
        /// <summary>
        /// Gets or sets a value indicating whether [disable buttons after direct trade if not two click direct trade].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [disable buttons after direct trade if not two click direct trade]; otherwise, <c>false</c>.
        /// </value>
        /// <returns>
        /// 	<c>true</c> if [disable buttons after direct trade if not two click direct trade]; otherwise, <c>false</c>.
        /// </returns>
		[ DefaultValue( false ) ]
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		protected bool DisableButtonsAfterTradeIfNotTwoClickDirectTrade { get; set; }
        #endregion

        #region InstrumentList
        /// <summary> 
		/// Collection of PriceListInstrument objects representing the rows of the price list
		/// </summary>
        protected System.Collections.ObjectModel.ReadOnlyCollection<PriceListInstrument> InstrumentList
		{
            // Every access asks the host again, so a loop that reads it on each pass (as the spot
            // date handler does) sees rows replaced during the loop. The order is not the display
            // order. Persistence uses the host's manual order instead.
            get
            {
                return _host.GetAllInstrumentsNotOrdered();
            }
		}
		#endregion

        #region AlertProvider
        /// <summary>
        /// Null until CreateTradeMakerAlerter obtains the alert service.
        /// </summary>
        public IInstrumentAlertProvider AlertProvider { get { return _alertProvider; } }
        #endregion

        #region NetPositionsCache

        /// <summary>
        /// Cache of net position information
        /// </summary>
        public IPositionsAndOrdersCache NetPositionsCache { get { return _netPositionsCache; } }

        #endregion

        protected bool SelectInstrumentsInList { get; set; }

        /// <summary>
        /// While true, ChangeAccount skips unsubscribing and resubscribes every row, and
        /// SubscribeFields and UnsubscribeFields only edit the field list without touching the
        /// feed. ModuleResume subscribes the list when set. SubscribeList clears it, but only when
        /// it actually had rows and a feed.
        /// </summary>
        protected bool SubscriptionPending { get; set; }

        public bool DateBeingUpdated { get; set; }
        public bool UpdateingTradeTabs { get; set; }
        public bool ModuleInitialized { get; set; }

        #endregion

        /// <summary>
        /// Fields requested for every row. It starts empty, so AddInstrument subscribes nothing
        /// until ChangeSubscribedFieldsTo adds fields, at which point SubscribeFields subscribes
        /// all existing rows.
        /// </summary>
        private readonly List<PriceFeedField> _dataFieldSubscriptions = new List<PriceFeedField>();

		/// <summary>
		/// Creates the host first, so DisplayHost and InstrumentList work before ModuleInitialize.
		/// The instrument linking helper is the delayed kind, given this module and DelayInterval.
		/// The account helper calls SelectAccount directly.
		/// </summary>
		protected PricesModuleBase()
		{
            _host = new ViewModelDisplayHost(this);
            _host.ViewModel.ViewModelChanged += ViewModel_ViewModelChanged;

            // AccountNotifier initialization
            _accountNotifier = new ModuleLinkingNotificationHelper<Clients.Account>(SelectAccount);
            // InstrumentNotifier initialization
            _instrumentNotifier = new DelayedModuleLinkingNotificationHelper<InstrumentContract>(HandleInstrumentContractNotification, this, DelayInterval);

		}

        /// <summary>
        /// Rows created, removed or a changed display list can each switch whether news alerts are
        /// needed, so the subscription is re-evaluated.
        /// </summary>
        void ViewModel_ViewModelChanged(object sender, Controls3.ViewModel.ViewModelChangedEventArgs e)
        {
            if( e.ChangeType == Controls3.ViewModel.ViewModelChangeType.ViewModelCreated || e.ChangeType == Controls3.ViewModel.ViewModelChangeType.ItemsRemoved || e.ChangeType == Controls3.ViewModel.ViewModelChangeType.DisplayListChanged )
            {
                UpdateNewsSubscription();
            }
        }

        /// <summary>
        /// News alerts are wanted only while at least one row is displayed and the NewsAlert column
        /// is visible. The flag makes add and remove happen once per transition: going from one row
        /// to none removes the handler once, and further removals do nothing. With no provider or
        /// no view nothing changes.
        /// </summary>
        protected void UpdateNewsSubscription()
        {
            if (_alertProvider != null && _host.CurrentView != null)
            {
                if (_host.ViewModel.DisplayList.Count > 0 && _host.CurrentView.VisibleColumns.Contains(PriceListGridColumn.NewsAlert))
                {
                    if (_newsSubscriptionActive == false)
                    {
                        _newsSubscriptionActive = true;
                        _alertProvider.AddAlertHandler(new List<AlertType>() { AlertType.News }, AlertProvider_AlertsChanged);
                    }
                }
                else
                {
                    if (_newsSubscriptionActive == true)
                    {
                        _newsSubscriptionActive = false;
                        _alertProvider.RemoveAlertHandler(new List<AlertType>() { AlertType.News }, AlertProvider_AlertsChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Teardown goes in this order: stop group listening, then dispose the selector, then for
        /// each feed detach this module's handlers before disposing it, then remove alert handlers
        /// for both alert types, then the linking helpers, and the host last.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				StopListeningToInstrumentGroupUpdates();

                if (_selector != null)
                {
                    _selector.Dispose();
                    _selector = null;
                }

                if (_priceFeed != null)
                {
                    // Handlers are detached before the feed is disposed, so no event reaches this
                    // module from a feed being torn down.
                    ReleasePriceFeed();
                    _priceFeed.Dispose();
                    _priceFeed = null;
                }

				if (_forexTrade != null)
				{
					_forexTrade.SpotDateUpdate -= ForexTrade_SpotDateUpdate;
					_forexTrade.Dispose();
					_forexTrade = null;
				}

                if (_netPositionsCache != null)
                {
                    // Must run before the cache is cleared, because UnsubscribeNetPositionFeed
                    // does nothing when the cache is null.
                    UnsubscribeNetPositionFeed();
                    _netPositionsCache.Dispose();
                    _netPositionsCache = null;
                }

                if (_alertProvider != null)
                {
                    // Removes both alert types whether or not the news subscription was active.
                    _alertProvider.RemoveAlertHandler(new List<AlertType>() { AlertType.News, AlertType.RecommendationSent }, AlertProvider_AlertsChanged);
                }

                if( _instrumentNotifier != null )
                {
                    _instrumentNotifier.Dispose();
                    _instrumentNotifier = null;
                }

                if (_accountNotifier != null)
                {
                    _accountNotifier.Dispose();
                    _accountNotifier = null;
                }

                // Disposed after every feed, alert provider and linking helper has been released
                // from this module.
                _host.Dispose();
            }

			base.Dispose( disposing );
		}



		/// <summary>
		/// when debug is on, write the desired text to debug console window
		/// </summary>
		/// <param name="text"></param>
		[Conditional( "DEBUG" )]
        protected void DebugPrint(string text)
		{
		}

		/// <summary>
		/// is this module renameable
		/// </summary>
		/// <returns></returns>
		public override bool ModuleCanRename()
		{
			return true;
		}

        /// <summary>
        /// Hands the module tooltip to the current view. Assumes a view exists at this point.
        /// </summary>
        protected override void ModuleParentHierarchyChanged()
        {
            _host.CurrentView.TooltipProvider = ModuleToolTip;
        }


        /// <summary>
        /// Used to suspend the module
        /// </summary>
        protected override void ModuleSuspend()
        {
            // suspend the priceFeed when the module is suspended
            if (_priceFeed != null)
            {
                // Holds the price feed while the module is hidden. ModuleResume resumes it.
                _priceFeed.Suspend();
            }

            // Net feeds are dropped while suspended. SubscribeNetValuesFeeds also refuses to
            // subscribe while ModuleIsSuspended is set, so the two stay consistent.
            UnsubscribeNetPositionFeed();
        }

        /// <summary>
        /// used to resume the module
        /// </summary>
        protected override void ModuleResume()
        {
            // resume the PriceFeed when the module is no longer suspended
            if (_priceFeed != null)
            {
                // Mirrors ModuleSuspend.
                _priceFeed.Resume();
            }

            if (SubscriptionPending) // if someone in the switchboard has told us there is a subscription pending
            {
                // Rows were added or the account changed while a subscription was pending, so the
                // whole list is subscribed now.
                SubscribeList(InstrumentList);
            }

            // Resubscribes the net position and order feeds dropped in ModuleSuspend. This does
            // nothing if they are still subscribed.
            SubscribeNetValuesFeeds();
        }

		/// <summary>
		/// Allows the module to initialize itself within the shell. In this method, the plugin
		/// should subscribe to events, initialize UI components etc. 
		/// </summary>
		protected override void ModuleInitialize()
		{
			// Only ArgumentException is caught, to report a feed that could not be loaded. Any
			// other exception leaves this method before the alerter and spot date channel are
			// created.
			try
			{
			    Cursor = Cursors.WaitCursor;

                // The feed's handlers are attached immediately, before any row is subscribed, so
                // no update is missed.
                _priceFeed = ServiceProvider.GetService<IPriceFeed>();
                AttachPriceFeed();

                // A module created already suspended must start with a suspended feed, so that a
                // later ModuleResume balances the Suspend.
                if( ModuleIsSuspended )
                {
                    _priceFeed.Suspend();
                }

				Cursor = Cursors.Default;
			}
			catch (ArgumentException ae)
			{
                // Detaches whatever handlers were attached before the failure. The module carries
                // on without price events.
                ReleasePriceFeed();

				// report the error
				Cursor = Cursors.Default;
                UserMessage.Error(Strings.ErrorLoadingPriceFeed, ae);
			}

            // ModuleInitializeState calls these two as well. Their null checks make a second call
            // do nothing.
            CreateTradeMakerAlerter();
            CreateSpotValueDateUpdate();
		}

		/// <summary>
		/// Similar to ModuleInitialize, except that the module should use the IPersistedData
		/// object they store in the session to initialize.
		/// </summary>
		/// <param name="data">IPersistedData object with data for this module that it stored in the session</param>
        public override void ModuleInitializeState(IPersistedDataGetter data)
		{
			// Properties are imported first, because the instrument list reader falls back to
			// ModuleProperties.Account for rows with no stored account.
			ModuleProperties.ImportModuleState(data);

            CreateTradeMakerAlerter();
            CreateSpotValueDateUpdate();

			string title = ModuleProperties.Title;

			if(!string.IsNullOrEmpty(title))
			{
				ModuleTitle.Text = title;
			}

			// Passing false means stored options amounts are not applied to rows restored by
			// persist id. Forward dates are restored either way.
			ReadPersistedInstrumentList(data, false);
		}

		public override void ModulePrint()
		{
            // The view's Print returns false when it does not handle printing, and the base
            // implementation is used instead.
            if (!_host.CurrentView.Print(Shell, ModuleDisplayName))
            {
                base.ModulePrint();
            }
		}

		public override void ModulePrintPreview()
		{
            // Same fallback as ModulePrint.
            if (!_host.CurrentView.PrintPreview(Shell, ModuleDisplayName))
            {
                base.ModulePrintPreview();
            }
		}

        /// <summary>
        /// Get a unique Id.
        /// </summary>
        /// <returns></returns>
        protected int GetUniqueId()
        {

            // Ids start at 0 and are handed out in increasing order, never reused within a module.
            // Throwing at Int32.MaxValue stops the increment from overflowing. Because of this,
            // NoUniqueKey (-1) is never produced, so it safely marks a row that has no id yet.
            if (_uniqueIdIterator == Int32.MaxValue)
            {
                // Panic
                throw new ArgumentOutOfRangeException("uniqueIdIterator", "Ran out of unique Ids - please restart module.");
            }
            return _uniqueIdIterator++;
        }

        /// <summary>
        /// The body only runs while no provider is held. If the service is missing, the error is
        /// logged and the next call tries again. The animation flag is still set from the shell
        /// settings.
        /// </summary>
        private void CreateTradeMakerAlerter()
        {
            if (_alertProvider == null)
            {
                _alertProvider = ServiceProvider.GetService<AlertService>();
                if (_alertProvider != null)
                {
                    _alertProvider.AddAlertHandler(new List<AlertType>() { AlertType.RecommendationSent }, AlertProvider_AlertsChanged);
                }
                else
                {
                    ClientStation.Log.Error("PricesModuleBase could not retrieve AlertService.  Alerts will not be received in this module.");
                }

                TradeMakerAdvertisingAnimation = Shell.Settings.TradeMakerAdvertisingAnimation == FrontEnd.ClientStation.TradeMakerAdvertisingAnimation.Animated;
            }

        }

        /// <summary>
        /// Returns a non-null instrument in every case: NoInstrument for null input. Forex and
        /// FxForwards, and types outside the Everything mask, are returned as they are. Any other
        /// type is swapped for the first Forex instrument found for the same persist data in the
        /// client's trade region, or for NoInstrument when none is found.
        /// </summary>
        private InstrumentData ConvertInstrument(InstrumentData instrument)
        {
            if (instrument == null)
            {
                return InstrumentData.NoInstrument;
            }

            InstrumentData converted = instrument;

            // Derived modules can adjust forex state here, before the type test.
            SetForexState(instrument);

            //Fetch Base Instrument
            if ((instrument.Type & InstrumentTypes.Everything) != InstrumentTypes.None && (instrument.Type != InstrumentTypes.Forex && instrument.Type != InstrumentTypes.FxForwards))
            {
                List<InstrumentPersistData> p = new List<InstrumentPersistData>();
                p.Add(converted.GetPersistData());
                InstrumentDataList forexInstruments = Shell.Instruments.GetInstruments(p, Shell.ClientTradePreferences.TradeRegion, InstrumentTypes.Forex, InstrumentOptions.None);
                if (forexInstruments.Count > 0)
                {
                    converted = forexInstruments[0];
                }
                else
                {
                    converted = InstrumentData.NoInstrument;
                }
            }

            return converted;
        }

        /// <summary>
        /// Keeps the same row object unless conversion changed the instrument type. Otherwise it
        /// builds a new row carrying over the amount, contract parameters, trading flag and
        /// UniqueId. A null row becomes a new row wrapping NoInstrument.
        /// </summary>
        protected PriceListInstrument ConvertInstrument(PriceListInstrument instrument)
        {
            if (instrument == null)
            {
                return new PriceListInstrument(InstrumentData.NoInstrument, Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());
            }

            PriceListInstrument converted = instrument;

            //Fetch Base Instrument
            InstrumentData convertedInstrumentData = ConvertInstrument(instrument.InstrumentData);

            // Replace Instrument if we have a different one now
            if (convertedInstrumentData.Type != instrument.InstrumentData.Type)
            {
                double amount = instrument.Amount;
                converted = new PriceListInstrument(convertedInstrumentData, Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());
                converted.Amount = amount;
                converted.IsTradingEnabled = IsTradingEnabled;
                converted.ContractParameters = instrument.ContractParameters;

                // We need to copy the uniqueId 
                converted.UniqueId = instrument.UniqueId;
            }

            return converted;
        }


        /// <summary>
        /// sets the status bar text and icon based on the specified information
        /// </summary>
        /// <param name="e"></param>
        protected void ShowUserMessage(MessageEventArgs e)
        {
            // Each message type selects a fixed numeric code passed to ShellShowMessage. A type
            // not listed passes -1.
            int s = -1;

            switch (e.MessageType)
            {
                case MessageType.Info :
                    s = 306;
                    break;
                case MessageType.Warning:
                    s = 305;
                    break;
                case MessageType.Error:
                    s = 304;
                    break;
            }

            ShellShowMessage(e.Text, s);
        }

		#region SetTitle
		/// <summary>
		/// Sets the title iof the module based to the instrument list name or instrument group name
		/// </summary>
		protected void SetTitle()
		{
			// first determine the display name - module display name is the default name
			string name = ModuleDisplayName;

            // A non-empty title that differs from ModuleDisplayName counts as a user-set name and
            // wins. Otherwise, outside group mode, the module display name is kept.
            if (this.ModuleTitle != null && this.ModuleTitle.Text.Length > 0 && String.Compare(this.ModuleTitle.Text, name) != 0)
            {
				// if the user set a custom name for this module, always use it
                name = this.ModuleTitle.Text;
            }
            else
            {
                // otherwise, if in group mode
                if (InstrumentMode == PriceListInstrumentMode.Group)
                {
                    // the display name is either the group name or the instrument list name
					if (_persistData != null && InstrumentGroupMode == PriceListInstrumentGroupMode.Group)
					{
						// Use the name of the group
						if (this.Shell.Instruments.IsInstrumentGroup(_persistData))
						{
							// Lookups that return null leave the default display name in place.
							InstrumentGroup ig = this.Shell.Instruments.GetInstrumentGroup(_persistData);
							if (ig != null)
								name = StringHelper.GetInstrumentGroupName(ig);
						}
					}
					else if (_persistData != null && this.InstrumentGroupMode == PriceListInstrumentGroupMode.Collection)
					{
						// Use the name of an instrument list
						if (this.Shell.Instruments.IsInstrumentGroupCollection(_persistData))
						{
							// If the client is in edit mode, they will see the collection name
							// If not in edit mode, we say Viewing Instrument Group 
							if (this.Shell.EditMode)
							{
								// In edit mode the collection's own name is shown.
								InstrumentGroupCollection igc = this.Shell.Instruments.GetInstrumentGroupCollection(_persistData);
								if (igc != null)
								{
									name = igc.Name;
								}
							}
							else
							{
								// find the first instrument group in collection and use its name 
								InstrumentGroup ig = this.Shell.Instruments.GetInstrumentGroupFromCollection(_persistData);
								if (ig != null)
									name = StringHelper.GetInstrumentGroupName(ig);
							}
						}
					}
                }
            }

            // set the shell title accordingly
            ShellSetCaption(name);
        }
		#endregion

        protected virtual void AddToFavorites()
        {
            // Nothing is sent to favorites when no row is selected.
            Clients.InstrumentDataList selected = _host.GetSelectedInstrumentDatas();
            if ( selected.Count > 0 )
            {
                Shell.Instruments.AddInstrumentToFavorite(selected);
            }
        }

        #region ChangeAccount


        /// <summary>
        /// A null account becomes empty. With an empty account the rows are left alone, but the net
        /// value feeds are still refreshed and the view state reset. If every row is already on the
        /// new account and no subscription is pending, nothing is resubscribed.
        /// </summary>
        protected void ChangeAccount(string accountId)
        {
            ModuleProperties.Account = accountId ?? string.Empty;
            bool changed = false;

            if (ModuleProperties.Account.Length > 0)
            {
                Cursor = Cursors.WaitCursor;
                // When a subscription is pending the rows were never subscribed, so there is
                // nothing to drop.
                if (!SubscriptionPending)
                {
                    List<PriceListInstrument> instrumentsToUnsubscribe = new List<PriceListInstrument>();
                    foreach (PriceListInstrument instrument in InstrumentList)
                    {
                        // Example: new account A with rows on A, A and B. Only the B row is
                        // unsubscribed here, but below all three rows are reset, given account A
                        // and resubscribed together.
                        if (instrument.Account != ModuleProperties.Account)
                        {
                            instrumentsToUnsubscribe.Add(instrument);
                            changed = true;
                        }
                    }

                    // unsubscribe all instruments from the price feed
                    if (changed)
                    {
                        Unsubscribe(instrumentsToUnsubscribe);
                    }
                }

                if (changed || SubscriptionPending)
                {
                    foreach (PriceListInstrument instrument in InstrumentList)
                    {
                        instrument.ResetValues();
                        instrument.IsTradingEnabled = IsTradingEnabled;
                        instrument.Account = ModuleProperties.Account;
                        // Rows are reset before resubscribing so prices from the old account are
                        // not shown under the new one.
                        instrument.IsDmaAccount = CurrentAccountIsDMA;
                    }

                    // resubscribe
                    SubscribeList(InstrumentList);
                }
            }

            // Set the tradebutton properties as depending on the given client.
            SetProviderSpecificInformation();

            // Unsubscribe from old account net lists and subscribe to new account net lists
            UnsubscribeNetPositionFeed();
            // The order matters. SubscribeNetValuesFeeds does nothing while the subscribed flag is
            // set, so the old feed must be dropped first. Clearing in between removes the old
            // account's values before new ones arrive.
            ClearNetValuesList();
            SubscribeNetValuesFeeds();
            // View states are reset after the net feeds are switched.
            DisplayHost.CurrentView.ResetStates();

            Cursor = Cursors.Default;
        }

        #endregion

        #region AddNewInstruments


        public void AddNewInstruments()
        {
            ShellHideMessage(false);

            // Checked before the selector opens. The message uses the same code ShowUserMessage
            // uses for Info.
            if( InstrumentList.Count >= MaxInstruments )
            {
                ShellShowMessage(string.Format(Strings.ErrorMaxInstrumentsReached1, MaxInstruments), 306);
                return;
            }

            Cursor = Cursors.WaitCursor;
            ShowInstrumentSelector();
            Cursor = Cursors.Default;

        }

        #endregion

        #region AdjustContractParametersForForwards

        /// <summary>
        /// Any new FX Forward instrument is set to a forward 3 months out.
        /// This function set the ForwardDateType if the instrument is an FX Forward instrument.
        /// It also reports if the ContractParameters were changed.
        /// </summary>
        protected static void AdjustContractParametersForForwards(InstrumentData instrumentData, PriceListInstrument priceListInstrument)
        {
            // Only FX forward rows with an invalid forward date are touched. The whole
            // ContractParameters object is replaced, not just its date. Other types and rows with
            // a valid date keep their parameters.
            if (instrumentData.Type == InstrumentTypes.FxForwards)
            {
                if (!priceListInstrument.ContractParameters.ForwardDate.IsValid)
                {
                    priceListInstrument.ContractParameters = new ContractParameters(GetDefaultForwardDate());
                }
            }
        }
        #endregion

        #region GetDefaultForwardDate 
        /// <summary>
        /// Return a Forwarddate object with a type of 'DateType.Date' with the date set to 3 months ahead
        /// </summary>
        /// <returns>Forward date 3 months ahead</returns>
        protected static Clients.ForwardDate GetDefaultForwardDate()
        {
            // The date type passed in is ForwardDateType.Date.
            return Clients.ForwardDate.MakeForwardDate(Clients.ForwardDateType.Date);
        }
        #endregion

        #region AmountChanged

        protected void AmountChanged(PriceListInstrument instrument)
        {
            // The amount is part of the subscription parameters, so a changed amount needs a fresh
            // subscription. Subscribe also reapplies the module account.
            Subscribe(instrument);
        }

        #endregion


        #region SetDefaultAmount
        protected void SetDefaultAmount(PriceListInstrument instrument)
        {
            if (Shell.Instruments != null)
            {
                // Without the instrument service the amount falls back to 0.
                instrument.Amount = Shell.Instruments.GetDefaultAmount(instrument.InstrumentData);
            }
            else
            {
                instrument.Amount = 0;
            }
        }
        #endregion

        #region Trade

        /// <summary>
        /// Direct trades use the price feed and the row's UniqueId. TradeInProgress stays set until
        /// PriceFeed_TradeExecuted or PriceFeed_RequestExecuteTradeRejected finds the row by that
        /// id.
        /// </summary>
        public void Trade(PriceListInstrument instrument, BuySellType buySell)
        {
            ShellHideMessage(false);

            if (_priceFeed != null && instrument.CanDirectTrade(buySell))
            {
                instrument.TradeInProgress = true;

                if (DisableButtonsAfterTradeIfNotTwoClickDirectTrade)
                {
                    // Two-step when order sign-off is required or a pre-trade disclaimer must be
                    // shown. Only then are the buttons disabled after the click.
                    bool twoStepConfirmationEnabled = (Shell.Settings.TradingSafetySettings & TradingSafetyFlags.OrderSignOff) != 0 || (instrument.ShowPreTradeDisclaimerBeforeTrade);
                    instrument.TradeEnabled = !twoStepConfirmationEnabled;
                }

                // The row is refreshed before the request, so the in-progress state shows even if
                // the reply comes quickly.
                DisplayHost.RefreshInstrument(instrument);
                _priceFeed.RequestExecuteTrade(instrument.UniqueId, buySell, GetAllocationKeyParameters());
            }
            else
            {
                // The refresh redraws the row when the trade is refused locally.
                DisplayHost.RefreshInstrument(instrument);
            }
        }
        #endregion

        #region RequestPlaceOrder

        /// <summary>
        /// Request to place an order, subscribe to orders feed and set order state
        /// </summary>
        /// <param name="instrument">The instrument to trade</param>
        /// <param name="orderParameters"></param>
        /// <param name="allocationParameters"></param>
        /// <returns>true if the request is passed to the module place order</returns>
        protected bool RequestPlaceOrder(PriceListInstrument instrument, Clients.OrderParameters orderParameters, Clients.AllocationParameters allocationParameters)
        {
            // Returns false without creating anything when the row refuses the side. Otherwise it
            // picks a trade service by instrument type, binds it to the row's UniqueId, wires its
            // events and sends the order. The trade object lives until one of its result handlers
            // disposes it.
            if (!instrument.CanPlaceOrder(orderParameters.BuySell))
            {
                return false;
            }

            if (DisableButtonsAfterTradeIfNotTwoClickDirectTrade)
            {
                // This flag set differs from Trade: any of the no-buy/sell flags or order
                // confirmation counts as two-step, together with a pre-trade disclaimer.
                bool isTwoStepConfirmationEnabled = (Shell.Settings.TradingSafetySettings & (TradingSafetyFlags.NoBuySell | TradingSafetyFlags.NoBuySellAtMarket | TradingSafetyFlags.NoBuySellAtLimit | TradingSafetyFlags.OrderConfirmation)) != 0;

                bool enabled = !(isTwoStepConfirmationEnabled || instrument.ShowPreTradeDisclaimerBeforeTrade);
                instrument.TradeEnabled = enabled;
            }


            // Types not listed leave trade null and the method returns false.
            IOrderTrade trade = null;
            switch (instrument.InstrumentData.Type)
            {
                case InstrumentTypes.Forex:
                case InstrumentTypes.FxForwards:
                    trade = ServiceProvider.GetService<IForexTrade>();
                    break;
                case InstrumentTypes.Stock:
                    trade = ServiceProvider.GetService<IStockTrade>();
                    break;
                case InstrumentTypes.StockOption:
                case InstrumentTypes.ModelOption:
                case InstrumentTypes.ForexOption:
                    trade = ServiceProvider.GetService<IOptionTrade>();
                    break;
                case InstrumentTypes.CfdOnStock:
                case InstrumentTypes.CfdOnFutures:
                case InstrumentTypes.CfdOnIndex:
                    trade = ServiceProvider.GetService<ICfdTrade>();
                    break;
                case InstrumentTypes.FuturesContract:
                    trade = ServiceProvider.GetService<IContractFuturesTrade>();
                    break;
                case InstrumentTypes.FuturesCalendarSpreads:
                    trade = ServiceProvider.GetService<IFuturesStrategiesTrade>();
                    break;
            }

            if (trade == null)
            {
                return false;
            }

            // Events from this trade are matched back to the row through this id.
            // InvalidInstrument is attached before SetOrderInstrument, so a rejection raised from
            // that point on is handled.
            trade.UniqueId = instrument.UniqueId;
            trade.InvalidInstrument += TradeFeed_InvalidInstrument;

            if (!trade.SetOrderInstrument(instrument.Account, instrument.InstrumentData, instrument.ContractParameters, orderParameters))
            {
                // DisposeOrderTrade also removes handlers that were never attached. Removing a
                // delegate that was never added to an event does nothing.
                DisposeOrderTrade(trade);
                return false;
            }

            // Cleared by TradeFeed_OrderPlaced, TradeFeed_TradeExecuted or
            // TradeFeed_RequestPlaceOrderRejected.
            instrument.PlaceOrderInProgress = true;
            DisplayHost.RefreshInstrument(instrument);

            trade.OrderPlaced += TradeFeed_OrderPlaced;
            trade.RequestPlaceOrderRejected += TradeFeed_RequestPlaceOrderRejected;

            // Only one TradeExecuted source is attached: IDirectTrade if the service implements
            // it, otherwise ICfdTrade.
            IDirectTrade directTrade = trade as IDirectTrade;
            if (directTrade != null)
            {
                directTrade.TradeExecuted += TradeFeed_TradeExecuted;
            }
            else
            {
                ICfdTrade cfdTrade = trade as ICfdTrade;
                if (cfdTrade != null)
                {
                    cfdTrade.TradeExecuted += TradeFeed_TradeExecuted;
                }
            }

            return trade.RequestPlaceOrder(orderParameters, allocationParameters, false, false);
        }

        /// <summary>
        /// Detaches every handler RequestPlaceOrder may have attached. It tries both TradeExecuted
        /// sources, because removal from a source never attached has no effect. The id is reset to
        /// NoUniqueKey before disposal.
        /// </summary>
        private void DisposeOrderTrade(IOrderTrade trade)
        {
            trade.InvalidInstrument -= TradeFeed_InvalidInstrument;
            trade.OrderPlaced -= TradeFeed_OrderPlaced;
            trade.RequestPlaceOrderRejected -= TradeFeed_RequestPlaceOrderRejected;

            IDirectTrade directTrade = trade as IDirectTrade;
            if (directTrade != null)
            {
                directTrade.TradeExecuted -= TradeFeed_TradeExecuted;
            }

            ICfdTrade cfdTrade = trade as ICfdTrade;
            if (cfdTrade != null)
            {
                cfdTrade.TradeExecuted -= TradeFeed_TradeExecuted;
            }

            trade.UniqueId = NoUniqueKey;
            trade.Dispose();
        }

        #endregion

        #region LaunchTradeTicket

        /// <summary>
        /// Launches the IPriceTaker ticket from the Price List based on the current instrument and order to buy or sell. 
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="buySell"></param>
        /// <param name="controlLocation"></param>
        public void LaunchTradeTicket(PriceListInstrument instrument, BuySellType buySell, ControlLocation controlLocation)
        {
            // The market side is derived for a market order with no instrument type restriction.
            // When the ticket cannot be launched, the row is only redrawn.
            if (instrument.CanLaunchTradeTicket(PriceHelper.GetMarketSide(buySell, OrderType.Market, InstrumentTypes.None)))
            {
                ModuleParameters data = new ModuleParameters();

                data.Account = instrument.Account;
                data.Amount = instrument.Amount;
                data.BuySell = buySell;
                data.OrderType = OrderType.Market;
                data.OrderDuration = DurationType.IOC;

                if (instrument.InstrumentData != null)
                {
                    data.Instruments.Add(instrument.InstrumentData);
                    // Keeps the contract parameters at index 0, aligned with the instrument just
                    // added at index 0. An existing first entry is overwritten rather than a
                    // second one appended.
                    if (data.ContractParameters.Count > 0)
                        data.ContractParameters[0] = instrument.ContractParameters;
                    else
                        data.ContractParameters.Add(instrument.ContractParameters);
                }


                Clients.AllocationParameters aToSend = GetAllocationKeyParameters();

                // A null allocation result leaves the ticket's allocation settings at their
                // defaults.
                if (aToSend != null)
                {
                    data.AllocationParameters.AllocationKeyId = aToSend.AllocationKeyId;
                    data.AllocationParameters.PositionBuildUp = aToSend.PositionBuildUp;
                }


                LaunchState state;

                // Holding only Shift launches with LaunchState.Normal. Shift combined with another
                // modifier, or no modifier, gives LaunchState.UserSelect.
                if (Control.ModifierKeys == Keys.Shift)
                    state = LaunchState.Normal;
                else
                    state = LaunchState.UserSelect;

                Shell.LaunchModule(instrument.PreferredTradeTicket, data, state, ModuleStatistics, controlLocation);
            }
            else
            {
                DisplayHost.RefreshInstrument(instrument);
            }

        }

        #endregion

        #region private price feed methods

        /// <summary>
        /// Attaches four handlers. ReleasePriceFeed removes the same four, so both lists must be
        /// changed together.
        /// </summary>
        private void AttachPriceFeed()
        {
            if (_priceFeed != null)
            {
                _priceFeed.PriceFeedUpdate += PriceFeed_PriceFeedUpdate;
                _priceFeed.SubscriptionRejected += PriceFeed_SubscriptionRejected;
                _priceFeed.TradeExecuted += PriceFeed_TradeExecuted;
                _priceFeed.RequestExecuteTradeRejected += PriceFeed_RequestExecuteTradeRejected;
            }
        }

        private void ReleasePriceFeed()
        {
            if (_priceFeed != null)
            {
                _priceFeed.PriceFeedUpdate -= PriceFeed_PriceFeedUpdate;
                _priceFeed.SubscriptionRejected -= PriceFeed_SubscriptionRejected;
                _priceFeed.TradeExecuted -= PriceFeed_TradeExecuted;
                _priceFeed.RequestExecuteTradeRejected -= PriceFeed_RequestExecuteTradeRejected;
            }
        }

        /// <summary>
        /// AwaitingPriceUpdateAfterTrade marks the row until fresh prices arrive. The log line runs
        /// even when the row has since been removed.
        /// </summary>
        private void PriceFeed_TradeExecuted(object sender, PriceFeedTradeExecutedEventArgs e)
        {
            PriceListInstrument instrument;
            int index;
            if (GetInstrument(e.SubscriptionId, out instrument, out index))
            {
                // set the instrument state
                instrument.TradeInProgress = false;
                instrument.AwaitingPriceUpdateAfterTrade = true;

                RegisterTradeWithThePreTradeDisclaimers(instrument);

                // refresh the display
                _host.RefreshInstrument(instrument);

                // notify other modules
                UpdateAfterTrade(instrument);
            }

            ClientStation.Log.InfoFormat("Trade executed in PricesModule: {0}", e.Instrument.Symbol);
        }

        /// <summary>
        /// Updates for ids with no row, such as rows just removed, are ignored. Only the columns
        /// mapped from the updated feed fields are redrawn, unless the mapping reports the whole
        /// row as affected.
        /// </summary>
        private void PriceFeed_PriceFeedUpdate(object sender, PriceFeedUpdateEventArgs e)
        {
            PriceListInstrument instrument;
            int index;
            if (GetInstrument(e.SubscriptionId, out instrument, out index))
            {
                // Dispatch the new data up to the row item, to the oneview object, &c.
                instrument.SetValues(e.UpdatedFields);

                // validate the price against the preferred ticket data
                ValidateTrade(instrument);

                // Determine which columns have changed (so we only redraw what is necessary).
                ColumnToFeedFieldMapper.MappedGridColumnsToPriceFields mapped
                    = ColumnToFeedFieldMapper.MapUpdatedFeedFieldsToGridColumns(e.UpdatedFields);
                _host.RefreshInstrument(instrument, mapped.Columns, mapped.WholeRowAffected);
            }
        }

        /// <summary>
        /// The reject reason is kept on the row. Prices are cleared only for UnableToFirmToClient
        /// on a row that already has a price. Rejections for unknown ids produce no message.
        /// </summary>
        private void PriceFeed_SubscriptionRejected(object sender, SubscriptionRejectedEventArgs e)
        {
            PriceListInstrument instrument;
            int index;
            if (GetInstrument(e.SubscriptionId, out instrument, out index))
            {
                instrument.RejectReason = e.Reason;
                if (instrument.InstrumentPrice != null)
                {
                    // If the subscription fails because we're 'switched' off, clear any points and maintain last known prices
                    // Otherwise, we should clear the bid and ask
                    if (e.Reason == RejectReason.UnableToFirmToClient)
                    {
                        instrument.SetValues(null);
                    }
                }
                _host.RefreshInstrument(instrument);
                ShellShowMessage(string.Format(Strings.ErrorPriceSubscriptionFailed3, e.Instrument.Symbol, e.AccountId, Shell.Connection.GetRejectReasonText(e.Reason)),
                    304);
            }
        }

        /// <summary>
        /// The message and log appear even when the row can no longer be found. Only a found row
        /// has its in-progress state cleared.
        /// </summary>
        private void PriceFeed_RequestExecuteTradeRejected(object sender, PriceFeedRequestExecuteTradeRejectedEventArgs e)
        {
            PriceListInstrument instrument;
            int index;
            if (GetInstrument(e.SubscriptionId, out instrument, out index))
            {
                instrument.TradeInProgress = false;
                _host.RefreshInstrument(instrument);
            }

            // popup a message
            ShellShowMessage(Shell.Connection.GetRejectReasonText(e.Reason), 304);

            // log it
            ClientStation.Log.InfoFormat("Trade rejected in PriceList: ({0}) '{1}'", (int)e.Reason, Shell.Connection.GetRejectReasonText(e.Reason));
        }

        /// <summary>
        /// Uses the same validity test as Subscribe. Rows with invalid instrument data are skipped.
        /// </summary>
        private void Unsubscribe(PriceListInstrument instrument)
        {
            if (_priceFeed != null)
            {
                if (instrument.InstrumentData.IsValid)
                {
                    _priceFeed.Unsubscribe(instrument.UniqueId);
                }
            }
        }

        /// <summary>
        /// Sends one batch call. A null list, null entries and invalid rows are skipped, and no
        /// call is made when nothing valid remains.
        /// </summary>
        private void Unsubscribe(IEnumerable<PriceListInstrument> instruments)
        {
            if (_priceFeed == null || instruments == null) { return; }

            List<int> uniqueIds = new List<int>();
            foreach (PriceListInstrument instrument in instruments)
            {
                if (instrument != null && instrument.InstrumentData.IsValid)
                {
                    uniqueIds.Add(instrument.UniqueId);
                }
            }

            if (uniqueIds.Count > 0)
            {
                _priceFeed.UnsubscribeList(uniqueIds.ToArray());
            }
        }

        private void Subscribe(PriceListInstrument instrument)
        {
            // always update the instrument account since it is based on a changeable ui setting
            instrument.Account = ModuleProperties.Account;

            if (instrument.InstrumentData.IsValid && _priceFeed != null)
            {
                // Non-tradable instruments get a copy of the field list without the Tradable
                // field. The shared list itself is never edited here.
                List<PriceFeedField> subscribeList = instrument.InstrumentData.IsTradable ? _dataFieldSubscriptions : GetFieldsWithoutTradableField(_dataFieldSubscriptions);
                // CreatePriceFeedSubscriptionInfo assigns an id to rows that have none. A -1
                // return from the feed is only logged.
                if (-1 == _priceFeed.Subscribe(CreatePriceFeedSubscriptionInfo(instrument), subscribeList.ToArray()))
                {
                    ClientStation.Log.Error(string.Format("PriceList: Could not subscribe to instrument '{0}' (no UniqueID).", instrument.InstrumentData));
                }
            }
        }

        private void SubscribeList(IList<PriceListInstrument> instruments)
        {
            SubscribeList(instruments, _dataFieldSubscriptions);
        }

        /// <summary>
        /// Tradable and non-tradable rows are sent in two batches. With Tradable plus two other
        /// fields, the tradable rows receive all three and the non-tradable rows only the other
        /// two. Failures are logged, not raised. An empty list or missing feed does nothing, not
        /// even clear SubscriptionPending.
        /// </summary>
        private void SubscribeList(IList<PriceListInstrument> instruments, List<PriceFeedField> fields)
        {
            if (instruments.Count > 0 && _priceFeed != null)
            {
                List<PriceListInstrument> tradableInstruments = new List<PriceListInstrument>();
                List<PriceListInstrument> nonTradableInstruments = new List<PriceListInstrument>();
                foreach (PriceListInstrument instrument in instruments)
                {
                    if (instrument.InstrumentData.IsTradable)
                    {
                        tradableInstruments.Add(instrument);
                    }
                    else
                    {
                        nonTradableInstruments.Add(instrument);
                    }
                }

                if (tradableInstruments.Count > 0)
                {
                    if (!_priceFeed.SubscribeList(CreatePriceFeedSubscriptionInfos(tradableInstruments.ToArray()), fields.ToArray()))
                    {
                        ClientStation.Log.Error("PriceList.SubscribeList: priceFeed.SubscribeList failed on the tradable instruments");
                    }
                }

                if (nonTradableInstruments.Count > 0)
                {
                    List<PriceFeedField> fieldsForNonTradable = GetFieldsWithoutTradableField(fields);

                    if (!_priceFeed.SubscribeList(CreatePriceFeedSubscriptionInfos(nonTradableInstruments.ToArray()), fieldsForNonTradable.ToArray()))
                    {
                        ClientStation.Log.Error("PriceList.SubscribeList: priceFeed.SubscribeList failed on the non-tradable instruments");
                    }
                }

                // Cleared even if a batch call failed, because a failure is only logged.
                SubscriptionPending = false;
            }
        }

        /// <summary>
        /// Subscribes the grid instruments to the supplied feed fields in the collection
        /// </summary>
        private void SubscribeFields(List<PriceFeedField> fields)
        {
            // Only the newly added fields are requested here. Rows already hold the earlier ones.
            if (!SubscriptionPending)
            {
                // subscribe all instruments to the price feed
                SubscribeList(InstrumentList, fields);
            }

            // Appends only fields not yet listed, which keeps the list free of duplicates, so the
            // single Remove in UnsubscribeFields is enough.
            foreach (PriceFeedField each in fields)
            {
                if (!_dataFieldSubscriptions.Contains(each))
                    _dataFieldSubscriptions.Add(each);
            }
        }

        /// <summary>
        /// Unsubscribes the grid instruments to the supplied feed fields in the collection
        /// </summary>
        private void UnsubscribeFields(List<PriceFeedField> fields)
        {
            // Each row is unsubscribed from just these fields. Its other fields stay subscribed.
            if (!SubscriptionPending)
            {
                foreach (PriceListInstrument instrument in InstrumentList)
                {
                    // unsubscribe the instrument from the price feed
                    if (_priceFeed != null)
                    {
                        _priceFeed.Unsubscribe(instrument.UniqueId, fields.ToArray());
                    }
                }
            }

            foreach (PriceFeedField each in fields)
            {
                if (_dataFieldSubscriptions.Contains(each))
                    _dataFieldSubscriptions.Remove(each);
            }
        }

        /// <summary>
        /// Modifies the underlying subscription collection to reflect the new collection.
        /// </summary>
        /// <param name="newCollection"></param>
        protected void ChangeSubscribedFieldsTo(List<PriceFeedField> newCollection)
        {
            // Works out the difference between the current and wanted field lists and applies it,
            // removing fields first and then adding. Example: current {A, B}, wanted {B, C} gives
            // remove {A} and add {C}. B is untouched and rows are not resubscribed to it.
            List<PriceFeedField> toRemove = new List<PriceFeedField>();
            List<PriceFeedField> toAdd = new List<PriceFeedField>();

            foreach (PriceFeedField each in newCollection)
            {
                if (!_dataFieldSubscriptions.Contains(each))
                    toAdd.Add(each);
            }

            foreach (PriceFeedField each in _dataFieldSubscriptions)
            {
                if (!newCollection.Contains(each))
                    toRemove.Add(each);
            }

            if (toRemove.Count > 0)
            {
                UnsubscribeFields(toRemove);
            }

            if (toAdd.Count > 0)
            {
                SubscribeFields(toAdd);
            }
        }

        /// <summary>
        /// Returns null for a null row. A row without an id gets one here, so rows restored without
        /// an id become matchable once subscribed. Contract parameters are passed as a read-only
        /// copy, and only when the forward date is valid.
        /// </summary>
        private PriceFeedSubscriptionParameters CreatePriceFeedSubscriptionInfo(PriceListInstrument instrument)
        {
            if (instrument == null)
                return null;
            if (instrument.UniqueId == NoUniqueKey)
                instrument.UniqueId = GetUniqueId();
            if (instrument.ContractParameters.ForwardDate.IsValid)
            {
                ContractParameters cp = instrument.ContractParameters.AsReadOnly();
                return new PriceFeedSubscriptionParameters(instrument.UniqueId, instrument.InstrumentData,
                                                           instrument.Account, instrument.Amount, cp);
            }
            return new PriceFeedSubscriptionParameters(instrument.UniqueId, instrument.InstrumentData,
                                                       instrument.Account, instrument.Amount);
        }

        /// <summary>
        /// The result has the same length and order as the input. Null entries stay null at the
        /// same index, and an empty input gives an empty array.
        /// </summary>
        protected PriceFeedSubscriptionParameters[] CreatePriceFeedSubscriptionInfos(PriceListInstrument[] instruments)
        {
            var result = new PriceFeedSubscriptionParameters[instruments.Length];
            if (instruments.Length > 0)
            {
                for (int i = 0; i < instruments.Length; ++i)
                {
                    PriceListInstrument instrument = instruments[i];
                    if (instrument != null)
                    {
                        result[i] = CreatePriceFeedSubscriptionInfo(instrument);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a list of fields that does not contain the Tradable field, of the supplied field collection.
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private List<PriceFeedField> GetFieldsWithoutTradableField(IEnumerable<PriceFeedField> fields)
        {
            // Works on a copy so the caller's list, usually the shared field list, is not changed.
            // Remove drops only the first Tradable entry.
            var copyFields = new List<PriceFeedField>(fields);
            copyFields.Remove(PriceFeedField.Tradable);
            return copyFields;
        }

        #endregion

        #region trade feed event handlers

        /// <summary>
        /// Handled like a feed subscription rejection, but the message uses the row's own symbol
        /// and account. The trade is disposed whether or not the row is still present.
        /// </summary>
        private void TradeFeed_InvalidInstrument(object sender, RejectedEventArgs e)
        {
            IOrderTrade trade = sender as IOrderTrade;
            if (trade == null) { return; }

            PriceListInstrument instrument;
            int index;
            if (GetInstrument(trade.UniqueId, out instrument, out index))
            {
                instrument.RejectReason = e.Reason;
                if (instrument.InstrumentPrice != null)
                {
                    // If the subscription fails because we're 'switched' off, clear any points and maintain last known prices
                    // Otherwise, we should clear the bid and ask
                    if( e.Reason == RejectReason.UnableToFirmToClient )
                    {
                        instrument.SetValues(null);
                    }
                }
                _host.RefreshInstrument(instrument);
                ShellShowMessage(string.Format(Strings.ErrorPriceSubscriptionFailed3, instrument.InstrumentData.Symbol, instrument.Account, Shell.Connection.GetRejectReasonText(e.Reason)),
                    304);
            }

            DisposeOrderTrade(trade);

            ClientStation.Log.InfoFormat("TradeFeed subscription rejected in PricesModule: ({0}) '{1}'", (int)e.Reason, Shell.Connection.GetRejectReasonText(e.Reason));
        }

        /// <summary>
        /// Only rows that require a pre-trade disclaimer take part. Each disclaimer on the Ask-side
        /// validation result that has been signed off is told the client has traded.
        /// </summary>
        private void RegisterTradeWithThePreTradeDisclaimers(PriceListInstrument instrument)
        {
            if (instrument == null || !instrument.ShowPreTradeDisclaimerBeforeTrade) return;

            // dont use the list from the token because it gets recreated all the time (Where)
            if (instrument.ValidationResult(MarketSide.Ask)?.PreTradeDisclaimers != null)
            {
                foreach (IPreTradeDisclaimer disclaimer in instrument.ValidationResult(MarketSide.Ask).PreTradeDisclaimers)
                {
                    if (disclaimer.SignedOff)
                    {
                        disclaimer.ClientTradedAfterSigningOff();
                    }
                }
            }
        }

        /// <summary>
        /// Ends the placement started in RequestPlaceOrder. The trade object is disposed even if
        /// the row was removed meanwhile.
        /// </summary>
        private void TradeFeed_OrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            IOrderTrade trade = sender as IOrderTrade;
            if (trade == null) { return; }

            PriceListInstrument instrument;
            int index;
            if (GetInstrument(trade.UniqueId, out instrument, out index))
            {
                // set the instrument state
                instrument.PlaceOrderInProgress = false;
                RegisterTradeWithThePreTradeDisclaimers(instrument);

                // refresh the display
                _host.RefreshInstrument(instrument);

                // notify other modules
                UpdateAfterTrade(instrument);
            }

            DisposeOrderTrade(trade);

            ClientStation.Log.InfoFormat("Order placed in PricesModule: {0}", e.Instrument.Symbol);
        }

        /// <summary>
        /// Clears the in-progress state and disposes the trade. The message and log appear even
        /// when the row is gone.
        /// </summary>
        private void TradeFeed_RequestPlaceOrderRejected(object sender, RequestPlaceOrderRejectedEventArgs e)
        {
            IOrderTrade trade = sender as IOrderTrade;
            if (trade == null) { return; }

            PriceListInstrument instrument;
            int index;
            if (GetInstrument(trade.UniqueId, out instrument, out index))
            {
                instrument.PlaceOrderInProgress = false;
                _host.RefreshInstrument(instrument);
            }

            DisposeOrderTrade(trade);

            // popup a message
            ShellShowMessage(Shell.Connection.GetRejectReasonText(e.Reason), 304);

            // log it
            ClientStation.Log.InfoFormat("Order placement rejected in PricesModule: ({0}) '{1}'", (int)e.Reason, Shell.Connection.GetRejectReasonText(e.Reason));
        }

        /// <summary>
        /// An executed order also ends the placement and releases the trade object.
        /// </summary>
        private void TradeFeed_TradeExecuted(object sender, TradeExecutedEventArgs e)
        {
            IOrderTrade trade = sender as IOrderTrade;
            if (trade == null) { return; }

            PriceListInstrument instrument;
            int index;
            if (GetInstrument(trade.UniqueId, out instrument, out index))
            {
                // set the instrument state
                instrument.PlaceOrderInProgress = false;

                RegisterTradeWithThePreTradeDisclaimers(instrument);

                // refresh the display
                _host.RefreshInstrument(instrument);

                // Check if partial fill
                if (e.Amount < instrument.Amount)
                {
                    // A partial fill is detected by comparing with the row's current amount. For
                    // example, 400,000 filled of 1,000,000 shows both figures.
                    ShellShowMessage(string.Format(ClientStation.Strings.MessagePartialFill2,
                        Formatting.FormatAmount(e.Amount, false, null),
                            Formatting.FormatAmount(instrument.Amount, false, null)),
                                306);
                }

                // notify other modules
                UpdateAfterTrade(instrument);
            }

            DisposeOrderTrade(trade);

            ClientStation.Log.InfoFormat("Order executed in PricesModule: {0}", e.Instrument.Symbol);
        }

        #endregion

        /// <summary>
        /// Adds an instrument to the instrument list
        /// </summary>
        /// <param name="instrument"></param>
        protected void AddInstrument(PriceListInstrument instrument)
        {
            // Wraps the row in a list and adds it with notification and selection update.
            List<PriceListInstrument> inst = new List<PriceListInstrument>(new PriceListInstrument[] { instrument });
            AddInstrument(inst, false);
        }

        /// <summary>
        /// Adds a collection of instruments to the instrument list.
        /// </summary>
        /// <param name="instruments"></param>
        /// <param name="suppressNotification"></param>
        private bool AddInstrument(IList<PriceListInstrument> instruments, bool suppressNotification, bool updateSelection)
        {
            // Returns true for a null or empty list, and false only when the row limit cut the
            // batch. Steps: filter with IsValidToAdd (a null element throws), set the module
            // account, convert, stop at MaxInstruments, assign missing ids, set DMA and net
            // values, add to the view, then subscribe.
            bool result = true;

            if (instruments == null) { return result; }
            if (instruments.Count == 0) { return result; }

            List<PriceListInstrument> converted = new List<PriceListInstrument>();

            // Make sure we are adding instruments of the right type to the list, convert them if they are not
            foreach (PriceListInstrument instrument in instruments)
            {
                if (this.IsValidToAdd(instrument))
                {
                    instrument.Account = ModuleProperties.Account;
                    PriceListInstrument convertedInstrument = ConvertInstrument(instrument);
                    converted.Add(convertedInstrument);
                }
            }

            List<PriceListInstrument> toSubscribe = new List<PriceListInstrument>();
            ShellHideMessage(false);

            if (converted.Count > 0)
            {
                // The count is taken once before the loop, so n + i is the row count the next row
                // would join at.
                int n = InstrumentList.Count;

                for (int i = 0; i < converted.Count; i++)
                {
					// limit instrument count to predefined max allowed
                    if ((n + i) < MaxInstruments)
                    {
                        PriceListInstrument instrument = converted[i];

                        if (instrument.UniqueId == NoUniqueKey)
                        {
                            instrument.UniqueId = GetUniqueId();
                        }

                        instrument.IsDmaAccount = CurrentAccountIsDMA;

                        // Net values are read once at add time. UpdateNetValuesInInstrumentList
                        // refreshes them later.
                        double tc, np, avgOpenPrice;
                        GetNetValues(instrument.InstrumentData, instrument.ContractParameters, instrument.Account, out np, out avgOpenPrice, out tc);
                        instrument.ToCoverAmount = tc;
                        instrument.NetPosition = np;
                        instrument.NetPositionAverageOpenPrice = avgOpenPrice;

                        toSubscribe.Add(instrument);
                    }
                    else
                    {
                        // maximum number of instruments reached - show a warning message and stop processing
                        ShellShowMessage(string.Format(Strings.ErrorMaxInstrumentsReached1, MaxInstruments), 306);
                        result = false;
                        break;
                    }
                }

                // update the view model
                AddToView(toSubscribe, updateSelection);

                // subscribe these instruments
                if (_dataFieldSubscriptions.Count > 0)
                {
                    // Skipped while no fields are wanted. ChangeSubscribedFieldsTo subscribes all
                    // rows once fields exist.
                    SubscribeList(toSubscribe);
                }

                if (!suppressNotification)
                {
                    Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.AddedInstrument, null));
                }
            }

            // Set the tradebutton properties as depending on the given client.
            SetProviderSpecificInformation();

            // make sure the instruments get properly rechecked against stops
            foreach(PriceListInstrument pl in toSubscribe)
            {
                // Each added row is redrawn after SetProviderSpecificInformation has run, so its
                // trade state reflects the provider settings.
                DisplayHost.RefreshInstrument(pl);
            }

            return result;
        }

        protected bool AddInstrument(IList<PriceListInstrument> instruments, bool suppressNotification)
        {
            return AddInstrument(instruments, suppressNotification, true);
        }

        /// <summary>
        /// Remove all instruments from the list and clear the display
        /// </summary>
        /// <param name="suppressNotification"></param>
        protected void RemoveAllInstruments(bool suppressNotification)
        {
            // Clear any message previously placed
            ShellHideMessage(false);

            //Leaving Group Mode
            if (InstrumentMode == PriceListInstrumentMode.Group)
            {
                // Clearing the list leaves group mode, so the title falls back to the module name.
                InstrumentMode = PriceListInstrumentMode.Normal;
                InstrumentGroupMode = PriceListInstrumentGroupMode.None;
                _persistData = null;

                SetTitle();
            }



            // Rows are unsubscribed before they leave the view. Both flags of RemoveFromView are
            // true, clearing user grouping and updating the selection.
            Unsubscribe(InstrumentList);
            RemoveFromView(InstrumentList, true, true);

            if (!suppressNotification)
            {
                // Removals raise the same AddedInstrument event that additions raise.
                Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.AddedInstrument, null));
            }

            // Set the tradebutton properties as depending on the given client.
            SetProviderSpecificInformation();
        }

        /// <summary>
        /// Public removal: clears user grouping if it becomes empty, notifies, updates selection
        /// and dissolves any active group.
        /// </summary>
        public void RemoveInstruments(IList<PriceListInstrument> instruments)
        {
            RemoveInstruments(instruments, true, false, true, false);
        }

        /// <summary>
        /// Removes the specified instruments from the instrument list
        /// </summary>
        /// <param name="instruments"></param>
        /// <param name="clearUserGroupingIfEmpty"></param>
        /// <param name="suppressNotification"></param>
        /// <param name="updateSelectedIndex"></param>
        /// <param name="skipDissolve"></param>
        private void RemoveInstruments(IList<PriceListInstrument> instruments, bool clearUserGroupingIfEmpty, bool suppressNotification, bool updateSelectedIndex, bool skipDissolve)
        {
            // Clear any message previously placed
            ShellHideMessage(false);

            // An empty list returns here, after the message is hidden and before any group is
            // dissolved.
            if (instruments.Count == 0)
                return;

            // If in group mode, remove the instrument group
            if (InstrumentMode == PriceListInstrumentMode.Group && !skipDissolve)
            {
                // Removing rows from a group or collection first turns the list back into
                // individual instruments, unless skipDissolve is set.
                DissolveCurrentInstrumentGroup();
            }

            Unsubscribe(instruments);
            RemoveFromView(instruments, clearUserGroupingIfEmpty, updateSelectedIndex);

            if (!suppressNotification)
            {
                Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.AddedInstrument, null));
            }

            // Set the tradebutton properties as depending on the given client.
            SetProviderSpecificInformation();
        }

        /// <summary>
        /// Replaces an instrument in the list with a new instrument
        /// </summary>
        public void ReplaceInstrument(PriceListInstrument previousInstrument, PriceListInstrument newInstrument)
        {
            ReplaceInstrument(previousInstrument, newInstrument, false);
        }

        /// <summary>
        /// Replaces an instrument in the list with a new instrument
        /// </summary>
        private void ReplaceInstrument(PriceListInstrument previousInstrument, PriceListInstrument newInstrument, bool suppressNotification)
        {
            // Captures the old row's display position, selection and user group before removing
            // it, then restores them on the new row. View events are suppressed throughout so the
            // view sees one change.
            IGridRowItem rowItem = DisplayHost.ViewModel.FindRowItemForModelItem(previousInstrument);

            int position = -1;
            bool sel = false;
            if (rowItem != null)
            {
                position = rowItem.DisplayListIndex;
                sel = rowItem.IsSelected;
            }

            try
            {
                _host.ViewModel.StateHelper.SuppressRaisedEvents(true);

                // When both rows stand for the same instrument, the group is not dissolved during
                // the swap.
                bool reuseExisting = previousInstrument.InstrumentData.GetPersistData().Equals(newInstrument.InstrumentData.GetPersistData());
                RemoveInstruments(new List<PriceListInstrument>() { previousInstrument }, false, suppressNotification, false, reuseExisting);
                // The new row is selected only if the old one was. AddInstrument may still reject
                // it, for example at the row limit, and then no row is found below.
                AddInstrument(new List<PriceListInstrument>() { newInstrument }, suppressNotification, sel);

                //Preserve UserGrouping
                if (rowItem != null && rowItem.UserGroup != null)
                {
                    DisplayHost.ViewModel.AddItemsToUserGroup(new List<PriceListInstrument> { newInstrument }, rowItem.UserGroup);
                }

                //Preserve Row Position
                IGridRowItem newRowItem = DisplayHost.ViewModel.FindRowItemForModelItem(newInstrument);
                if (newRowItem != null)
                {
                    if (position > -1)
                    {
                        int currPosition = newRowItem.DisplayListIndex;

                        if (currPosition != position)
                        {
                            // Moves the new row back to the old row's index.
                            DisplayHost.ViewModel.MoveItemToBefore(currPosition, position);
                        }
                    }
                }
            }
            finally
            {
                // Events are re-enabled even if an exception is thrown during the swap.
                _host.ViewModel.StateHelper.SuppressRaisedEvents(false);
            }
        }

        /// <summary>
        /// Replaces an instrument in the list with a new instrument. The new instrument has a new
        /// spot value date, default forward value date and forward date type, default amount but
        /// preserves the account.
        /// </summary>
        /// <param name="previousInstrument"></param>
        /// <param name="instrumentData"></param>
        /// <param name="spotValueDate"></param>
        /// <param name="valueDate"></param>
        /// <param name="forwardDateType"></param>
        /// <param name="preserveAmount"></param>
        public PriceListInstrument ReplaceInstrument(PriceListInstrument previousInstrument, InstrumentData instrumentData, DateTime spotValueDate, DateTime valueDate, ForwardDateType forwardDateType, bool preserveAmount)
        {
            return ReplaceInstrument(previousInstrument, instrumentData, spotValueDate, valueDate, forwardDateType, preserveAmount, false);
        }

        /// <summary>
        /// Replaces an instrument in the list with a new instrument. The new instrument has a new
        /// spot value date, default forward value date and forward date type, default amount but
        /// preserves the account.
        /// </summary>
        /// <param name="previousInstrument"></param>
        /// <param name="instrumentData"></param>
        /// <param name="spotValueDate"></param>
        /// <param name="valueDate"></param>
        /// <param name="forwardDateType"></param>
        /// <param name="preserveAmount"></param>
        /// <param name="suppressNotification"></param>
        protected PriceListInstrument ReplaceInstrument(PriceListInstrument previousInstrument, InstrumentData instrumentData, DateTime spotValueDate, DateTime valueDate, ForwardDateType forwardDateType, bool preserveAmount, bool suppressNotification)
        {
            // Returns the previous row unchanged when either argument is null. Otherwise it
            // returns the row now in the list: a new row for a different instrument, or the same
            // object updated in place for the same instrument.
            if (previousInstrument != null && instrumentData != null)
            {
                PriceListInstrument newInstrument;
                bool replace;

                // Replace the instrument only if the new instrument is different
                if (!previousInstrument.InstrumentData.GetPersistData().Equals(instrumentData.GetPersistData()))
                {
                    // add a new instrument to the View
                    newInstrument = new PriceListInstrument(instrumentData, Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());
                    newInstrument.Account = previousInstrument.Account;
                    newInstrument.IsTradingEnabled = IsTradingEnabled;

                    replace = true;
                }
                else
                {
                    // Reuse the same instrument
                    newInstrument = previousInstrument;

                    replace = false;
                }

                // For FX Forwards, we also need to set the forward date
                if (instrumentData.Type == InstrumentTypes.FxForwards)
                {
                    // The minimum forward date is raised to at least the day after spot but never
                    // lowered. With spot on the 10th and a minimum on the 8th it becomes the 11th.
                    // A minimum on the 15th stays.
                    newInstrument.SpotValueDate = spotValueDate;

                    DateTime minDate = spotValueDate.AddDays(1);
                    if (newInstrument.MinForwardDate < minDate)
                    {
                        newInstrument.MinForwardDate = minDate;
                    }

                    // A spot-date type or a missing value date falls back to the default forward
                    // date.
                    if (forwardDateType == ForwardDateType.SpotDate || valueDate == DateTime.MinValue)
                    {
                        // If the new instrument is an FX Forward, we use a default forward date
                        newInstrument.ContractParameters.ForwardDate = GetDefaultForwardDate();
                    }
                    else
                    {
                        newInstrument.ContractParameters.ForwardDate = new Clients.ForwardDate(valueDate, forwardDateType, spotValueDate);
                    }
                }
                else if (instrumentData.Type == InstrumentTypes.Forex)
                {
                    newInstrument.SpotValueDate = spotValueDate;

                    DateTime minDate = spotValueDate.AddDays(1);
                    if (newInstrument.MinForwardDate < minDate)
                    {
                        newInstrument.MinForwardDate = minDate;
                    }
                }

                // If the instrument is changed in Instrument Group/Collection Mode
                // Current Instrument Group or Instrument Collection should be dissolved
                if (replace)
                {
                    // Only a change to a different instrument dissolves the group. Updating the
                    // dates of the same instrument, as the spot date handler does, keeps it.
                    DissolveCurrentInstrumentGroup();
                }

                // make sure we always have an amount
                if (preserveAmount)
                {
                    newInstrument.Amount = previousInstrument.Amount;
                }
                else
                {
                    SetDefaultAmount(newInstrument);
                }



                // Runs even when the row object is reused. Removing and re-adding the same row
                // unsubscribes it and subscribes it again with its new contract parameters,
                // keeping its UniqueId.
                ReplaceInstrument(previousInstrument, newInstrument, suppressNotification);

                return newInstrument;
            }
            else
            {
                return previousInstrument;
            }
        }



        /// <summary>
        /// Linear search by UniqueId. On a miss the out values hold the last row examined rather
        /// than null, so callers must go by the return value.
        /// </summary>
        private bool GetInstrument(int uniqueId, out PriceListInstrument instrument, out int index)
        {
            instrument = null;
            index = -1;

            IList<PriceListInstrument> instrumentList = InstrumentList;
            for (int i = 0; i < instrumentList.Count; i++)
            {
                index = i;
                instrument = instrumentList[i];
                if (instrument != null && instrument.UniqueId == uniqueId)
                    return true;
            }

            return false;
        }


        #region RemoveFromView

        /// <summary>
        /// Besides removing from the host, the passed list is edited in place. For each row still
        /// shown, the first entry with the same InstrumentData (compared with ==) is removed from
        /// it.
        /// </summary>
        private void RemoveFromView(IList<PriceListInstrument> instruments, bool clearUserGroupingIfEmpty, bool updateSelectedIndex)
        {
            _host.RemoveInstruments(instruments, clearUserGroupingIfEmpty, updateSelectedIndex);

            foreach (PriceListInstrument inst in InstrumentList)
            {
                for (int i = 0; i < instruments.Count; i++)
                {
                    if (inst.InstrumentData == instruments[i].InstrumentData)
                    {
                        instruments.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
        }

        #endregion

        #region AddToView

        /// <summary>
        /// Forex and forward rows that never asked for a spot date first try to copy it from a row
        /// already listed with the same Uic that has both a request time and a spot date. Rows
        /// still without a request time ask for one after they are added.
        /// </summary>
        private void AddToView(IList<PriceListInstrument> addedInstruments, bool updateSelection)
        {
            foreach (PriceListInstrument instrument in addedInstruments)
            {
                if (instrument.InstrumentData != null)
                {
                    if ((instrument.InstrumentData.Type == InstrumentTypes.FxForwards) || (instrument.InstrumentData.Type == InstrumentTypes.Forex))
                    {
                        if (instrument.SpotValueDateRequestTime == DateTime.MinValue)
                        {
                            // replicate the spot value date from an existing cross instrument
                            foreach (PriceListInstrument existingInstrument in InstrumentList)
                            {
                                // Only existing rows are searched, because the new rows are not in
                                // the host yet.
                                if (existingInstrument.InstrumentData.Uic == instrument.InstrumentData.Uic)
                                {
                                    if ((existingInstrument.InstrumentData.Type == InstrumentTypes.FxForwards) || (existingInstrument.InstrumentData.Type == InstrumentTypes.Forex))
                                    {
                                        // if the existing instrument is a forex or an fx forward, copy its state
                                        if ((existingInstrument.SpotValueDateRequestTime != DateTime.MinValue) && (existingInstrument.SpotValueDate != DateTime.MinValue))
                                        {
                                            instrument.SpotValueDateRequestTime = existingInstrument.SpotValueDateRequestTime;
                                            instrument.SpotValueDate = existingInstrument.SpotValueDate;

                                            DateTime minDate = existingInstrument.SpotValueDate.AddDays(1);
                                            if (instrument.MinForwardDate < minDate)
                                            {
                                                instrument.MinForwardDate = minDate;
                                            }

                                            if (instrument.InstrumentData.Type == InstrumentTypes.FxForwards)
                                            {
                                                // The forward date is recalculated against the
                                                // copied spot date and replaced only if it moved.
                                                DateTime forwardDate = Clients.ForwardDate.CalculateUpdatedValueDate(instrument.ContractParameters.ForwardDate.Date, instrument.ContractParameters.ForwardDate.Type, instrument.SpotValueDate);

                                                if (forwardDate != instrument.ContractParameters.ForwardDate.Date)
                                                {
                                                    instrument.ContractParameters.ForwardDate = new Clients.ForwardDate(forwardDate, instrument.ContractParameters.ForwardDate.Type);
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Rows are added before the spot date requests below, so RequestSpotValueDateUpdate
            // can stamp the other new rows with the same Uic. A batch of rows sharing one Uic then
            // sends a single request.
            _host.AddInstruments(addedInstruments, updateSelection);

            // Add alert details information
            foreach (PriceListInstrument instrument in addedInstruments)
            {
                RefreshAlertDetailsForInstrument(instrument);

                if (instrument.InstrumentData != null)
                {
                    if ((instrument.InstrumentData.Type == InstrumentTypes.FxForwards) ||
                        (instrument.InstrumentData.Type == InstrumentTypes.Forex))
                    {
                        if (instrument.SpotValueDateRequestTime == DateTime.MinValue)
                        {
                            RequestSpotValueDateUpdate(instrument);
                        }
                    }
                }
            }

        }

        #endregion

        #region RefreshAlertDetailsForInstrument

        /// <summary>
        /// News flag: any alert of that type for the instrument. Recommendations: the count is
        /// always recorded. The in-alert state needs advertising enabled and at least one trade
        /// idea not marked Handled. Example: two ideas, one handled and one not, with advertising
        /// on gives a count of 2 and in-alert true. With no provider the row is left untouched.
        /// </summary>
        protected void RefreshAlertDetailsForInstrument(PriceListInstrument one)
        {
            if (_alertProvider != null)
            {
                IEnumerable<AlertDetail> news = _alertProvider.GetAlerts(AlertType.News, one.InstrumentData, true, false);
                bool newsAlerting = news.Any();
                one.NewsAlerting = newsAlerting;

                // Check for trade makers
                IEnumerable<AlertDetail> recommendations = _alertProvider.GetAlerts(AlertType.RecommendationSent, one.InstrumentData, true, null);

                List<AlertDetail> advertisedRecommendations = new List<AlertDetail>(recommendations);

                if (advertisedRecommendations.Count > 0)
                {
                    bool advertisedTradeMakerAlertIsPresent = false;
                    List<Clients.TradeIdea> tradeIdeas = new List<Clients.TradeIdea>();

                    // If Trademaker advertising is enabled, animate the icon to notify user of trade ideas
                    if (Shell.Settings.IsTradeMakerAdvertisingEnabled)
                    {
                        foreach (AlertDetail trade in advertisedRecommendations)
                        {
                            Clients.TradeIdea tradeIdea = trade.AlertData as Clients.TradeIdea;
                            if (tradeIdea != null)
                            {
                                tradeIdeas.Add(tradeIdea);

                                // Handled is a flag bit, so other state bits do not affect this
                                // test.
                                if ((tradeIdea.UserState & TradeIdeaUserState.Handled) != TradeIdeaUserState.Handled)
                                {
                                    advertisedTradeMakerAlertIsPresent = true;
                                }
                            }
                        }
                    }

                    one.TradeMakerRecommendationCount = advertisedRecommendations.Count;
                    one.TradeMakerRecommendationInAlert = advertisedTradeMakerAlertIsPresent;
                    // flash if needed, but dont touch (only clear if purely refreshing a cell with same data)
                    one.Flashing = advertisedTradeMakerAlertIsPresent && Shell.Settings.TradeMakerAdvertisingAnimation == FrontEnd.ClientStation.TradeMakerAdvertisingAnimation.Animated;
                    one.TradeMakerToolTipText = advertisedTradeMakerAlertIsPresent ? UIHelper.GetInstrumentTypeTooltipText(tradeIdeas, true) : "";
                    return;
                }

                // No recommendations: every trade maker field is reset.
                one.TradeMakerRecommendationCount = 0;
                one.TradeMakerRecommendationInAlert = false;
                one.Flashing = false;
                one.TradeMakerToolTipText = "";
            }
        }

        #endregion

        #region SetUserGroupMap

        /// <summary>
        /// Each row is put into its user group with one call. This runs after AddToView, so the
        /// rows already exist.
        /// </summary>
        private void SetUserGroupMap(Dictionary<PriceListInstrument, string> map)
        {
            foreach (PriceListInstrument key in map.Keys)
            {
                _host.ViewModel.AddItemsToUserGroup(new List<PriceListInstrument>() { key }, map[key]);
            }
        }

        #endregion

        #region instrument grouping methods

        /// <summary>
        /// Stops any previous listener first, so at most one group is listened to. The group passed
        /// must not be null.
        /// </summary>
        protected void StartListeningToInstrumentGroupUpdates(Dalneza.Mits2.Communication.Clients.InstrumentGroup instrumentGroup)
        {
            StopListeningToInstrumentGroupUpdates();
            _listenedToInstrumentGroup = instrumentGroup;
            _listenedToInstrumentGroup.InstrumentListChanged += InstrumentGroup_InstrumentListChanged;
        }

        protected void StopListeningToInstrumentGroupUpdates()
        {
            if (_listenedToInstrumentGroup != null)
            {
                _listenedToInstrumentGroup.InstrumentListChanged -= InstrumentGroup_InstrumentListChanged;
                _listenedToInstrumentGroup = null;
            }
        }

        /// <summary>
        /// Only group or collection data produces rows. Rows are built with the module account, a
        /// fresh id, their fetch order, a default amount and, for forwards, the default forward
        /// date. They are then converted and appended to toAdd. Nothing is added to the view or
        /// subscribed here.
        /// </summary>
        protected void CreateInstrumentGroup(InstrumentPersistData pd, InstrumentOptions option, IList<PriceListInstrument> toAdd)
        {
            if (Shell.Instruments.IsInstrumentGroupOrCollection(pd))
            {
                // before we start requesting all the instruments, make sure we have a region
                TradeRegion region = Shell.ClientTradePreferences.TradeRegion;
                if (region.Id == -1)
                {
                    // fall back - trade region and client trade preferences havent been retrieved yet, so use Unknown...
                    region = TradeRegion.Unknown;
                }
                InstrumentDataList instruments = Shell.Instruments.GetInstruments(new List<InstrumentPersistData>() { pd }, region, InstrumentTypes, option);

                foreach (InstrumentData each in instruments)
                {
                    InstrumentData theInstrumentData = each;

                    // avoid displaying option roots
                    if (theInstrumentData.IsValid && theInstrumentData.IsOptionRoot)
                    {
                        // Option roots are replaced by an instrument of the module's types other
                        // than OptionRoot.
                        theInstrumentData = Shell.Instruments.GetInstrument(theInstrumentData, InstrumentTypes & ~InstrumentTypes.OptionRoot, InstrumentOptions.None);
                    }
                    // Instruments outside this module's mask are converted to a type the module
                    // shows, if one exists.
                    if (theInstrumentData.IsValid && (theInstrumentData.Type & InstrumentTypes) == InstrumentTypes.None)
                    {
                        theInstrumentData = Shell.Instruments.GetInstrument(theInstrumentData, InstrumentTypes, InstrumentOptions.None);
                    }

                    if (theInstrumentData.IsValid)
                    {
                        PriceListInstrument pi = new PriceListInstrument(theInstrumentData, Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());

                        pi.Account = ModuleProperties.Account;
                        pi.IsTradingEnabled = IsTradingEnabled;
                        pi.UniqueId = GetUniqueId();
                        // Sort position taken from where this instrument data appears in the
                        // fetched list.
                        pi.SortManualIndex = instruments.IndexOf(theInstrumentData);
                        SetDefaultAmount(pi);

                        if (pi.InstrumentData.Type == InstrumentTypes.FxForwards)
                        {
                            pi.ContractParameters.ForwardDate = GetDefaultForwardDate();
                        }

                        PriceListInstrument newPriceListInstrument = ConvertInstrument(pi);
                        // Conversion can yield NoInstrument. Such rows are dropped.
                        if (newPriceListInstrument.InstrumentData.IsValid)
                        {
                            toAdd.Add(newPriceListInstrument);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Group or collection data switches the module into group mode and keeps the data for
        /// titles, persistence and dissolving. Anything else, including null, leaves group mode.
        /// The title is recomputed in both cases.
        /// </summary>
        protected void SwitchGroupMode(InstrumentPersistData pd)
        {
            if (pd != null && Shell.Instruments.IsInstrumentGroupOrCollection(pd))
            {
                InstrumentMode = PriceListInstrumentMode.Group;
                if (Shell.Instruments.IsInstrumentGroupCollection(pd))
                {
                    InstrumentGroupMode = PriceListInstrumentGroupMode.Collection;
                }
                else
                {
                    InstrumentGroupMode = PriceListInstrumentGroupMode.Group;
                }
                _persistData = pd;
            }
            else
            {
                DissolveCurrentInstrumentGroup();
            }

            SetTitle();
        }

        /// <summary>
        /// Acts only in group mode with data that is still a group or collection. Each row is
        /// detached from the group and resubscribed, then the module returns to normal mode and
        /// notifies.
        /// </summary>
        public void DissolveCurrentInstrumentGroup()
        {
            if (_persistData != null && InstrumentMode == PriceListInstrumentMode.Group)
            {
                if (InstrumentGroupMode == PriceListInstrumentGroupMode.Collection ||
                    InstrumentGroupMode == PriceListInstrumentGroupMode.Group)
                {
                    if (Shell.Instruments.IsInstrumentGroupOrCollection(_persistData))
                    {
                        foreach (PriceListInstrument inst in InstrumentList)
                        {
                            // The unsubscribe uses the row's data from before Dissolve. Subscribe
                            // afterwards sends the new data under the same UniqueId.
                            Unsubscribe(inst);
                            inst.Dissolve(Shell.Instruments);
                            Subscribe(inst);
                        }

                        _host.RefreshAllInstruments();

                        InstrumentMode = PriceListInstrumentMode.Normal;
                        InstrumentGroupMode = PriceListInstrumentGroupMode.None;
                        _persistData = null;

                        Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.AddedInstrument, null));

                        SetTitle();
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the group only when the sender is the group being listened to and the mode is
        /// Group. Any other case, such as collection mode, stops listening.
        /// </summary>
        private void InstrumentGroup_InstrumentListChanged(object sender, System.EventArgs e)
        {
            if (_listenedToInstrumentGroup != null)
            {
                // ensure that the event is fired by the instrument group that we are listening to,
                // and that the instrument group mode is set to PriceListInstrumentGroupMode.Group
                if (_listenedToInstrumentGroup == sender as Clients.InstrumentGroup && _instrumentGroupMode == PriceListInstrumentGroupMode.Group)
                {
                    AddInstrumentGroup(_persistData, true, true);
                }
                else
                {
                    StopListeningToInstrumentGroupUpdates();
                }
            }
        }

        #endregion

        #region Clipboard Methods

        /// <summary>
        /// Allows pasting instruments from the clipboard to the price list.
        /// </summary>
        public void PasteInstrumentsFromClipboard()
        {
            // View events are suppressed while rows are added, so the view changes once. The
            // pasted rows are then selected and focused.
            IList<PriceListInstrument> pasted;

            try
            {
                DisplayHost.ViewModel.StateHelper.SuppressRaisedEvents(true);
                pasted = AddInstrumentsFromDataObject(Clipboard.GetDataObject());
            }
            finally
            {
                DisplayHost.ViewModel.StateHelper.SuppressRaisedEvents(false);
            }

            DisplayHost.CurrentView.SelectAndFocusInstruments(pasted, true);
        }

        /// <summary>
        /// Allows copying the selected instruments to the clipboard.
        /// </summary>
        public virtual void CopySelectionToClipboard()
        {
            // Only FX forward rows carry their forward date to the clipboard. Other rows get empty
            // contract parameters. All entries are read-only copies, one per instrument in
            // selection order.
            IList<PriceListInstrument> selected = DisplayHost.GetSelectedInstruments();
            if (selected.Count > 0)
            {
                List<InstrumentData> instruments = new List<InstrumentData>();
                List<Clients.ContractParameters> contractParameters = new List<Clients.ContractParameters>();

                foreach (PriceListInstrument each in selected)
                {
                    instruments.Add(each.InstrumentData);
                    Clients.ContractParameters cp;
                    if (each.InstrumentData.Type == InstrumentTypes.FxForwards)
                    {
                        cp = new Clients.ContractParameters(each.ContractParameters.ForwardDate);
                    }
                    else
                    {
                        cp = new Clients.ContractParameters();
                    }
                    contractParameters.Add(cp.AsReadOnly());
                }

                DragAssist assist = DragAssist.Create(instruments);
                assist.AddContractParameters(contractParameters);
                assist.DoClipboard();
            }
        }

        /// <summary>
        /// Parses the data object for instrument information and returns the list of
        /// price list instruments that can be added to the list
        /// </summary>
        /// <param name="data">data object to parse</param>
        /// <returns>list of price list instruments</returns>
        public IList<PriceListInstrument> AddInstrumentsFromDataObject(IDataObject data)
        {
            // Adds instruments parsed from a data object. The first group or collection entry
            // takes over and returns every row. Otherwise individual instruments are added after
            // dissolving the current group. When the row limit cuts the batch, an empty list is
            // returned, although the rows that fit were added.
            DragAssist assist = new DragAssist();
            if (assist.PopulateFromDataObject(data))
            {
                IList<InstrumentPersistData> dragList = assist.DragList;
                List<PriceListInstrument> newInstruments = new List<PriceListInstrument>(dragList.Count);

                for (int i = 0; i < dragList.Count; i++)
                {
                    InstrumentPersistData ipd = dragList[i];
                    ContractParameters cp = null;

                    // Contract parameters are used only when there is exactly one per instrument.
                    // Three instruments with two entries means none are used.
                    if (dragList.Count == assist.ContractParameters.Count)
                    {
                        cp = assist.ContractParameters[i];
                    }

                    if (Shell.Instruments.IsInstrumentGroupOrCollection(ipd))
                    {
                        AddInstrumentGroup(ipd, false, false);
                        // Entries after the group are ignored.
                        return InstrumentList;
                    }

                    PriceListInstrument inst = GetInstrumentFromPersistData(ipd, cp);

                    if (inst != null)
                        newInstruments.Add(inst);
                }

                if (newInstruments.Count > 0)
                {
                    DissolveCurrentInstrumentGroup();

                    if (AddInstrument(newInstruments, false))
                    {
                        return newInstruments;
                    }
                }
            }
            return new List<PriceListInstrument>();
        }


        #endregion

        /// <summary>
        /// Finds an instrument with each of a specified InstrumentData and ContractParameter.
        /// </summary>
        /// <param name="instrumentData"></param>
        /// <param name="cp"></param>
        /// <returns></returns>
        private PriceListInstrument FindInstrument(InstrumentData instrumentData, ContractParameters cp)
        {
            // Search order: an exact match including contract; then any row of the same symbol and
            // type; then a row similar to the rebuilt instrument; then base instruments; for
            // options, the option root's base instruments; then derived instruments; and for
            // converted instruments, instruments derived from the converted one. Each step prefers
            // CurrentInstrument. Invalid data returns null.
            if (!instrumentData.IsValid)
            {
                return null;
            }

            InstrumentData validInstrument = instrumentData;
            bool noOptionsOrFutures = false;
            
            // An instrument outside this module's mask is converted to a type the module shows,
            // and its contract parameters are dropped as irrelevant.
            if ((instrumentData.Type & InstrumentTypes) == InstrumentTypes.None)
            {
                noOptionsOrFutures = true;

                // Want to find an FxOption as an Fx
                validInstrument = Shell.Instruments.GetInstrument(instrumentData, InstrumentTypes, InstrumentOptions.None);

                // If not adding an FX Forward instrument in FX Forward instrumenttypes then don't take the ContractParameters as relevant
                cp = null;

                if (!validInstrument.IsValid)
                {
                    // This module does not represent such instruments so abandon the navigation attempt
                    return null;
                }
            }

            // A forward with no contract parameters is matched against the default forward date.
            if (validInstrument.Type == InstrumentTypes.FxForwards && cp == null)
            {
                cp = new ContractParameters(GetDefaultForwardDate());
            }

            if (!noOptionsOrFutures)
            {
                if (cp != null)
                {
                    ContractParameters cpAntiCapture = cp;
                    PriceListInstrument foundInst;
                    // Symbol and type must match and the contract must be similar for the
                    // instrument's type.
                    if (TryFindInstrument(item => AreEqual(item.InstrumentData, validInstrument) && item.ContractParameters.IsSimilarAs(cpAntiCapture, validInstrument.Type), out foundInst))
                    {
                        return foundInst;
                    }
                }
            }

            // If we could not find the specific instrument that was requested, then look for other equal instruments and return the first.
            PriceListInstrument foundInstrument;

            // Look for the instruments that are already in this module:
            if (TryFindInstrument(item => AreEqual(item.InstrumentData, validInstrument), out foundInstrument))
            {
                return foundInstrument;
            }



            InstrumentData restoredInstrumentData = null;
            // The row built here is only used for its instrument data. It is never added to the
            // list.
            PriceListInstrument newInstrument = GetInstrumentFromPersistData(validInstrument.GetPersistData(), cp);
            if (newInstrument != null)
            {
                restoredInstrumentData = newInstrument.InstrumentData;

                if (restoredInstrumentData != null)
                {
                    // We are only interested in tradable instruments
                    if ((restoredInstrumentData.Type & InstrumentTypes) == InstrumentTypes.None)
                    {
                        restoredInstrumentData = Shell.Instruments.GetInstrument(restoredInstrumentData, InstrumentTypes,
                                                                                 InstrumentOptions.SkipOptionRoot);
                    }

                    // Look for equal instruments as the restored one
                    if (TryFindInstrument(item => InstrumentData.AreSimilar(item.InstrumentData, restoredInstrumentData), out foundInstrument))
                    {
                        return foundInstrument;
                    }
                }
            }
            
            // Look for the base instruments, eg the Fx of the FxOption/FxForward
            InstrumentDataList baseUpInstruments = Shell.Instruments.GetBaseInstruments(instrumentData, InstrumentTypes, InstrumentOptions.None);
            // These lookups use the original instrument data, not the converted one.
            if (TryFindInstrument(baseUpInstruments, out foundInstrument))
            {
                return foundInstrument;
            }

            if (instrumentData.IsOption)
            {
                // Lets try and find it against the option root
                InstrumentData optionRoot = Shell.Instruments.GetOptionRoot(instrumentData);
                baseUpInstruments = Shell.Instruments.GetBaseInstruments(optionRoot, InstrumentTypes, InstrumentOptions.None);

                if (TryFindInstrument(baseUpInstruments, out foundInstrument))
                {
                    return foundInstrument;
                }
            }

            // Look for the derived instruments, eg the FxOption/FxForward of the Fx.
            // Done last to make sure that we show the Fx if nothing else is specified.
            InstrumentDataList derivedInstruments = Shell.Instruments.GetDerivedInstruments(instrumentData, InstrumentTypes, InstrumentOptions.None);
            // Derived instruments are tried after the base ones.
            if (TryFindInstrument(derivedInstruments, out foundInstrument))
            {
                return foundInstrument;
            }

            if (noOptionsOrFutures)
            {
                // first try and see if we have a "Fx-like" instrument and return that
                InstrumentDataList restrictedDerivedInstruments = Shell.Instruments.GetDerivedInstruments(validInstrument, InstrumentTypes, InstrumentOptions.None);
                if (TryFindInstrument(restrictedDerivedInstruments, out foundInstrument))
                {
                    return foundInstrument;
                }                
            }

            return null;
        }

        /// <summary>
        /// Attempts to find the PriceListInstrument associated to the iterator of one of several InstrumentData items.
        /// If the associated instrument is found it returns it, otherwise returns null.
        /// </summary>
        /// <param name="instruments">Collection to iterate over</param>
        /// <param name="findInstrument">Associated instrument from the iterator if exists</param>
        /// <returns>True if an instrument is found, otherwise False</returns>
        private bool TryFindInstrument(IEnumerable<InstrumentData> instruments, out PriceListInstrument findInstrument)
        {
            // Instruments are tried in list order. The first one with any matching row wins, with
            // CurrentInstrument preferred among that instrument's matches.
            foreach (InstrumentData each in instruments)
            {
                InstrumentData instrumentCaptured = each;
                if (TryFindInstrument(item => AreEqual(item.InstrumentData, instrumentCaptured), out findInstrument))
                    return true;
            }

            findInstrument = null;
            return false;
        }

		/// <summary>
		/// Attempts to find the PriceListInstrument for which the predicate delegate matches.
		/// If such a price list instrument exists it will be returned in the object variable. If none
		/// exists then it returns null.
		/// </summary>
		/// <param name="predicate">Delegate that decides whether a price list instrument maches</param>
		/// <param name="findInstrument">Out object handler</param>
		/// <returns>Whether an instrument could be found</returns>
		private bool TryFindInstrument(Predicate<PriceListInstrument> predicate, out PriceListInstrument findInstrument)
		{
			// The current row wins as soon as it matches. Otherwise the first match in the
			// unordered list is returned. Rows R1 and R2 both matching with R2 current returns R2.
			PriceListInstrument firstMatch = null;
			foreach (PriceListInstrument inst in InstrumentList)
			{
				if (predicate.Invoke(inst))
				{
					if (inst == CurrentInstrument)
					{
						findInstrument = inst;
						return true;
					}
					if (firstMatch == null)
					{
						firstMatch = inst;
					}
				}
			}

			if (firstMatch != null)
			{
				findInstrument = firstMatch;
				return true;
			}

			findInstrument = null;
			return false;
		}

		/// <summary>
		/// Equal when both are non-null with the same Symbol and the same type, where Everything
		/// counts as Forex on either side. Same symbol with Everything and Forex is equal. Forex
		/// and Stock are not.
		/// </summary>
		private static bool AreEqual(Clients.Instrument i1, Clients.Instrument i2)
		{
			if (i1 == null || i2 == null || i1.Symbol != i2.Symbol)
			{
				return false;
			}

			InstrumentTypes t1 = i1.Type;
			InstrumentTypes t2 = i2.Type;

			if (t1 == InstrumentTypes.Everything)
				t1 = InstrumentTypes.Forex;
			if (t2 == InstrumentTypes.Everything)
				t2 = InstrumentTypes.Forex;

			return t1 == t2;
		}

        #region Net Positions And Orders (second version)

        /// <summary>
        /// Un-subscribe from the net positions cache
        /// </summary>
        protected void UnsubscribeNetPositionFeed()
        {
            // The flag stops repeated unsubscribe calls. UnsubscribeAll removes every cache
            // subscription held by this module.
            if (_netPositionsCache != null && _isNetPositionSubscribedTo)
            {
                _netPositionsCache.UnsubscribeAll(this);
                _isNetPositionSubscribedTo = false;
            }
        }

        /// <summary>
        /// Nothing happens without a cache, while suspended, or while already subscribed. Both the
        /// net position list and the orders list are requested for the current account.
        /// </summary>
        protected void SubscribeNetValuesFeeds()
        {
            if (_netPositionsCache != null && !ModuleIsSuspended)
            {
                if (!_isNetPositionSubscribedTo)
                {
                    CacheResult result = _netPositionsCache.RefreshNetPositionsList(
                        ModuleProperties.Account,
                        NetPositionsUpdated,
                        true,
                        NoUniqueKey);

                    // The flag is set whatever the result, so a failed refresh is only logged and
                    // is tried again only after UnsubscribeNetPositionFeed runs.
                    _isNetPositionSubscribedTo = true;

                    // output to log
                    ClientStation.Log.Debug("PricesModuleBase.RefreshNetPositionsList(): CacheResult = " + result.ToString());

                    switch (result)
                    {
                        case CacheResult.Error:
                        case CacheResult.UnableToSubscribeSnapshot:
                        case CacheResult.NotFound:
                            ClientStation.Log.Error("PricesModuleBase.RefreshNetPositionsList(): Unable to retrieve net position list for account '" + ModuleProperties.Account + "'. Cache result = " + result.ToString());
                            break;
                    }

                    result = _netPositionsCache.RefreshOrdersList(
                        ModuleProperties.Account,
                        OrdersUpdated,
                        null,
                        false,
                        true);

                    // output to log
                    ClientStation.Log.Debug("PricesModuleBase.RefreshOrdersList(): CacheResult = " + result.ToString());

                    switch (result)
                    {
                        // Snapshot results need no action. Results not listed are ignored as well.
                        case CacheResult.Snapshot:
                        case CacheResult.SubscriptionAndSnapshot:
                            break;

                        case CacheResult.Error:
                        case CacheResult.UnableToSubscribeSnapshot:
                        case CacheResult.NotFound:
                            ClientStation.Log.Error("PricesModuleBase.RefreshOrdersList(): Unable to retrieve orders list for account '" + ModuleProperties.Account + "'. Cache result = " + result.ToString());
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The read and the update are guarded separately. A failed read still calls
        /// UpdateNetPositionList, with null. Critical exceptions are rethrown; others are logged
        /// and shown to the user.
        /// </summary>
        private void NetPositionsUpdated(object sender, CacheUpdatedEventArgs e)
        {
            NetPositionInfoList rawNetPositions = null;

            try
            {
                int idx;
                rawNetPositions = _netPositionsCache.GetNetPositionInfoList(ModuleProperties.Account, null, InstrumentTypes.None, out idx, NoUniqueKey);
            }
            catch (Exception exc)
            {
                ClientStation.Log.Error(@"PriceModuleBase.NetPositionsUpdated", exc);
                if (Util.IsCriticalException(exc))
                {
                    throw;
                }
                UserMessage.Error(ClientStation.Strings.ErrorGettingNetPositions, exc);
            }

            try
            {
                UpdateNetPositionList(rawNetPositions);
            }
            catch (Exception exc)
            {
                ClientStation.Log.Error(@"PriceModuleBase.NetPositionsUpdated.UpdateNetPositionList", exc);
                if (Util.IsCriticalException(exc))
                {
                    throw;
                }
                UserMessage.Error(ClientStation.Strings.ErrorGettingNetPositions, exc);
            }
        }

        /// <summary>
        /// The netted orders are read outside the try block, so an exception from GetNetOrders
        /// reaches the cache's caller. Only the list update is guarded.
        /// </summary>
        private void OrdersUpdated(object sender, CacheUpdatedEventArgs e)
        {
            IList<NetOrdersDetails> rawNetOrders = _netter.GetNetOrders(ModuleProperties.Account, null, InstrumentTypes.None, NoUniqueKey);
            try
            {
                UpdateNetOrdersList(rawNetOrders);
            }
            catch (Exception exc)
            {
                ClientStation.Log.Error(@"PriceModuleBase.OrdersUpdated.UpdateNetOrdersList", exc);
                if (Util.IsCriticalException(exc))
                {
                    throw;
                }
                UserMessage.Error(ClientStation.Strings.ErrorGettingNetPositions, exc);
            }
        }

        #endregion

        /// <summary>
        /// Creates an instance of the IPositionsAndOrdersCache service.
        /// </summary>
        protected void SetupNetPositionsCache()
        {
            // Must run before SubscribeNetValuesFeeds can do anything, because without a cache
            // that method returns at once. Only ClientStationException is caught, and the cursor
            // is restored in every case.
            try
            {
                Cursor = Cursors.WaitCursor;

                _netPositionsCache = ServiceProvider.GetService<IPositionsAndOrdersCache>();
                _netter = new PositionsAndOrdersNetter(_netPositionsCache, new DefaultNetInstrumentLookUp());
            }
            catch (ClientStationException exc)
            {
                ClientStation.Log.Error("SetupNetPositionsCache(): Failed to setup Net Position logic", exc);
                UserMessage.Error(exc);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Updates the ToCover and NetPosition properties on the instruments in the instrument
        /// list.
        /// </summary>
        protected void UpdateNetValuesInInstrumentList()
        {
            // Same net value step AddInstrument runs for new rows, applied to every row. Rows are
            // not redrawn here.
            foreach (PriceListInstrument instrument in InstrumentList)
            {
                double np, avg, tc;
                GetNetValues(instrument.InstrumentData, instrument.ContractParameters, instrument.Account, out np, out avg, out tc);
                instrument.ToCoverAmount = tc;
                instrument.NetPosition = np;
                instrument.NetPositionAverageOpenPrice = avg;
            }
        }

		/// <summary>
		/// Runs once. The IForexTrade service is expected to exist, because its event is subscribed
		/// without a null check.
		/// </summary>
		private void CreateSpotValueDateUpdate()
		{
			// Create a channel to get spot value date updates.
			if (_forexTrade == null)
			{
				_forexTrade = ServiceProvider.GetService<IForexTrade>();
				_forexTrade.SpotDateUpdate += ForexTrade_SpotDateUpdate;
			}
		}

		/// <summary>
		/// Request a spot value date update for the instrument
		/// </summary>
		/// <param name="instrument">Reference to instrument</param>
		public void RequestSpotValueDateUpdate(PriceListInstrument instrument)
		{
			// The request time is stamped on this row and on every listed Forex or forward row
			// with the same Uic. AddToView then skips those rows, and a single request serves them
			// all.
			instrument.SpotValueDateRequestTime = DateTime.Now;

            foreach (PriceListInstrument existingInstrument in InstrumentList)
            {
                if ((existingInstrument.InstrumentData.Type == InstrumentTypes.FxForwards) || (existingInstrument.InstrumentData.Type == InstrumentTypes.Forex))
                {
                    if (existingInstrument.InstrumentData.Uic == instrument.InstrumentData.Uic)
                    {
                        existingInstrument.SpotValueDateRequestTime = instrument.SpotValueDateRequestTime;
                    }
                }
            }

			_forexTrade.RequestSpotDate(instrument.InstrumentData);
		}

		/// <summary>
		/// Handle spot value date updates.
		/// </summary>
		/// <param name="sender">Object that sends the event</param>
		/// <param name="e">Espot value date update event arguments</param>
		private void ForexTrade_SpotDateUpdate(object sender, ForexSpotDateUpdateEventArgs e)
		{
			// Ignores updates for other instrument types. Rows are matched by Symbol and changed
			// only when their spot date differs from the one received.
			if ((e.Instrument.Type != InstrumentTypes.FxForwards) && (e.Instrument.Type != InstrumentTypes.Forex))
			{
				return;
			}

			// Update the instrument state
            for (int i = 0; i < InstrumentList.Count; i++)
            {
                PriceListInstrument instrument = InstrumentList[i];

                if ((instrument.InstrumentData.Symbol == e.Instrument.Symbol) && (instrument.SpotValueDate != e.SpotDate))
                {
                    instrument.SpotValueDate = e.SpotDate;

                    DateTime minDate = e.SpotDate.AddDays(1);
                    // Minimum forward date becomes at least spot plus one day, and is never
                    // lowered.
                    if (instrument.MinForwardDate < minDate)
                    {
                        instrument.MinForwardDate = minDate;
                    }

                    // for an fx forward, the ForwardDate might need to be updated accordingly
                    if (instrument.InstrumentData.Type == InstrumentTypes.FxForwards)
                    {
                        DateTime forwardDate = Clients.ForwardDate.CalculateUpdatedValueDate(instrument.ContractParameters.ForwardDate.Date, instrument.ContractParameters.ForwardDate.Type, instrument.SpotValueDate);
                        if ( forwardDate != instrument.ContractParameters.ForwardDate.Date )
                        {
                            // Replaces the row with the same instrument, keeping the amount and
                            // suppressing notification. The replacement removes and re-adds the
                            // row, so the index is visited again. If it holds the updated row, its
                            // spot date now matches and it is skipped.
                            ReplaceInstrument(instrument, instrument.InstrumentData, instrument.SpotValueDate, forwardDate, instrument.ContractParameters.ForwardDate.Type, true, true);
                            i--;
                        }
                        else
                        {
                            _host.RefreshInstrument(instrument);
                        }
                    }
                    else
                    {
                        _host.RefreshInstrument(instrument);
                    }
                }
            }
		}

        /// <summary>
        /// Default keeps non-tradable instruments when restoring a saved list. Overrides return
        /// true to drop them.
        /// </summary>
        protected virtual bool FilterOutNontradableInstruments()
        {
            return false;
        }

        /// <summary>
        /// A null row throws. Otherwise the check is delegated to the instrument data overload.
        /// </summary>
        private bool IsValidToAdd(PriceListInstrument instrument)
        {
            if (instrument == null) { throw new ArgumentNullException("instrument"); }
            return IsValidToAdd(instrument.InstrumentData);
        }


        /// <summary>
        /// Hook called after every add, remove or account change.
        /// </summary>
        protected virtual void SetProviderSpecificInformation()
		{

		}

        /// <summary>
        /// Hook called from ConvertInstrument for each non-null instrument before its type is
        /// tested.
        /// </summary>
        protected virtual void SetForexState(InstrumentData instrument)
		{
            //Virtual Function as fallback.
        }

        /// <summary>
        /// Group mode saves just the group's persist id with a count of 1, and nothing at all when
        /// there is no persist data. A reader then sees a count of 0. Normal mode writes indexed
        /// keys per row in manual order, with the count written last. Non-critical errors are
        /// logged and rethrown as ClientStationException.
        /// </summary>
        protected void PersistInstrumentList(IPersistedDataSetter data)
        {
            try
            {
                if (InstrumentMode == PriceListInstrumentMode.Group)
                {
                    if (_persistData != null)
                    {
                        data.SetValue("InstrumentPersistID_0", _persistData);
                        data.SetValue("InstrumentCount", 1);
                    }
                }
                else
                {
					// use the default user ordering to persist instruments (and user groups) - avoid left to right, top to bottom
                    int i = 0;
					foreach (PriceListInstrument instrument in _host.GetAllInstrumentsManuallyOrdered()) 
                    {
                        data.SetValue("InstrumentPersistID_" + i, instrument.InstrumentData.GetPersistData());
                        data.SetValue("InstrumentAccount_" + i, instrument.Account);
                        data.SetValue("InstrumentAmount_" + i, instrument.Amount);
                        data.SetValue("InstrumentOptionsAmount_" + i, instrument.OptionsAmount);

                        // Slippage keys are written only for rows whose slippage format is not
                        // Disabled. The reader applies the same test.
                        if (instrument.MaxSlippageFormat != Communication.DistanceFormat.Disabled)
                        {
                            data.SetValue("InstrumentUseMaxSlippage_" + i, instrument.UseMaxSlippage);
                            data.SetValue("InstrumentMaxSlippageFormat_" + i, (int)instrument.MaxSlippageFormat);
                            data.SetValue("InstrumentMaxSlippageValue_" + i, instrument.MaxSlippageValue);
                        }

                        // The forward date itself is stored only for IMM dates. Every other type
                        // is rebuilt from its type alone.
                        if (instrument.ContractParameters.ForwardDate.Type == Clients.ForwardDateType.Imm)
                        {
                            data.SetValue("InstrumentForexOptionForwardDate_" + i, instrument.ContractParameters.ForwardDate.Date);
                        }

                        data.SetValue("InstrumentForexForwardDateType_" + i, (int)instrument.ContractParameters.ForwardDate.Type);

                        // Rows outside any user group write no group key. The reader treats a
                        // missing key as empty.
                        string userGroup = _host.ViewModel.FindRowItemForModelItem(instrument).UserGroup;
                        if (!String.IsNullOrEmpty(userGroup))
                        {
                            data.SetValue("InstrumentUserGroup_" + i, userGroup);
                        }

                        i++;
                    }
                    data.SetValue("InstrumentCount", i);

                }
            }
            catch (Exception exc)
            {
                if (Util.IsCriticalException(exc))
                {
                    throw;
                }
                ClientStation.Log.Error("PriceList: Error persisting instrumet", exc);
                throw new ClientStationException(Strings.ErrorPersistingInstrument, ErrorRemedies.None, exc);
            }
        }

        
        /// <summary>
        /// Restores rows written by PersistInstrumentList. A group entry hands off to
        /// AddInstrumentGroup and stops the loop. Rows go straight to AddToView, bypassing
        /// AddInstrument: no limit, conversion, net values or feed subscription happens here.
        /// Non-critical errors are rethrown as ClientStationException.
        /// </summary>
        private void ReadPersistedInstrumentList(IPersistedDataGetter data,bool readForwardDateAndOptionsAmount)
        {
            try
            {
                Dictionary<PriceListInstrument, string> userGroupMap = new Dictionary<PriceListInstrument, string>();
                // A missing count reads as 0 and restores nothing.
                int count = data.GetValue("InstrumentCount", 0);
                List<PriceListInstrument> newInstruments = new List<PriceListInstrument>(count);

                for (int i = 0; i < count; i++)
                {
                    InstrumentPersistData ipd = data.GetValue("InstrumentPersistID_" + i, InstrumentPersistData.Empty);

                    if (Shell.Instruments.IsInstrumentGroupOrCollection(ipd))
                    {
                        AddInstrumentGroup(ipd, true, false);
                        break;
                    }
                    string account = data.GetValue("InstrumentAccount_" + i, this.ModuleProperties.Account);
                    double amount = data.GetValue("InstrumentAmount_" + i, 0.0);
                    double optionsAmount = data.GetValue("InstrumentOptionsAmount_" + i, 0.0);
                    Communication.DistanceFormat slippageFormat = (Communication.DistanceFormat)data.GetValue("InstrumentMaxSlippageFormat_" + i, (int)Communication.DistanceFormat.Disabled);
                    bool useMaxSlippage = false;
                    double maxSlippage = 0.0;
                    if (slippageFormat != Communication.DistanceFormat.Disabled)
                    {
                        useMaxSlippage = data.GetValue("InstrumentUseMaxSlippage_" + i, false);
                        maxSlippage = data.GetValue("InstrumentMaxSlippageValue_" + i, 0.0);
                    }

                    // The stored int is cast through byte before becoming the enum, so only its
                    // low 8 bits count. A stored 257 would read as 1.
                    Clients.ForwardDateType forwardDateType = (Clients.ForwardDateType)((byte)data.GetValue("InstrumentForexForwardDateType_" + i, (int)Clients.ForwardDateType.SpotDate));
                    DateTime forwardDate;
                    if (forwardDateType == Clients.ForwardDateType.Imm)
                    {
                        // An IMM entry missing its date falls back to the current time.
                        forwardDate = data.GetValue("InstrumentForexOptionForwardDate_" + i, DateTime.Now);
                    }
                    else
                    {
                        forwardDate = DateTime.MinValue;
                    }

                    if (ipd.IsEmpty == false)
                    {
                        InstrumentData instrument = Shell.Instruments.GetInstrument(ipd);
                        if (instrument != null && instrument.IsValid)
                        {
                            // Never add non-tradable instruments if not wanted
                            if (instrument.IsTradable == true || FilterOutNontradableInstruments() == false)
                            {
                                PriceListInstrument pi = new PriceListInstrument(instrument, Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());

                                pi.Account = account;
                                pi.IsTradingEnabled = IsTradingEnabled;
                                pi.Amount = amount;
                                if (slippageFormat != Communication.DistanceFormat.Disabled)
                                {
                                    pi.UseMaxSlippage = useMaxSlippage;
                                    pi.MaxSlippageFormat = slippageFormat;
                                    pi.MaxSlippageValue = maxSlippage;
                                }

                                if (readForwardDateAndOptionsAmount == true)
                                {
                                    pi.OptionsAmount = optionsAmount;
                                }

                                // Built from the row's current SpotValueDate, before any spot date
                                // update has arrived for it.
                                pi.ContractParameters.ForwardDate = new Clients.ForwardDate(forwardDate, forwardDateType, pi.SpotValueDate);


                                // PersistInstrumentList writes no sort index, so the entry's
                                // position is used.
                                pi.SortManualIndex = data.GetValue("InstrumentSortIndex_" + i, i);
                                // Rows from persist ids get an id now. Rows from the symbol branch
                                // below get one when first subscribed.
                                pi.UniqueId = GetUniqueId();
                                newInstruments.Add(pi);

                                string userGroup = data.GetValue("InstrumentUserGroup_" + i, string.Empty);
                                if (userGroup != string.Empty)
                                {
                                    userGroupMap.Add(pi, userGroup);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Symbol and type keys are not written by PersistInstrumentList. This
                        // branch also restores no slippage or forward date, and applies the
                        // options amount unconditionally.
                        string symbol = data.GetValue("InstrumentSymbol_" + i);
                        InstrumentTypes type = (InstrumentTypes)data.GetValue("InstrumentType_" + i, 0);
                        if (symbol.Length > 0)
                        {
                            if (Enum.IsDefined(typeof(InstrumentTypes), type) || 1152 == (int)type)   // HACK: 1152 is CFD of stocks and is not included in enum, but is tradeable.
                            {
                                InstrumentData instrument = Shell.Instruments.GetInstrument(symbol, type);
                                if (instrument.IsTradable == true || FilterOutNontradableInstruments() == false)
                                {
                                    PriceListInstrument pi = new PriceListInstrument(instrument, Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());

                                    pi.Account = account;
                                    pi.IsTradingEnabled = IsTradingEnabled;
                                    pi.Amount = amount;
                                    pi.OptionsAmount = optionsAmount;
                                    pi.SortManualIndex = data.GetValue("InstrumentSortIndex_" + i, i);
                                    newInstruments.Add(pi);
                                }
                            }
                        }
                    }
                }

                // Uses PriceListInstrument's own ordering before the rows reach the view.
                newInstruments.Sort();
                AddToView(newInstruments, true);
                SetUserGroupMap(userGroupMap);
            }
            catch (Exception exc)
            {
                if (Util.IsCriticalException(exc))
                {
                    throw;
                }
                ClientStation.Log.Error("PriceList: Error retrieving instrumet", exc);
                throw new ClientStationException(Strings.ErrorRetrievingInstrument, ErrorRemedies.None, exc);
            }
        }

        /// <summary>
        /// Saved indexes are resolved against the host's manual order. A value of -1, which is also
        /// the default for a missing key, rebuilds a row from its persist id and account. That row
        /// is not in the list. Other out-of-range indexes are ignored. With nothing saved, the
        /// first row becomes the selection.
        /// </summary>
        protected void ReadPersistedSelectedInstruments(IPersistedDataGetter data, out List<PriceListInstrument> localSelectedInstruments, out PriceListInstrument localCurrentInstrument)
        {
            try
            {
                localSelectedInstruments = new List<PriceListInstrument>();
                localCurrentInstrument = null;

                InstrumentPersistData ipd;
                string account;
                int idx;
                InstrumentData instrument;
                PriceListInstrument pi;



                IList<PriceListInstrument> manuallyOrdered = _host.GetAllInstrumentsManuallyOrdered();



                int selCnt = data.GetValue("SelectedInstrumentCount", 0);
                for (int i = 0; i < selCnt; i++)
                {
                    idx = data.GetValue("SelectedInstrumentIndex_" + i, -1);
                    // A saved index beyond the current row count is skipped rather than clamped.
                    if (idx >= 0 && idx < manuallyOrdered.Count)
                    {
                        pi = manuallyOrdered[idx];
                        if (pi != null)
                        {
                            localSelectedInstruments.Add(pi);
                        }
                    }
                    else if (idx == -1)
                    {
                        // instrument from before, which has been removed
                        ipd = data.GetValue("SelectedInstrumentPersistID_" + i, InstrumentPersistData.Empty);
                        account = data.GetValue("SelectedInstrumentAccount_" + i, this.ModuleProperties.Account);
                        instrument = Shell.Instruments.GetInstrument(ipd);
                        if (instrument.IsValid)
                        {
                            pi = new PriceListInstrument(instrument, Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());

                            pi.Account = account;
                            pi.IsTradingEnabled = IsTradingEnabled;
                            localSelectedInstruments.Add(pi);
                        }
                    }
                }

                // The first row is selected only when no selection count was stored, not when
                // every stored index failed to resolve.
                if (selCnt == 0 && manuallyOrdered.Count > 0)
                {
                    pi = manuallyOrdered[0];
                    if (pi != null)
                    {
                        localSelectedInstruments.Add(pi);
                    }
                }

                // The current instrument uses the same index rules as the selection.
                idx = data.GetValue("CurrentInstrumentIndex", -1);
                if (idx >= 0 && idx < manuallyOrdered.Count)
                {
                    pi = manuallyOrdered[idx];
                    if ( pi != null )
                    {
                        localCurrentInstrument = pi;
                    }
                }
                else if (idx == -1)
                {
                    // instrument from before, which has been removed
                    ipd = data.GetValue("CurrentInstrumentPersistID", InstrumentPersistData.Empty);
                    account = data.GetValue("CurrentInstrumentAccount", this.ModuleProperties.Account);
                    instrument = Shell.Instruments.GetInstrument(ipd);
                    if (instrument.IsValid)
                    {
                        pi = new PriceListInstrument(instrument, Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());

                        pi.Account = account;
                        pi.IsTradingEnabled = IsTradingEnabled;
                        localCurrentInstrument = pi;
                    }
                }
            }
            catch (Exception exc)
            {
                if (Util.IsCriticalException(exc))
                {
                    throw;
                }
                ClientStation.Log.Error("PriceList: Error retrieving instrumet selection", exc);
                throw new ClientStationException(Strings.ErrorRetrievingInstrument, ErrorRemedies.None, exc);
            }
        }

        /// <summary>
        /// Stores selection and current row as indexes into the manual order, the same order
        /// PersistInstrumentList uses, so they line up on reload. The counter also advances for
        /// rows not found, so keys can have gaps. Selecting three rows with the second missing
        /// writes keys 0 and 2 and a count of 3, and the reader takes the -1 path for key 1.
        /// </summary>
        protected void PersistSelectedInstruments(IPersistedDataSetter data)
        {
            try
            {
                IList<PriceListInstrument> selected = _host.GetSelectedInstruments();
                IList<PriceListInstrument> manuallyOrdered = _host.GetAllInstrumentsManuallyOrdered();
                int idx;

                int i = 0;
                foreach (PriceListInstrument item in selected)
                {
                    idx = manuallyOrdered.IndexOf(item);
                    if (idx != -1)
                    {
                        data.SetValue("SelectedInstrumentIndex_" + i, idx);
                    }

                    i++;
                }
                data.SetValue("SelectedInstrumentCount", i);

                PriceListInstrument current = _host.GetCurrentInstrument();
                if (current != null)
                {
                    idx = manuallyOrdered.IndexOf(current);
                    if (idx != -1)
                    {
                        data.SetValue("CurrentInstrumentIndex", idx);
                    }
                }
            }
            catch (Exception exc)
            {
                if (Util.IsCriticalException(exc))
                {
                    throw;
                }

                ClientStation.Log.Error("PriceList: Error persisting instrument selection", exc);
                throw new ClientStationException(Strings.ErrorPersistingInstrument, ErrorRemedies.None, exc);
            }

        }

        /// <summary>
        /// Broadcasts an instrument change to linked modules through the instrument helper, passing
        /// the ModuleLinking event, the host and this module.
        /// </summary>
        protected void ModuleLinkingNotifyChanged( Dalneza.Mits2.Communication.Clients.InstrumentContract item )
        {
            // Bail if the module has not been initialized yet.
            if( !IsInitialized )
                return;

            // Otherwise, this module ignores notifications.
            if( _instrumentNotifier == null )
                return;

            // Unless it initiated the notification in the first place.
            if( _instrumentNotifier.IsActive )
                return;

            // Send the notification to all other modules.
            _instrumentNotifier.Notify( item, ClientStationEvent.ModuleLinking, Host, this );
        }

        /// <summary>
        /// Account counterpart of the method above. It uses the account helper and the
        /// ModuleLinkingAccountChanged event.
        /// </summary>
        protected void ModuleLinkingNotifyChanged( Dalneza.Mits2.Communication.Clients.Account item )
        {
            // Bail if the module has not been initialized yet.
            if( !IsInitialized )
                return;

            // Otherwise, this module ignores notifications.
            if( _accountNotifier == null )
                return;

            // Unless it initiated the notification in the first place.
            if( _accountNotifier.IsActive )
                return;

            // Send the notification to all other modules.
            _accountNotifier.Notify( item, ClientStationEvent.ModuleLinkingAccountChanged, Host, this );
        }

        /// <summary>
        /// A module counts as linked when the shell assigns it a linking group id.
        /// </summary>
        public bool IsModuleLinked()
        {
            return Shell.ModuleLinkingGroups.GetGroupId( this ).HasValue;
        }

        /// <summary>
        /// Callback from the notification helper to perform the actual contract switching.
        /// </summary>
        /// <param name="instrumentContract"></param>        
        private void HandleInstrumentContractNotification( InstrumentContract instrumentContract )
        {
            // Bail if the module has not been initialized yet.
            if( !IsInitialized )
            {
                return;
            }

            // The contract's instrument is dissolved before FindInstrument runs, so the search
            // starts from an individual instrument. At most one row is found. A null contract or
            // no match passes an empty array, which clears the selection.
            PriceListInstrument[] foundInstruments;
            if( instrumentContract != null )
            {
                PriceListInstrument foundInstrument = FindInstrument( Shell.Instruments.DissolveInstrument( instrumentContract.Instrument ), instrumentContract.Contract );
                foundInstruments = foundInstrument != null ? new [] { foundInstrument } : new PriceListInstrument[ 0 ];
            }
            else
            {
                foundInstruments = new PriceListInstrument[0];
            }
            DisplayHost.SetSelectedInstrument( foundInstruments );
            DisplayHost.CurrentView.SelectAndFocusInstruments( foundInstruments, false);
        }

        /// <summary>
        /// Stub we can use to handle the event and be sure the helper doesn't get
        /// messed up.
        /// </summary>
        /// <param name="data"></param>
        protected void HandleNotification( Dalneza.Mits2.Communication.Clients.InstrumentContract data )
        {
            // The helper was built in the constructor with HandleInstrumentContractNotification as
            // its callback and DelayInterval as its delay.
            if( IsInitialized && _instrumentNotifier != null )
            {
                _instrumentNotifier.HandleNotification( data );
            }
        }
        /// <summary>
        /// The account helper's callback is SelectAccount.
        /// </summary>
        protected void HandleNotification(Dalneza.Mits2.Communication.Clients.Account data)
        {
            if (IsInitialized && _instrumentNotifier != null)
            {
                _accountNotifier.HandleNotification(data);
            }
        }

        /// <summary>
        /// Explicit interface implementation that exposes the inherited ServiceProvider through
        /// IPricesModule.
        /// </summary>
        Dalneza.Mits2.Communication.Clients.IServiceProviderExt IPricesModule.ServiceProvider
        {
            get { return ServiceProvider; }
        }

        /// <summary>
		/// Helper class to manage approving an instrument for trade.
		/// </summary>
        protected class ApprovalHelper : OrderApprovalBase
		{
            /// <summary>
            /// Owner and instrument are cleared on dispose. The order and allocation parameters are
            /// readonly and kept.
            /// </summary>
            private PricesModuleBase _owner;
            private PriceListInstrument _instrument;
			private readonly Clients.OrderParameters _orderParameters;
            private readonly Clients.AllocationParameters _allocationParameters;

			/// <summary>
			/// Ctor.
			/// </summary>
			/// <param name="owner">Owning price list module.</param>
			/// <param name="instrument">Instrument to approve.</param>
            public ApprovalHelper( PricesModuleBase owner, PriceListInstrument instrument, Clients.OrderParameters orderParameters, Clients.AllocationParameters allocationParameters )
			{
				_owner = owner;
				_instrument = instrument;
				_orderParameters = orderParameters;
                _allocationParameters = allocationParameters;
			}

			/// <summary>
			/// After disposal the instrument reference is null, so CanApprove is false and Approve
			/// does nothing.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
				if(disposing)
				{
					_owner = null;
					_instrument = null;
				}
			}

			/// <summary>
			/// Is this approvable.
			/// </summary>            
			public override bool CanApprove
			{
				get
				{
					// Approval needs all of: not yet approved, not disabled, an instrument and
					// order parameters present, and the instrument accepting the order side.
					return !IsApproved
						&& !base.IsDisabled
						&& _instrument != null
                        && _orderParameters != null
                        && _instrument.CanPlaceOrder(_orderParameters.BuySell);
				}
			}
			/// <summary>
			/// Approve the instrument. We first place the order and then store whether it
			/// was successful or not.
			/// </summary>
			public override void Approve()
			{
				if (!CanApprove) return;

				if (!IsApproved)
				{
                    // Delegates to the owner's protected RequestPlaceOrder. A false result leaves
                    // the helper unapproved so it can be approved again. A true result stops
                    // listening to validation changes.
                    IsApproved = _owner.RequestPlaceOrder(_instrument, _orderParameters, _allocationParameters);
					if (IsApproved)
					{
						Unsubscribe();
					}
				}
			}

			/// <summary>
			/// Subscribe to any events generated for the instrument and this token.
			/// This is done upon approval and is done again if the approval is refreshed (same thing?).
			/// </summary>
			protected override void Subscribe()
			{
				// First detach all.
				Unsubscribe();

				// Then attach.
				if (_instrument != null)
				{
					// Detaching first keeps at most one handler attached, however often Subscribe
					// runs.
					_instrument.ValidationResultChanged += OwnerValidationResultChanged;
				}
			}

			/// <summary>
			/// Detach all subscribed events.
			/// </summary>
			protected override void Unsubscribe()
			{
				if (_instrument != null)
				{
					_instrument.ValidationResultChanged -= OwnerValidationResultChanged;
				}
			}

            /// <summary>
            /// Owner instrument is refreshed, notify that we need a refresh too.
            /// </summary>
            private void OwnerValidationResultChanged(object sender, EventArgs e)
            {
                // Each change in the instrument's validation result triggers a refresh of this
                // approval.
                OnRefresh();
            }
		}

    }
}
