using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Enums;
using ServerType = Dalneza.Mits2.Communication.ServerType;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>An IConnection exposes all information about a completed connection.</summary>
    /// <remarks>This includes that all information about logon must be available.If user login is skipped via the
    /// logon password the IConnection state still needs to be initialized property.</remarks>
    public interface IConnection : INotifyConnectionStateChange
    {
        /// <summary>Returns true when logged in to the trading server in standard mode (connected to main server).</summary>
        bool IsLoggedInStandard { get; }

        /// <summary>The ServerType (Development/Test/Production) currently connected to.</summary>
        /// <seealso cref="Dalneza.Mits2.Communication.ServerType"/>
        ServerType ServerType { get; }

        /// <summary>Returns the current authentication type.</summary>
        /// <seealso cref="Dalneza.Mits2.Communication.AuthenticationTypes"/>
        /// <remarks>Unauthenticated, Authenticated</remarks>
        AuthenticationTypes AuthenticationType { get; }

        /// <summary>Returns the current authentication method.</summary>
        /// <seealso cref="Dalneza.Mits2.Communication.AuthenticationMethod"/>
        /// <remarks>undefined, Password, OAuthAdmin, OAuthWeb, OAuthOsf, OAuthPassword, OAuthServerFlow, OAuthClientFlow, OAuthCode, OAuthWebModal</remarks>
        AuthenticationMethod AuthenticationMethod { get; }

        /// <summary>The user id for the current user.</summary>
        int UserId { get; }

        /// <summary>The client id for the current user.</summary>
        int ClientId { get; }

        /// <summary>The current SessionID.</summary>
        int SessionId { get; }

        /// <summary>The ConnectionSettings used to establish the current connection.</summary>
        ConnectionSettings ConnectionSettings { get; }

        /// <summary>A collection of partner attributes. type, name, parentName, id, parentId, edition, partnerLegalInstruments, partnerInstrumentSubTypeMask, defaultCulture </summary>
        PartnerInfo PartnerInfo { get; }

        /// <summary>A bit-mask of the instrument tradetypes that can be traded by the account (Partner enabled).</summary>
        InstrumentTypes PartnerLegalInstruments { get; }

        /// <summary>A bit-mask of the Instrument SubTypes the partner has enabled.</summary>
        InstrumentSubTypeMask PartnerInstrumentSubTypeMask { get; }

        /// <summary>A bit-mask of the Instrument TradeTypes that can be traded by the client (Client specific setup).</summary>
        InstrumentTypes ClientLegalInstruments { get; }

        /// <summary>A bit-mask of the Instrument TradeTypes that can be shown by the client. Market data for these instruments will be loaded, and can be seen by the client.</summary>
        InstrumentTypes ClientVisibleInstruments { get; }

        /// <summary>The UserRoleId for the current user.</summary>
        int DcAccessGroupId { get; }

        /// <summary> The ChartServer Url.</summary>
        string ChartServerUrl { get; }

        /// <summary> The NewsServer Url.</summary>
        string NewsServerUrl { get; }

        /// <summary> The PriceAlertRequest Protocol Server Url.</summary>
        string PriceAlerterServerUrl { get; }

        /// <summary> The EquityResearch Server Url.</summary>
        string EquityResearchServerUrl { get; }

        /// <summary>Returns the reject reason as human-readable string in the current text culture.</summary>
        string GetRejectReasonText(RejectReason reason);

        /// <summary>Will request the update of ClientProductAreaList from the server, which in turn will update the dll via the normal RLRF. Can be use to trigger manual reload of product areas on product 1 channel.</summary>
        void RequestClientProductAreaDataUpdate();

        /// <summary>The ForexDmaInstrumentList collection of Uics of instruments traded in an A-Book model.</summary>
        ForexDmaInstrumentList ForexDmaInstrumentList { get; }

        /// <summary>The list of module information.</summary>
        ModuleInfoList ModuleList { get; }

        /// <summary>The list of menu items.</summary>
        MenuItemInfoList MenuItemList { get; }

        /// <summary>
        /// Marshalling target for raising events on the caller's thread, in the standard
        /// ISynchronizeInvoke manner; null means handlers run on the raising thread.
        /// </summary>
        ISynchronizeInvoke SynchronizingObject { get; }

        /// <summary>
        /// Reports back to the server how the user acted on a client message, with a numeric
        /// parameter and free text for the log entry.
        /// </summary>
        void LogClientMessageResponse(ClientMessageType messageType, ClientMessageAction action, int logParam, string logText);

        /// <summary>
        /// Tells the server a server event message has been seen; the log type and parameters
        /// describe the entry to record.
        /// </summary>
        void ServerEventMessageSeen(ServerEventMessage message, LogType logType, string[] logParameters);

        /// <summary>The list of products available for a client.</summary>
        ClientProductAreaList ClientProductAreaList { get; }

        /// <summary>Occurs when a server event message is received.</summary>
        event EventHandler<ServerEventMessageEventArgs> ServerEventMessageReceived;
    }
}
