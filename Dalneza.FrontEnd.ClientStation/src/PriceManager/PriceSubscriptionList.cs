/*
 * Holds the price subscription items of one model type and the feed fields subscribed for them.
 * The items are kept in the base class's ItemsInView, so every replacement goes through its
 * equivalence check and change notification. Add and AddRange never change the list in place: each
 * builds a new read-only collection, using Algorithms.Union when items already exist.
 */
namespace Dalneza.FrontEnd.ClientStation.PriceManager
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    public class PriceSubscriptionList<TModelItem> : PriceSubscriptionListBase<TModelItem>, IEnumerable<TModelItem>
        where TModelItem : IPriceSubscriptionModelItem
    {
        private readonly TradeFeedField[] _dataFieldSubscriptions;

        public PriceSubscriptionList(TradeFeedField[] dataFieldSubscriptions)
        {
            this._dataFieldSubscriptions = dataFieldSubscriptions;
            //Expose a new price point list to start
            this.Clear();
        }

        public override TradeFeedField[] DataFieldSubscriptions { get { return _dataFieldSubscriptions; } }

        /// <summary>
        /// Hides the base property with a private setter, so only this class assigns it through
        /// this type. A reference typed as PriceSubscriptionListBase still reaches the base's
        /// public setter.
        /// </summary>
        public new virtual IEnumerable<TModelItem> ItemsInView
        {
            get
            {
                return base.ItemsInView;
            }

            private set
            {
                base.ItemsInView = value;
            }
        }

        /// <summary>
        /// No hidden items are kept here, so all items are just the items in view.
        /// </summary>
        public override IEnumerable<TModelItem> AllItems { get {
            return ItemsInView;
        } }

        public void Clear()
        {
            ItemsInView = new List<TModelItem>();
        }

        /// <summary>
        /// Merges the given items into the items in view.
        /// </summary>
        public void AddRange(List<TModelItem> modelItems)
        {
            if (ItemsInView.Any())
            {
                //When we already have a list, merge the new items into it
                ItemsInView = Array.AsReadOnly(Dalneza.FrontEnd.Utils.Algorithms.Union(ItemsInView, modelItems));
            }
            else
            {
                // List.AsReadOnly wraps the caller's list rather than copying it, so later changes
                // to that list show through.
                ItemsInView = modelItems.AsReadOnly();
            }
        }

        public void Add(TModelItem modelItem)
        {
            if (ItemsInView.Any())
            {
                ItemsInView = Array.AsReadOnly(Dalneza.FrontEnd.Utils.Algorithms.Union(ItemsInView, new[] { modelItem }));
            }
            else
            {
                ItemsInView = Array.AsReadOnly(new[] { modelItem });
            }
        }

        /// <summary>
        /// Each enumerator walks the collection held at the moment it is taken, so a later Add or
        /// Clear does not affect it.
        /// </summary>
        public IEnumerator<TModelItem> GetEnumerator()
        {
            return ItemsInView.GetEnumerator();
        }

        IEnumerator<TModelItem> IEnumerable<TModelItem>.GetEnumerator()
        {
            return ItemsInView.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ItemsInView.GetEnumerator();
        }
    }
}
