/*
 * Tracks which subscribed instruments have active trade ideas and decides when a change in them
 * should raise an alert. AddSubscription seeds an entry per instrument, fetches the current list
 * and registers for live updates. Both the fetched lists and the live updates go through
 * UpdateTradeMakerInfos, which compares each new list with the stored one and calls SendUpdate
 * when the change qualifies. The state queries read the stored entry to choose the icon, tooltip,
 * alert flag and open flag. Dispose and ClearSubscriptions drop the live registrations again.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
	/// Tracks InstrumentData instances that have trade ideas attached.
	/// </summary>
	public class TradeMakerAlerter : InstrumentAlerterBase<TradeMakerInfo, InstrumentData>, ITradeMakerAlerter
	{
        /// <summary>
        /// Stays null unless the AllowTradingDisabling feature is enabled, and every use checks for
        /// null. Without the feature, no trade ideas are fetched or subscribed, and subscriptions
        /// only reach the base class.
        /// </summary>
        ITradeMakerSupport _trademakerSupport;
        readonly IShell _shell;
        /// <summary>
        /// Holds at most one entry per instrument as matched by InstrumentCondition, because
        /// UpdateTradeMakerInfos updates a match in place and adds only when none is found. The
        /// base class reads it through InfoCollection.
        /// </summary>
        readonly List<TradeMakerInfo> _infoCollection = new List<TradeMakerInfo>();

        public TradeMakerAlerter(IShell shell, IServiceProviderExt serviceProvider)
            : base(serviceProvider, true)
        {
            if (shell == null)
            {
                throw new ArgumentNullException("shell");
            }
            _shell = shell;
            // On by default, so a refreshed list with no new and no vanished ideas still raises an
            // update.
            NotifyOnUpdateToo = true;
		    // Removed again in Dispose, so the shell does not keep calling a disposed alerter.
		    _shell.Notification += Shell_Notification;
            if (shell.IsFeatureEnabled(ClientStationFeature.AllowTradingDisabling))
            {
                _trademakerSupport = serviceProvider.GetService<ITradeMakerSupport>();
            }
        }

        void Shell_Notification(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.SettingChanged:
                    // Only this setting matters here, because OnDoGetInstrumentState gates every
                    // alert on IsTradeMakerAdvertisingEnabled. Changing it must therefore refresh
                    // every instrument.
                    if (e.Data.ToString() == "IsTradeMakerAdvertisingEnabled")
                    {
                        SendUpdates();
                    }
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_trademakerSupport != null)
                {
                    // Unsubscribing before disposing stops live callbacks into this object.
                    // Setting the field to null makes later Remove or Clear calls skip the support
                    // object.
                    _trademakerSupport.UnsubscribeAll(this);
                    _trademakerSupport.Dispose();
                    _trademakerSupport = null;
                }

                if (_shell != null)
                {
                    _shell.Notification -= Shell_Notification;
                }
            }

            base.Dispose(disposing);
        }

        protected override IList<TradeMakerInfo> InfoCollection
        {
            get { return _infoCollection; }
        }

		/// <summary>
		/// Adds instrument to the list of subscribed instruments
		/// </summary>
		/// <returns>true if added, false otherwise</returns>
		public override bool AddSubscription(InstrumentData instrument)
		{
            // Null or non-tradable instruments are rejected before the base class sees them, so
            // they are never subscribed.
            if (instrument == null || !TradeMakerHelper.IsInstrumentOkForTm(instrument))
			{
				return false;
			}

            // Worked out before base.AddSubscription runs, so the fetch and registration happen
            // only the first time an instrument is added. Repeated calls go straight to the base
            // class.
            bool added = !AlreadySubscribedTo(instrument);
			if (added && _trademakerSupport != null)
			{
				// When no entry exists yet, the first call stores one as Unknown with an empty
				// list. The second call then finds it and marks it None, alerting only if the
				// fetched list has active ideas. A DataException from either step is swallowed and
				// keeps whatever was stored by then.
				try
				{
					// initialize the list with some rudimentary tradable items
					UpdateTradeMakerInfos(instrument, null, TradeIdeaUpdateType.Unknown);

					// try to get the "live" TradeIdeas
                    TradeIdeaList list = _trademakerSupport.GetTradeIdeaList(instrument);
					UpdateTradeMakerInfos(instrument, list, TradeIdeaUpdateType.None);
				}
				catch (System.Data.DataException)
				{
					// ignore
				}

                // Kept in its own try, so the live registration is attempted even when the initial
                // fetch failed. Non-critical errors are logged and the instrument is still passed
                // to the base class.
                try
                {
                    // subscribe to the live feed of TradeIdeas
                    _trademakerSupport.RefreshTradeIdeaList(instrument, TradeMakerSupport_TradeIdeaListUpdated);
                }
                catch (Exception ex)
                {
                    if (ex.IsCriticalException()) throw;
                    ClientStation.Log.Error("Failed to register the instrument for subscription", ex);
                }
			}
			return base.AddSubscription(instrument);
		}

		/// <summary>
		/// Removes the specified instrument from the list of subscribed instruments
		/// </summary>
		/// <returns>true if removed, false otherwise</returns>
		public override bool RemoveSubscription(InstrumentData instrument)
		{
            if (_trademakerSupport != null)
            {
                // The stored entry stays in _infoCollection. If the instrument is added again, it
                // is found and compared against its old list instead of being seeded as Unknown.
                _trademakerSupport.UnsubscribeTradeIdeaListUpdated(instrument,
                    TradeMakerSupport_TradeIdeaListUpdated);
            }

		    return base.RemoveSubscription(instrument);
		}

		/// <summary>
		/// Clears the list of subscribed instruments (removes all)
		/// </summary>
		public override void ClearSubscriptions()
		{
            if (_trademakerSupport != null)
            {
                // Drops every live registration this alerter made, whichever instruments they were
                // for.
                _trademakerSupport.UnsubscribeAll(this);
            }
			base.ClearSubscriptions();
		}

		/// <summary>
		/// Defines whether to send an event for the "Updated" type change
		/// </summary>
		public bool NotifyOnUpdateToo { get; set; }

		/// <summary>
		/// Defines whether an instrument seen for the first time sends an event too
		/// </summary>
		public bool SendUpdateWhenAdding { get; set; }

	    /// <summary>
		/// Opens the tradeMaker module 
		/// </summary>
		/// <param name="instrument"></param>
		public void LaunchTradeMaker(InstrumentData instrument)
		{
			ModuleParameters moduleParameters = new ModuleParameters();

			// A null instrument still launches the module, just with an empty instrument list.
			if (instrument != null)
				moduleParameters.Instruments.Add(instrument);

		    if (_shell != null)
		    {
		        _shell.LaunchModule("Trade.All.TradeMakerDialog",
		                           moduleParameters,
		                           LaunchState.ActivateExactMatchOrCreateNewInstance,
		                           null,
		                           null);
		    }
		}
		#region Events Handling

		private void TradeMakerSupport_TradeIdeaListUpdated(object sender, TradeIdeasUpdatedEventArgs e)
		{
            // Updates arrive with an Instrument that is resolved through the shell. Invalid or
            // non-tradable results are ignored, and an instrument without an entry is stored as
            // New.
            InstrumentData instrument = _shell.Instruments.GetInstrument(e.Instrument);
            if (instrument.IsValid && TradeMakerHelper.IsInstrumentOkForTm(instrument))
            {
                UpdateTradeMakerInfos(instrument, e.List, TradeIdeaUpdateType.New);
            }
		}
		#endregion

		/// <summary>
		/// 
		/// </summary>
		/// <param name="instrument"></param>
		/// <param name="list"></param>
		/// <param name="updateTypeOnNew"></param>
		private void UpdateTradeMakerInfos(InstrumentData instrument,TradeIdeaList list, TradeIdeaUpdateType updateTypeOnNew)
		{
            // Never null: a null list becomes empty, so the Count checks and loops below need no
            // guard.
            TradeIdeaList ourIdeaList = FilterForActive(list);
			bool foundOurInfo = false;
            bool sendUpdate = false;
			// Stops at the first matching entry, so each call updates at most one entry.
			foreach (TradeMakerInfo info in _infoCollection)
			{
				if (InstrumentCondition(info.Instrument, instrument))
				{
					// Unknown is the seed state from AddSubscription. The first real list only
					// moves it to None and alerts if that list has active ideas.
					if (info.UpdateType == TradeIdeaUpdateType.Unknown)
					{
						info.UpdateType = TradeIdeaUpdateType.None;
                        sendUpdate = ourIdeaList.Count > 0;
					}
					else
					{
						// Set when any new id is missing from the old list. For example, old ids
						// {1,2} and new ids {2,3} give New, because 3 is not found; new ids {2}
						// give no new idea.
						bool hasNew = false;
                        foreach (TradeIdea newIdea in ourIdeaList)
						{
							hasNew = true;
							foreach (TradeIdea oldIdea in info.TradeIdeaList)
							{
								if (newIdea.Id == oldIdea.Id)
								{
									hasNew = false;
									break;
								}
							}
							if (hasNew)
							{
								break;
							}
						}
						if (hasNew)
						{
							info.UpdateType = TradeIdeaUpdateType.New;
							sendUpdate = true;
						}
						else
						{
							// Deleted only when every active idea vanished: old {1} with new {}
							// gives Deleted, while old {} with new {} falls through to Updated.
							if (info.TradeIdeaList.Count > 0 && ourIdeaList.Count == 0)
							{
								info.UpdateType = TradeIdeaUpdateType.Deleted;
								sendUpdate = true;
							}
							else
							{
								info.UpdateType = TradeIdeaUpdateType.Updated;
                                sendUpdate = this.NotifyOnUpdateToo;
							}
						}
					}
					// Replaced only after the comparison, so the next update is compared against
					// this list.
					info.TradeIdeaList = ourIdeaList;
					foundOurInfo = true;
					break;
				}

			}
			// Instruments seen for the first time get updateTypeOnNew and raise an update event
			// only when SendUpdateWhenAdding is set.
			if (!foundOurInfo)
			{
                TradeMakerInfo info = new TradeMakerInfo(instrument, ourIdeaList, updateTypeOnNew);
				_infoCollection.Add(info);
                sendUpdate = SendUpdateWhenAdding;
			}
            if (sendUpdate)
            {
                SendUpdate(instrument);
            }
		}

	    private static TradeIdeaList FilterForActive(TradeIdeaList list)
	    {
	        // Only ideas in state Active are kept, so ideas in any other state count as absent
	        // when comparing ids.
	        TradeIdeaList ourIdeaList = list != null 
                                            ? list.FindAll(ti => ti.State == TradeIdeaState.Active)
                                            : new TradeIdeaList();

            return ourIdeaList;
	    }

	    protected override string GetModuleName()
		{
			// Must match the module name used in LaunchTradeMaker.
			return("Trade.All.TradeMakerDialog");
		}

		protected override void OnDoAction(Instrument instrument)
		{
            InstrumentData instr = _shell.Instruments.GetInstrument(instrument);
		    LaunchTradeMaker(instr);
		}
		
		protected override bool OnDoGetInstrumentState(Instrument instrument, out int iconIndex, out string alertText)
		{
			bool showAlert = false;

			// These defaults are returned unchanged when instrument is null.
			iconIndex = -1;
			alertText = "";


			if (instrument != null)
			{
			    InstrumentData instr = _shell.Instruments.GetInstrument(instrument);
				// The icon is chosen whether or not an alert is shown.
				iconIndex = UIHelper.GetInstrumentIconIndex(instr, ContractIconType.TradeMaker);
                TradeMakerInfo info = GetFirstInfoObject(instr);
			    if (info != null && info.TradeIdeaList.Count > 0)
			    {
                    alertText = UIHelper.GetInstrumentTypeTooltipText(info, true);
                    foreach (TradeIdea idea in info.TradeIdeaList)
                    {
                        // One idea without the Seen bit is enough; for example, of three ideas
                        // with only two seen, the third triggers the alert.
                        if ((idea.UserState & TradeIdeaUserState.Seen) == 0)
                        {
                            showAlert = true;
                            break;
                        }
                    }
                }
			}

            // An unseen idea alone is not enough: with advertising disabled the method always
            // returns false, though iconIndex and alertText are still filled.
            return showAlert && _shell.Settings.IsTradeMakerAdvertisingEnabled;
		}

		protected override bool OnDoGetInstrumentOpen(Instrument instrument)
		{
			bool bIsOpen = false;

			if (instrument != null)
			{
			    InstrumentData instr = _shell.Instruments.GetInstrument(instrument);
                TradeMakerInfo info = GetFirstInfoObject(instr);
			    // Open means at least one active idea is stored, whether or not it has been seen.
			    if (info != null && info.TradeIdeaList.Count > 0)
			    {
			        bIsOpen = true;
			    }
			}
			return bIsOpen;
		}

		protected override void OnSomethingChanged(InstrumentData instrument, TradeMakerInfo data)
		{
            base.OnSomethingChanged(instrument, data);
			// Runs after the base handling, so the base's own change processing finishes before
			// the state change is raised.
			OnStateChanged(instrument);
		}
	}
}
