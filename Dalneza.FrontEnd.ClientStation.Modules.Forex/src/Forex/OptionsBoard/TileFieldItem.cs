using static Dalneza.FrontEnd.ClientStation.Controls.CheckedListBoxSelectAll;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// A tile field that can be selected
    /// </summary>
    public class TileFieldItem : IStateItem
    {

        readonly TileField _field;

        bool _selected;

        /// <summary>
        /// The tile field represented by the <see cref="TileFieldItem"/>
        /// </summary>
        public TileField Field
        {
            get { return _field; }
        }

        /// <summary>
        /// The selection state of the tile field
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="TileFieldItem"/> class
        /// </summary>
        /// <param name="field">Value for the <see cref="Field"/> property</param>
        /// <param name="selected">Value for the <see cref="Selected"/> property</param>
        public TileFieldItem(TileField field, bool selected)
        {
            _field = field;
            _selected = selected;
        }

        /// <summary>
        /// Exposes the state of the item via the <see cref="IStateItem"/> interface
        /// </summary>
        public bool CheckState
        {
            get { return _selected; }
            set { _selected = value; }
        }

        /// <summary>
        /// Convert a tile field item into a string
        /// </summary>
        /// <returns>String representation of the tile field item</returns>
        public override string ToString()
        {
            // Fields with no localized name fall back to the enum member name.
            switch (_field)
            {
                case TileField.Delta:
                    return Strings.DeltaFieldName;
                case TileField.MidVolatility:
                    return Strings.MidVolatilityFieldName;
                case TileField.NetPosition:
                    return Strings.NetPositionFieldName;
                case TileField.OpenInterest:
                    return Strings.OpenInterestFieldName;
                case TileField.ReturnIfBuy:
                    return Strings.ReturnIfBuyFieldName;
                default:
                    return _field.ToString();
            }
        }
    }
}
