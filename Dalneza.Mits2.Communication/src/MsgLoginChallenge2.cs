using System.Diagnostics.CodeAnalysis;
using Dalneza.Mits2.Communication.Internal;

namespace Dalneza.Mits2.Communication
{
    [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
    public sealed class MsgLoginChallenge2
    {
        private byte[] _challenge = null;

        public string KeyContainerPreamble { get; private set; }

        public int ClientOrEmployeeId { get; private set; }

        public int UserId { get; private set; }

        public AuthenticationVersion AuthenticationVersion { get; private set; }

        public AuthenticationTypes AuthenticationType { get; private set; }

        /// <summary>
        /// Returns a copy so callers cannot alter the stored challenge. Returns null when the
        /// server sent none.
        /// </summary>
        public byte[] GetChallenge()
        {
            if (_challenge == null)
            {
                return null;
            }
            else
            {
                return (byte[])_challenge.Clone();
            }
        }

        private MsgLoginChallenge2()
        {
        }

        public static MsgLoginChallenge2 FromStream(MsgStream data)
        {
            // On every message from the server got to check if all data fields are included
            // For LoginChallenge2 we have at least fields:
            // - Key container (probably empty at first, can't check)
            // - ClientOrEmployeeId (4)
            // - UserId (4)
            // - AuthenticationVersion (1)
            // - ChallengeLength (1)
            // - AuthenticationType (4)
            //
            // We check for all fields which we assume to always be present = 12
            // Everything which is not included is optional
            //
            if (!data.CanReadBytes(12))
            {
                // A too-short message fails here, before any field is read.
                throw new ConnectionException(
                    ErrorHelper.Format(Strings.ErrorMitsProtocolMessageError1, "LoginChallenge2"),
                    -2147221492);
            }

            MsgLoginChallenge2 result = new MsgLoginChallenge2();
            // Read order follows the wire layout: preamble, authentication type, then trailing
            // fields. Each trailing field is read only if enough bytes remain, and absent ones
            // keep their default of 0.
            result.KeyContainerPreamble = data.ReadUnicodeString();
            result.AuthenticationType = (AuthenticationTypes) data.ReadInt32();

            if (data.CanReadInt())
            {
                result.ClientOrEmployeeId = data.ReadInt();

                if (data.CanReadInt())
                {
                    result.UserId = data.ReadInt();

                    // With fewer than 9 bytes left, AuthenticationVersion and the challenge stay
                    // unset.
                    if (data.CanReadBytes(9)) // (1+1+4+1+1)
                    {
                        result.AuthenticationVersion = (AuthenticationVersion) data.ReadByte();
                        
                        if (data.CanReadBytes(1))
                        {
                            int challengeLength = data.ReadByte();
                            // A zero length leaves _challenge null, so GetChallenge returns null
                            // rather than an empty array.
                            if (challengeLength > 0)
                            {
                                result._challenge = data.ReadStream(challengeLength);
                            } 
                        }
                    }
                }
            }

            return result;
        }
    }
}
