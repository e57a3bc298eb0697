/*
 * Exposes TradeMaker trade ideas as instrument alerts and per-instrument icon state. When the
 * TradeMaker feature is enabled, Initialize subscribes to shell notifications and asks
 * ITradeMakerSupport to refresh the trade idea list with a callback, and it registers with
 * AlertService either way. Each update is compared by Id with the cached _tradeIdeaList to split
 * ideas into added, changed and removed. The cache is then replaced, AlertsChanged is raised once,
 * and StateChanged is raised for every affected idea's instrument. GetAlerts, GetInstrumentState
 * and GetInstrumentOpen all read that cache. A change to the advertising setting re-reports every
 * cached idea as changed, so displayed icons are recomputed.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Types;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    /// <summary>
    /// Registers this class with the client station as the IInstrumentAlertSupport service.
    /// </summary>
    [ClientStationService(ServiceType = typeof(IInstrumentAlertSupport), ImplementationType = typeof(TradeMakerAlertProvider))]
    internal class TradeMakerAlertProvider : ClientStationServiceBase, IInstrumentAlertProvider, IInstrumentStateProvider, IInstrumentAlertSupport
    {
        private ITradeMakerSupport _tradeMakerSupport;
        /// <summary>
        /// Starts empty, so the first update reports every idea as added. For example, three ideas
        /// on the first refresh give three added alerts and no changed or removed ones.
        /// </summary>
        private TradeIdeaList _tradeIdeaList;
        private IShell _shell;

        public TradeMakerAlertProvider()
        {
            _tradeIdeaList = new TradeIdeaList();
        }

        /// <summary>
        /// If the feature is disabled, the cache stays empty and nothing is subscribed, but the
        /// provider is still registered. GetAlerts then yields nothing and every instrument state
        /// is false.
        /// </summary>
        public override void Initialize(IShell shell)
        {
            base.Initialize(shell);
            _shell = shell;

            // Check for TradeMaker feature
            if (shell.IsFeatureEnabled(ClientStationFeature.TradeMaker))
            {
                _shell.Notification += Shell_Notification;
                _tradeMakerSupport = shell.Services.GetService<ITradeMakerSupport>();
                // TradeMakerSupport_TradeIdeaListUpdated is passed as the callback, and the diff
                // runs each time it is invoked.
                _tradeMakerSupport.RefreshTradeIdeaList(TradeMakerSupport_TradeIdeaListUpdated);
            }

            // Register this class with the alert service
            var alertService = shell.Services.GetService<AlertService>();
            if (alertService != null)
            {
                alertService.RegisterAlertProvider(AlertType.TradeMaker, this);
            }
            else
            {
                ClientStation.Log.Error("TradeMakerAlertProvider unable to retrieve AlertService - TradeMaker alerts will not be received.");
            }
        }

        private void Shell_Notification(object sender, NotifyEventArgs e)
        {
            // Only a FeatureChanged notification whose data text is exactly
            // "IsTradeMakerAdvertisingEnabled" is handled here; all other notifications are
            // ignored.
            if (e.EventType == ClientStationEvent.FeatureChanged && e.Data.ToString() == "IsTradeMakerAdvertisingEnabled")
            {
                TradeIdeaList oldTradeIdeas = new TradeIdeaList(_tradeIdeaList);
                var lst = new List<TradeIdea>();
                foreach (TradeIdea idea in oldTradeIdeas)
                {
                    lst.Add(idea);
                }

                // Any TradeMaker icons currently displayed need to be updated accordingly
                OnAlertsChanged(new AlertEventArgs
                {
                    AlertsAdded = ConvertTradeIdeas(new List<TradeIdea>()),
                    AlertsChanged = ConvertTradeIdeas(lst),
                    AlertsRemoved = ConvertTradeIdeas(new List<TradeIdea>())
                });

                foreach (TradeIdea idea in lst)
                {
                    string alertText;
                    int iconIndex;
                    // State is recomputed through GetInstrumentState, which reads the advertising
                    // setting. When advertising is turned off, every instrument therefore reports
                    // no alert and iconIndex -1. An instrument with several ideas receives one
                    // event per idea.
                    bool isAlert = GetInstrumentState(idea.Instrument, out iconIndex, out alertText);
                    var stateArgs = new InstrumentStateEventArgs(idea.Instrument, isAlert, iconIndex, alertText);
                    OnStateChanged(stateArgs);
                }
            }
        }

        /// <summary>
        /// Example: cached ideas with Ids {1, 2}; new list {2', 3}, where 2' has Id 2 but is not
        /// Equal to the old 2. The result is added [3], changed [2'] and removed [1].
        /// </summary>
        private void TradeMakerSupport_TradeIdeaListUpdated(object sender, EventArgs e)
        {
            TradeIdeaList oldTradeIdeas = new TradeIdeaList(_tradeIdeaList);
            TradeIdeaList newTradeIdeas = new TradeIdeaList(_tradeMakerSupport.TradeIdeaList);
            List<TradeIdea> deletedTradeIdeas = new List<TradeIdea>();
            List<TradeIdea> changedTradeIdeas = new List<TradeIdea>();
            List<TradeIdea> addedTradeIdeas = new List<TradeIdea>();

            // Figure out the added trade ideas
            foreach (TradeIdea idea in newTradeIdeas)
            {
                // An idea with the same Id that compares Equal to its old version produces no
                // event at all.
                TradeIdea oldIdea = oldTradeIdeas.Find(idea.Id);
                if (oldIdea == null)
                {
                    // Its an added trade idea
                    addedTradeIdeas.Add(idea);
                }
                else if (!oldIdea.Equals(idea))
                {
                    // Its an updated trade idea
                    changedTradeIdeas.Add(idea);
                }
            }

            // Figure out the deleted trade ideas
            foreach (TradeIdea idea in oldTradeIdeas)
            {
                TradeIdea newIdea = newTradeIdeas.Find(idea.Id);
                if (newIdea == null)
                {
                    // Its a deleted trade idea
                    deletedTradeIdeas.Add(idea);
                }
            }

            // The cache is replaced before the events fire, so handlers that call GetAlerts or
            // GetInstrumentState see the new list. A removed idea's instrument then shows an alert
            // only if another open, unread idea remains for it.
            _tradeIdeaList = newTradeIdeas;
            OnAlertsChanged(new AlertEventArgs
            {
                AlertsAdded = ConvertTradeIdeas(addedTradeIdeas),
                AlertsChanged = ConvertTradeIdeas(changedTradeIdeas),
                AlertsRemoved = ConvertTradeIdeas(deletedTradeIdeas)
            });

            // Removed ideas are included so that their instruments' icons can be cleared.
            foreach (List<TradeIdea> lst in new List<TradeIdea>[] { addedTradeIdeas, changedTradeIdeas, deletedTradeIdeas })
            {
                foreach (TradeIdea idea in lst)
                {
                    string alertText;
                    int iconIndex;
                    bool isAlert = GetInstrumentState(idea.Instrument, out iconIndex, out alertText);
                    var stateArgs = new InstrumentStateEventArgs(idea.Instrument, isAlert, iconIndex, alertText);
                    OnStateChanged(stateArgs);
                }
            }
        }

        private List<AlertDetail> ConvertTradeIdeas(List<TradeIdea> tradeIdeas)
        {
            List<AlertDetail> convertedTradeIdeas = new List<AlertDetail>();
            foreach (TradeIdea idea in tradeIdeas)
            {
                convertedTradeIdeas.Add(ConvertTradeIdea(idea));
            }
            return convertedTradeIdeas;
        }

        /// <summary>
        /// IsRead is true when the RemoveNew bit is set in the idea's UserState. Each alert carries
        /// exactly one instrument and keeps the TradeIdea itself as AlertData.
        /// </summary>
        private AlertDetail ConvertTradeIdea(TradeIdea idea)
        {
            return new AlertDetail
            {
                AlertType = AlertType.TradeMaker,
                IsRead = (idea.UserState & TradeIdeaUserState.RemoveNew) > 0,
                Instruments = new List<Instrument> { idea.Instrument },
                AlertData = idea
            };
        }

        // Alert handlers
        public void AddAlertHandler(List<AlertType> types, EventHandler<AlertEventArgs> handler)
        {
            AlertsChanged += handler;
        }

        public void RemoveAlertHandler(List<AlertType> types, EventHandler<AlertEventArgs> handler)
        {
            AlertsChanged -= handler;
        }

        /// <summary>
        /// The provider serves as its own state provider for TradeMaker and returns null for any
        /// other alert type.
        /// </summary>
        public IInstrumentStateProvider GetStateProvider(AlertType type)
        {
            // All State data is in the trade idea alerts. The alert list 
            // listens for the trade idea events
            if (type == AlertType.TradeMaker)
            {
                return this;
            }
            return null;
        }

        // Alert provider
        public event EventHandler<AlertEventArgs> AlertsChanged;

        private void OnAlertsChanged(AlertEventArgs args)
        {
            AlertsChanged.SafeInvoke(this, args);
        }

        /// <summary>
        /// Read state cannot be changed here; it comes only from each idea's UserState as delivered
        /// by ITradeMakerSupport.
        /// </summary>
        public void MarkRead(AlertDetail detail, bool read)
        {
            throw new NotSupportedException();
        }

        public void MarkRead(AlertType type, Instrument inst, bool read)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The type argument is ignored. A null inst matches every idea. open true keeps Open
        /// ideas, open false keeps Closed ones, and null keeps both. read is compared with the
        /// RemoveNew bit. As an iterator, it reads _tradeIdeaList only when enumerated, not when
        /// called. For example, open=true and read=false yields the open ideas that lack RemoveNew.
        /// </summary>
        public IEnumerable<AlertDetail> GetAlerts(AlertType? type, Instrument inst, bool? open, bool? read)
        {
            foreach (TradeIdea idea in _tradeIdeaList)
            {
                if (inst == null || idea.Instrument == inst)
                {
                    if (open != null)
                    {
                        if (idea.State != (open.Value ? TradeIdeaState.Open : TradeIdeaState.Closed))
                            continue;
                    }

                    if (read == null || read == ((idea.UserState & TradeIdeaUserState.RemoveNew) > 0))
                    {
                        yield return ConvertTradeIdea(idea);
                    }
                }
            }
        }

        /// <summary>
        /// If the instrument lookup returns no data, the module is launched with an empty
        /// instrument list.
        /// </summary>
        public void DoAction(Instrument instrument)
        {
            InstrumentData data = _shell.Instruments.GetInstrument(instrument);
            ModuleParameters moduleParams = new ModuleParameters();
            if (data != null)
            {
                moduleParams.Instruments.Add(data);
            }

            if (_shell != null)
            {
                _shell.LaunchModule("Trade.All.TradeMakerDialog", moduleParams, LaunchState.Normal, null, null);
            }
        }

        // Instrument state provider
        public event EventHandler<InstrumentStateEventArgs> StateChanged;

        private void OnStateChanged(InstrumentStateEventArgs args)
        {            
            StateChanged.SafeInvoke(this, args);
        }
        
        /// <summary>
        /// Matches the module name that DoAction launches.
        /// </summary>
        public string ModuleName
        {
            get { return "Trade.All.TradeMakerDialog"; }
        }

        /// <summary>
        /// Returns true only when advertising is enabled and at least one open idea for the
        /// instrument lacks the RemoveNew bit. Otherwise iconIndex stays -1 and alertText stays
        /// empty. The tooltip is built from all of the instrument's open ideas, including read
        /// ones. The icon is set only when valid InstrumentData can be obtained, so the method can
        /// return true with iconIndex -1.
        /// </summary>
        public bool GetInstrumentState(Instrument instrument, out int iconIndex, out string alertText)
        {
            iconIndex = -1;
            alertText = "";

            if (instrument == null)
            {
                return false;
            }

            bool isAlert = false;
            if (_shell.Settings.IsTradeMakerAdvertisingEnabled)
            {
                List<TradeIdea> ideas = new List<TradeIdea>();

                // Find all the idea with the instrument and that are open.
                // Look for one with new or not seen yet.  If one can be found, it is new.
                foreach (TradeIdea idea in _tradeIdeaList)
                {
                    if (idea.Instrument.Equals(instrument) && idea.State == TradeIdeaState.Open)
                    {
                        ideas.Add(idea);
                        // Check if it has never been read
                        if ((idea.UserState & TradeIdeaUserState.RemoveNew) == 0)
                        {
                            isAlert = true;
                        }
                    }
                }

                if (isAlert)
                {
                    alertText = UIHelper.GetInstrumentTypeTooltipText(ideas, true);
                    InstrumentData data = instrument as InstrumentData;
                    if (data == null)
                    {
                        data = _shell.Instruments.GetInstrument(instrument);
                    }
                    if (data != null && data.IsValid)
                    {
                        iconIndex = UIHelper.GetInstrumentIconIndex(data, ContractIconType.TradeMakerAlert);
                    }
                }
            }

            return isAlert;
        }

        /// <summary>
        /// Ignores both the advertising setting and read state; any one open idea for the
        /// instrument is enough.
        /// </summary>
        public bool GetInstrumentOpen(Instrument instrument)
        {
            if (instrument != null)
            {
                // Find one that is open
                foreach (TradeIdea idea in _tradeIdeaList)
                {
                    if (idea.State == TradeIdeaState.Open && idea.Instrument.Equals(instrument))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Unsubscribes from shell notifications, then calls UnsubscribeAll on the support service
        /// before disposing it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_shell != null)
                {
                    _shell.Notification -= Shell_Notification;
                }

                if (_tradeMakerSupport != null)
                {
                    _tradeMakerSupport.UnsubscribeAll(this);
                    ((IDisposable)_tradeMakerSupport).Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
