/*
 * Chooses a cell icon from a numeric cell value and a price type that subclasses extract from the
 * row object. The icon id is resolved to an image through ClientStation.Resources. The last image
 * is cached so that consecutive rows with the same id reuse it.
 */
using System.Drawing;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public abstract class DelayIconFormatterBase : IGridItemImageSource
    {
        /// <summary>
        /// One-entry cache. _cachedIconId starts at 0, which the chooser below never yields, so the
        /// first real id always goes to the resources.
        /// </summary>
        private Image _cachedImage;
        private int _cachedIconId;

        protected abstract bool TryGetPriceType(object modelObject, out PriceType priceType);

        public Image ProvideImage(object propertyValue, object modelObject, GridViewButtonColumn.ButtonCellState buttonCellState = GridViewButtonColumn.ButtonCellState.None)
        {
            PriceType priceType;

            if (!TryGetPriceType(modelObject, out priceType))
                return null;

            return this.GetImage(propertyValue, priceType);
        }

        private Image GetImage(object propertyValue, PriceType priceType)
        {
            if (propertyValue == null)
                return null;

            // These price types never get an icon, whatever the value.
            if (priceType == PriceType.None || priceType == PriceType.FairMarketValue || priceType == PriceType.NonMarketValue)
                return null;


            int iconId = 0;

            // The value must be a boxed double, or the unboxing cast throws.
            double value = (double)propertyValue;

            // Worked cases: ColorCalculated gives 249 for any value; 20 gives 248; 5 gives 247; 0
            // or NaN gives 246; a negative value leaves 0, which returns null.
            if (priceType == PriceType.ColorCalculated)
            {
                iconId = 249;
            }
            else if (value > 0)
            {
                if (value == 20)
                {
                    iconId = 248;
                }
                else
                {
                    iconId = 247;    
                }
            }
            else if (value == 0 || double.IsNaN(value))
            {
                iconId = 246;
            }

            // With no icon list loaded, null is returned and the cache is left unchanged.
            if (iconId != 0 && ClientStation.Resources.Icons != null)
            {
                if (_cachedIconId == iconId)
                    return _cachedImage;

                _cachedIconId = iconId;

                int iconIndex = ClientStation.Resources.GetIconIndex(iconId);

                _cachedImage = ClientStation.Resources.Icons.Images[iconIndex];

                return _cachedImage;
            }

            return null;
        }
    }
}
