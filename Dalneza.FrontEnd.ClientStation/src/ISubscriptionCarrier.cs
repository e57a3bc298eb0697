namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    ///    Carrier type for a single Subscription-Data object.
    /// </summary>
    /// <typeparam name="TSubscription">Type of the contained Subscription-Data object</typeparam>
    public interface ISubscriptionCarrier<out TSubscription> 
    {
        /// <summary>
        ///    Relevant Subscription-Data object
        /// </summary>
        TSubscription Subscription { get; }
    }
}
