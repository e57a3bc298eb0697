/*
 * Holds the price alert rows shown in the alerter grid and keeps them in step with the alert
 * definitions and live prices. Each PriceAlerterModelItem wraps one AlertDefinition, parses its
 * trigger condition to learn the compared price type, and owns an InstrumentPriceData fed by price
 * updates. DistanceToMarketPrice and PercentChangePrice are live views that read the item on each
 * access and hold no values of their own. PriceAlertsList keys items by AlertDefinitionID,
 * reconciles incoming snapshots by updating existing instances in place, and raises ListChanged
 * with the added, removed and updated items before its view property change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.PriceAlerter.SharedCommon;
using Dalneza.FrontEnd.Utils;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;
using Dalneza.Mits2.Communication.Clients;
using System.Timers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Carries the alert row that was clicked to event handlers.
    /// </summary>
    public class AlertClickedEventArgs : EventArgs
    {
        public AlertClickedEventArgs(PriceAlerterModelItem modelItem)
        {
            ModelItem = modelItem;
        }

        public PriceAlerterModelItem ModelItem { get; private set; }
    }

    /// <summary>
    /// One grid row per alert definition, combining the definition, its parsed condition, live
    /// prices and icon and flash state.
    /// </summary>
    public class PriceAlerterModelItem : PriceManager.PriceSubscriptionModelItem, IInstrumentPriceFormattingAware
    {
        #region private fields
        private Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition.BaseCondition _condition;
        private InstrumentPropertyType _instrumentPropertyType;
        private bool _commentWasModified;
        /// <summary>
        /// Counts how many more writes to Flash will be accepted, so a flash burst ends by itself.
        /// </summary>
        private int _flashCounter;
        /// <summary>
        /// Reads _condition through a lambda at access time, so the alert value follows a condition
        /// replaced by UpdateState.
        /// </summary>
        private readonly IPrice _value;
        private InstrumentData _instrumentData;
        /// <summary>
        /// -1 means not yet resolved; SetInstrumentData resets both icon caches to -1 whenever the
        /// instrument changes.
        /// </summary>
        int _imageIndex = -1;
        int _tradeMakerImageIndex = -1;
        private int _tradeMakerRecommendationCount;
        private bool _tradeMakerRecommendationInAlert;
        private string _tradeMakerToolTipText = string.Empty;
        private bool _flashing = false;
        private bool _flash = false;

        #endregion

        /// <summary>
        /// SetInstrumentData must run first, because the distance-to-market check below depends on
        /// the price data it creates. DistanceToMarket is assigned only here, so an item built
        /// without a valid instrument keeps it null.
        /// </summary>
        public PriceAlerterModelItem(AlertDefinition definition, InstrumentData instrumentData)
        {
            SetInstrumentData(instrumentData);
            AlertDefinition = definition;
            _condition = Dalneza.PriceAlerter.SharedCommon.LanguageParser.Language.ParseExpression(definition.TriggerCondition);
            // The compared price type, such as bid or ask, is derived from the parsed condition
            // and drives CurrentValue and the formatters.
            _instrumentPropertyType = Dalneza.PriceAlerter.SharedCommon.LanguageParser.Utility.GetConditionValueType(_condition);
            if (CurrentInstrumentPrice != null)
            {
                // construct distance to market price
                DistanceToMarket = new DistanceToMarketPrice(this);
            }

            _value = new DoublePriceWrapper<PriceAlerterModelItem>(this, o => _condition.Value);
        }

        public int AlertDefinitionID { get { return AlertDefinition.AlertDefinitionID; } }

        public AlertDefinition AlertDefinition { get; private set; }

        public override string AccountID { get { return AlertDefinition.AccountId; } }

        /// <summary>
        /// The subscription id is always the alert id; setting -1 or that same id is accepted and
        /// ignored, any other value throws InvalidOperationException.
        /// </summary>
        public override int SubscriptionId
        {
            get { return AlertDefinitionID; }
            set
            {
                if (value != -1 && value != AlertDefinitionID) throw new InvalidOperationException();
            }
        }

        public override InstrumentData InstrumentData { get { return _instrumentData; } }
        /// <summary>
        /// Assigning the same reference returns early, so cached icon indexes survive. New data
        /// clears both icon caches, and price data is rebuilt only when the data is non-null and
        /// valid; otherwise CurrentInstrumentPrice is left as it was.
        /// </summary>
        private void SetInstrumentData(InstrumentData data)
        {
            if (_instrumentData == data)
                return;

            _tradeMakerImageIndex = _imageIndex = -1;
            _instrumentData = data;
            if (_instrumentData != null && _instrumentData.IsValid)
                CurrentInstrumentPrice = new InstrumentPriceData(InstrumentData);
        }

        public override Mits2.Communication.Clients.ContractParameters ContractParameters { get { return null; } }

        public InstrumentPropertyType Type { get { return _instrumentPropertyType; } }

        public Dalneza.PriceAlerter.SharedCommon.LanguageParser.Language.Operator Condition { get { return _condition.ConditionOperator; } }

        public bool Repeat
        {
            get { return AlertDefinition.IsRecurring; }
            set
            {
                if (AlertDefinition.IsRecurring != value)
                    AlertDefinition.IsRecurring = value;
            }
        }

        public bool Active
        {
            get { return AlertDefinition.Enabled; }
            set
            {
                // The flag is changed through State, not Enabled, and only when the requested
                // value differs.
                if (AlertDefinition.Enabled != value)
                    AlertDefinition.State = value ? AlertState.Enabled : AlertState.Disabled;
            }
        }

        public bool IsCommentModified
        {
            get { return _commentWasModified; }
        }

        public DateTime ExpiryDate { get { return AlertDefinition.ExpiryDate; } }

        public string Comment
        {
            set
            {
                // The modified flag is set only when the text actually changes, and UpdateState
                // clears it again.
                if (AlertDefinition.Description != value)
                {
                    AlertDefinition.Description = value;
                    _commentWasModified = true;
                }
            }
            get { return AlertDefinition.Description; }
        }

        public IPrice Value
        {
            get { return _value; }
        }

        public InstrumentPriceData CurrentInstrumentPrice { get; private set; }

        /// <summary>
        /// Returns the live price matching the condition's type, or null without price data or for
        /// an unhandled type. Percent change gets a new view object on each read.
        /// </summary>
        public IPrice CurrentValue
        {
            get
            {
                if (CurrentInstrumentPrice == null)
                    return null;

                switch (Type)
                {
                    case InstrumentPropertyType.Ask:
                        return CurrentInstrumentPrice.Ask;
                    case InstrumentPropertyType.Bid:
                        return CurrentInstrumentPrice.Bid;
                    case InstrumentPropertyType.Traded:
                        return CurrentInstrumentPrice.LastTraded;
                    case InstrumentPropertyType.PercentChange:
                        return new PercentChangePrice(this);
                    default:
                        return null;
                }
            }
        }

        public IPrice DistanceToMarket { get; private set; }

        public Mits2.Communication.Clients.InstrumentCategory InstrumentCategory
        {
            get { return InstrumentData.InstrumentCategory; }
        }

        public int TradeMakerRecommendationCount
        {
            get { return _tradeMakerRecommendationCount; }
            set { _tradeMakerRecommendationCount = value; }
        }

        public bool TradeMakerRecommendationInAlert
        {
            get { return _tradeMakerRecommendationInAlert; }
            set { _tradeMakerRecommendationInAlert = value; }
        }

        public string TradeMakerToolTipText
        {
            get { return _tradeMakerToolTipText; }
            set { _tradeMakerToolTipText = value; }
        }

        public bool Flashing
        {
            get { return _flashing; }
            set { _flashing = value; }
        }

        public bool Flash
        {
            get { return _flash; }
            // Writes take effect only while the counter is positive and each accepted write uses
            // one step, so after StartFlashing exactly 20 writes change the flash state and later
            // ones are ignored.
            set
            {
                if (_flashCounter > 0)
                {
                    _flash = value;
                    _flashCounter--;
                }
            }
        }

        public int ImageIndex
        {
            get
            {
                // The plain instrument icon is looked up on first read, but cached only for a
                // valid instrument so an unknown-instrument icon is looked up again later.
                int index = _imageIndex;

                if (CurrentInstrumentPrice != null)
                {
                    if (index == -1)
                    {
                        index = UIHelper.GetInstrumentIconIndex(CurrentInstrumentPrice.InstrumentData);

                        // only cache the index if it is not "unknown" instrument index
                        if (CurrentInstrumentPrice.InstrumentData.IsValid)
                        {
                            _imageIndex = index;
                        }
                    }

                    // Without a trade-maker recommendation that is in this alert, the row always
                    // shows the plain icon.
                    if (_tradeMakerRecommendationCount == 0 || !_tradeMakerRecommendationInAlert)
                        return index;

                    if (_tradeMakerImageIndex == -1)
                        _tradeMakerImageIndex = UIHelper.GetInstrumentIconIndex(CurrentInstrumentPrice.InstrumentData, ContractIconType.Small);
                    // While the flash counter runs the icon alternates with _flash between the
                    // trade-maker and plain icon; once it reaches zero the trade-maker icon stays.
                    if (_flashCounter > 0)
                    {
                        if (_flash)
                            return _tradeMakerImageIndex;

                        return index;
                    }
                    return _tradeMakerImageIndex;
                }
                
                // Without price data only a cached index can be returned, which is -1 unless an
                // icon was resolved earlier.
                return _imageIndex;

            }
        }

        public override void ClearCurrentPrice()
        {
            if (CurrentInstrumentPrice != null)
            {
                CurrentInstrumentPrice.ClearPrices();
            }
        }

        public override bool CurrentPriceReceived { get { return CurrentInstrumentPrice != null && CurrentInstrumentPrice.CurrentPriceReceived; } }

        public override void SubscriptionRejected(Mits2.Communication.RejectReason reason)
        {
            UpdatePrice(null);
        }

        public override void UpdatePrice(List<Mits2.Communication.Clients.FeedData> dataList)
        {
            if (CurrentInstrumentPrice != null)
                CurrentInstrumentPrice.Update(dataList);
        }

        /// <summary>
        /// Changed is computed before any field is copied, so it compares old and new state. The
        /// instance keeps its identity, so rows and views holding it see the new condition,
        /// instrument and definition. Returns true only when a field compared by Equals differed.
        /// </summary>
        public bool UpdateState(PriceAlerterModelItem updatedState)
        {
            bool changed = !Equals(updatedState);
            _condition = updatedState._condition;
            // The type is recomputed from the copied condition rather than copied, keeping it
            // consistent with _condition.
            _instrumentPropertyType = Dalneza.PriceAlerter.SharedCommon.LanguageParser.Utility.GetConditionValueType(_condition);
            SetInstrumentData(updatedState.InstrumentData);
            AlertDefinition = updatedState.AlertDefinition;
            _commentWasModified = false;
            return changed;
        }

        public override bool Equals(object obj)
        {
            var otherItem = obj as PriceAlerterModelItem;
            if (otherItem == null) return false;
            return Equals(otherItem);
        }

        private bool Equals(PriceAlerterModelItem otherItem)
        {
            return (
                AccountID == otherItem.AccountID
                && Active == otherItem.Active
                && AlertDefinitionID == otherItem.AlertDefinitionID
                && Comment == otherItem.Comment
                && Condition == otherItem.Condition
                && (InstrumentData == null || otherItem.InstrumentData == null || InstrumentCategory == otherItem.InstrumentCategory)
                && InstrumentData == otherItem.InstrumentData
                && Repeat == otherItem.Repeat
                && Type == otherItem.Type
                );
        }

        /// <summary>
        /// Hashing only on the alert id is consistent with Equals, since equal items always share
        /// that id.
        /// </summary>
        public override int GetHashCode()
        {
            return AlertDefinitionID.GetHashCode();
        }

        public void StartFlashing()
        {
            _flashing = true;
            // Allows 20 Flash writes before the alternating icon settles on the trade-maker icon.
            _flashCounter = 20;
        }

        public int Decimals { get { return _instrumentData.Decimals; } }

        public int DisplayDecimals { get { return _instrumentData.DisplayDecimals; } }
    }

    /// <summary>
    /// Difference between the alert's target value and the current compared price; all other price
    /// details come from the item's CurrentValue, read fresh on each access. For a target of 105.0
    /// and a current ask of 104.2 the value is about 0.8; a None or Problem price type gives NaN.
    /// </summary>
    public class DistanceToMarketPrice : IPrice
    {
        readonly PriceAlerterModelItem _alert;

        public DistanceToMarketPrice(PriceAlerterModelItem alert)
        {
            _alert = alert;
        }

        public double Value
        {
            get
            {
                if (PriceType == Mits2.Communication.Clients.PriceType.None || PriceType == Mits2.Communication.Clients.PriceType.Problem)
                    return Double.NaN;

                return _alert.Value.Value - _alert.CurrentValue.Value;
            }
        }

        public PriceMovement Movement { get { return _alert.CurrentValue.Movement; } }

        public InstrumentData InstrumentData { get { return _alert.CurrentValue.InstrumentData; } }

        public Mits2.Communication.Clients.PriceType PriceType { get { return _alert.CurrentValue.PriceType; } }

        public double Delay { get { return _alert.CurrentValue.Delay; } }

        public MarketSide MarketSide { get { return _alert.CurrentValue.MarketSide; } }

        public bool IsValidValue { get { return _alert.CurrentValue.IsValidValue; } }

        public bool IsValid { get { return _alert.CurrentValue.IsValid; } }

        public int Decimals { get { return _alert.CurrentValue.Decimals; } }

        public int DisplayDecimals { get { return _alert.CurrentValue.DisplayDecimals; } }

        public int DisplayExchangeId { get { return _alert.CurrentValue.DisplayExchangeId; } }

        public PriceAttributes PriceAttributes { get { return _alert.CurrentValue.PriceAttributes; } }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    /// <summary>
    /// Presents the instrument's percent change as a price; its value comes from PercentChanged,
    /// while type, validity and decimals come from the bid or last traded price.
    /// </summary>
    public class PercentChangePrice : IPrice
    {
        private readonly PriceAlerterModelItem _alert;

        public PercentChangePrice(PriceAlerterModelItem alert)
        {
            _alert = alert;
        }

        private FeedPrice CurrentPrice
        {
            get
            {
                // Instruments that support bid and ask take their metadata from the bid, others
                // from last traded; InstrumentData must be an Instrument for this cast.
                var type = PriceAlerterUtils.GetInstrumentType(((Mits2.Communication.Clients.Instrument)_alert.InstrumentData).Type);
                if (PriceAlerterUtils.IsBidAskSupported(type))
                    return _alert.CurrentInstrumentPrice.Bid;
                else
                    return _alert.CurrentInstrumentPrice.LastTraded;
            }
        }

        public double Value
        {
            get
            {
                if (PriceType == Mits2.Communication.Clients.PriceType.None || PriceType == Mits2.Communication.Clients.PriceType.Problem)
                    return Double.NaN;

                return _alert.CurrentInstrumentPrice.PercentChanged;
            }
        }

        /// <summary>
        /// Valid here means only that the value is not NaN, which covers the None and Problem price
        /// types.
        /// </summary>
        public bool IsValidValue { get { return !Double.IsNaN(Value); } }

        public PriceMovement Movement { get { return CurrentPrice.Movement; } }

        public InstrumentData InstrumentData { get { return CurrentPrice.InstrumentData; } }

        public Mits2.Communication.Clients.PriceType PriceType { get { return CurrentPrice.PriceType; } }

        public double Delay { get { return CurrentPrice.Delay; } }

        public MarketSide MarketSide { get { return CurrentPrice.MarketSide; } }

        public bool IsValid { get { return CurrentPrice.IsValid; } }

        public int Decimals { get { return CurrentPrice.Decimals; } }

        public int DisplayDecimals { get { return CurrentPrice.DisplayDecimals; } }

        public int DisplayExchangeId { get { return CurrentPrice.DisplayExchangeId; } }

        public PriceAttributes PriceAttributes { get { return CurrentPrice.PriceAttributes; } }
    }
    
    /// <summary>
    /// Keeps all alert rows in a dictionary keyed by alert id, separate from the base class's
    /// ItemsInView subset.
    /// </summary>
    public class PriceAlertsList : PriceManager.PriceSubscriptionListBase<PriceAlerterModelItem>
    {
        #region Event

        /// <summary>
        /// Event fired after the collection of <see cref="PriceAlerterModelItem" /> has been changed.
        /// </summary>
        public event EventHandler<PriceAlerterListChangedEventArgs> ListChanged;

        protected void OnListChanged(PriceAlerterListChangedEventArgs args)
        {
            // Uses SafeInvoke to raise the event.
            EventsHandlerExtensions.SafeInvoke(ListChanged, this, args);    
        }

        #endregion

        #region Properties

        /// <summary>
        /// The prices an alert row compares with its value: bid, ask, last traded and the percent
        /// change, with their validity and delay.
        /// </summary>
        public override Mits2.Communication.TradeFeedField[] DataFieldSubscriptions { get; } =
        {
            Mits2.Communication.TradeFeedField.Bid, Mits2.Communication.TradeFeedField.Ask,
            Mits2.Communication.TradeFeedField.PriceTypeBid, Mits2.Communication.TradeFeedField.PriceTypeAsk,
            Mits2.Communication.TradeFeedField.LastTraded, Mits2.Communication.TradeFeedField.PercentChanged,
            Mits2.Communication.TradeFeedField.Delay
        };

        /// <summary>
        /// Gets all items, even those that are not currently in the view.
        /// </summary>
        /// <value>The ALL items collection.</value>
        public override IEnumerable<PriceAlerterModelItem> AllItems
        {
            // Returns the dictionary's live value collection, so enumerating it while the list
            // changes can fail.
            get{ return _items.Values;}
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public PriceAlerterModelItem this[int id]
        {
            get { _items.TryGetValue(id, out var item); return item; }
        }

        #endregion

        /// <summary>
        /// Reconciles the list with a full snapshot. Ids present before but absent from the
        /// snapshot are removed; for example current {1, 2, 3} and incoming {2, 4} updates 2, adds
        /// 4 and removes 1 and 3. Existing instances are updated in place, the incoming duplicate
        /// is discarded, and updates are reported only when UpdateState reports a change. A
        /// repeated id in the snapshot updates the item added earlier. The events fire even when
        /// nothing changed.
        /// </summary>
        public void Update(IEnumerable<PriceAlerterModelItem> alerts)
        {
            var existingAlertIds = new List<int>(_items.Keys);
            var addedlerts = new List<PriceAlerterModelItem>();
            var updatedlerts = new List<PriceAlerterModelItem>();
            foreach (var item in alerts)
            {
                existingAlertIds.Remove(item.AlertDefinitionID);

                PriceAlerterModelItem internalItem;
                if (_items.TryGetValue(item.AlertDefinitionID, out internalItem))
                {
                    if (internalItem.UpdateState(item))
                        updatedlerts.Add(internalItem);
                }
                else
                {
                    // New items are added to the dictionary only; ItemsInView is only shrunk in
                    // this method.
                    addedlerts.Add(item);
                    _items[item.AlertDefinitionID] = item;
                }
            }
            var inView = new List<PriceAlerterModelItem>(ItemsInView);
            var removedAlerts = new List<PriceAlerterModelItem>();
            foreach (var alertId in existingAlertIds)
            {
                var alert = _items[alertId];
                inView.Remove(alert);
                _items.Remove(alertId);
                removedAlerts.Add(alert);
            }
            // ItemsInView is reassigned only when removals actually affected the view, so its
            // setter is not triggered needlessly.
            if (inView.Count != ItemsInView.Count())
                ItemsInView = inView;

            OnListChanged(new PriceAlerterListChangedEventArgs(addedlerts, removedAlerts, updatedlerts));
            OnPropertyChanged("ItemsInView");
        }
        
        /// <summary>
        /// Dictionary.Add throws on an id that is already present; items added before that stay in
        /// the dictionary and no event is raised.
        /// </summary>
        public void Add(List<PriceAlerterModelItem> items)
        {
            foreach (var item in items)
            {
                _items.Add(item.AlertDefinitionID, item);
            }
            var eventargs = new PriceAlerterListChangedEventArgs(items, new List<PriceAlerterModelItem>(), new List<PriceAlerterModelItem>());
            OnListChanged(eventargs);
            OnPropertyChanged("ItemsInView");
        }

        public void Remove(List<PriceAlerterModelItem> items)
        {
            var inView = new List<PriceAlerterModelItem>(ItemsInView);
            foreach (var item in items)
            {
                // Matching by id removes the row even when the caller passes a different instance
                // for the same alert; unknown ids are ignored.
                inView.RemoveAll(v => v.AlertDefinitionID == item.AlertDefinitionID);
                _items.Remove(item.AlertDefinitionID);
            }
            if (inView.Count != ItemsInView.Count())
                ItemsInView = inView;
            // The event reports the caller's instances, not the ones that were held in the list.
            var eventargs = new PriceAlerterListChangedEventArgs(new List<PriceAlerterModelItem>(), items, new List<PriceAlerterModelItem>());
            OnListChanged(eventargs);
            OnPropertyChanged("ItemsInView");
        }

        /// <summary>
        /// An unknown id is ignored. A known item is updated in place and reported as updated
        /// whether or not its state changed, followed by an item-updated notification instead of a
        /// view change.
        /// </summary>
        public void Update(PriceAlerterModelItem item)
        {
            PriceAlerterModelItem itemToUpdate;
            _items.TryGetValue(item.AlertDefinitionID, out itemToUpdate);
            if (itemToUpdate != null)
            {
                itemToUpdate.UpdateState(item);
                var eventargs = new PriceAlerterListChangedEventArgs(new List<PriceAlerterModelItem>(), new List<PriceAlerterModelItem>(),
                                                                     new List<PriceAlerterModelItem> { itemToUpdate });
                OnListChanged(eventargs);
                OnItemUpdated(new PriceManager.ItemUpdatedEventArgs<PriceAlerterModelItem>(itemToUpdate));
            }
        }

        #region private fields
        /// <summary>
        /// Keyed by AlertDefinitionID; every add, update and remove in this class goes through this
        /// key.
        /// </summary>
        readonly Dictionary<int, PriceAlerterModelItem> _items = new Dictionary<int, PriceAlerterModelItem>();
        #endregion
    }

    public class PriceAlerterListChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The lists are stored as given, so handlers see the same list objects the caller built.
        /// </summary>
        public PriceAlerterListChangedEventArgs(List<PriceAlerterModelItem> addedItems, List<PriceAlerterModelItem> removedItems,
                                                List<PriceAlerterModelItem> updatedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
            UpdatedItems = updatedItems;
        }

        public List<PriceAlerterModelItem> AddedItems { get; private set; }

        public List<PriceAlerterModelItem> RemovedItems { get; private set; }

        public List<PriceAlerterModelItem> UpdatedItems { get; private set; }
    }
}
