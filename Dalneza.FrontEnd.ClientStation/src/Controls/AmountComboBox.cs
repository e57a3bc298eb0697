/*
 * Owner-drawn combo box that offers quick amount choices for an instrument. Setting Instrument
 * loads its AmountData. UpdateItems then builds the list from the amounts for the current
 * AmountValueFormat, bounded by Minimum and Maximum, and adds entries for the net position, the
 * amount to cover and, for a valid instrument, an edit entry. The list is rebuilt when Instrument,
 * Minimum or AmountValueFormat changes and each time the drop-down opens, and the edit entry is
 * removed again when it closes. OnDrawItem draws each item as a SpeedAmountComboItem, with
 * alignment and weight chosen by its data type.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.Windows.Forms;
using System.Drawing;
using Dalneza.FrontEnd.ClientStation;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    [DefaultProperty("Amount")]
    class AmountComboBox : ComboBox
    {
            #region Private fields

        /// <summary>
        /// Upper bound that Maximum starts with, also declared as its designer default.
        /// </summary>
        private const double currencyAmountMax = 1e+11;

        private Mits2.Communication.Clients.InstrumentData _instrument;
        private double _maximum = currencyAmountMax;
        private double _minimum;
        private Mits2.Communication.Clients.AmountInputFormat _amountValueFormat = Mits2.Communication.Clients.AmountInputFormat.TradedInstrument;
        private double _netPositionAmount;
        private double _toCoverAmount;
        /// <summary>
        /// Amount lists for the current instrument; the AmountData property returns
        /// AmountData.Empty in place of null.
        /// </summary>
        private AmountData _amountData;
        // Next property is used only to calculate TakeProfitAmountValueFormat value during cell validation
        private double _price = double.NaN;
            #endregion Private fields

            #region Constructor

        public AmountComboBox()
        {
            // Owner-drawn fixed mode sends item painting through OnDrawItem, which sets font and
            // alignment by item type.
            DrawMode = DrawMode.OwnerDrawFixed;
        }

            #endregion Constructor

            #region Public properties

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Mits2.Communication.Clients.InstrumentData Instrument 
        {
            get
            {
                return _instrument;
            }
            set
            {
                // Items are rebuilt only when a different instrument is assigned; assigning the
                // same one keeps the current list.
                if (_instrument != value) 
                {
                    _instrument = value;
                    if (_instrument != null)
                    {
                        // A null instrument falls back to the empty set, so UpdateItems then lists
                        // no preset amounts.
                        _amountData = ClientStation.Shell.Instruments.GetAmountData(_instrument);
                    }
                    else
                    {
                        _amountData = AmountData.Empty;
                    }
                    UpdateItems();
                }
            }
        }

        [DefaultValue(0d), Category("Data")]
        public double Minimum
        {
            get
            {
                // The effective minimum is the larger of the stored minimum and the instrument's
                // minimum lot size, which counts as 0 when no instrument is set.
                double value = Math.Max(_minimum, (Instrument != null ? Instrument.MinimumLotSize : 0));
                if (AmountValueFormat == Mits2.Communication.Clients.AmountInputFormat.Base && !double.IsNaN(Price))
                {
                    // Recalculate minimum from units to base currency
                    double figure = Instrument != null ? Instrument.FigureSize : 0;
                    // Example: a minimum of 1000, Price 1.2345 and figure size 1 give
                    // Ceiling(1234.5) = 1235. Without an instrument the figure is 0 and the result
                    // is 0.
                    value = Math.Ceiling(value * Price * figure);
                }
                return value;
            }
            set 
            {
                if (double.IsNaN(value))
                {
                    // NaN is stored as 0, which UpdateItems reads as no lower bound.
                    value = 0;
                }
                // Refills the list only when MathHelper.DoublesDiffer reports a change.
                if (MathHelper.DoublesDiffer(_minimum, value)) 
                {
                    _minimum = value; 
                    UpdateItems(); 
                }
            }
        }

        [DefaultValue(currencyAmountMax), Category("Data")]
        public double Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                // Unlike Minimum, this does not rebuild the list; the new bound takes effect at
                // the next UpdateItems, at the latest when the drop-down opens. A value of 0
                // disables the upper bound there.
                _maximum = value; 
            }
        }


        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double NetPositionAmount
        {
            get
            {
                return _netPositionAmount;
            }
            set
            {
                // NaN is stored as 0, and 0 leaves the net position entry out; as with
                // ToCoverAmount, a change shows only at the next rebuild.
                _netPositionAmount = double.IsNaN(value) ? 0d : value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ToCoverAmount
        {
            get
            {
                return _toCoverAmount;
            }
            set
            {
                _toCoverAmount = double.IsNaN(value) ? 0d : value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AmountData AmountData
        {
            get
            {
                // Never returns null, so UpdateItems can call GetAmounts without a check.
                return _amountData ?? AmountData.Empty;
            }
            set
            {
                _amountData = value; 
            }
        }

        [Browsable(false)]
        [Category("Appearance"), DefaultValue(1)]
        public AmountInputFormat AmountValueFormat
        {
            get 
            {
                return _amountValueFormat;
            }
            set 
            {
                // The format selects which list GetAmounts returns and whether Minimum is
                // converted by Price, so a change refills the list.
                if (_amountValueFormat != value) 
                {
                    _amountValueFormat = value;
                    UpdateItems();
                }
            }
        }

        [Browsable(false), DefaultValue(double.NaN)]
        public double Price 
        {
            get
            {
                return _price;
            }
            set
            {
                // Read only by Minimum when AmountValueFormat is Base; NaN skips that conversion.
                // Setting it does not rebuild the list.
                _price = value;
            }
        }


            #endregion Public properties

            #region Protected overrides

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();

            // An index of -1 or one outside the item range leaves only the background and focus
            // rectangle drawn.
            SpeedAmountComboItem comboItem = e.Index >= 0 && e.Index < Items.Count ? (SpeedAmountComboItem) Items[e.Index] : null;
            if (comboItem != null)
            {
                Font newFont = null;
                string value = comboItem.Display;
                try
                {
                    TextFormatFlags flags;
                    // newFont is non-null only when a styled copy of the control font was created;
                    // the finally block disposes it after drawing, so each draw holds at most one
                    // extra font.
                    Font font = GetFontAndFormatFlags(comboItem.CurrentDataType, out newFont, out flags);

                    // Data types without a case yield a null font and draw no text.
                    if (font != null)
                    {
                        TextRenderer.DrawText(e.Graphics, value, font, e.Bounds, e.ForeColor, flags);
                    }
                }
                finally
                {
                    if (newFont != null)
                    {
                        newFont.Dispose();
                    }
                }
            }
            base.OnDrawItem(e);
        }

        /// <summary>
        /// The caller owns newFont and must dispose it when it is non-null; the returned font may
        /// be the control's own Font, which must not be disposed.
        /// </summary>
        public Font GetFontAndFormatFlags(SpeedAmountComboItem.DataType dataType, out Font newFont, out TextFormatFlags flags)
        {
            // Every type shares single-line, vertically centred text with ampersands shown
            // literally; the cases add only alignment and weight.
            flags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
            Font font = null;
            switch (dataType)
            {
                case SpeedAmountComboItem.DataType.EditAmount:
                    // TextFormatFlags.Default is zero, so the edit entry stays left aligned.
                    flags |= TextFormatFlags.Default;
                    font = GetFont(FontStyle.Regular, out newFont);
                    break;
                case SpeedAmountComboItem.DataType.AmountData:
                    flags |= TextFormatFlags.Right;
                    font = GetFont(FontStyle.Regular, out newFont);
                    break;
                case SpeedAmountComboItem.DataType.NetPositionAmount:
                case SpeedAmountComboItem.DataType.ToCoverAmount:
                    flags |= TextFormatFlags.Right;
                    font = GetFont(FontStyle.Bold, out newFont);
                    break;
                default:
                    newFont = null;
                    break;
            }
            return font;
        }

        private Font GetFont(FontStyle style, out Font newFont)
        {
            Font font;
            newFont = null;
            // Reuses the control's font when it already has the wanted style; otherwise a new font
            // is created and handed out through newFont so the caller can dispose it.
            if (Font.Style == style)
            {
                font = Font;
            }
            else
            {
                font = newFont = new Font(Font, style);
            }
            return font;
        }

        protected override void OnDropDown(EventArgs e)
        {
            // Rebuilding before opening picks up Maximum, NetPositionAmount, ToCoverAmount and
            // Price, whose setters do not rebuild, and restores the edit entry removed on close.
            UpdateItems();
            base.OnDropDown(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            BeginUpdate();

            if (Items != null && Items.Count > 0 && Items[Items.Count - 1] is SpeedAmountComboItem
                && ((SpeedAmountComboItem) Items[Items.Count - 1]).CurrentDataType == SpeedAmountComboItem.DataType.EditAmount)
            {
                // Removes the last item on close when it is the edit entry, which is present only
                // when the instrument is valid.
                Items.RemoveAt(Items.Count - 1);
            }
            EndUpdate();

            base.OnDropDownClosed(e);
        }
            #endregion Protected overrides

            #region Private methods

        private void UpdateItems()
        {
            // BeginUpdate and EndUpdate bracket the refill so the control repaints once.
            BeginUpdate();
            Items.Clear();
            // Items go in a fixed order: optional minimum, filtered presets in source order,
            // optional maximum, net position, amount to cover, and the edit entry last, where
            // OnDropDownClosed looks for it.
            double[] amounts = AmountData.GetAmounts(_amountValueFormat);
            if (amounts != null && amounts.Any())
            {
                if (Minimum > 0)
                {
                    // If min is not in amounts, prepend min to the combo
                    if (amounts.Length == 0 || (Minimum > amounts.Min() && !amounts.Contains(Minimum)))
                    {
                        Items.Add(new SpeedAmountComboItem(Formatting.FormatAmount(Minimum), Minimum, SpeedAmountComboItem.DataType.AmountData));
                    }
                }
                foreach (double price in amounts)
                {
                    if (price <= 0)
                    {
                        // Ignore negative and zero values
                        continue;
                    }
                    // A preset is kept when Minimum is 0 or the preset is at least Minimum; the
                    // Maximum check below follows the same pattern.
                    if (!((Minimum > 0 && price >= Minimum) || Minimum == 0))
                    {
                        continue;
                    }
                    if (!((Maximum > 0 && price <= Maximum) || Maximum == 0))
                    {
                        continue;
                    }
                    Items.Add(new SpeedAmountComboItem(Formatting.FormatAmount(price), price, SpeedAmountComboItem.DataType.AmountData));
                }
                if (Maximum > 0)
                {
                    // If max is not in amounts, append max to the combo
                    if (amounts.Length == 0 || (Maximum < amounts.Max() && !amounts.Contains(Maximum)))
                    {
                        Items.Add(new SpeedAmountComboItem(Formatting.FormatAmount(Maximum), Maximum, SpeedAmountComboItem.DataType.AmountData));
                    }
                }
            }
            if (_netPositionAmount != 0)
            {
                // The text is formatted from the signed amount, while the item value is its
                // absolute size, so a net position of -3000 selects 3000.
                Items.Add(new SpeedAmountComboItem(Formatting.FormatAmount(_netPositionAmount), Math.Abs(_netPositionAmount), SpeedAmountComboItem.DataType.NetPositionAmount));
            }
            if (_toCoverAmount != 0)
            {
                Items.Add(new SpeedAmountComboItem(Formatting.FormatAmount(_toCoverAmount), Math.Abs(_toCoverAmount), SpeedAmountComboItem.DataType.ToCoverAmount));
            }
            if (_instrument != null && _instrument.IsValid)
            {
                Items.Add(new SpeedAmountComboItem(ClientStation.Strings.AmountEditAmount));
            }
            // Set after filling so that items bind Display as their text and DoubleData as their
            // value.
            DisplayMember = "Display";
            ValueMember = "DoubleData";

            EndUpdate();
        }
            #endregion Private methods

    }
}
