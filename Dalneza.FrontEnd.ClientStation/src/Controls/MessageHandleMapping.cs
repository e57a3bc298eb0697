/*
 * Pairs a window message id with the window handle that InputListener sends matching messages to.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public struct MessageHandleMapping
    {
        public int MessageId;

        public IntPtr Handle;

        public MessageHandleMapping(int messageId, IntPtr handle)
        {
            this.MessageId = messageId;
            this.Handle = handle;
        }
    }
}
