/*
 * Holds the connection settings for the AM feed: server address, port, per-connection object
 * limit, timestamp adjustment and login details. The shorter constructor chains to the full one
 * with SessionTokenAuthType.None and a null user ID and cookie, so it needs at least one
 * credential. The full constructor validates its input and throws ConfigurationException before
 * any property is assigned. Properties have private setters, so values cannot change after
 * construction.
 */
using System.Collections.Generic;
using News.Common;
using News.Feed.Common.Exception;

namespace News.Feed.Common
{
    public class AMConnectionSettings
    {
        public string ServerAddress { get; private set; }
        public string PortNumber { get; private set; }
        public int MaxNumberOfObjectsPerConnection { get; private set; }
        public int TimestampAdjustmentMinutes { get; private set; }
        public bool TimestampObservesDaylightSaving { get; private set; }
        public IList<AMCredential> Credentials { get; private set; }
        public SessionTokenAuthType AuthenticationType { get; private set; }
        public string UserId { get; private set; }
        public string SessionCookie { get; private set; }

        public AMConnectionSettings(string serverAddress, 
            string portNumber, 
            int maxNumberOfObjectsPerConnection,
            int timestampAdjustmentMinutes,
            bool timestampObservesDaylightSaving,
            IList<AMCredential> credentials)
            : this(serverAddress, portNumber, maxNumberOfObjectsPerConnection, timestampAdjustmentMinutes, timestampObservesDaylightSaving, credentials, SessionTokenAuthType.None, null, null)
        {
        }

        public AMConnectionSettings(string serverAddress, string portNumber,
                                    int maxNumberOfObjectsPerConnection,
                                    int timestampAdjustmentMinutes,
                                    bool timestampObservesDaylightSaving,
                                    IList<AMCredential> credentials, 
                                    SessionTokenAuthType authenticationType, 
                                    string userId, 
                                    string sessionCookie)
        {
            
            // Both checks reject empty strings as well as null, although the messages only mention
            // null. PortNumber is kept as a string and is not checked to be numeric.
            if (string.IsNullOrEmpty(serverAddress))
                throw new ConfigurationException("Parameter 'ServerAddress' is null.");
            
            if (string.IsNullOrEmpty(portNumber))
                throw new ConfigurationException("Parameter 'PortNumber' is null.");
            
            // Zero or negative limits are rejected; there is no upper bound.
            if (maxNumberOfObjectsPerConnection <= 0)
                throw new ConfigurationException("Parameter 'MaxNumberOfObjectsPerConnection' must be greater than 0.");

            // A login needs either at least one credential or a session-token type other than
            // None. For example, an empty or null list passes when the type is not None, and
            // Credentials may then be null.
            if (credentials == null || credentials.Count == 0)
            {
                if (authenticationType == SessionTokenAuthType.None)
                    throw new ConfigurationException("There are no credentials and the token authentication type is none - there is no way to log in.");
            }

            ServerAddress = serverAddress;
            PortNumber = portNumber;
            // The list reference is stored as given, so later changes the caller makes to that
            // list show through Credentials.
            Credentials = credentials;
            MaxNumberOfObjectsPerConnection = maxNumberOfObjectsPerConnection;
            // The timestamp adjustment is not range-checked and may be negative or zero.
            TimestampAdjustmentMinutes = timestampAdjustmentMinutes;
            TimestampObservesDaylightSaving = timestampObservesDaylightSaving;
            AuthenticationType = authenticationType;
            UserId = userId;
            SessionCookie = sessionCookie;
        }
    }
}
