/*
 * Event data carrying one chat text, set once in the constructor and read-only afterwards.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    public class ChatReceivedEventArgs : EventArgs
    {
        public ChatReceivedEventArgs(string text)
        {
            Text = text;
        }
        public string Text
        {
            get;
        }
    }
}
