/*
 * Byte-backed serializable enum naming two signature kinds: None as 0x00 and RSASignedSHA1Hash as
 * 0x01.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication.Internal
{
    [Serializable]
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    internal enum AuthenticationSignatureType : byte
    {
        None = 0x00,
        RSASignedSHA1Hash = 0x01,
    }
}
