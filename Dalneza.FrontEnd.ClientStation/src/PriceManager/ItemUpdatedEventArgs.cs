namespace Dalneza.FrontEnd.ClientStation.PriceManager
{
    using System;

    /// <summary>
    /// EventArgs specifically to use with PriceChanged.  Allows us to send a strongly-typed price fanout of the latest item updated.
    /// </summary>
    public class ItemUpdatedEventArgs<T> : EventArgs where T:IPriceSubscriptionModelItem
    {
        public T UpdatedItem { get; private set; }

        /// <summary>
        /// Carries the item that changed; the item is not checked for null.
        /// </summary>
        public ItemUpdatedEventArgs(T t)
        {
            this.UpdatedItem = t;
        }
    }
}
