using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>   The ITrade API is accessed by dealing apps that need to set up in order to receive market prices to show to clients. Symbol code for instrument is needed.</summary>
    public interface ITrade : INotifyConnectionStateChange, IDisposable
    {
        /// <summary>This event is invoked whenever there is an change to either price values or status values received from the market data system.</summary>
        event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;

        /// <summary>
        /// Detaches from the current instrument; needed before EnableMarketDepth can be changed.
        /// </summary>
        bool SetNoInstrument();

        /// <summary> This API will inform the market data system of last topic needs of the module object ( this ).
        /// This method filters update events, i.e. subscribes to a limited set of the fields.
        /// If there are no changes to a given quote then no events are triggered.
        /// The default is that those fields used at checkin time are those being subscribed to. </summary>
        bool SetFieldSubscription(TradeFeedSubscriptionOptions options, IEnumerable<TradeFeedField> fields);
        /// <summary> Gets or sets a flag telling whether level 2 data should be requested.<br/>
        /// This property can only be changed when not connected to an instrument, i.e. in a 'no-instrument'-state.<br/>
        /// Default value: <code>FALSE</code>. </summary>
        /// <remarks> This property can only be changed when not connected to an instrument, i.e. in a 'no-instrument'-state. </remarks>
        bool EnableMarketDepth { get; set; }

        /// <summary>
        /// Why the last requested instrument was rejected; read after InvalidInstrument is raised.
        /// </summary>
        RejectReason InstrumentRejectReason { get; }
        
        /// <summary>This event is raised when an invalid instrument is requested.</summary>
        event EventHandler<RejectedEventArgs> InvalidInstrument;
    }
}
