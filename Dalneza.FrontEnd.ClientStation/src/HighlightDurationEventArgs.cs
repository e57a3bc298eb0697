/*
 * Event data carrying a highlight duration and a nullable fade flag, both publicly settable.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;

namespace Dalneza.FrontEnd.ClientStation
{
    public class HighlightDurationEventArgs : EventArgs
    {
        public ItemHighlightDuration SelectedDuration { get; set; }
        public bool? EnableFade { get; set; }
    }
}
