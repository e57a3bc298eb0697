namespace Dalneza.FrontEnd.ClientStation.PriceManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections;

    using Dalneza.FrontEnd.Utils;

    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    /// <summary>
    /// Analagous to a loose combination of ViewModel (UI state) and Model (entire source of data).
    /// </summary>
    public abstract class PriceSubscriptionListBase<T> : NotifyPropertyChangedBase where T : IPriceSubscriptionModelItem
    {
        /// <summary>
        /// The feed fields each item subscribes to.
        /// </summary>
        public abstract TradeFeedField[] DataFieldSubscriptions { get; }

        #region ItemUpdated event

        /// <summary>
        /// Fired when current price change event received from the server relative to any item in the control (scrolled hidden or visible)
        /// Subscribers can be in the Presentation layer (e.g. IEOTicket, till re-architecting)
        /// </summary>
        public event EventHandler<ItemUpdatedEventArgs<T>> ItemUpdated;

        protected void OnItemUpdated(ItemUpdatedEventArgs<T> args)
        {
            // SafeInvoke copes with an event that has no subscribers.
            ItemUpdated.SafeInvoke(this, args);
        }

        #endregion

        /// <summary>
        /// Fire package - the public API for subscribing to update events for one, some or all items in a subscription list,
        /// both those scrolled into view and those not in view. 
        /// </summary>
        public event EventHandler<ItemUpdatedEventArgs<T>> PriceChanged;

        protected void OnPriceChanged(T updatedItem)
        {
            PriceChanged.SafeInvoke(this, new ItemUpdatedEventArgs<T>(updatedItem));
        }


        /// <summary>
        /// Starts empty, never null.
        /// </summary>
        private IEnumerable<T> _itemsInView = new List<T>();

        /// <summary>
        /// Used to create an illusion of dynamically fast loading subscription destinations in a grid list etc.
        /// </summary>
        private static ICollection<T> AsCollection(IEnumerable<T> items)
        {
            return items == null ? null : items as ICollection<T> ?? new List<T>(items);
        }

        public virtual IEnumerable<T> ItemsInView
        {
            get
            {
                return _itemsInView;
            }

            set
            {
                // Skips the assignment and the notice when the new sequence is equivalent to the
                // current one.
                if (Algorithms.AreEquivalent(AsCollection(_itemsInView), AsCollection(value))) { return; }
                _itemsInView = value;
                //Tell the PropertyChanged delegate that we've just changed the collection to point somewhere else
                //This doesn't mean the objects contained within the part of the list in view have all changed, 
                //nor that they are a new data set from what they previously were
                OnPropertyChanged("ItemsInView");
            }
        }

        public abstract IEnumerable<T> AllItems { get; }

        /// <summary>
        /// Controls push update back to subscribees, regardless of whether they are in view or not, allowing the subscribees
        /// to know they are updated even if no longer with us (e.g. while still subscribed during closing period but user already scrolled away,)
        /// or not in view yet (user loaded window quickly, list not filled yet, but updates are coming in that we can read).
        /// </summary>
        public void FirePriceChanged(T item)
        {
            OnPriceChanged(item);
        }
    }
}
