using System;
using Dalneza.Mits2.Communication;
using Dalneza.FrontEnd.ClientStation;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Defines a set of read-only informaton that can be loaded from a settings file or dialog.
    /// </summary>
    public interface ISettings
    {
        
        /// <summary>
        /// Gets the address to the API Server.
        /// </summary>
        string Host { get; }
        /// <summary>
        /// Gets port number to the API Server.
        /// </summary>
        int PortNumber { get; }
        /// <summary>
        /// Gets type of connection to the API Server; TLS/SSL or plain-text.
        /// </summary>
        ConnectionType ConnectionType { get;  }
        /// <summary>
        /// Provides any proxy connection information
        /// </summary>
        ProxyInfo HttpProxy { get; }
        /// <summary>
        /// Setting to detect what proxy setup is recommended for this host.
        /// </summary>
        ProxyDetectionMethod HttpProxyDetectionMethod { get; }

        /// <summary>
        /// The fonts size for fonts in Client Station (currently only implemented in xml-files)
        /// </summary>
        int TextSize { get; }

        /// <summary>
        /// Setting what time-zone DateTime objects should be displayed as.
        /// </summary>
        bool DisplayDateTimeInLocalZone { get; }

        /// <summary>
        /// Setting for if a small popup window over chat bar should be shown when a new message is received.
        /// </summary>
        bool ChatNotificationShowWindow { get; set; }

        /// <summary>
        /// Setting for if a notification sound should be played when a new chat message is received.
        /// </summary>
        bool ChatNotificationPlaySound { get; set; }

        /// <summary>
        /// Remembers whether the user collapsed the chat disclaimer, so it stays collapsed across
        /// sessions.
        /// </summary>
        bool ChatDisclaimerCollapsedByUser { get; set; }

        /// <summary>
        /// Provides the language to be used for localization, spell check and grammer suggestions checks, in the form (lower case three letter string) xxx.
        /// </summary>
        string DefaultLanguageCode { get; }

        /// <summary>
        /// Statistics usage settings.
        /// </summary>
        bool StatisticsEnabled {get;set;}

        /// <summary>
        /// Gets folder used for module saves and lists.
        /// </summary>
        string GetApplicationDataFolder();
        /// <summary>
        /// Gets the local generic folder for Client Station application data.
        /// </summary>
        /// <returns></returns>
        string GetLocalGenericApplicationDataFolder();

        /// <summary>
        /// Provides the special option <see cref="SkipAutoStart"/>-option for a particular module
        /// </summary>
        bool GetAutoStartSkip(ModuleItem item);

        /// <summary>
        /// Sets special option <see cref="SkipAutoStart"/>
        /// </summary>
        void SetAutoStartSkip(ModuleItem item, bool skip);
        /// <summary>
        /// Trading safety settings (two-step requirement for market orders, stop loss orders etc)
        /// </summary>
        TradingSafetyFlags TradingSafetySettings { get; }
        /// <summary>
        /// Boolean of setting for if amount interface should be the MetaTrader inspired 
        /// alternative user input alternative.
        /// </summary>
        /// <remarks>
        /// Replaces previous "Setting for if Metatrader-like column layout of the QuotesRetriever module should be used.
        /// </remarks>
        bool AmountUseClassic { get; }
        /// <summary>
        /// Enables the Bid/Ask columns for the FX Quote Retriever (outside of the Metatrader Quotes module).
        /// In order for this to be valid, you also need Amount useclassic to be set to false.
        /// </summary>
        bool ShowForexSpread { get; }
        /// <summary>
        /// Defines how instruments should be presented in general in the module settings and trading.
        /// </summary>
        InstrumentDisplayMode InstrumentDisplayMode { get; }

        /// <summary>
        /// Signals whether the agreement of the ”read and accept” trademaker agreement contract for advertisement has been accepted.
        /// </summary>
        bool IsTradeMakerDisclaimerAccepted( int userId );
        /// <summary>
        /// Gives whether the agreement of the ”read and accept” trademaker agreement contract for advertisement has been accepted.
        /// </summary>
        void SetTradeMakerDisclaimerAccepted( int userId );
        /// <summary>
        /// Whether Trade Maker Advertising is in use.
        /// </summary>
        bool IsTradeMakerAdvertisingEnabled { get; }
        /// <summary>
        /// Defines whether or not the advertising in Trade Maker is animated, bounces advertisements one of top or bottom, or stay still in middle.
        /// </summary>
        TradeMakerAdvertisingAnimation TradeMakerAdvertisingAnimation { get;  }
        /// <summary>
        /// Defines whether Client Station is operating in demo, simulation or production trading mode/environment in the API server backend.
        /// </summary>
        EnvironmentMode EnvironmentMode { get; }
        /// <summary>
        /// True if the <see cref="EnvironmentMode"/> has been switched.
        /// </summary>
        bool MitsEnvironmentHasBeenSwitched { get;  }
        /// <summary>
        /// The url of the account service end point for user authentication.
        /// </summary>
        string AuthenticationServiceUrl { get; }
        /// <summary>
        /// The url of the fallback, or "backup" account service end point for authentication.
        /// </summary>
        string FallbackAuthenticationServiceUrl { get; }
        /// <summary>
        /// Gives the authentication url currently in use.
        /// </summary>
        string ActiveAuthenticationServiceUrl { get; }
        /// <summary>
        /// Setting for use for externally authenticated though federation supporting logins (in contrast to "normal" username/password logins).
        /// </summary>
        bool IsFederated { get; }
        /// <summary>
        /// Id of the partnerplatform if any (zero is both not configured or unknown).
        /// </summary>
        int PartnerPlatformId { get; }
        /// <summary>
        /// Requests that the fallback Authentication url should be preferred in use.
        /// </summary>
        bool ForceFallbackAuthenticationServiceUrl { get; }
        /// <summary>
        /// Tells if a configuration would prefer using Add colors instead of normal alternative colors.
        /// </summary>
        bool UseSecondAlternativePriceColors { get; }
    }
}
