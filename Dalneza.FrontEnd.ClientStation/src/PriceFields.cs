/*
 * Holds the display values for one price: its validity, whether it is delayed, three texts and
 * three colors. It is a plain bag of settable properties with no logic of its own.
 */
using System.Drawing;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation
{
    public class PriceFields
    {
        public PriceValidity Validity { get; set; }
        public bool PriceDelayed { get; set; }
        public string LabelText { get; set; }
        public string InfoText { get; set; }
        public string TooltipText { get; set; }
        public Color PriceColor { get; set; }
        public Color PriceTextColor { get; set; }
        public Color LinkLabelTextColor { get; set; }
    }
}
