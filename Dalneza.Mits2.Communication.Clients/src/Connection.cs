/*
 * Implements the client side of a server connection. It checks the strong name of the code that
 * creates it, turns incoming server messages into cached read-only lists and partner settings,
 * hands out trading and feed sub-objects, and raises connection events. Messages from the base
 * class enter OuterTreatIncomingMessage, which puts each one on one of two QueueWorker queues.
 * Both queues drain into TreatMessage, which runs the listed message types through the
 * synchronizing object and forwards the rest to sub-objects by handle. DoInvalidateCachedData
 * resets all cached state, including that of the sub-objects already created. Dispose stops both
 * queues, detaches handlers and disposes the shared sub-objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Permissions;
using System.Xml;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication.Clients.CashManagement;
using Dalneza.Mits2.Communication.Clients.ExchangeRates;
using Dalneza.Mits2.Communication.Clients.ForexOptionsBoard;
using Dalneza.Mits2.Communication.Clients.Instruments;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Clients.PriceFeed;
using Dalneza.Mits2.Communication.Clients.Trade;
using Dalneza.Mits2.Communication.Enums;
using Dalneza.Mits2.Communication.InstrumentBitmask;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Takes transport, login and state handling from ConnectionBase and exposes them through three
    /// interfaces. Many interface members are implemented explicitly as plain forwards to base
    /// members. Nearly every public member starts with CheckState or CheckNotDisposed.
    /// </summary>
    internal sealed class Connection : ConnectionBase, IConnectionControl, IConnection, IConnectionInternal
    {
        #region PublicKeyString

        /// <summary>
        /// Hex text of the public key a calling assembly is first compared with. The LinkDemand on
        /// the constructor names the same constant. The constructor turns it into bytes with
        /// Hex.DecodeHexString and compares them with the caller's key.
        /// </summary>
        private const string Pks = "00240000048000009400000006020000002400005253413100040000010001001f726e2ddd51db8083a4ae5d06ace2fc07f8101eacc4b66f1d62c67244eff75047640c67a226cb50dabcc926daeeb3814f6a854e56a83f119cb61e2ede4625dd0f9ab0fa24e9d5f107e1dd8612fabba5aa220d19d2fc5be91014e27fd48c5f893192cdf44c7522dee97c09afdb442a46f1f16bf8787d72546714a849c24099ae";
        /// <summary>
        /// Second accepted public key in the same hex form. It is decoded and compared only when
        /// the caller's key did not match Pks.
        /// </summary>
        private const string Testpks = "00240000048000009400000006020000002400005253413100040000010001002b346b1de6898c0152d14ceb3595ac16c9ac23ada3fa99f631cb86a1e8b7e06c6aaa8cbb70513227230cd58b1c69342d021378031f283e9abecd77a1eadc12069c4210ae411e1fe2583dacda235a1b010deb9c35cb25b7de421ee3424a471c6555c9c651be8c360b747a03be225d4fcf132fd79a7cb4b5380690b048fee1cdc9";
        #endregion  // PublicKeyString

        #region Fields
        /// <summary>
        /// One reader shared by every multipart ADO-format table parsed here: languages, release
        /// notes, user access, product areas, menu, modules, reject reasons and DMA instruments.
        /// DoInvalidateCachedData clears it before the lists are reset.
        /// </summary>
        private readonly AdoDataStreamHandler _streamHandler = new AdoDataStreamHandler();
        /// <summary>
        /// Module name left out of ModuleList, and its menu entries left out of MenuItemList
        /// through the module's Id, unless a client is in intraday netting mode.
        /// </summary>
        private const string ClosedPositionsList = "Account.ClosedPositions.List";

        /// <summary>
        /// These three are volatile. Their getters only check disposal while the setters of the two
        /// codes also run CheckState, and all three are copied into the login initiate message.
        /// </summary>
        private volatile string _cultureCode;
        private volatile string _languageCode;
        private volatile int _lastReleaseNoteId;

        /// <summary>
        /// Set to true by the constructor. CreateLoginInitiateMessage sends it only when the login
        /// is not a reconnect attempt.
        /// </summary>
        private readonly bool _forceDisconnectElsewhere;

        /// <summary>
        /// Each list holds the last complete server copy and is made read-only when stored. Each is
        /// null until that copy arrives. Release notes, product areas, user access, reject reasons
        /// and DMA instruments are also set to null when a new transfer starts.
        /// </summary>
        private ModuleInfoList _moduleItemList;
        private MenuItemInfoList _menuItemList;
        private ReleaseNoteList _releaseNoteList;
        private ClientProductAreaList _clientProductAreaList;
        private LanguageInfoList _languageInfoList;
        private RejectReasonTextList _rejectReasonTextList;
        private ForexDmaInstrumentList _forexDmaInstrumentList;
        /// <summary>
        /// Holds only the first row of the UserAccessInformation table. The public getter returns
        /// UserAccessInformation.Default while this is null.
        /// </summary>
        private UserAccessInformation _userAccessInformation;
        /// <summary>
        /// Starts at AllInstruments and is reset to it on invalidation. The app customization
        /// message overwrites it when that field is present, and ClientVisibleInstruments combines
        /// it with the partner mask.
        /// </summary>
        private InstrumentTypes _clientLegalInstruments = InstrumentTypes.AllInstruments;
        /// <summary>
        /// The shared sub-objects below are created lazily by GetService with IgnoreDispose set.
        /// DoInvalidateCachedData invalidates them and Dispose disposes them after clearing that
        /// flag.
        /// </summary>
        private InstrumentCache _instrumentCache;
        private OptionCache _optionCache;
        private PositionsAndOrdersCache _positionsAndOrdersCache;
        private AlgorithmicOrderStrategiesCache _algorithmicOrderStrategiesCache;
        private MarginInfo _marginInfo;
        private TradeMakerSupport _tradeMakerSupport;
        private ClientInformation _clientInformation;
        private Chat _chat;
        private TradeInfoSupport _tradeInfoSupport;

        private ExchangeRateManager _exchangeRateManager;
        private ExchangeRateCutPercentageManager _exchangeRateCutPercentageManager;
        private DisclaimerSystem _disclaimerSystem;
        /// <summary>
        /// Zero until an app customization message carries it, and reset to zero on invalidation.
        /// </summary>
        private int _dcAccessGroupId;
        /// <summary>
        /// The server URLs start as empty strings, not null, so their getters return a string even
        /// before customization arrives. Invalidation resets them to empty.
        /// </summary>
        private string _chartServerUrl = "";
        private string _newsServerUrl = "";
        private string _priceAlerterServerUrl = "";
        private string _equityResearchServerUrl = "";
        /// <summary>
        /// Built at the end of a successful OnAppCustomizeData. The PartnerInfo getter replaces a
        /// null here with a default instance and keeps that instance.
        /// </summary>
        private PartnerInfo _partnerInfo;
        /// <summary>
        /// Set when a LoginPace client response has been raised to a handler. OnForceInfoExt reads
        /// it to decide whether a JSON error still needs the fallback LoginPace notice.
        /// Invalidation clears it.
        /// </summary>
        private bool _clientResponseLoginPaceSignaled;
        #endregion  // Fields

        /// <summary>
        /// Server events held while suspended, raised in arrival order by
        /// ReleaseServerEventMessages. Queue&lt;T&gt; has no locking of its own.
        /// </summary>
        private readonly Queue<ServerEventMessageEventArgs> _pendingServerEventMessages = new Queue<ServerEventMessageEventArgs>();
        /// <summary>
        /// Starts true, so server events that arrive before the first ReleaseServerEventMessages
        /// call are queued rather than raised.
        /// </summary>
        private bool _serverEventMessagesSuspended = true;

        #region Ctor, Dtor

        /// <summary>
        /// Wraps the SynchronizationContext in a ThreadSyncHelper and chains to the
        /// ISynchronizeInvoke constructor, so the same key check runs.
        /// </summary>
        public Connection(System.Threading.SynchronizationContext syncContext)
            : this(new ThreadSyncHelper(syncContext))
        {}

        /// <summary>
        /// Both workers hand every message to TreatMessage. OuterTreatIncomingMessage chooses the
        /// queue, and PendingMessageCount adds up their backlogs.
        /// </summary>
        private readonly QueueWorker<MitsMessage> _messagesProcessedOnCurrentThread;
        private readonly QueueWorker<MitsMessage> _messagesProcessedOnUiThread;
        /// <summary>
        /// Message types handled through the synchronizing object. Membership sends a message to
        /// the synchronized queue, and TreatMessage's switch has a case for each of the seventeen
        /// entries.
        /// </summary>
        private static readonly ICollection<MessageTypes> s_processOnUiThread = new HashSet<MessageTypes>
                                                                                 {
                                                                                     MessageTypes.DataCommand,
                                                                                     MessageTypes.DataCommandExt,
                                                                                     MessageTypes.AppCustomizeData,
                                                                                     MessageTypes.DisconnectInfo,
                                                                                     MessageTypes.ClientMessage,
                                                                                     MessageTypes.ModuleList,
                                                                                     MessageTypes.TradeConfirmation,
                                                                                     MessageTypes.RejectReasonList,
                                                                                     MessageTypes.ReleaseNotePublish,
                                                                                     MessageTypes.MenuStructureUpdate,
                                                                                     MessageTypes.ForceInfoMessage,
                                                                                     MessageTypes.ForceInfoExtMessage,
                                                                                     MessageTypes.ClientProductAreaData,
                                                                                     MessageTypes.TradeBlotterSubscribe,
                                                                                     MessageTypes.UserAccessInformation,
                                                                                     MessageTypes.ConnectData,
                                                                                     MessageTypes.ForexDmaInstruments
                                                                                 };

        /// <param name="synchronizingObject">Event call behaviour, call synchronously or use BeginInvoke</param>
        [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = Pks)]
        public Connection(ISynchronizeInvoke synchronizingObject)
            : base(synchronizingObject)
        {
            // Accepts the caller only if its assembly's public key matches the production key, the
            // test key or this assembly's own key. The keys are tried in that order, and a later
            // check runs only when the earlier ones failed. Any other caller gets
            // NotSupportedException before any field is set. The StrongNameIdentityPermission
            // LinkDemand separately requires the immediate caller to carry the Pks strong name.
            var currentAssembly = System.Reflection.Assembly.GetCallingAssembly();
            var name = currentAssembly.GetName();
            var publicKey = name.GetPublicKey();

            // The hex constant is decoded to bytes so it can be compared element by element with
            // the key from the assembly name.
            var pks = Hex.DecodeHexString(Pks);
            bool validKeyProduction = pks.ArrayEquals(publicKey);
            bool validKeyTest = false;
            if (!validKeyProduction)
            {
                var tpks = Hex.DecodeHexString(Testpks);
                validKeyTest = tpks.ArrayEquals(publicKey);
            }

            bool validKey = false;
            if (!(validKeyProduction || validKeyTest))
            {
                // Reached only when neither listed key matched. Comparing with the executing
                // assembly's key accepts code signed with the same key as this assembly.
                var current = System.Reflection.Assembly.GetExecutingAssembly();
                var myName = current.GetName();
                var myPubKey = myName.GetPublicKey();

                validKey = myPubKey.ArrayEquals(publicKey);
            }

            // All three flags false means no match, so construction stops here.
            if (!(validKeyProduction || validKeyTest || validKey))
            {
                throw new NotSupportedException();
            }

            _forceDisconnectElsewhere = true;

            // The queues are created only once the key check has passed. Both are named and both
            // call TreatMessage.
            _messagesProcessedOnCurrentThread = new QueueWorker<MitsMessage>("Connection Message Queue", TreatMessage);
            _messagesProcessedOnUiThread = new QueueWorker<MitsMessage>("Connection Message Queue Synchronized", TreatMessage);
        }

        /// <summary>
        /// Stops both queues first, then detaches handlers, then disposes each shared sub-object
        /// that was created, and lets the base class dispose last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _messagesProcessedOnCurrentThread.Shutdown();
                _messagesProcessedOnUiThread.Shutdown();

                // detach event handlers or risk them beng notified during shutdown
                Disconnected = null;
                // Setting the event fields to null drops every subscriber of these events, so
                // nothing raised later in teardown reaches them.
                LoginCompleted = null;
                LoginFailed = null;
                LoginProgressReceived = null;
                AppCustomizationChanged = null;
                ConnectDataUpdated = null;
                LanguageListUpdated = null;
                ModuleListUpdated = null;
                MenuStructureUpdated = null;
                ReleaseNotesUpdated = null;
                ClientProductAreaDataUpdated = null;
                NotificationMessageReceived = null;
                ServerEventMessageReceived = null;
                RejectReasonsListUpdated = null;
                TradeActionCompleted = null;
                InstrumentBitmapUpdated = null;

                // Each shared sub-object was created with IgnoreDispose set. All twelve blocks
                // below clear the flag just before Dispose and then set the field to null, so a
                // second Dispose call skips them.
                if (_exchangeRateCutPercentageManager != null)
                {
                    _exchangeRateCutPercentageManager.IgnoreDispose = false;
                    _exchangeRateCutPercentageManager.Dispose();
                    _exchangeRateCutPercentageManager = null;
                }

                if (_exchangeRateManager != null)
                {
                    _exchangeRateManager.IgnoreDispose = false;
                    _exchangeRateManager.Dispose();
                    _exchangeRateManager = null;
                }

                if (_instrumentCache != null)
                {
                    _instrumentCache.IgnoreDispose = false;
                    _instrumentCache.Dispose();
                    _instrumentCache = null;
                }

                if (_optionCache != null)
                {
                    _optionCache.IgnoreDispose = false;
                    _optionCache.Dispose();
                    _optionCache = null;
                }

                if (_positionsAndOrdersCache != null)
                {
                    _positionsAndOrdersCache.IgnoreDispose = false;
                    _positionsAndOrdersCache.Dispose();
                    _positionsAndOrdersCache = null;
                }

                if (_marginInfo != null)
                {
                    _marginInfo.IgnoreDispose = false;
                    _marginInfo.Dispose();
                    _marginInfo = null;
                }

                if (_tradeMakerSupport != null)
                {
                    _tradeMakerSupport.IgnoreDispose = false;
                    _tradeMakerSupport.Dispose();
                    _tradeMakerSupport = null;
                }

                if (_algorithmicOrderStrategiesCache != null)
                {
                    _algorithmicOrderStrategiesCache.IgnoreDispose = false;
                    _algorithmicOrderStrategiesCache.Dispose();
                    _algorithmicOrderStrategiesCache = null;
                }

                if (_clientInformation != null)
                {
                    _clientInformation.IgnoreDispose = false;
                    _clientInformation.Dispose();
                    _clientInformation = null;
                }

                if (_tradeInfoSupport != null)
                {
                    _tradeInfoSupport.IgnoreDispose = false;
                    _tradeInfoSupport.Dispose();
                    _tradeInfoSupport = null;
                }

                if (_chat != null)
                {
                    _chat.IgnoreDispose = false;
                    _chat.Dispose();
                    _chat = null;
                }

                if (_disclaimerSystem != null)
                {
                    _disclaimerSystem.IgnoreDispose = false;
                    _disclaimerSystem.Dispose();
                    _disclaimerSystem = null;
                }
            }

            // Base disposal runs after the sub-objects this class created are gone.
            base.Dispose(disposing);
        }
        #endregion  // Ctor, Dtor

        #region IServiceContainerExt Members

        /// <summary>
        /// Registers every sub-object interface with the container, each resolved through
        /// CreateService and so through GetService. The first twelve are the shared objects
        /// GetService creates once. The thirteen registered with false and
        /// ServiceLifetime.Transient are the ones GetService builds anew on each call.
        /// </summary>
        public void RegisterServices(IServiceContainerExt container)
        {
            container.AddService<IChat>(CreateService);
            container.AddService<ITradeInfoSupport>(CreateService);
            container.AddService<IInstrumentCache>(CreateService);
            container.AddService<IPositionsAndOrdersCache>(CreateService);
            container.AddService<IMarginInfo>(CreateService);
            container.AddService<ITradeMakerSupport>(CreateService);
            container.AddService<IClientInformation>(CreateService);
            container.AddService<IExchangeRateManager>(CreateService);
            container.AddService<IExchangeRateCutPercentageManager>(CreateService);
            container.AddService<IOptionCache>(CreateService);
            container.AddService<IAlgorithmicOrderStrategiesCache>(CreateService);
            container.AddService<IDisclaimerSystem>(CreateService);

            container.AddService<IPriceFeed>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<IForexTrade>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<IForexOptionsBoardFeed>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<IContractFuturesTrade>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<IOptionTrade>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<IMutualFundsTrade>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<IStockTrade>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<ICfdTrade>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<ICashManagement>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<IExchangeRateFeed>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<IFuturesStrategiesTrade>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<IMultiLegOrderTrade>(CreateService, false, ServiceLifetime.Transient);
            container.AddService<ICloudSettings>(CreateService, false, ServiceLifetime.Transient);
        }

        /// <summary>
        /// Adapter that matches the container's factory signature. The container argument is
        /// ignored.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            return GetService(serviceType);
        }

        #endregion IServiceContainerExt Members

        #region IServiceProviderExt Members

        /// <summary>
        /// For a supported T, GetService returns an object implementing T, so the cast succeeds.
        /// Any other T throws ArgumentException inside GetService.
        /// </summary>
        public T GetService<T>() where T : class
        {
            var service = GetService(typeof(T));
            return (T)service;
        }

        /// <summary>
        /// Finds the sub-object by comparing the requested interface with each supported type in
        /// turn. Shared objects are created on the first request, registered with AddSubObject and
        /// cached in their field. The others are built and registered on every call, so each caller
        /// gets its own instance. CheckState runs first, so a disposed connection throws before
        /// anything is created.
        /// </summary>
        public object GetService(Type subType)
        {
            CheckState();

            if (subType == typeof(IChat))
            {
                if (_chat == null)
                {
                    _chat = new Chat(this);
                    AddSubObject(_chat);
                    // Here IgnoreDispose is set after registration, while most other shared
                    // objects set it in the initializer. Either way it is true before the object
                    // is returned.
                    _chat.IgnoreDispose = true;
                }
                return _chat;
            }

            if (subType == typeof(ITradeInfoSupport))
            {
                if (_tradeInfoSupport == null)
                {
                    _tradeInfoSupport = new TradeInfoSupport(this);
                    AddSubObject(_tradeInfoSupport);
                    _tradeInfoSupport.IgnoreDispose = true;
                }
                return _tradeInfoSupport;
            }

            if (subType == typeof(IPriceFeed))
            {
                // A new feed on each call, registered with AddSubObject. A second request returns
                // a different object.
                var priceFeed = new PriceFeed.PriceFeed(this);
                AddSubObject(priceFeed);
                return priceFeed;
            }

            if (subType == typeof(IForexTrade))
            {
                var feed = new ForexTrade(this);
                AddSubObject(feed);
                return feed;
            }

            if (subType == typeof(IForexOptionsBoardFeed))
            {
                var feed = new ForexOptionsBoardFeed(this);
                AddSubObject(feed);
                return feed;
            }

            if (subType == typeof(IContractFuturesTrade))
            {
                var trader = new ContractFuturesTrade(this);
                AddSubObject(trader);
                return trader;
            }

            if (subType == typeof(IFuturesStrategiesTrade))
            {
                var trader = new FuturesStrategiesTrade(this);
                AddSubObject(trader);
                return trader;
            }

            if (subType == typeof(IOptionTrade))
            {
                var iface = new OptionTrade(this);
                AddSubObject(iface);
                return iface;
            }

            if (subType == typeof(IMutualFundsTrade))
            {
                var iface = new MutualFundsTrade(this);
                AddSubObject(iface);
                return iface;
            }

            if(subType == typeof(IStockTrade))
            {
                var iface = new StockTrade(this);
                AddSubObject(iface);
                return iface;
            }

            if (subType == typeof(ICfdTrade))
            {
                var iface = new CfdTrade(this);
                AddSubObject(iface);
                return iface;
            }

            if (subType == typeof(IMultiLegOrderTrade))
            {
                var iface = new MultiLegOrderTrade(this);
                AddSubObject(iface);
                return iface;
            }


            if (subType == typeof(ICashManagement))
            {
                var feed = new CashManagement.CashManagement(this);
                AddSubObject(feed);
                return feed;
            }

            if (subType == typeof(IExchangeRateFeed))
            {
                var feed = new ExchangeRateFeed(this);
                AddSubObject(feed);
                return feed;
            }

            // The instrument cache is created and cached here like the other shared objects, with
            // IgnoreDispose set in the initializer.
            if (subType == typeof(IInstrumentCache))
            {
                if (_instrumentCache == null)
                {
                    _instrumentCache = new InstrumentCache(this) {IgnoreDispose = true};
                }
                return _instrumentCache;
            }

            if (subType == typeof(IPositionsAndOrdersCache))
            {
                if (_positionsAndOrdersCache == null)
                {
                    _positionsAndOrdersCache = new PositionsAndOrdersCache(this) {IgnoreDispose = true};
                    AddSubObject(_positionsAndOrdersCache);
                }
                return _positionsAndOrdersCache;
            }

            if (subType == typeof(IMarginInfo))
            {
                if (_marginInfo == null)
                {
                    _marginInfo = new MarginInfo(this) {IgnoreDispose = true};
                    AddSubObject(_marginInfo);
                }
                return _marginInfo;
            }

            if (subType == typeof(ITradeMakerSupport))
            {
                if (_tradeMakerSupport == null)
                {
                    _tradeMakerSupport = new TradeMakerSupport(this) { IgnoreDispose = true };
                    AddSubObject(_tradeMakerSupport);
                }
                return _tradeMakerSupport;
            }

            if (subType == typeof(IClientInformation))
            {
                if (_clientInformation == null)
                {
                    _clientInformation = new ClientInformation(this) { IgnoreDispose = true };
                    AddSubObject(_clientInformation);
                }
                return _clientInformation;
            }

            if (subType == typeof(IExchangeRateManager))
            {
                if (_exchangeRateManager == null)
                {
                    _exchangeRateManager = new ExchangeRateManager(this) { IgnoreDispose = true };
                    AddSubObject(_exchangeRateManager);
                }
                return _exchangeRateManager;
            }

            if (subType == typeof(IExchangeRateCutPercentageManager))
            {
                if (_exchangeRateCutPercentageManager == null)
                {
                    _exchangeRateCutPercentageManager = new ExchangeRateCutPercentageManager(this) { IgnoreDispose = true };
                    AddSubObject(_exchangeRateCutPercentageManager);
                }
                return _exchangeRateCutPercentageManager;
            }

            if (subType == typeof(IOptionCache))
            {
                if (_optionCache == null)
                {
                    _optionCache = new OptionCache(this) { IgnoreDispose = true };
                    // The option cache registers its SubObject property rather than itself.
                    AddSubObject(_optionCache.SubObject);
                }
                return _optionCache;
            }

            if (subType == typeof(IAlgorithmicOrderStrategiesCache))
            {
                if (_algorithmicOrderStrategiesCache == null)
                {
                    _algorithmicOrderStrategiesCache = new AlgorithmicOrderStrategiesCache(this) { IgnoreDispose = true };
                    AddSubObject(_algorithmicOrderStrategiesCache);
                }
                return _algorithmicOrderStrategiesCache;
            }

            // Cloud settings are built per request, like the trade and feed objects.
            if (subType == typeof(ICloudSettings))
            {
                var settings = new CloudSettings(this);
                AddSubObject(settings);
                return settings;
            }

            if (subType == typeof(IDisclaimerSystem))
            {
                if (_disclaimerSystem == null)
                {
                    _disclaimerSystem = new DisclaimerSystem(this);
                    AddSubObject(_disclaimerSystem);
                    _disclaimerSystem.IgnoreDispose = true;
                }
                return _disclaimerSystem;
            }
            // Reached only when no branch matched. The requested type is logged before the
            // ArgumentException.
            Log.ErrorFormat("Connection.CreateObject: Unknown communication sub-object type: {0}.", subType);
            throw new ArgumentException("Unknown communication sub-object type.", "subType");
        }

        #endregion IServiceProvider Members

        /// <summary>
        /// Must run on the synchronizing object's thread. Called from elsewhere, it re-enters
        /// itself through Invoke, which waits until the reset is done, and then returns. The reset
        /// returns every cached field to its post-construction value and then tells each existing
        /// sub-object to drop its own cached data.
        /// </summary>
        protected override void DoInvalidateCachedData()
        {
            if (SynchronizingObject.InvokeRequired)
            {
                SynchronizingObject.Invoke(new Action(DoInvalidateCachedData), null);
                return;
            }

            // release the ADO dictionary cache even if the Release() call works directly on the object
            _streamHandler.Clear();

            // clear everything in this class
            _moduleItemList = null;
            _menuItemList = null;
            _releaseNoteList = null;
            _clientProductAreaList = null;
            _languageInfoList = null;
            _userAccessInformation = null;
            _rejectReasonTextList = null;
            _forexDmaInstrumentList = null;
            _partnerInfo = null;
            // The same defaults as the field initializers, so getters behave as they did before
            // the first customization message.
            _dcAccessGroupId = 0;
            _clientLegalInstruments = InstrumentTypes.AllInstruments;
            // Clearing the flag lets a later JSON error again produce the fallback LoginPace
            // notice.
            _clientResponseLoginPaceSignaled = false;
            _chartServerUrl = "";
            _newsServerUrl = "";
            _priceAlerterServerUrl = "";
            _equityResearchServerUrl = "";

            // clear state wise cached info in sub objects (where we know it) 
            // directly and let the base class do the rest
            if (_clientInformation != null)
            {
                // Only sub-objects already created through GetService are touched. A null field
                // means nothing was cached there.
                _clientInformation.InvalidateCachedData();
            }
            if (_instrumentCache != null)
            {
                _instrumentCache.InvalidateCachedData();
            }
            if (_optionCache != null)
            {
                _optionCache.InvalidateCachedData();
            }
            if (_positionsAndOrdersCache != null)
            {
                _positionsAndOrdersCache.InvalidateCachedData();
            }
            if (_marginInfo != null)
            {
                _marginInfo.InvalidateCachedData();
            }
            if (_tradeMakerSupport != null)
            {
                _tradeMakerSupport.InvalidateCachedData();
            }
            if (_algorithmicOrderStrategiesCache != null)
            {
                _algorithmicOrderStrategiesCache.InvalidateCachedData();
            }
            if (_exchangeRateManager != null)
            {
                _exchangeRateManager.InvalidateCachedData();
            }
            if (_exchangeRateCutPercentageManager != null)
            {
                _exchangeRateCutPercentageManager.InvalidateCachedData();
            }
            if (_tradeInfoSupport != null)
            {
                _tradeInfoSupport.InvalidateCachedData();
            }
            if (_disclaimerSystem != null)
            {
                _disclaimerSystem.InvalidateCachedData();
            }
        }

        /// <summary>
        /// Checks the settings and the host before calling the base connect with the client user
        /// type. An empty host string is rejected the same way as a null one.
        /// </summary>
        public void InitiateConnect(ConnectionSettings connectionSettings)
        {
            CheckState();

            if (connectionSettings == null)
            {
                throw new ArgumentNullException("connectionSettings");
            }

            if (string.IsNullOrEmpty(connectionSettings.Host))
            {
                throw new ArgumentNullException("Host");
            }

            // Client connections always pass UserTypes.Client to the base overload.
            InitiateConnect(connectionSettings, UserTypes.Client);
        }

        public void InitiateLogin(UserCredentials credentials, LoginExtraParameters loginParameters)
        {
            CheckState();

            if (credentials == null)
            {
                throw new ArgumentNullException("credentials");
            }

            // A null loginParameters becomes an empty LoginExtraParameters.
            // CreateLoginInitiateMessage later reads it with an as-cast and uses its partner id
            // and version info.
            base.InitiateLogin(credentials, loginParameters ?? new LoginExtraParameters());
        }

        /// <summary>
        /// Builds the first login message from the current language code, release note id and
        /// culture code. Only the Pki authentication method produces a message, and any other
        /// method returns null. On a reconnect attempt the force-disconnect flag is sent as false
        /// and the old session id is passed. Otherwise the flag comes from
        /// _forceDisconnectElsewhere and the session id is -1. Example: a first login sends true
        /// and -1, and a reconnect of session 42 sends false and 42.
        /// </summary>
        protected override MsgStream CreateLoginInitiateMessage(LoginParameters parameters)
        {
            var loginParameters = parameters.ExtraParameters as LoginExtraParameters;
            var langCode = LanguageCode;
            var lastRelNoteId = LastReleaseNoteId;
            var cultureCode = CultureCode;

            // prepare login initiate message 
            switch (AuthenticationMethod)
            {
                case AuthenticationMethod.Pki:
                    return new MsgLoginInitiate2(parameters.UserType, AuthenticationMethod.Pki,
                                parameters.AuthenticationToken, langCode, lastRelNoteId, cultureCode,
                                _forceDisconnectElsewhere && !parameters.ReconnectAttempt,     // don't set on second login request after login challenge
                                loginParameters.PreferredPartnerId, 
                                loginParameters.VersionInfo,
                                parameters.ReconnectAttempt ? parameters.DisconnectedSessionId : -1
                                );
            }

            return null;
        }

        #region TradeConfirmationSeen methods

        /// <summary>
        /// Tells the server a trade confirmation has been seen. The body is the account id, order
        /// id, message id, the integer 32 and then the 64-bit publish id. Any exception from Send
        /// is rethrown as a ConnectionException with the current error code and text. Otherwise the
        /// method returns true.
        /// </summary>
        public bool TradeConfirmationSeen(string accountId, int orderId, int messageId, long publishId)
        {
            CheckState();

            if (accountId == null)
            {
                Log.Error("Invalid AccountId");
                throw new ArgumentNullException("accountId", "Invalid Account.");
            }

            // Requires a full login; being connected is not enough.
            if(StatusCode != ConnectionState.LoggedIn)
            {
                Log.Error("Not logged in");
                throw new InvalidOperationException("Not logged in");
            }

            var body = new MsgStream();
            body.WriteUnicodeString(accountId);
            body.WriteInt(orderId);
            body.WriteInt(messageId);
            body.WriteInt(32);
            body.WriteInt64(publishId);

            try
            { 
                Send(0, MessageTypes.TradeConfirmationRequest, (byte[])body);
            }
            catch(Exception e)
            {
                throw new ConnectionException(Strings.TradeConfirmationFailed, ErrorCode, ErrorText, e);
            }

            return true;
        }

        /// <summary>
        /// Acknowledges a notification with no log section. NoLog with null parameters skips both
        /// log checks and the log block in SendForceInfoExtSeen.
        /// </summary>
        public bool NotificationMessageSeen(NotificationMessage message)
        {
            CheckState();

            SendForceInfoExtSeen(message, LogType.NoLog, null);

            return true;
        }

        /// <summary>
        /// Shared sender for notification and server event acknowledgements. It rejects the call
        /// when not logged in, for a None message type, or when IsConfirmable is not set. Log
        /// parameters are checked only when some are given. The log type must then be defined and
        /// not NoLog, and at most nine strings are allowed, so the count fits the single byte
        /// written below.
        /// </summary>
        private void SendForceInfoExtSeen(NotificationMessage message, LogType logType, string[] logParameters)
        {
            // needs to be logged in to send this message...
            if (StatusCode != ConnectionState.LoggedIn)
            {
                Log.Error("Not logged in");
                throw new InvalidOperationException("Not logged in");
            }

            if (message.MessageType == NotificationMessageTypes.None)
            {
                Log.Error("Invalid Forced Info Ext Message Type");
                throw new ArgumentException("Invalid Forced Info Ext Message Type");
            }

            if((message.MessageType & NotificationMessageTypes.IsConfirmable) == 0)
            {
                throw new ArgumentException("Message type is not confirmed.", "message");
            }

            if (logParameters != null && logParameters.Length > 0)
            {
                if ((logType == LogType.NoLog) || !Enum.IsDefined(typeof(LogType), logType))
                {
                    throw new ArgumentException("Invalid log type", "logType");
                }

                // There is limit to number of log parameters
                if (logParameters.Length > 9)
                {
                    throw new ArgumentException("Number of log parameters allowed is 0-9.", "logParameters");
                }
            }

            // The field order mirrors what OnForceInfoExt reads: type, id, publish id only when
            // HasTime is set, user, client and order ids, account id and time.
            var body = new MsgStream();
            body.WriteInt((int)message.MessageType);
            body.WriteInt(message.MessageId);
            if ((message.MessageType & NotificationMessageTypes.HasTime) == NotificationMessageTypes.HasTime)
            {
                body.WriteInt64(message.PublishId);
            }
            body.WriteInt(message.UserId);
            body.WriteInt(message.ClientId);
            body.WriteInt(message.OrderId);
            body.WriteUnicodeString(message.AccountId);
            body.WriteUnicodeString(message.Time);

            // A log type other than NoLog is written even without parameters, and then no count
            // byte follows. Example: a log type with parameters {"a", null} writes the type, the
            // byte 2, then "a" and an empty string, because nulls are sent as empty.
            if (logType != LogType.NoLog)
            {
                body.WriteInt((int)logType);
                if ((logParameters != null) && (logParameters.Length != 0))
                {
                    body.WriteByte((byte)logParameters.Length);
                    foreach (var s in logParameters)
                    {
                        body.WriteUnicodeString(s ?? "");
                    }
                }
            }

            // A false result from Send becomes a ConnectionException. An exception thrown by Send
            // itself passes through unchanged.
            if (!Send(0, MessageTypes.NotificationMessageRequest, (byte[])body))
            {
                throw new ConnectionException(Strings.NotificationFailed);
            }
        }
        #endregion

        /// <summary>
        /// Sends an empty body and throws ConnectionException if Send reports failure. Unlike the
        /// acknowledgement senders, it does not check for a login.
        /// </summary>
        public void RequestClientProductAreaDataUpdate()
        {
            CheckState();

            var body = new MsgStream();

            if (!Send(0, MessageTypes.ClientProductAreaDataUpdate, (byte[])body))
            {
                throw new ConnectionException(Strings.NotificationFailed);
            }
        }

        /// <summary>
        /// Logs the user's reaction to a client message once logged in. The body is the message
        /// type, a zero integer, the action, a NoLog byte, the log parameter and the text, with
        /// null text sent as empty.
        /// </summary>
        public void LogClientMessageResponse(ClientMessageType messageType, ClientMessageAction action, int logParam, string logText)
        {
            CheckState();

            // needs to be logged in to send this message...
            if (StatusCode != ConnectionState.LoggedIn)
            {
                Log.Error("Not logged in");
                throw new InvalidOperationException("Not logged in");
            }

            if (messageType == ClientMessageType.None)
            {
                Log.Error("Invalid LogClientMessageResponse Message Type");
                throw new ArgumentException("Invalid ClientMessageType", "messageType");
            }
            var body = new MsgStream();
            body.WriteInt((int)messageType);
            body.WriteInt(0);
            body.WriteInt((int)action);
            body.WriteByte((byte)LogType.NoLog);    // Not used
            body.WriteInt(logParam);
            body.WriteUnicodeString(logText ?? "");

            if (!Send(0, MessageTypes.ClientMessageResponse, (byte[])body))
            {
                throw new ConnectionException(Strings.NotificationFailed);
            }
        }

        /// <summary>
        /// Accepts only messages whose type includes the ServerEvent flag. The shared sender then
        /// also requires IsConfirmable and a login.
        /// </summary>
        public void ServerEventMessageSeen(ServerEventMessage message, LogType logType, string[] logParameters)
        {
            CheckState();

            if((message.MessageType & NotificationMessageTypes.ServerEvent) != NotificationMessageTypes.ServerEvent)
            {
                throw new ArgumentException("Message is not the correct MessageType", "message");
            }
            SendForceInfoExtSeen(message,logType, logParameters);
        }

        /// <summary>
        /// Only sets the flag. Events that arrive afterwards are queued by HandleServerEvent.
        /// </summary>
        public void SuspendServerEventMessages()
        {
            _serverEventMessagesSuspended = true;
        }

        /// <summary>
        /// Clears the flag first and then raises every queued event in arrival order. An event
        /// arriving while the queue drains is raised straight away, because the flag is already
        /// off.
        /// </summary>
        public void ReleaseServerEventMessages()
        {
            _serverEventMessagesSuspended = false;
            while(_pendingServerEventMessages.Count > 0)
            {
                var args = _pendingServerEventMessages.Dequeue();
                RaiseServerEvent(args);
            }
        }

        /// <summary>
        /// Republishes a trade completion as the TradeActionCompleted event through
        /// RaiseConnectionEvent's Asynchronous mode.
        /// </summary>
        public void OnTradeActionCompleted(TradeActionCompletedEventArgs args)
        {
            RaiseConnectionEvent(EventSynchronization.Asynchronous, TradeActionCompleted, args, "TradeActionCompleted");
        }

        #region RefreshConnectData Method
        /// <summary>
        /// Most public operations here start with this: the disposal check first, then CheckThread
        /// for this connection.
        /// </summary>
        protected override void CheckState()
        {
            CheckNotDisposed();

            this.CheckThread(this);
        }

        /// <summary>
        /// Returns false without sending in any state other than Connected, LoggedIn included.
        /// Throws ConnectionException when SendConnectData reports failure.
        /// </summary>
        public bool RefreshConnectData()
        {
            CheckState();

            if(StatusCode != ConnectionState.Connected)
            {
                return false;
            }

            if(!SendConnectData())
            {
                throw new ConnectionException(Strings.NotificationFailed);
            }

            return true;
        }

        #endregion RefreshConnectData Method

        #region Events

        /// <summary>
        /// Lifecycle events. Handlers run through RaiseConnectionEvent, so an exception they throw
        /// goes to OnClientEventException unless IsFatalException matches it.
        /// </summary>
        public event EventHandler Connected;
        public event EventHandler<ConnectionErrorEventArgs> Disconnected;
        public event EventHandler LoginCompleted;
        public event EventHandler<ConnectionErrorEventArgs> LoginFailed;
        public event EventHandler<ConnectionStatusEventArgs> LoginProgressReceived;
        public event EventHandler<ConnectDataUpdatedEventArgs> ConnectDataUpdated;
        public event EventHandler<ServerDisconnectingEventArgs> ServerDisconnecting;
        public event EventHandler<DisconnectInfoEventArgs> DisconnectInfoReceived;
        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;


        /// <summary>
        /// Update events, raised after the new read-only list or setting has been stored, so
        /// handlers can read the new data through the properties.
        /// </summary>
        public event EventHandler AppCustomizationChanged;
        public event EventHandler<TradeActionCompletedEventArgs> TradeActionCompleted;
        public event EventHandler RejectReasonsListUpdated;
        public event EventHandler MenuStructureUpdated;
        public event EventHandler ReleaseNotesUpdated;
        public event EventHandler ClientProductAreaDataUpdated;
        public event EventHandler UserAccessInformationUpdated;
        public event EventHandler LanguageListUpdated;
        public event EventHandler ModuleListUpdated;

        /// <summary>
        /// Raised for trade confirmations, forced info and extended forced info alike; the
        /// NotificationMessage constructor used differs per source.
        /// </summary>
        public event EventHandler<NotificationMessageEventArgs> NotificationMessageReceived;
        public event EventHandler<ServerEventMessageEventArgs> ServerEventMessageReceived;
        public event EventHandler ForexDmaInstrumentListUpdated;
        public event EventHandler InstrumentBitmapUpdated;

        /// <summary>
        /// Raised when the base class reports a new instrument bitmap.
        /// </summary>
        protected override void RaiseInstrumentBitmapUpdated()
        {
            RaiseConnectionEvent(EventSynchronization.Synchronous, InstrumentBitmapUpdated, "InstrumentBitmapUpdated");
        }
        #region Event Invokers

        /// <summary>
        /// Connected first, then ConnectionStateChanged with the current login flags.
        /// </summary>
        protected override void RaiseConnected()
        {
            RaiseConnectionEvent(EventSynchronization.Synchronous, Connected, "Connected");
            RaiseConnectionStateChanged();
        }

        #endregion Event Invokers

        /// <summary>
        /// Order: Disconnected handlers first, then the registered sub-objects through
        /// SubObjects.SendDisconnected, then ConnectionStateChanged.
        /// </summary>
        protected override void RaiseDisconnected(int errorCode, string errorText)
        {
            var handler = Disconnected;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Synchronous, handler,
                                     new ConnectionErrorEventArgs(errorCode, errorText), "Disconnected");
            }

            SubObjects.SendDisconnected(SynchronizingObject);
            RaiseConnectionStateChanged();
        }

        /// <summary>
        /// Passes the server's disconnect reason and text to ServerDisconnecting handlers, if any.
        /// </summary>
        protected override void RaiseServerDisconnecting(DisconnectReason reason, string text)
        {
            var handler = ServerDisconnecting;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Synchronous, handler,
                                     new ServerDisconnectingEventArgs(reason, text), "ServerDisconnecting");
            }
        }

        /// <summary>
        /// Carries the error code and text from the base login handling to LoginFailed handlers.
        /// </summary>
        protected override void RaiseLoginFailed(int errorCode, string errorText)
        {
            var handler = LoginFailed;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Synchronous, handler,
                                     new ConnectionErrorEventArgs(errorCode, errorText), "LoginFailed");
            }
        }

        /// <summary>
        /// Reports each intermediate login state with its text.
        /// </summary>
        protected override void RaiseLoginProgressReceived(ConnectionState statusCode, string statusText)
        {
            var handler = LoginProgressReceived;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Synchronous, handler,
                                     new ConnectionStatusEventArgs(statusCode, statusText),
                                     "LoginProgressReceived");
            }
        }

        /// <summary>
        /// LoginCompleted, then the sub-objects, then ConnectionStateChanged, in the same order as
        /// the disconnect path.
        /// </summary>
        protected override void RaiseLoginCompleted()
        {
            RaiseConnectionEvent(EventSynchronization.Synchronous, LoginCompleted, "LoginCompleted");
            SubObjects.SendLogInCompleted(SynchronizingObject);
            RaiseConnectionStateChanged();
        }

        /// <summary>
        /// Reads one string, logs it as a warning and raises DisconnectInfoReceived. It returns
        /// false for a wrong type or a body with no readable string, and TreatMessage may then
        /// warn.
        /// </summary>
        private bool OnDisconnectInfo(MitsMessage message)
        {
            this.CheckThread(this);

            if (message.Type != MessageTypes.DisconnectInfo)
            {
                return false;
            }

            if (!message.Body.CanReadString())
            {
                return false;
            }

            var text = message.Body.ReadUnicodeString();
            Log.Warn("Login forced disconnect of other user session: " + text);

            RaiseDisconnectInfoReceived(text);
            return true;
        }

        private void RaiseDisconnectInfoReceived(string text)
        {
            this.CheckThread(this);

            var handler = DisconnectInfoReceived;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Synchronous, handler,
                                     new DisconnectInfoEventArgs(text), "DisconnectInfoReceived");
            }
        }

        /// <summary>
        /// Raised from OnAppCustomizeData only after PartnerInfo and the other customization fields
        /// have been stored.
        /// </summary>
        private void RaiseAppCustomizationChanged()
        {
            this.CheckThread(this);

            RaiseConnectionEvent(EventSynchronization.Asynchronous, AppCustomizationChanged, "AppCustomizationChanged");
        }

        /// <summary>
        /// Reports IsLoggedInStandard and IsLoggedIn as they read when the event is raised.
        /// </summary>
        private void RaiseConnectionStateChanged()
        {
            var handler = ConnectionStateChanged;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Synchronous, handler,
                    new ConnectionStateChangedEventArgs(IsLoggedInStandard, IsLoggedIn),
                                     "ConnectionStateChanged");
            }
        }

        /// <summary>
        /// Raised only when the new menu differs from the stored one.
        /// </summary>
        private void RaiseMenuStructureUpdated()
        {
            this.CheckThread(this);

            RaiseConnectionEvent(EventSynchronization.Asynchronous, MenuStructureUpdated, "MenuStructureUpdated");
        }


        /// <summary>
        /// Raised only after a complete release note list has been stored.
        /// </summary>
        private void RaiseReleaseNotesUpdated()
        {
            this.CheckThread(this);

            RaiseConnectionEvent(EventSynchronization.Synchronous, ReleaseNotesUpdated, "ReleaseNotesUpdated");
        }

        private void RaiseClientProductAreaDataUpdated()
        {
            this.CheckThread(this);

            RaiseConnectionEvent(EventSynchronization.Synchronous, ClientProductAreaDataUpdated, "ClientProductAreaDataUpdated");
        }

        private void RaiseUserAccessInformationUpdated()
        {
            this.CheckThread(this);

            RaiseConnectionEvent(EventSynchronization.Synchronous, UserAccessInformationUpdated, "UserAccessInformationUpdated");
        }

        /// <summary>
        /// Raised right after AppCustomizationChanged, once the language list has been stored.
        /// </summary>
        private void RaiseLanguageListUpdated()
        {
            this.CheckThread(this);

            RaiseConnectionEvent(EventSynchronization.Asynchronous, LanguageListUpdated, "LanguageListUpdated");
        }

        private void RaiseModuleListUpdated()
        {
            this.CheckThread(this);

            RaiseConnectionEvent(EventSynchronization.Asynchronous, ModuleListUpdated, "ModuleListUpdated");
        }

        /// <summary>
        /// Builds the notification when a handler is attached or the positions cache exists. The
        /// cache is invalidated with the message before handlers run. If only the cache exists,
        /// RaiseConnectionEvent returns at once on the null handler.
        /// </summary>
        private void RaiseTradeConfirmation(string accountId, int orderId, string confirmation, int messageId, long publishId, DateTime messageTime)
        {
            this.CheckThread(this);

            var handler = NotificationMessageReceived;
            if (handler != null || _positionsAndOrdersCache != null)
            {
                var args = new NotificationMessageEventArgs(new NotificationMessage(accountId, orderId, confirmation, messageId, publishId,
                    messageTime));
                if (_positionsAndOrdersCache != null)
                {
                    _positionsAndOrdersCache.InvalidateCache(args.Message);
                }

                RaiseConnectionEvent(EventSynchronization.Synchronous, handler, args, "NotificationMessageReceived (TC)");
            }
        }

        /// <summary>
        /// Plain forced-info notice: the text, a flag marking it as a web page URL, and the message
        /// time.
        /// </summary>
        private void RaiseForceInfo(bool webPageUrl, string text, DateTime messageTime)
        {
            this.CheckThread(this);

            var handler = NotificationMessageReceived;
            if (handler != null)
            {
                var args = new NotificationMessageEventArgs(new NotificationMessage(text, webPageUrl, messageTime));
                RaiseConnectionEvent(EventSynchronization.Synchronous, handler, args, "NotificationMessageReceived (FI)");
            }
        }

        /// <summary>
        /// Raises only when a handler is attached, and the LoginPace flag is recorded only then. A
        /// LoginPace with no listener therefore does not stop the fallback notice later.
        /// </summary>
        private void RaiseForceInfoExt(NotificationMessageTypes messageType, int messageId,
            int userId, int clientId, int orderId, string accountId, string time, string text, long publishId, string command=null, ClientResponseCommandType commandType=ClientResponseCommandType.None, string url=null, DateTime? messageTime=null)
        {
            this.CheckThread(this);

            var handler = NotificationMessageReceived;
            if (handler != null)
            {
                if(commandType == ClientResponseCommandType.LoginPace)
                {
                    _clientResponseLoginPaceSignaled = true;
                }
                var args = new NotificationMessageEventArgs(new NotificationMessage(messageType, messageId,
                    userId, clientId, orderId, accountId, time, text, publishId, command, commandType, url, messageTime));
                RaiseConnectionEvent(EventSynchronization.Synchronous, handler, args, "NotificationMessageReceived (FIE)");
            }
        }

        /// <summary>
        /// Builds the event args in both cases, so queued events keep the data as received. Whether
        /// they are raised now or later depends only on the suspension flag.
        /// </summary>
        private void HandleServerEvent(NotificationMessageTypes messageType, string messageSubType, int messageId,
            int userId, int clientId, int orderId, string accountId, string time, string text)
        {
            var args = new ServerEventMessageEventArgs(new ServerEventMessage(messageType, messageSubType, messageId,
                userId, clientId, orderId, accountId, time, text));
            if (_serverEventMessagesSuspended)
            {
                _pendingServerEventMessages.Enqueue(args);
            }
            else
            {
                RaiseServerEvent(args);
            }
        }

        /// <summary>
        /// A server event with subtype OO first makes the positions cache, if created, refresh the
        /// orders for the message's client id. The event is raised after that.
        /// </summary>
        private void RaiseServerEvent(ServerEventMessageEventArgs args)
        {
            this.CheckThread(this);

            if(_positionsAndOrdersCache != null &&
                args.Message.MessageSubtype == "OO")
            {
                _positionsAndOrdersCache.RefreshOrdersList(args.Message.ClientId, null, null, false);
            }

            RaiseConnectionEvent(EventSynchronization.Synchronous, ServerEventMessageReceived, args, "ServerEventMessageReceived");
        }

        /// <summary>
        /// The reject reason update is raised only when a handler is attached.
        /// </summary>
        private void RaiseRejectReasonsListUpdated()
        {
            this.CheckThread(this);

            var handler = RejectReasonsListUpdated;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Asynchronous, handler, "RejectReasonsListUpdated");
            }
        }

        /// <summary>
        /// Carries the server version read by OnConnectData.
        /// </summary>
        private void RaiseConnectDataUpdated(ConnectDataUpdatedEventArgs args)
        {
            this.CheckThread(this);

            var handler = ConnectDataUpdated;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Asynchronous, handler, args, "ConnectDataUpdated");
            }
        }

        /// <summary>
        /// Raised after the read-only DMA instrument list has been stored.
        /// </summary>
        private void RaiseForexDmaInstrumentListUpdated()
        {
            this.CheckThread(this);

            var handler = ForexDmaInstrumentListUpdated;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Asynchronous, handler, "ForexDmaInstrumentListUpdated");
            }
        }
        #endregion Events

        #region Calling Events

        /// <summary>
        /// Common raiser for plain EventHandler events. A null handler does nothing, and trace
        /// logging names the event when enabled. An exception from the handler or its dispatch is
        /// rethrown only when IsFatalException says so; otherwise OnClientEventException reports it
        /// and the caller continues.
        /// </summary>
        private void RaiseConnectionEvent(EventSynchronization syncType, EventHandler handler, string name)
        {
            try
            {
                if (handler != null)
                {
                    if (Log.IsTraceEnabled)
                    {
                        Log.Trace("[raise] Connection." + name);
                    }

                    if (syncType == EventSynchronization.Asynchronous)
                    {
                        if (SynchronizingObject.InvokeRequired)
                        {
                            SynchronizingObject.Invoke(handler, new object[] {this, EventArgs.Empty});
                        }
                        else
                        {
                            handler(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        SynchronizingObject.BeginInvoke(handler, new object[] {this, EventArgs.Empty});
                    }
                }
            }
            catch (Exception e)
            {
                if (IsFatalException(e))
                    throw;
                OnClientEventException(e);
            }
        }

        /// <summary>
        /// Generic counterpart of the method above. It passes the given args instead of
        /// EventArgs.Empty and handles exceptions the same way.
        /// </summary>
        private void RaiseConnectionEvent<TEventArgs>(EventSynchronization syncType, EventHandler<TEventArgs> handler,
                                                      TEventArgs args, string name) where TEventArgs : EventArgs
        {
            try
            {
                if (handler != null)
                {
                    if (Log.IsTraceEnabled)
                    {
                        Log.Trace("[raise] Connection." + name);
                    }

                    if (syncType == EventSynchronization.Asynchronous)
                    {
                        if (SynchronizingObject.InvokeRequired)
                        {
                            SynchronizingObject.Invoke(handler, new object[] {this, args});
                        }
                        else
                        {
                            handler(this, args);
                        }
                    }
                    else
                    {
                        SynchronizingObject.BeginInvoke(handler, new object[] {this, args});
                    }
                }
            }
            catch (Exception e)
            {
                if (IsFatalException(e))
                    throw;
                OnClientEventException(e);
            }
        }
        #endregion Calling Events

        #region Incoming messages

        /// <summary>
        /// Shared signature of the On* parsers and the sub-object TreatMessage methods, so any of
        /// them can go through CallOnSyncObjectThread.
        /// </summary>
        private delegate bool TreatMessageDelegate(MitsMessage msg);

        /// <summary>
        /// Send the queued up message around the object tree for ui sync teated messages 
        /// invoke on the synchronized thread, if available.
        /// </summary>
        private bool CallOnSyncObjectThread(ISynchronizeInvoke synchronizingObject, TreatMessageDelegate action, MitsMessage msg)
        {
            // Invoke waits until the action has run on the owning thread and returns its boxed
            // bool. With no synchronizing object, or when already on that thread, the action runs
            // here.
            if (synchronizingObject != null && synchronizingObject.InvokeRequired)
            {
                return (bool) synchronizingObject.Invoke(action, new object[] {msg});
            }

            return action(msg);
        }

        /// <summary>
        /// Entry point for messages from the base class. A message goes to the synchronized queue
        /// when its type is in s_processOnUiThread or its target sub-object asks for thread sync.
        /// Everything else goes to the other queue. Errors while enqueuing are logged unless fatal,
        /// in which case they are rethrown.
        /// </summary>
        protected override void OuterTreatIncomingMessage(MitsMessage message)
        {
            try
            {
                // try not to sync objects unless nesecary ...
                if (SyncWithUiThreadMessageType(message.Type) || SubObjects.RequiresThreadSyncForTreatMessage(message.SubObjectHandle))
                {
                    _messagesProcessedOnUiThread.Enqueue(message);
                }
                else
                {
                    _messagesProcessedOnCurrentThread.Enqueue(message);
                }
            }
            catch (Exception e)
            {
                if (IsFatalException(e))
                    throw;
                Log.Error(e);
            }
        }

        /// <summary>
        /// Set lookup, used both when choosing a queue and again inside TreatMessage.
        /// </summary>
        private bool SyncWithUiThreadMessageType(MessageTypes messageTypes)
        {
            return s_processOnUiThread.Contains(messageTypes);
        }

        /// <summary>
        /// Messages still waiting in the two queues together.
        /// </summary>
        internal int PendingMessageCount
        {
            get { return _messagesProcessedOnCurrentThread.PendingCount + _messagesProcessedOnUiThread.PendingCount; }
        }

        /// <summary>
        /// Called by a queue worker for each message. Listed types are dispatched by type to a
        /// parser through the synchronizing object. Other messages with a positive sub-object
        /// handle are forwarded to that sub-object, and anything else is logged and counted as
        /// handled. An unhandled result is logged unless SubObjects reports the handle as recently
        /// used.
        /// </summary>
        private void TreatMessage(MitsMessage message)
        {
            try
            {
                bool handled = false;
                if (SyncWithUiThreadMessageType(message.Type))
                {
                    switch (message.Type)
                    {
                        case MessageTypes.DataCommand:
                        case MessageTypes.ClientMessage:
                            break;
                        case MessageTypes.AppCustomizeData:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnAppCustomizeData, message);
                            break;
                        case MessageTypes.DisconnectInfo:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnDisconnectInfo, message);
                            break;
                        case MessageTypes.DataCommandExt:
                            // Chat messages count as unhandled until the chat service has been
                            // created through GetService.
                            if(_chat != null)
                            {
                                handled = CallOnSyncObjectThread(SynchronizingObject, _chat.TreatMessage, message);
                            }
                            break;
                        case MessageTypes.ModuleList:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnModuleListUpdate, message);
                            break;
                        case MessageTypes.TradeConfirmation:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnTradeConfirmation, message);
                            break;
                        case MessageTypes.RejectReasonList:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnRejectReasonsListUpdate, message);
                            break;
                        case MessageTypes.ReleaseNotePublish:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnReleaseNotesUpdate, message);
                            break;
                        case MessageTypes.MenuStructureUpdate:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnMenuStructureUpdate, message);
                            break;
                        case MessageTypes.ForceInfoMessage:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnForceInfo, message);
                            break;
                        case MessageTypes.ForceInfoExtMessage:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnForceInfoExt, message);
                            break;
                        case MessageTypes.ClientProductAreaData:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnClientProductAreaData, message);
                            break;
                        case MessageTypes.TradeBlotterSubscribe:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnTradeBlotterSubscr, message);
                            break;
                        case MessageTypes.UserAccessInformation:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnUserAccessInformation, message);
                            break;
                        case MessageTypes.ConnectData:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnConnectData, message);
                            break;
                        case MessageTypes.ForexDmaInstruments:
                            handled = CallOnSyncObjectThread(SynchronizingObject, OnForexDmaInstruments, message);
                            break;
                        // Reached only if a type is added to s_processOnUiThread without a case
                        // here. It counts as handled so the warning below does not repeat.
                        default:
                            Log.Warn("Unexpected/unknown UI sync-message type received: " + message.Type);
                            handled = true;
                            break;
                    }
                }
                else if(message.SubObjectHandle > 0)
                {
                    // Forwarding goes through the synchronizing object, so the sub-object decides
                    // how the message is processed.
                    handled = SubObjects.ForwardMessageByObjectHandle(message, SynchronizingObject);
                }
                else
                {
                    Log.Warn("Unexpected/unknown message type received: " + message.Type);
                    handled = true;
                }

                // Handle 0 is never reported as recently used, so unhandled messages without a
                // sub-object are always logged here.
                if(!handled && (false == SubObjects.WasHandleRecentlyUsed(message.SubObjectHandle)))
                {
                    Log.Warn("Message was not handled: " + message.Type);
                }
            }
            catch (ProtocolViolationException e)
            {
                // Protocol violations are logged with the message type and not rethrown. Other
                // exceptions are rethrown only when IsCriticalException matches.
                Log.Error("Protocol error for incoming message: " + message.Type, e);
            }
            catch (Exception e)
            {
                if (IsCriticalException(e))
                    throw;
                Log.Error("Error handling incoming message: " + message.Type, e);
            }
        }

        /// <summary>
        /// Parses the partner and user customization message into PartnerInfo, the language list
        /// and several connection fields. The fixed head must be present or the method returns
        /// false: partner id, name, user type, security info and an optional password policy. After
        /// the language list every field is optional and read in a fixed order only if enough bytes
        /// remain, so a shorter body leaves later values at their defaults. Both events are raised
        /// only after PartnerInfo is stored.
        /// </summary>
        private bool OnAppCustomizeData(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.AppCustomizeData)
            {
                return false;
            }

            // Nine bytes must be available before the partner id and name are read.
            if (!recvMsg.Body.CanReadBytes(9))
            {
                return false;
            }

            var partnerId = recvMsg.Body.ReadInt();
            var partnerName = recvMsg.Body.ReadUnicodeString();
            // UserType
            if (!recvMsg.Body.CanReadInt())
            {
                return false;
            }
            // The user type is skipped.
            recvMsg.Body.SkipInt32();
            if (!recvMsg.Body.CanReadInt())
            {
                return false;
            }
            // SecurityInfoLen
            var len = recvMsg.Body.ReadInt();
            // SecurityInfo
            if (len > 0)
            {
                // The security info is skipped by its declared length. A length of zero or less
                // skips nothing.
                if (!recvMsg.Body.CanReadBytes(len))
                {
                    return false;
                }
                recvMsg.Body.SkipBytes(len);
            }
            // PasswordPolicy
            if (recvMsg.Body.CanReadString())
            {
                // The password policy is read and thrown away to move past it.
                recvMsg.Body.ReadUnicodeString();
            }
            // Defaults used when the optional fields below are absent.
            var firstName = string.Empty; 
            var lastName = string.Empty;
            var middleName = string.Empty;
            var defaultEmailAddress = string.Empty;
            var description = string.Empty;
            var mobilePhone = string.Empty;
            var buyDisclosure = string.Empty;
            bool partnerBuyAndHoldMode = false;
            EnforcedTradingSafetyFlags enforceTradingSafetyFlags = EnforcedTradingSafetyFlags.None;
            ApplicationOptions applicationOptions = ApplicationOptions.None;
            bool hideTradablePrice = false;
            bool hideMinimumTradeSize = false;
            AccountSharingType accountSharingType = AccountSharingType.AllAccess;
            string defaultHoverMsgUrl="";
            // Stays -1 when the decimal places field is absent.
            int localExchangeRateDecimalPlaces = -1;
            MifidConfigurationFlags mifidConfiguration = MifidConfigurationFlags.None;
            InstrumentTypes partnerInstruments = InstrumentTypes.None;
            InstrumentSubTypeMask partnerInstrumentSubTypeMask = InstrumentSubTypeMask.None;
            bool hideTransactionCosts = false;
            // The six strings are read together once 12 bytes remain: first, last and middle name,
            // mobile phone, email and description. PartnerInfo later takes them in its own
            // argument order.
            if (recvMsg.Body.CanReadBytes(12))
            {
                firstName = recvMsg.Body.ReadUnicodeString();
                lastName = recvMsg.Body.ReadUnicodeString();
                middleName = recvMsg.Body.ReadUnicodeString();
                mobilePhone = recvMsg.Body.ReadUnicodeString();
                defaultEmailAddress = recvMsg.Body.ReadUnicodeString();
                description = recvMsg.Body.ReadUnicodeString();
            }

            // Ten bytes cover this block: one skipped byte, the boolean byte and two skipped
            // 32-bit integers (1 + 1 + 4 + 4).
            if (recvMsg.Body.CanReadBytes(10))
            {
                recvMsg.Body.SkipByte();    // Forced video ad    
                partnerBuyAndHoldMode = recvMsg.Body.ReadBoolean();
                // Login Flags
                recvMsg.Body.SkipInt32();
                // Security Flags
                recvMsg.Body.SkipInt32();
            }

            bool moreDataDummy;
            LanguageInfoList languageList = new LanguageInfoList();
            // The language list is read compressed. If it cannot be read, the method returns false
            // before any field of this object has changed, so the earlier list and PartnerInfo
            // stay as they were.
            var success = _streamHandler.ReadDataFromMultipartAdoFormat(recvMsg.Body, true, "LanguageList", languageList,
                                                     (row) => new LanguageInfo(row), out moreDataDummy);
            if (!success)
            {
                Log.Error("Connection - failed to read language list");
                return false;
            }

            // Stored and made read-only as soon as it is read, before the optional trailing
            // fields.
            _languageInfoList = languageList;
            _languageInfoList.MakeReadOnly();

            // Buy Disclosure
            if (recvMsg.Body.CanReadString())
            {
                buyDisclosure = recvMsg.Body.ReadUnicodeString();
            }
            if (recvMsg.Body.CanReadInt())
            {
                // The partner instrument mask feeds PartnerInfo and, through it,
                // ClientVisibleInstruments.
                partnerInstruments = (InstrumentTypes) recvMsg.Body.ReadInt();
            }
            if (recvMsg.Body.CanReadInt())
            {
                // The access group id, the URLs and the client legal instrument mask go straight
                // into fields. The other values are collected for PartnerInfo.
                _dcAccessGroupId = recvMsg.Body.ReadInt();
            }
            if (recvMsg.Body.CanReadString())
            {
                _chartServerUrl = recvMsg.Body.ReadUnicodeString();
            }
            if (recvMsg.Body.CanReadString())
            {
                _newsServerUrl = recvMsg.Body.ReadUnicodeString();
            }
            if (recvMsg.Body.CanReadString())
            {
                // Read only to keep the stream in step with the fields that follow.
                recvMsg.Body.ReadUnicodeString();   // DescriptionServerUrl Disabled
            }
            if (recvMsg.Body.CanReadInt())
            {
                mifidConfiguration = (MifidConfigurationFlags)recvMsg.Body.ReadInt();
            }
            if (recvMsg.Body.CanReadInt())
            {
                // Overwrites the client mask only when this integer is present. Otherwise the
                // AllInstruments default or the last value stays.
                _clientLegalInstruments = (InstrumentTypes)recvMsg.Body.ReadInt();  // Client Legal Instruments
            }

            if (recvMsg.Body.CanReadString())
            {
                _priceAlerterServerUrl = recvMsg.Body.ReadUnicodeString();  // PriceAlerterServerUrl
            }

            // Hide transaction costs
            if (recvMsg.Body.CanReadBytes(1))
            {
                hideTransactionCosts = recvMsg.Body.ReadBoolean();
            }

            if (recvMsg.Body.CanReadInt())
            {
                applicationOptions = (ApplicationOptions) recvMsg.Body.ReadInt();  // Application Flags
            }


            // Added in SC 130 to fix - appropriateness test should not display if the partner does not have the module for it
            // and the test on SC should be the last in the test list.
            AppropriatenessTest appropriatenessTest = AppropriatenessTest.None;
            if(recvMsg.Body.CanReadInt())
            {
                appropriatenessTest = (AppropriatenessTest)recvMsg.Body.ReadInt(); // app test flags
            }

            if (recvMsg.Body.CanReadInt())
            {
                // An integer in this position is skipped.
                recvMsg.Body.SkipInt32();
            }

            // local exchange rate decimals
            if (recvMsg.Body.CanReadInt32())
            {
                // Replaces the -1 default when present.
                localExchangeRateDecimalPlaces = recvMsg.Body.ReadInt32();
            }

            if (recvMsg.Body.CanReadBytes(1))
            {
                recvMsg.Body.SkipByte();        // type - should always be 0
            }

            if (recvMsg.Body.CanReadString())
            {
                _equityResearchServerUrl = recvMsg.Body.ReadUnicodeString(); // equity research SERVER url
            }

            // Trading Safety enforced
            if (recvMsg.Body.CanReadInt32())
            {
                // Cast directly from the integer, so unknown bits are kept in the flags value.
                enforceTradingSafetyFlags = (EnforcedTradingSafetyFlags) recvMsg.Body.ReadInt32();
            }

            // Hide tradable price
            if (recvMsg.Body.CanReadBytes(1))
            {
                hideTradablePrice = recvMsg.Body.ReadBoolean();
            }

            // Hide minimum trade size
            if (recvMsg.Body.CanReadBytes(1))
            {
                hideMinimumTradeSize = recvMsg.Body.ReadBoolean();
            }

            // Account Sharing Type flag
            if (recvMsg.Body.CanReadInt32())
            {
                // Defaults to AllAccess when absent.
                accountSharingType = (AccountSharingType)recvMsg.Body.ReadInt32();
            }

            // default hover msg url
            if (recvMsg.Body.CanReadString())
            {
                defaultHoverMsgUrl = recvMsg.Body.ReadUnicodeString();
            }

            // are direct access trades migrated to the DealWithCfd model on the partner.
            bool migrateDirectAccessTradesToDealWithCfd = false;
            if (recvMsg.Body.CanReadBytes(1))
            {
                migrateDirectAccessTradesToDealWithCfd = recvMsg.Body.ReadBoolean();
            }

            // Additional PartnerInstrumentSubTypeMask type
            if (recvMsg.Body.CanReadInt32())
            {
                // The last optional field. Anything after it is left unread.
                partnerInstrumentSubTypeMask = (InstrumentSubTypeMask) recvMsg.Body.ReadInt32();
            }

            // PartnerInfo is replaced as a whole reference, so a reader gets either the old
            // settings or the new ones, never a mix.
            _partnerInfo = new PartnerInfo(partnerId, localExchangeRateDecimalPlaces, partnerName, firstName, lastName, mobilePhone, middleName, defaultHoverMsgUrl,
                                            buyDisclosure, defaultEmailAddress, partnerBuyAndHoldMode, description, mifidConfiguration, partnerInstruments, partnerInstrumentSubTypeMask,
                                            hideTransactionCosts, appropriatenessTest, applicationOptions, enforceTradingSafetyFlags, hideTradablePrice, hideMinimumTradeSize, accountSharingType, migrateDirectAccessTradesToDealWithCfd);

            // Raised after all state is stored. AppCustomizationChanged comes before
            // LanguageListUpdated.
            RaiseAppCustomizationChanged();
            RaiseLanguageListUpdated();

            return true;
        }

        /// <summary>
        /// Reads the release notes table uncompressed. The stored list is set to null first, so
        /// ReleaseNoteList returns null until a transfer completes. A message reporting more data
        /// calls MoreDataExpected and leaves it null. Only a complete read stores the read-only
        /// list and raises ReleaseNotesUpdated, and a failed read also leaves it null.
        /// </summary>
        private bool OnReleaseNotesUpdate(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.ReleaseNotePublish)
            {
                return false;
            }

            if (!recvMsg.Body.CanReadBytes(2))  // SendResult, LastUpdate
            {
                return false;
            }

            _releaseNoteList = null;

            ReleaseNoteList tempReleaseNoteList = new ReleaseNoteList();
            bool moreData;
            var success = _streamHandler.ReadDataFromMultipartAdoFormat(recvMsg.Body, false, "ReleaseNotes", tempReleaseNoteList,
                           row => new ReleaseNoteInfo(row), out moreData);
            if (!success)
            {
                Log.Error("Connection - Failed to read release notes");
                return false;
            }

            // The multipart reader reports whether further parts follow. Publishing waits for a
            // message that reports none.
            if (moreData)
            {
                MoreDataExpected();
            }
            else
            {
                _releaseNoteList = tempReleaseNoteList;
                _releaseNoteList.MakeReadOnly();
                RaiseReleaseNotesUpdated();
            }

            return true;
        }

        /// <summary>
        /// Follows the release note pattern but keeps only the first row. An empty table returns
        /// false without raising the update, so the getter goes on returning
        /// UserAccessInformation.Default.
        /// </summary>
        private bool OnUserAccessInformation(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.UserAccessInformation)
            {
                return false;
            }

            if (!recvMsg.Body.CanReadBytes(2))  // SendResult
            {
                return false;
            }
            _userAccessInformation = null;

            List<UserAccessInformation> tempUserAccessList = new List<UserAccessInformation>();
            bool moreData;
            var success = _streamHandler.ReadDataFromMultipartAdoFormat(recvMsg.Body, false, "UserAccessInformation", tempUserAccessList,
                           row => new UserAccessInformation(row), out moreData);
            if (!success)
            {
                Log.Error("Connection - Failed to read user access info");
                return false;
            }

            if (moreData)
            {
                MoreDataExpected();
            }
            else
            {
                if(tempUserAccessList.Count > 0)
                {
                    _userAccessInformation = tempUserAccessList[0];
                }
                else
                {
                    return false;
                }

                RaiseUserAccessInformationUpdated();
            }

            return true;
        }

        /// <summary>
        /// Same pattern for the product area table. The public getter hides the result unless
        /// PartnerInfo has MiFID configuration flags.
        /// </summary>
        private bool OnClientProductAreaData(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.ClientProductAreaData)
            {
                return false;
            }

            if (!recvMsg.Body.CanReadBytes(2))  // SendResult
            {
                return false;
            }

            _clientProductAreaList = null;

            var tempAreaList = new ClientProductAreaList();
            bool moreData;
            var success = _streamHandler.ReadDataFromMultipartAdoFormat(recvMsg.Body, false, "ClientProductAreaData", tempAreaList,
                           row => new ClientProductAreaInfo(row), out moreData);
            if (!success)
            {
                Log.Error("Connection - Failed to read product area list");
                return false;
            }

            if (moreData)
            {
                MoreDataExpected();
            }
            else
            {
                _clientProductAreaList = tempAreaList;
                _clientProductAreaList.MakeReadOnly();
                RaiseClientProductAreaDataUpdated();
            }

            return true;
        }

        /// <summary>
        /// Reads the menu table. The leading short gives both compression and version: a negative
        /// value means uncompressed, and its magnitude is the version. Only Level10 is accepted.
        /// Example: the Level10 value reads compressed, its negation reads uncompressed, and any
        /// other magnitude returns false. Unlike release notes, the old list stays during a
        /// transfer. A new list is stored and announced only when it differs from the current one,
        /// so a repeated identical menu raises nothing.
        /// </summary>
        private bool OnMenuStructureUpdate(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.MenuStructureUpdate)
            {
                return false;
            }

            if (!recvMsg.Body.CanReadShort())
            {
                return false;
            }

            var isCompressed = true;
            int menuStructureVersion = recvMsg.Body.ReadShort();
            if (menuStructureVersion < 0)
            {
                isCompressed = false;
                menuStructureVersion = -menuStructureVersion;
            }
            
            var clientSWCompatibility = (ClientSWCompatibilityLevel)menuStructureVersion;
            // The sign has already been removed, so this compares only the magnitude with Level10.
            if (clientSWCompatibility != ClientSWCompatibilityLevel.Level10)
            {
                return false;
            }

            MenuItemInfoList tempMenuItemList = new MenuItemInfoList();
            bool moreData;
            var success = _streamHandler.ReadDataFromMultipartAdoFormat(recvMsg.Body, isCompressed, "MenuStructure", tempMenuItemList,
                           row => new MenuItemInfo(row), out moreData);
            if (!success)
            {
                Log.Error("Connection - Failed to read menu structure");
                return false;
            }
            // The equivalence check is made against the stored list, which may be null before the
            // first menu arrives.
            if (moreData)
            {
                MoreDataExpected();
            }
            else if(!tempMenuItemList.AreEquivalent(_menuItemList))
            {
                _menuItemList = tempMenuItemList;
                _menuItemList.MakeReadOnly();
                RaiseMenuStructureUpdated();
            }

            return true;
        }

        /// <summary>
        /// Module list counterpart of the menu parser, with the same sign and version rule. It
        /// stores the list and raises ModuleListUpdated only when the content differs.
        /// </summary>
        private bool OnModuleListUpdate(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.ModuleList)
            {
                return false;
            }

            if (!recvMsg.Body.CanReadShort())
            {
                return false;
            }

            var isCompressed = true;
            short moduleListVersion = recvMsg.Body.ReadShort();
            if (moduleListVersion < 0)
            {
                isCompressed = false;
                // The negation is cast back to short because short arithmetic produces an int.
                moduleListVersion = (short) -moduleListVersion;
            }

            var clientSWCompatibility = (ClientSWCompatibilityLevel)moduleListVersion;
            if (clientSWCompatibility != ClientSWCompatibilityLevel.Level10)
            {
                return false;
            }

            bool moreData;
            ModuleInfoList tempInfoList = new ModuleInfoList();
            var success = _streamHandler.ReadDataFromMultipartAdoFormat(recvMsg.Body, isCompressed, "ModuleList", tempInfoList,
                row => new ModuleInfo(row), out moreData);
            if (!success)
            {
                Log.Error("Connection - Failed to read ModuleList");
                return false;
            }

            if (moreData)
            {
                MoreDataExpected();
            }
            else if (!tempInfoList.AreEquivalent(_moduleItemList))
            {
                _moduleItemList = tempInfoList;
                _moduleItemList.MakeReadOnly();
                RaiseModuleListUpdated();
            }

            return true;
        }

        /// <summary>
        /// Reads the reject reason text table. The first byte is peeked without being consumed. A
        /// value of 0 or 1 means the table follows directly, read uncompressed, and a multipart
        /// transfer calls MoreDataExpected. Any other value means a leading string is read and
        /// thrown away, the table is read compressed, and the list is stored even if more data is
        /// reported. A failed read returns false and leaves the list null, so GetRejectReasonText
        /// uses the built-in texts.
        /// </summary>
        private bool OnRejectReasonsListUpdate(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.RejectReasonList)
            {
                return false;
            }

            var isRefreshRelease = false;

            // this message can come directly from the server, without being requested
            // in that case there is no language name in the first field
            var lenBlock = recvMsg.Body.PeekByte();
            if (!(lenBlock==0 || lenBlock == 1 ))
            {
                isRefreshRelease = true;
            }

            if (isRefreshRelease)
            {
                if (!recvMsg.Body.CanReadString())
                {
                    return false;
                }
                recvMsg.Body.ReadUnicodeString();
            }


            // The list is null while reading, so GetRejectReasonText uses its built-in texts until
            // the new table is stored.
            _rejectReasonTextList = null;

            RejectReasonTextList rejectReasonTextList = new RejectReasonTextList();
            bool moreData;
            var success = _streamHandler.ReadDataFromMultipartAdoFormat(recvMsg.Body, isRefreshRelease, "RejectReasonTexts", rejectReasonTextList,
                           row => new RejectReasonTextInfo(row), out moreData);
            if (!success)
            {
                return false;
            }

            // Only a 0 or 1 first byte waits for further parts. The other form stores whatever was
            // read.
            if (moreData && !isRefreshRelease)
            {
                MoreDataExpected();
            }
            else
            {
                _rejectReasonTextList = rejectReasonTextList;
                _rejectReasonTextList.MakeReadOnly();
                RaiseRejectReasonsListUpdated();
            }

            return true;
        }


        /// <summary>
        /// Reads the account id, order id and confirmation text once 12 bytes are available. Then
        /// it reads an optional tail in which each part is read only if the one before it was:
        /// message id, a skipped integer, the 64-bit publish id and a UTC time. Missing parts stay
        /// 0, 0 and DateTime.MinValue.
        /// </summary>
        private bool OnTradeConfirmation(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.TradeConfirmation)
            {
                return false;
            }

            if (!recvMsg.Body.CanReadBytes(12))
            {
                return false;
            }

            var accountId = recvMsg.Body.ReadUnicodeString();
            var orderId = recvMsg.Body.ReadInt();
            var confirmation = recvMsg.Body.ReadUnicodeString();

            int messageId = 0;
            long publishId = 0;
            DateTime messageTime = DateTime.MinValue;

            if(recvMsg.Body.CanReadBytes(4))
            {
                messageId = recvMsg.Body.ReadInt();
                if(recvMsg.Body.CanReadBytes(4))
                {
                    recvMsg.Body.SkipInt32();
                    if(recvMsg.Body.CanReadBytes(8))
                    {
                        publishId = recvMsg.Body.ReadInt64();

                        if(recvMsg.Body.CanReadBytes(4))
                        {
                            messageTime = recvMsg.Body.ReadUtcDateTime();
                        }
                    }
                }
            }

            RaiseTradeConfirmation(accountId, orderId, confirmation, messageId, publishId, messageTime);

            return true;
        }

        /// <summary>
        /// Decodes an extended notification and routes it by flag. ServerEvent messages go through
        /// XML to HandleServerEvent, and ClientResponse messages go through JSON to
        /// RaiseForceInfoExt with a command. Any other type is raised as a regular notification.
        /// The publish id is present only when HasTime is set, matching SendForceInfoExtSeen. The
        /// trailing UTC time, when present, is passed only for regular notifications.
        /// </summary>
        private bool OnForceInfoExt(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.ForceInfoExtMessage)
            {
                return false;
            }

            // 28 bytes must be available before the fixed fields are read. The strings are read
            // after that without further length checks.
            if (!recvMsg.Body.CanReadBytes(28))
            {
                return false;
            }

            var messageType = (NotificationMessageTypes)recvMsg.Body.ReadInt();
            var messageId = recvMsg.Body.ReadInt();
            long publishId = 0;
            if((messageType & NotificationMessageTypes.HasTime) == NotificationMessageTypes.HasTime)
            {
                publishId = recvMsg.Body.ReadInt64();

            }
            var userId = recvMsg.Body.ReadInt();
            var clientId = recvMsg.Body.ReadInt();
            var orderId = recvMsg.Body.ReadInt();
            var accountId = recvMsg.Body.ReadUnicodeString();
            var time = recvMsg.Body.ReadUnicodeString();
            var text = recvMsg.Body.ReadUnicodeString();

            DateTime messageTime = DateTime.MinValue;
            if(recvMsg.Body.CanReadBytes(4))
            {
                messageTime = recvMsg.Body.ReadUtcDateTime();
            }

            // Only the first element named msg is examined, and its type attribute becomes the
            // subtype. Empty text, a msg without a type, no msg element or any XML error leaves
            // handledMsgSubType false. The message is then logged and not raised.
            if((messageType & NotificationMessageTypes.ServerEvent) == NotificationMessageTypes.ServerEvent)
            {
                var handledMsgSubType = false;
                try
                {
                    // process via Xml Parsing
                    XmlReader reader = null;
                    if(!string.IsNullOrEmpty(text))
                    {
                       reader = XmlReader.Create(new StringReader(text));
                    }
                    if (reader != null)
                    {
                        reader.MoveToContent();
                        while (!reader.EOF)
                        {
                            // find the first <Msg> node
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "msg")
                            {
                                string messageSubType = reader.GetAttribute("type");
                                if (!string.IsNullOrEmpty(messageSubType))
                                {
                                    handledMsgSubType = true;
                                    HandleServerEvent(messageType, messageSubType, messageId, userId, clientId, orderId,
                                        accountId, time, text);
                                }
                                // The loop stops at the first msg element even when it has no type
                                // attribute.
                                break;
                            }

                            reader.Read(); // next node
                        }
                    }
                }
                catch (Exception)
                {
                }

                if(!handledMsgSubType)
                {
                    Log.Error("Unable to decode message SubType out of Xml in ForcedInfoExt Blob message");
                }
            }
            else if ((messageType & NotificationMessageTypes.ClientResponse) == NotificationMessageTypes.ClientResponse)
            {
                // Client responses default to the Open command. Blank text stands for LoginPace;
                // otherwise the text must parse as JSON, and its url, cmd and block keys are
                // looked up ignoring case.
                var treatAsClientResponse = true;
                var hasHtml = false;
                var command = "";
                var url = "";
                var commandType = ClientResponseCommandType.Open;
                if (string.IsNullOrEmpty(text))
                {
                    // Blank text is used to tell the FE to show any required notifications this is the command to tell the FE to Login Pace
                    commandType = ClientResponseCommandType.LoginPace;
                }
                else
                {
                    try
                    {
                        // A JSON value that is not an object keeps the defaults. It is still
                        // raised as a client response with Open and an empty command and url.
                        var o = JsonConvert.DeserializeObject(text) as JObject;
                        if (o != null)
                        {
                            var j = new Dictionary<string, object>(o.ToObject<IDictionary<string, object>>(),
                                StringComparer.InvariantCultureIgnoreCase);

                            var uriStr = j.SafeGetValue("url", null)?.ToString() ?? "";
                            // The url is passed through Uri. A string that Uri rejects throws and
                            // is handled like invalid JSON.
                            var uri = new Uri(uriStr, UriKind.RelativeOrAbsolute);
                            url = uri.ToString();

                            command = j.SafeGetValue("cmd", null)?.ToString() ?? "";
                            // && binds tighter than ||. The result is ShowUrl when cmd is empty
                            // but url is not, or when cmd is ShowUrl in any letter case. Examples:
                            // {"url":"/a"} gives ShowUrl, {"cmd":"showurl"} gives ShowUrl,
                            // {"cmd":"x"} gives Open, and {} stays Open with both values empty.
                            if (string.IsNullOrEmpty(command) && !string.IsNullOrEmpty(url) || (string.Compare(command, "ShowUrl", StringComparison.InvariantCultureIgnoreCase) == 0))
                            {
                                commandType = ClientResponseCommandType.ShowUrl;
                            }
                            else if (!string.IsNullOrEmpty(command))
                            {
                                commandType = ClientResponseCommandType.Open;
                            }

                            // Only the exact string 1 for block marks the message as blocking.
                            var blockFlag = j.SafeGetValue("block", null)?.ToString() ?? "0";
                            hasHtml = blockFlag == "1";
                        }
                    }
                    catch (Exception)
                    {
                        // If invalid json... Ignore and treat as a normal notification
                        treatAsClientResponse = false;
                        commandType = ClientResponseCommandType.Error;
                        Log.Error(
                            "Unable to decode message SubType out of JSON in ForcedInfoExt Blob message");
                    }
                }

                if (treatAsClientResponse)
                {
                    // Block 1 adds Blocking, and ShowUrl adds ForceInfo, so a URL can be shown as
                    // a confirmable user notification.
                    if (hasHtml)
                    {
                        messageType |= NotificationMessageTypes.Blocking;
                    }

                    // It maybe possible that a client response is ShowURL and is to be treated as a user notification, i.e. with a confirm - subsequently opening the page in question.
                    if (commandType == ClientResponseCommandType.ShowUrl)
                    {
                        messageType |= NotificationMessageTypes.ForceInfo;
                    }

                    RaiseForceInfoExt(messageType, messageId, userId, clientId, orderId, accountId, time, text,
                        publishId, command, commandType, url);
                }
                else
                {
                    // After a JSON failure the original text is dropped. A LoginPace with empty
                    // text, command and url is raised instead, but only if no LoginPace has been
                    // raised since the last invalidation.
                    if (!_clientResponseLoginPaceSignaled)
                    {
                        // When an error occurs we should send back the default login pace command.
                        RaiseForceInfoExt(messageType, messageId, userId, clientId, orderId, accountId, time, "", publishId,
                            "", ClientResponseCommandType.LoginPace, "");
                    }
                }
            }
            else
            {
                // regular notification message
                RaiseForceInfoExt(messageType, messageId, userId, clientId, orderId, accountId, time, text, publishId, messageTime: messageTime);
            }

            return true;
        }

        /// <summary>
        /// Reads a URL flag and text once five bytes are available, plus an optional UTC time that
        /// defaults to DateTime.MinValue, and raises them as a plain notification.
        /// </summary>
        private bool OnForceInfo(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.ForceInfoMessage)
            {
                return false;
            }

            if (!recvMsg.Body.CanReadBytes(5))
            {
                return false;
            }

            bool webPageURL = recvMsg.Body.ReadBoolean();
            string text = recvMsg.Body.ReadUnicodeString();
            DateTime messageTime = DateTime.MinValue;
            if (recvMsg.Body.CanReadBytes(4))
            {
                messageTime = recvMsg.Body.ReadUtcDateTime();
            }

            RaiseForceInfo(webPageURL, text, messageTime);

            return true;
        }

        /// <summary>
        /// Passes the message to the trade info support object. Returns false while that object has
        /// not been requested through GetService.
        /// </summary>
        private bool OnTradeBlotterSubscr(MitsMessage recvMsg)
        {
            return _tradeInfoSupport != null && _tradeInfoSupport.TreatMessage(recvMsg);
        }

        /// <summary>
        /// Needs six bytes, skips the first four, reads the server version string and announces it.
        /// </summary>
        private bool OnConnectData(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.ConnectData)
            {
                return false;
            }

            if (!recvMsg.Body.CanReadBytes(6))
            {
                return false;
            }

            recvMsg.Body.SkipBytes(4);
            string loggedInServerVersion = recvMsg.Body.ReadUnicodeString();

            RaiseConnectDataUpdated(new ConnectDataUpdatedEventArgs(loggedInServerVersion));
            return true;
        }

        /// <summary>
        /// Same multipart pattern as the release notes. It stores a read-only wrapper of the DMA
        /// instrument list.
        /// </summary>
        private bool OnForexDmaInstruments(MitsMessage recvMsg)
        {
            if (recvMsg.Type != MessageTypes.ForexDmaInstruments)
            {
                return false;
            }

            if (!recvMsg.Body.CanReadBytes(2)) // Send result, last update
            {
                return false;
            }

            _forexDmaInstrumentList = null;
            var tempInstrumentList = new ForexDmaInstrumentList();
            bool moreData;
            var success = _streamHandler.ReadDataFromMultipartAdoFormat(recvMsg.Body, false, "ForexDmaInstruments", tempInstrumentList,
                           row => new ForexDmaInstrumentInfo(row), out moreData);
            if (!success)
            {
                Log.Error("Connection - Failed to read forex dma info");
                return false;
            }

            if (moreData)
            {
                MoreDataExpected();
            }
            else
            {
                _forexDmaInstrumentList = tempInstrumentList.AsReadOnly(); 
                RaiseForexDmaInstrumentListUpdated();
            }
            return true;
        }
        #endregion Incoming messages

        #region IConnectionControl Members

        /// <summary>
        /// The explicit IConnectionControl members below forward to the base implementation. Only
        /// IsKeyContainerNullOrEmpty adds a state check.
        /// </summary>
        void IConnectionControl.LogOut()
        {
            LogOut();
        }

        string IConnectionControl.DataPath
        {
            get { return DataPath; }
            set { DataPath = value; }
        }

        int IConnectionControl.ErrorCode
        {
            get { return ErrorCode; }
        }

        string IConnectionControl.ErrorText
        {
            get { return ErrorText; }
        }

        ConnectionState IConnectionControl.StatusCode
        {
            get { return StatusCode; }
        }

        bool IConnectionControl.IsLoggedIn
        {
            get { return IsLoggedIn; }
        }

        LoginMode IConnectionControl.LoggedInMode
        {
            get { return LoggedInMode; }
        }

        EncryptionMode IConnectionControl.Encryption
        {
            get { return base.Encryption; }
        }

        bool IConnectionControl.KeyManagementOnly
        {
            get { return base.KeyManagementOnly; }
        }

        bool IConnectionControl.PasswordOnlyMode
        {
            get { return base.PasswordOnlyMode; }
        }

        bool IConnectionControl.KeyMismatch
        {
            get { return base.KeyMismatch; }
        }

        bool IConnectionControl.GenerateNewKeyPair()
        {
            return GenerateNewKeyPair();
        }

        /// <summary>
        /// True when no key container name is set. CheckState runs first.
        /// </summary>
        public bool IsKeyContainerNullOrEmpty
        {
            get
            {
                CheckState();
                return string.IsNullOrEmpty(KeyContainerName);
            }
        }

        bool IConnectionControl.SaveKeyPair(string pinCode, string pathFile)
        {
            return SaveKeyPair(pinCode, pathFile);
        }

        bool IConnectionControl.RestoreKeyPair(string pinCode, string pathFile)
        {
            return RestoreKeyPair(pinCode, pathFile);
        }

        bool IConnectionControl.DetectStrongKey()
        {
            return DetectStrongKey();
        }

        bool IConnectionControl.DeleteKeyPair()
        {
            return DeleteKeyPair();
        }

        /// <summary>
        /// Forwards subscriptions to the base ClientEventException event, which receives non-fatal
        /// handler exceptions from RaiseConnectionEvent.
        /// </summary>
        event EventHandler<ExceptionEventArgs> IConnectionControl.ClientEventException
        {
            add { ClientEventException += value; }
            remove { ClientEventException -= value; }
        }

        #endregion IConnectionControl Members

        #region IConnection Members

        bool IConnection.IsLoggedInStandard
        {
            get { return IsLoggedInStandard; }
        }

        /// <summary>
        /// The getter only checks disposal; the setter runs CheckState. Codes shorter than two
        /// characters are rejected, and others are stored lower-cased in the invariant culture.
        /// Example: EN-GB becomes en-gb, and setting it again does nothing. When logged in, the new
        /// code is sent at once. Otherwise it goes to the server in the next login initiate
        /// message.
        /// </summary>
        public string CultureCode
        {
            get
            {
                CheckNotDisposed();

                return _cultureCode;
            }
            set
            {
                CheckState();

                if (value == null)
                {
                    throw new ArgumentNullException("value", "Invalid Culture Code");
                }
                if (value.Length < 2)
                {
                    throw new ArgumentException("Invalid culture code: '" + value + "'");
                }

                var code = value.ToLower(CultureInfo.InvariantCulture);
                if (code == _cultureCode)
                {
                    return;
                }

                _cultureCode = code;

                if (IsLoggedIn)
                {
                    Send(0, MessageTypes.CultureInfoRequest,
                         new MsgSetCulture(_cultureCode).ToBytes());
                }
            }
        }

        ServerType IConnection.ServerType
        {
            get { return ServerType; }
        }

        AuthenticationTypes IConnection.AuthenticationType
        {
            get
            {
                return base.AuthenticationType;
            }
        }

        AuthenticationMethod IConnection.AuthenticationMethod
        {
            get
            {
                return base.AuthenticationMethod;
            }
        }

        /// <summary>
        /// An empty string is allowed and stored as empty. Other lengths must be 2 to 6, and a code
        /// longer than two characters needs a hyphen at index 2. Examples: en and en-us pass, while
        /// e and enus are rejected. The code is lower-cased, ignored if unchanged, and sent with
        /// LastReleaseNoteId when logged in.
        /// </summary>
        public string LanguageCode
        {
            get
            {
                CheckNotDisposed();

                return _languageCode;
            }
            set
            {
                CheckState();

                if (value == null)
                {
                    throw new ArgumentNullException("value", "Invalid Language Code");
                }
                if (value.Length > 0 && (value.Length < 2 || value.Length > 6))
                {
                    throw new ArgumentException("Invalid Language Code '" + value + "'");
                }
                if (value.Length > 2 && value[2] != '-')
                {
                    throw new ArgumentException("Invalid Language Code '" + value + "'");
                }

                var code = value.ToLower(CultureInfo.InvariantCulture);
                if (code == _languageCode)
                {
                    return;
                }

                _languageCode = code;

                if (IsLoggedIn)
                {
                    Send(0, MessageTypes.SetLanguageRequest,
                         new MsgSetLanguage(_languageCode, LastReleaseNoteId).ToBytes());
                }
            }
        }

        /// <summary>
        /// Has no range or thread check. It is sent with the login message and with each language
        /// change.
        /// </summary>
        public int LastReleaseNoteId
        {
            get
            {
                CheckNotDisposed();

                return _lastReleaseNoteId;
            }
            set
            {
                CheckNotDisposed();

                _lastReleaseNoteId = value;
            }
        }

        int IConnection.UserId
        {
            get { return UserId; }
        }

        int IConnection.ClientId
        {
            get { return ClientId; }
        }

        int IConnection.SessionId
        {
            get { return SessionId; }
        }

        ConnectionSettings IConnection.ConnectionSettings
        {
            get { return ConnectionSettings; }
        }


        /// <summary>
        /// Null until a complete release note list has arrived.
        /// </summary>
        public ReleaseNoteList ReleaseNoteList
        {
            get
            {
                CheckState();

                return _releaseNoteList;
            }
        }

        /// <summary>
        /// Returns null unless the partner has MiFID configuration flags. PartnerInfo never returns
        /// null, because its getter creates a default instance.
        /// </summary>
        public ClientProductAreaList ClientProductAreaList
        {
            get
            {
                CheckState();

                if (PartnerInfo == null || (PartnerInfo.MifidConfiguration == MifidConfigurationFlags.None))
                {
                    return null;
                }

                return _clientProductAreaList;
            }
        }

        public UserAccessInformation UserAccessInformation
        {
            get
            {
                CheckState();

                // Callers never see null. Default stands in until the first row arrives.
                var uai = _userAccessInformation ?? UserAccessInformation.Default;
                return uai;
            }
        }

        public LanguageInfoList LanguageInfoList
        {
            get
            {
                CheckState();

                return _languageInfoList;
            }
        }

        /// <summary>
        /// Hides the closed positions module unless the list is null or empty or a client is in
        /// intraday netting mode. Each read that filters builds a new read-only list.
        /// </summary>
        public ModuleInfoList ModuleList
        {
            get
            {
                CheckState();

                if (_moduleItemList == null || _moduleItemList.Count == 0 || (_clientInformation != null && _clientInformation.AnyClientInIntradayNettingMode))
                {
                    return _moduleItemList;
                }

                var returnedModules = new ModuleInfoList(from m in _moduleItemList where string.CompareOrdinal(m.ModuleName, ClosedPositionsList) != 0 select m).AsReadOnly() ;
                returnedModules.MakeReadOnly();
                return returnedModules;
            }
        }

        /// <summary>
        /// Removes the menu entries that belong to the closed positions module, matched by its Id,
        /// under the same conditions as ModuleList. When the module list has no such module, the
        /// stored menu is returned unchanged.
        /// </summary>
        public MenuItemInfoList MenuItemList
        {
            get
            {
                CheckState();

                if (_menuItemList == null || _menuItemList.Count == 0 || _moduleItemList == null || _moduleItemList.Count == 0 || (_clientInformation != null && _clientInformation.AnyClientInIntradayNettingMode))
                {
                    return _menuItemList;
                }



                var toBeRemovedModule = _moduleItemList.FirstOrDefault(m => string.CompareOrdinal(m.ModuleName, ClosedPositionsList) == 0);
                if (toBeRemovedModule == null)
                {
                    return _menuItemList;
                }

                var returnedMenuItem = new MenuItemInfoList(from m in _menuItemList where toBeRemovedModule.Id != m.ModuleItemId select m);
                returnedMenuItem.MakeReadOnly();
                return returnedMenuItem;
            }
        }

        public int DcAccessGroupId
        {
            get
            {
                CheckState();
                return _dcAccessGroupId;
            }
        }

        /// <summary>
        /// Never returns null. A missing PartnerInfo is replaced with a default instance, which
        /// stays until invalidation or the next customization message.
        /// </summary>
        public PartnerInfo PartnerInfo
        {
            get
            {
                CheckState();
                return _partnerInfo ?? (_partnerInfo = new PartnerInfo());
            }
        }

        public InstrumentTypes PartnerLegalInstruments
        {
            get
            {
                CheckState();
                return PartnerInfo.PartnerLegalInstruments;
            }
        }

        public InstrumentSubTypeMask PartnerInstrumentSubTypeMask
        {
            get
            {
                CheckState();
                return PartnerInfo.PartnerInstrumentSubTypeMask;
            }
        }

        public InstrumentTypes ClientLegalInstruments
        {
            get
            {
                CheckState();
                return _clientLegalInstruments;
            }
        }


        /// <summary>
        /// Combines the partner and client masks through GetClientVisibleInstruments.
        /// </summary>
        public InstrumentTypes ClientVisibleInstruments
        {
            get
            {
                CheckState();

                return GetClientVisibleInstruments(PartnerInfo.PartnerLegalInstruments,
                                                   _clientLegalInstruments);
            }
        }

        #endregion IConnection Members

        #region IConnectionInternal Members
        /// <summary>
        /// Visible types are those legal for both partner and client. If the client mask has any
        /// bit of 160 set, Indices is added to it before the AND. Example: client 32 gives 32 &amp;
        /// 160 = 32, so the result is partner &amp; (32 | Indices). Client 64 gives 64 &amp; 160 =
        /// 0, so the result is partner &amp; 64.
        /// </summary>
        public static InstrumentTypes GetClientVisibleInstruments(InstrumentTypes partnerLegalInstruments,
                                                                  InstrumentTypes clientLegalInstruments)
        {
            if ((clientLegalInstruments & (InstrumentTypes)160) != 0)
            {
                clientLegalInstruments |= InstrumentTypes.Indices;
            }

            return (partnerLegalInstruments) & (clientLegalInstruments);
        }

        bool IConnectionInternal.IsLoggedInStandard
        {
            get
            {
                return IsLoggedInStandard;
            }
        }

        int IConnectionInternal.ClientId
        {
            get
            {
                return ClientId;
            }
        }

        int IConnectionInternal.UserId
        {
            get { return UserId; }
        }

        string IConnectionInternal.DataPath
        {
            get { return DataPath; }
        }

        bool IConnectionInternal.IsLoggedIn
        {
            get { return IsLoggedIn; }
        }

        ITradableInstruments IConnectionInternal.TradableInstruments
        {
            get
            {
                return TradableInstruments;
            }
        }

        #endregion IConnectionInternal Members

        #region IInstrumentDescriptionProvider Members

        /// <summary>
        /// The server URLs below are empty until the app customization message supplies them.
        /// </summary>
        public string ChartServerUrl
        {
            get
            {
                CheckState();
                return _chartServerUrl;
            }
        }

        public string NewsServerUrl
        {
            get
            {
                CheckState();
                return _newsServerUrl;
            }
        }

        public string EquityResearchServerUrl
        {
            get
            {
                CheckState();
                return _equityResearchServerUrl;
            }
        }

        public string PriceAlerterServerUrl
        {
            get
            {
                CheckState();
                return _priceAlerterServerUrl;
            }
        }

        /// <summary>
        /// Uses the server-supplied text for the reason when there is one. When the table is
        /// missing, has no entry or holds an empty text, it falls back to a built-in English text.
        /// Example: MarketClosed with no table gives Market is currently closed, and an undefined
        /// value 999 gives Unspecified error: 999.
        /// </summary>
        public string GetRejectReasonText(RejectReason reason)
        {
            CheckState();
            string text = null;
            if(_rejectReasonTextList != null)
            {
                var rejectText = _rejectReasonTextList.Find(reason);
                if (rejectText != null)
                {
                    text = rejectText.Text;
                }
            }

            if (string.IsNullOrEmpty(text))
            {
                switch (reason)
                {
                    case RejectReason.AllOk:
                        text = "All OK";
                        break;
                    case RejectReason.InvalidIType:
                        text = "Invalid instrument type";
                        break;
                    case RejectReason.InvalidIid:
                        text = "Instrument ID is invalid";
                        break;
                    case RejectReason.InvalidAmount:
                        text = "Invalid amount";
                        break;
                    case RejectReason.InvalidPrice:
                        text = "Invalid strike price";
                        break;
                    case RejectReason.InvalidAmountPrice:
                        text = "Amount cannot be in the same currency as the price";
                        break;
                    case RejectReason.AccountUnderPartner:
                        text = "You are not authorised to trade in this instrument on the selected account";
                        break;
                    case RejectReason.InvalidAccount:
                        text = "Invalid account";
                        break;
                    case RejectReason.InvalidDate:
                        text = "Invalid date";
                        break;
                    case RejectReason.MarketClosed:
                        text = "Market is currently closed";
                        break;
                    case RejectReason.DealerBusy:
                        text = "Dealer is currently busy";
                        break;
                    case RejectReason.DealerUnavailable:
                        text = "Dealer is currently unavailable";
                        break;
                    case RejectReason.TradeMismatch:
                        text = "Request does not match pending trade";
                        break;
                    case RejectReason.OneClickNotAvailable:
                        text = "No valid quote to buy or sell on";
                        break;
                    case RejectReason.RequestTypeNotSupported:
                        text = "Request type not supported";
                        break;
                    case RejectReason.OrderIdNotFound:
                        text = "Requested order ID not found";
                        break;
                    case RejectReason.DealerNoQuote:
                        text = "Dealer cannot provide a quote";
                        break;
                    case RejectReason.DealerCancelsQuote:
                        text = "Dealer cancels quote";
                        break;
                    case RejectReason.AccountChanged:
                        text = "Account was changed";
                        break;
                    case RejectReason.DealerLostConnection:
                        text = "Dealer lost connection";
                        break;
                    case RejectReason.QuoteTimedOut:
                        text = "The quote has timed out. Please request a new tradable price";
                        break;
                    case RejectReason.BusinessRuleViolation:
                        text = "Business rule violation";
                        break;
                    case RejectReason.ClientCancelsQuoteRequest:
                        text = "Client cancels quote request";
                        break;
                    case RejectReason.ClientCancelsQuote:
                        text = "Client cancels quote";
                        break;
                    case RejectReason.ClientCancelsExecute:
                        text = "Client cancels execute";
                        break;
                    case RejectReason.ServerError:
                        text = "Internal server error";
                        break;
                    case RejectReason.InsufficientFunds:
                        text = "You have insufficient cash in the account to make this trade";
                        break;
                    case RejectReason.UserMarginExceeded:
                        text = "Trade would exceed margin limits";
                        break;
                    case RejectReason.BorderlineMarginExceeded:
                        text = "Trade would result in borderline margin";
                        break;
                    case RejectReason.InsufficientCredit:
                        text = "You are selling contracts not owned";
                        break;
                    case RejectReason.TooCloseToMarket:
                        text = "Price is too close to market";
                        break;
                    case RejectReason.ClientCancelsPlace:
                        text = "Client cancels place";
                        break;
                    case RejectReason.ContractSizeTooSmall:
                        text = "Trade contract size is too small";
                        break;
                    case RejectReason.PriceChangedTooMuch:
                        text = "The price has changed too much. Please request a new quote";
                        break;
                    case RejectReason.WrongSidePrice:
                        text = "Price is on wrong side of market";
                        break;
                    case RejectReason.RepeatedTradeOnAutoQuote:
                        text = "Repeated trade on auto quote";
                        break;
                    case RejectReason.TooLateToCancel:
                        text = "It is too late to cancel this order";
                        break;
                    case RejectReason.BrokerOption:
                        text = "Broker Option";
                        break;
                    case RejectReason.DealerBusyNoTrade:
                        text = "Dealer cannot trade at this time";
                        break;
                    case RejectReason.PriceTooFarFromMarket:
                        text = "Limit price is too far from market";
                        break;
                    case RejectReason.MutualFundFundClosed:
                        text = "The fund is closed. No units available";
                        break;
                    case RejectReason.MutualFundFundSixeCloseTOZero:
                        text = "There are not enough units available to meet your request";
                        break;
                    case RejectReason.ShortTradingNotAllowed:
                        text = "Trading Short for selected instrument disabled";
                        break;
                    case RejectReason.TradingIsSuspendedForThisInstrument:
                        text = "Trading is suspended for this instrument";
                        break;
                    case RejectReason.ForexAggregationTradeRejected:
                        text = "Trade request could not be completed at this time";
                        break;
                    case RejectReason.ReorderCancelByUserAlreadySent:
                        text = "Your request to cancel or replace order has already been sent";
                        break;
                    case RejectReason.OrderTimedOut:
                        text = "Order has timed out";
                        break;
                    case RejectReason.TooLateToChange:
                        text = "Too late to change order";
                        break;
                    case RejectReason.NotTradableAtPresent:
                        text = "Not tradable at present";
                        break;
                    case RejectReason.InstrumentInvalidForDirectAcessTrading:
                        text = "Instrument invalid for Direct Access trading";
                        break;
                    case RejectReason.OrderPlacementNotAllowedForBroker:
                        text = "Order placement not allowed for Wholesale Broker Trading clients";
                        break;
                    case RejectReason.CcardInvalidExpiryTime:
                        text = "Credit card is either expired or not yet valid";
                        break;
                    case RejectReason.CcardInvalid:
                        text = "The credit card was rejected because of invalid data";
                        break;
                    case RejectReason.CcardDeclined:
                        text = "The credit card provider declined the transaction";
                        break;
                    case RejectReason.CcardTooManyDeposit:
                        text = "Too many credit card deposits over time";
                        break;
                    case RejectReason.VersionMismatch:
                        text = "RPC call failed - transaction is in unknown state";
                        break;
                    case RejectReason.TooManyOutstandingCashRequests:
                        text = "Too many outstanding cash requests (server busy)";
                        break;
                    case RejectReason.AllocationKeyNotFound:
                        text = "The specific Allocation Key is either inactive or has been deleted";
                        break;
                    case RejectReason.TradeStepViolation:
                        text = "Amount must be equal/larger as the amount in Allocation Key";
                        break;
                    case RejectReason.ResponseTimedOut:
                        text = "Trade size must be above minimum threshold";
                        break;
                    case RejectReason.CloseAllAlreadyClosed:
                        text = "Attempting to close position(s) already closed by CloseAll key";
                        break;
                    case RejectReason.InvalidInstrumentForPositionGeneration:
                        text = "Instrument not supported by the Build-up function";
                        break;
                    case RejectReason.AccountTradeRestricted:
                        text = "Account is trade restricted.  Trades must be placed directly on client accounts";
                        break;
                    case RejectReason.TradeStepBaseViolation:
                        text = "Trade/order size not a multiple of Allocation Key units";
                        break;
                    case RejectReason.DigitalOptionBarrierTooCloseToMarket:
                        text = "Barrier is too close to spot";
                        break;
                    case RejectReason.DigitalOptionExciseInvalid:
                        text = "Exercise not allowed after exercise cut-off time or on last trading day";
                        break;
                    case RejectReason.ClosingOrderExisting:
                        text = "Order to close the net position exist already";
                        break;
                    case RejectReason.FailedLinkedOrder:
                        text = "Order request rejected due to failure for related order";
                        break;
                    case RejectReason.NetOutstandingClosureOrderExisting:
                        text = "Market order for net position instrument exist already";
                        break;
                    case RejectReason.TooMuchTrading:
                        text = "Cannot open in opposite directions, or close more than position currently held";
                        break;
                    case RejectReason.TradingProfileRestricted:
                        text = "The trading profile does not allow placement of this order";
                        break;
                    case RejectReason.OrderAmountLimitExceeded:
                        text = "Order amount is too large";
                        break;
                    case RejectReason.MarketImpactLimitExceeded:
                        text = "Market impact too high";
                        break;
                    // Reasons without a built-in text report their numeric value.
                    default:
                        text = string.Format("Unspecified error: {0}", (int)reason);
                        break;
                }
            }

            return text;
        }
        #endregion IInstrumentDescriptionProvider Members

        #region IForexDmaInstrumentList Members

        /// <summary>
        /// Returns null until the first complete DMA list has been read, and again while a new
        /// transfer is in progress. No state check is made.
        /// </summary>
        public ForexDmaInstrumentList ForexDmaInstrumentList
        {
            get 
            {
                return _forexDmaInstrumentList;
            }
        }

        #endregion
    }
}
