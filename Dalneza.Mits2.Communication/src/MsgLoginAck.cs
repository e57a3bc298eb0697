using System.Diagnostics.CodeAnalysis;
using Dalneza.Mits2.Communication.Internal;

namespace Dalneza.Mits2.Communication
{
    [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Ack")]
    public sealed class MsgLoginAck
    {
        public int ServerIndex { get; private set; }

        public int UserId { get; private set; }

        /// <summary>
        /// Only ServerIndex is required, so 4 bytes is the minimum length.
        /// </summary>
        public static MsgLoginAck FromStream(MsgStream data)
        {
            // On every message from the server got to check if all data fields are included
            // For LoginAck we have at least fields:
            // - ServerIndex (4)
            // We don't know if UserId is included for file login and old servers.
            if (!data.CanReadBytes(4))
            {
                throw new ConnectionException(
                    ErrorHelper.Format(Strings.ErrorMitsProtocolMessageError1, "LoginAck"),
                    -2147221492);
            }

            // Initializer assignments run in order, so ServerIndex is read before UserId. UserId
            // is 0 when fewer than 4 bytes remain.
            return new MsgLoginAck()
            {
                ServerIndex = data.ReadInt(),
                UserId = data.CanReadBytes(4) ? data.ReadInt() : 0 // Is not always included
            };
        }
    }
}
