using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
    public sealed class MsgLoginInitiate2 : MsgStream
    {
        /// <summary>
        /// LoginInitiate2 message
        /// </summary>
        /// <param name="languageCode">
        /// Language code. Null value is accepted and regarded as the empty string
        /// </param>
        /// <param name="cultureCode">
        /// User culture id, for example "en-us".
        /// Null value is accepted and regarded as the empty string
        /// </param>
        /// <param name="versionInfo">
        /// ANSI string containing version information
        /// </param>
        public MsgLoginInitiate2(UserTypes userType, AuthenticationMethod authenticationMethod, string authenticationToken, string languageCode, int lastReleaseNoteId, string cultureCode, bool forceDisconnectElsewhere, int preferredPartnerId, string versionInfo, int previousSessionId)
        {
            // We can't pass nulls here
            if (languageCode == null)
                languageCode = string.Empty;
            if (cultureCode == null)
                cultureCode = string.Empty;

            // Write order is the wire layout the server parses. Reordering or inserting fields
            // breaks the handshake.
            WriteByte((byte)userType);
            WriteShort(10);
            WriteUnicodeString(languageCode);
            WriteInt(lastReleaseNoteId);
            WriteUnicodeString(cultureCode);
            WriteByte(forceDisconnectElsewhere ? (byte)1 : (byte)0);
            WriteInt(preferredPartnerId);
            WriteANSIString1(versionInfo);
            WriteByte((byte)authenticationMethod);
            // A null token is sent as an empty string, like the language and culture codes.
            WriteUnicodeString(authenticationToken ?? string.Empty);
            WriteInt(previousSessionId);
        }
    }
}
