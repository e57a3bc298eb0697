/*
 * Event data carrying one text size value, fixed in the constructor and read-only afterwards.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public class TextSizeChangedEventArgs : EventArgs
    {
        public TextSizeChangedEventArgs(int textSize)
        {
            TextSize = textSize;
        }

        public int TextSize { get; private set; }
    }
}
