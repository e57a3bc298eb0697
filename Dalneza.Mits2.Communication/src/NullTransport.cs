/*
 * An ITransport that does nothing: Connect, Close and SendBuffer all return false without network
 * activity, and Dispose has nothing to release.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    internal sealed class NullTransport : ITransport
    {
        #region ITransport Members

        public void Dispose()
        {
        }

        public bool Connect()
        {
            return false;
        }

        public bool Close()
        {
            return false;
        }

        public bool SendBuffer(byte[] buffer, Action callback)
        {
            // The buffer and callback are ignored, so the callback is never called.
            return false;
        }

        #endregion
    }
}
