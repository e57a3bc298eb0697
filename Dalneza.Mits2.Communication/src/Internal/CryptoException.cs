/*
 * Represents a cryptographic failure as a ConnectionException, so handlers that catch connection
 * errors also catch it.
 */
using System.Runtime.Serialization;

namespace Dalneza.Mits2.Communication.Internal
{
    [System.Serializable]
    public class CryptoException : ConnectionException, ISerializable
    {
        public CryptoException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The error code is taken from the inner exception's HRESULT through
        /// Marshal.GetHRForException.
        /// </summary>
        public CryptoException(string message, System.Exception innerException)
            : base(message, System.Runtime.InteropServices.Marshal.GetHRForException(innerException), innerException)
        {
        }

        public CryptoException(string message, int errorCode)
            : base(message, errorCode)
        {
        }

        /// <summary>
        /// Deserialization constructor; it restores state only through the base class.
        /// </summary>
        protected CryptoException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
