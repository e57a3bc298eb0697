/*
 * Builds a disconnect message from a stream by reading an int, cast to DisconnectReason, and then
 * a Unicode string, in that order.
 */
namespace Dalneza.Mits2.Communication
{
    public sealed class MsgDisconnect
    {
        public DisconnectReason Reason { get; private set; }
        public string Text { get; private set; }

        private MsgDisconnect()
        {
        }

        public static MsgDisconnect FromStream(MsgStream data)
        {
            return new MsgDisconnect
            {
                Reason = (DisconnectReason)data.ReadInt(),
                Text = data.ReadUnicodeString()
            };
        }

    }
}
