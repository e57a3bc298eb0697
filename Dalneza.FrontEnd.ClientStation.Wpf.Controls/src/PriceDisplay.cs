/*
 * A TextBox whose text and tooltip follow an IPrice dependency property: each change or coercion
 * of the price reformats the text and rebuilds the tooltip from the price's type, delay and
 * source.
 */
using System.Windows;
using System.Windows.Controls;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
    public class PriceDisplay : TextBox
    {
        public static readonly DependencyProperty PriceProperty;

        static PriceDisplay()
        {
            PriceProperty = DependencyProperty.Register(
                "Price",
                typeof(IPrice),
                typeof(PriceDisplay),
                new PropertyMetadata(null, OnPriceChanged, OnCoercePrice));

            // Lets a theme style keyed to PriceDisplay apply instead of the plain TextBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PriceDisplay), new FrameworkPropertyMetadata(typeof(PriceDisplay)));
        }

        public IPrice Price
        {
            get { return (IPrice)GetValue(PriceProperty); }
            set { SetValue(PriceProperty, value); }
        }

        private static void OnPriceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var priceDisplay = d as PriceDisplay;
            if (priceDisplay != null)
            {
                priceDisplay.UpdateFormattedPrice();
                priceDisplay.UpdateToolTip();
            }
        }

        /// <summary>
        /// Runs the same refresh as the change callback and returns the value unchanged, so
        /// coercion only triggers a refresh.
        /// </summary>
        private static object OnCoercePrice(DependencyObject d, object baseValue)
        {
            var priceDisplay = d as PriceDisplay;
            if (priceDisplay != null)
            {
                priceDisplay.UpdateFormattedPrice();
                priceDisplay.UpdateToolTip();
            }
            return baseValue;
        }

        private void UpdateFormattedPrice()
        {
            // A null price leaves the previous text in place.
            if (Price != null)
            {
                Text = Formatting.FormatPrice(Price);
            }
        }

        private void UpdateToolTip()
        {
            string tooltipText = "";

            if (Price != null)
            {
                if (Price.PriceType != PriceType.None)
                {
                    tooltipText += UIHelper.GetPriceTypeTooltip(Price.PriceType, Price.MarketSide);
                }

                // Delay and source are added only for a valid price; the boolean tells each helper
                // whether earlier text already exists.
                if (Price.IsValid)
                {
                    if (Price.Delay > 0.0d)
                    {
                        tooltipText += UIHelper.GetDelayedTooltip(Price.Delay, (tooltipText.Length > 0));
                    }
                    tooltipText += UIHelper.GetSourceAttributionDescriptionTooltip(Price.DisplayExchangeId,
                        (tooltipText.Length > 0));
                }
            }

            // An empty result sets the tooltip to null so no empty tooltip is shown.
            ToolTip = string.IsNullOrEmpty(tooltipText) ? null : tooltipText;
        }
    }
}
