/*
 * Parses a login-accept reply from the server out of a MsgStream into read-only properties.
 * FromStream is the only way to build an instance because the constructor is private. It first
 * checks that the 19 bytes of required fields are present: 1 for the mode, four 4-byte ints and a
 * 2-byte key length. It then reads them in that order, an optional session key, and an optional
 * trailing authentication type.
 */
using System.Diagnostics.CodeAnalysis;
using Dalneza.Mits2.Communication.Internal;

namespace Dalneza.Mits2.Communication
{
    [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
    public sealed class MsgLoginAccept2
    {
        /// <summary>
        /// Stays null when the key length is zero or negative, and GetSessionKey then returns null.
        /// </summary>
        private byte[] _sessionKey = null;

        public LoginMode LoggedInMode { get; private set; }

        public int ServerIndex { get; private set; }

        public int ClientOrEmployeeId { get; private set; }

        public int SessionId { get; private set; }

        public int UserId { get; private set; }

        public AuthenticationTypes AuthenticationType { get; private set; }

        public byte[] GetSessionKey()
        {
            if (_sessionKey == null)
            {
                return null;
            }

            // Clone returns a new array, so callers cannot change the stored key through the
            // returned value.
            return (byte[])_sessionKey.Clone();
        }

        private MsgLoginAccept2()
        {
        }

        public static MsgLoginAccept2 FromStream(MsgStream data)
        {
            // On every message from the server got to check if all data fields are included
            // For LoginAccept2 we have at least fields:
            // - LoginMode (1)
            // - ServerIndex (4)
            // - ClientOrEmployeeId (4)
            // - SessionId (4)
            // - UserId (4)
            // - SessionKeyLength (2)
            //
            // We assume that all these fields will always be present.
            // Any other field is optional
            if (!data.CanReadBytes(19))
            {
                // Thrown before any field is read, so a short message never yields a partly filled
                // instance.
                throw new ConnectionException(
                    ErrorHelper.Format(Strings.ErrorMitsProtocolMessageError1, "LoginAccept2"),
                    -2147221492);
            }

            var result = new MsgLoginAccept2();

            result.LoggedInMode = (LoginMode)data.ReadByte();
            result.ServerIndex = data.ReadInt();
            result.ClientOrEmployeeId = data.ReadInt();
            result.SessionId = data.ReadInt();
            result.UserId = data.ReadInt();

            // A zero or negative length reads no key bytes.
            var keyLength = data.ReadShort();
            if (keyLength > 0)
            {
                result._sessionKey = data.ReadStream(keyLength);
            }

            // When a message ends here, AuthenticationType keeps its default value.
            if (data.CanReadInt32())
            {
                result.AuthenticationType = (AuthenticationTypes) data.ReadInt32();
            }

            return result;
        }
    }
}
