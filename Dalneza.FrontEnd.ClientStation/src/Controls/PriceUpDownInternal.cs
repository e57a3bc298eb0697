using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Spin box for prices. The inner TextBox of UpDownBase is hidden behind a TextBoxPlus clone,
    /// and every read or write of Text goes to the clone.
    /// </summary>
    [DefaultEvent("PriceSelected")]
    [DefaultProperty("Price")]
    internal class PriceUpDownInternal : UpDownBase
    {
        #region Fields
        /// <summary>
        ///  Represents the internal value of this control. This field is intiailized to NaN which means that the value
        ///  of the control will be String.Empty until any other value is set. If the value is explicitly set in the designer
        ///  this value changes, but if it is left as NaN, the control displays String.Empty.
        /// </summary>
        private double _price = double.NaN;

        /// <summary>
        ///  Represents the minimum Price that this UpDown control accepts.
        /// </summary>
        private double _minimum;

        /// <summary>
        ///  Represents the maximum Price that this UpDown control accepts.
        /// </summary>
        private double _maximum = 1e+007d;

        /// <summary>
        ///  Represents the value by which the value of the up/down control changes when
        ///  the buttons are called.
        /// </summary>
        private double _increment = 1;

        // Represents the number of decimal places to display in the up-down control.
        private int _decimals = 2;

        // Represents whether or not DeciPips are permitted
        private bool _allowDeciPips;

        // Represents the number of decimal places to display when the control is not focused.
        private int _displayDecimals = 2;

        // Represents the mode that the control accepts the input points.
        private UpDownSelectionMode _selectionMode = UpDownSelectionMode.FocusAndShortcutKeys;

        // Represents the flags associated with the mask string property.
        private PriceFormatFlags _formatFlags;

        // Prevents other objects from triggering both a text changed and value changing event.
        private int _codeBasedChange;

        // Monitor the text box text changes to determine if the changes come internally or externally
        private bool _internalTextChange;

        // Hides the original invalid text box
        private readonly TextBoxPlus _theNewTextBox;

        // The original invalid text box, hidden behind the new one
        private readonly TextBox _theOriginalTextBox;

        // By default, the code will update the price display only when the text field isn't already set.
        // If this flag is set, it will be force updated even if the text field contains a value.  This is useful for controls like the
        // PriceTextBox, where decimals is set based on the spread but increment is individually controlled.
        private bool _forceTextUpdateOnNextPriceSet;
        #endregion

        #region Public Constructors

        public PriceUpDownInternal()
        {
            // UseRounding is an auto-property, so its DefaultValue(true) attribute only holds
            // because it is set here.
            this.UseRounding = true;

            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.DoubleBuffered = true;

            foreach (Control control in this.Controls)
            {
                UIHelper.SetDoubleBufferOnControl(control, true);
            }

            this.TextAlign = HorizontalAlignment.Right;
            this.ImeMode = ImeMode.Disable;

            // GetTextBox takes the first TextBox child, which at this point is the one UpDownBase
            // creates. Once the clone is added, later calls may return either box.
            this._theOriginalTextBox = GetTextBox();

            if (this._theOriginalTextBox != null)
            {
                // Create our new textBox as a clone of the original textBox
                var theRepTextBox = new TextBoxPlus();
                theRepTextBox.Clone(this._theOriginalTextBox);

                // This reads the field initializer's value, FocusAndShortcutKeys. Setting
                // SelectionMode later updates the clone.
                theRepTextBox.SelectOnFocus = (this._selectionMode & UpDownSelectionMode.Focus) != 0;

                theRepTextBox.KeyDown += OnTextBoxKeyDown;
                theRepTextBox.KeyPress += OnTextBoxKeyPress;
                theRepTextBox.LostFocus += OnTextBoxLostFocus;
                theRepTextBox.Resize += OnTextBoxResize;
                theRepTextBox.TextChanged += OnTextBoxTextChanged;
                theRepTextBox.SelectionRequired += OnTextBoxSelectionRequired;

                // add our new TextBox to the Control and hide the old TextBox
                this.Controls.Add(theRepTextBox);
                // The original box stays in Controls but is hidden. Its size and location events
                // below keep the clone laid over it.
                this._theOriginalTextBox.SendToBack();
                this._theOriginalTextBox.Visible = false;

                this._theOriginalTextBox.SizeChanged += this.UpDownEdit_SizeChanged;
                this._theOriginalTextBox.LocationChanged += this.UpDownEdit_LocationChanged;

                this._theNewTextBox = theRepTextBox;
            }
        }
        #endregion

        /// <summary>  
        /// Clean up any resources being used 
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping the handlers keeps subscribers from holding this control alive, and
                // from being called after disposal.
                this.PriceChanged = null;
                this.PriceSelected = null;
            }

            base.Dispose(disposing);
        }

        #region Public Events

        /// <summary>
        ///  Occurs whenever the Price has been changed.
        /// </summary>
        [Category("Behavior")]
        public event EventHandler PriceChanged;

        /// <summary>
        ///  Occurs whenever the Price has been changed intentionally.
        /// </summary>
        [Category("Behavior")]
        public event EventHandler PriceSelected;

        #endregion
        /// <summary>
        ///  Represents the mode that the control accepts the input points.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(typeof(PriceUpDownMode), "Normal")]
        public PriceUpDownMode Mode { get; set; }


        /// <summary>
        /// The price to which price distance mode should be applied
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double BasePrice { get; set; }

        /// <summary>
        /// The price direction to use if TickSizeScheme is present when incrementing or decrementing in distance mode.
        /// For instance, it's typical to use "Up" when subtracting from an offer price in order to use ticks above the basis 
        /// price relative to the new price, or "Down" for a bid price.  Some tick size schemes calculate the tick size of the
        /// new increment based on the price directionality
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PriceDirection DistancePriceDirection { get; set; }


        #region Public Properties

        /// <summary>
        ///  Returns the current text of the control. 
        /// </summary>
        [Bindable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                return this._theNewTextBox != null ? this._theNewTextBox.Text : string.Empty;
            }
            set
            {
                if (this._theNewTextBox != null)
                {
                    this._theNewTextBox.Text = value;
                }
            }
        }

        /// <summary>
        ///  Determines the current Price value of the up/down control.
        /// </summary>
        [Category("Data")]
        [DefaultValue(0d)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Price
        {
            get
            {
                // An uncommitted user edit is parsed first, so a read never returns a stale price.
                if (this.UserEdit)
                {
                    ValidateEditText();
                }

                if (this.Enabled)
                {
                    // When enabled, empty text means "no price". That case returns
                    // -double.Epsilon, which is distinct from 0.
                    if (this.Text != string.Empty)
                    {
                        return double.IsNaN(this._price) ? 0d : this._price;
                    }

                    // -double.Epsilon is the smallest negative double. Callers can tell it apart
                    // from a real price of zero.
                    return -double.Epsilon;
                }

                // A disabled control always shows empty text, so the stored price is returned
                // instead, with NaN mapped to 0.
                return double.IsNaN(this._price) ? 0d : this._price;
            }
            set
            {
                try
                {
                    // The counter marks the change as made by code, so OnPriceSet raises only
                    // PriceChanged and not PriceSelected. The finally keeps the counter balanced
                    // if DoSetPrice throws.
                    this._codeBasedChange++;
                    DoSetPrice(value);
                }
                finally
                {
                    this._codeBasedChange--;
                }
            }
        }

        /// <summary>
        /// Indicates whether or not the price should be rounded when parsing the text.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        [Category("Formatting")]
        public bool UseRounding { get; set; }

        /// <summary>
        /// Forces a text field update when the increment is changed
        /// </summary>
        [Browsable(false)]
        [DefaultValue(false)]
        [Category("Formatting")]
        public bool ForceUpdateOnIncrementChange { get; set; }


        /// <summary>
        /// Gets or sets the increment value by which to increase or decrease the control's value.
        /// </summary>
        /// <returns>A Double that represents the value by which to increase or decrease the control's value per user button click.</returns>
        [Category("Data")]
        [DefaultValue(1)]
        public double Increment
        {
            get
            {
                // The effective increment is never smaller than the smallest step the current
                // decimals and format flags can show.
                double minimumIncrement = Util.CalcMinimumIncrement(this.Decimals, FormatFlags);
                return Math.Max(minimumIncrement, this._increment); ;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Increment value must be non-negative.");
                }
                // Zero is accepted here, but the getter raises it to the minimum increment.
                if (this._increment != value)
                {
                    this._increment = value;

                    // this is to allow updating in pnl edits where we want to update immidiately
                    // new text
                    if (ForceUpdateOnIncrementChange)
                    {
                        // The flag is consumed by the next UpdateEditText, which then rewrites the
                        // text even when the parsed text already equals the price.
                        _forceTextUpdateOnNextPriceSet = true;
                    }
                }
            }
        }

        /// <summary>
        /// Step size for one up or down move at the given price. A tick-size scheme, when set,
        /// takes priority over Increment. The result is never below the tick size implied by
        /// Decimals.
        /// </summary>
        private double GetIncrement(double price, PriceDirection direction = PriceDirection.Unknown)
        {
            double increment;
            if (TickSizeScheme == null)
            {
                increment = Increment;
            }
            else
            {
                double priceForTicksizeCalcs = price;
                if (Mode == PriceUpDownMode.Distance)
                {
                    // In distance mode the tick comes from the base price, not from the distance
                    // value shown in the box.
                    priceForTicksizeCalcs = BasePrice;

                    if (DistancePriceDirection == PriceDirection.Down)
                    {
                        // With a Down distance direction, the requested direction is mirrored:
                        // Down becomes Up, and Up or Unknown becomes Down.
                        direction = direction == PriceDirection.Down
                            ? PriceDirection.Up
                            : PriceDirection.Down;
                    }
                }

                increment = TickSizeScheme.GetTickSize(priceForTicksizeCalcs, direction);
            }

            double minimumPips = PriceHelper.GetTickSizeFromDecimals(Decimals);
            increment = Math.Max(minimumPips, increment);

            return increment;
        }

        [Category("Data")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITickSizeScheme TickSizeScheme { get; set; }


        /// <summary>
        /// Gets or sets the minimum allowable value for the control.
        /// </summary>
        /// <returns>A Double representing the minimum value that can be assigned to the Price property.</returns>
        [Category("Data")]
        [DefaultValue(0d)]
        public double Minimum
        {
            get
            {
                return this._minimum;
            }
            set
            {
                if (value != this._minimum)
                {
                    this._minimum = value;
                    // Comparisons with a NaN price are false, so an empty control stays empty.
                    // Otherwise re-setting the price clamps it into the new range.
                    if (this._minimum > this._price)
                    {
                        this.Price = this._price;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum allowable value for the control.
        /// </summary>
        /// <returns>A Double representing the maximum value that can be assigned to the Price property.</returns>
        [Category("Data")]
        [DefaultValue(1e+007d)]
        public double Maximum
        {
            get
            {
                return this._maximum;
            }
            set
            {
                if (value != this._maximum)
                {
                    this._maximum = value;
                    if (this._maximum < this._price)
                    {
                        this.Price = this._price;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets an indication whether or not DeciPips are allowed.
        /// </summary>
        /// <returns>true if DeciPips (fractional pips) are permitted; otherwise, false.</returns>
        [Category("Formatting")]
        [DefaultValue(false)]
        public bool AllowDeciPips
        {
            get
            {
                return this._allowDeciPips;
            }
            set
            {
                if (value != this._allowDeciPips)
                {
                    try
                    {
                        this._codeBasedChange++;

                        this._allowDeciPips = value;
                        DoUpdateEditText(true);
                    }
                    finally
                    {
                        this._codeBasedChange--;
                    }
                }
            }
        }

        /// <summary>
        /// Represents the flags associated with the mask string property.
        /// </summary>
        [Category("Formatting")]
        [DefaultValue(typeof(PriceFormatFlags), "None")]
        public PriceFormatFlags FormatFlags
        {
            get
            {
                // Without AllowDeciPips the WithDeciPips bit is masked off. This leaves the stored
                // flags unchanged, so turning deci-pips back on restores the bit.
                return AllowDeciPips ? this._formatFlags : this._formatFlags & ~PriceFormatFlags.WithDeciPips;
            }
            set
            {
                if (value != this._formatFlags)
                {
                    try
                    {
                        this._codeBasedChange++;

                        this._formatFlags = value;
                        DoUpdateEditText(true);
                    }
                    finally
                    {
                        this._codeBasedChange--;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of decimal places to display in the spin box (also known as an up-down control).
        /// </summary>
        /// <returns>The number of decimal places that the spin box (also known as an up-down control) displays.</returns>
        [Category("Formatting")]
        [DefaultValue(2)]
        public int Decimals
        {
            get
            {
                return this._decimals;
            }
            set
            {
                if (value != this._decimals)
                {
                    try
                    {
                        this._codeBasedChange++;
                        this._decimals = value;
                        DoUpdateEditText(true);
                    }
                    finally
                    {
                        this._codeBasedChange--;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of decimal places to display when the control is not focused in the spin box.
        /// </summary>
        /// <returns>The number of decimal places that the spin box (also known as an up-down control).</returns>
        [Category("Formatting")]
        [DefaultValue(2)]
        public int DisplayDecimals
        {
            get
            {
                return this._displayDecimals;
            }
            set
            {
                if (value != this._displayDecimals)
                {
                    try
                    {
                        this._codeBasedChange++;
                        this._displayDecimals = value;
                        DoUpdateEditText(true);
                    }
                    finally
                    {
                        this._codeBasedChange--;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets when the text of the spin box is selected.
        /// </summary>
        /// <returns>The selection mode of the spin box (also known as an up-down control).</returns>
        [Category("Behavior")]
        [DefaultValue(typeof(UpDownSelectionMode), "FocusAndShortcutKeys")]
        public UpDownSelectionMode SelectionMode
        {
            get
            {
                return this._selectionMode;
            }
            set
            {
                this._selectionMode = value;
                // The null check covers only the true branch. If the clone were missing, the else
                // branch would dereference it.
                if (this._theNewTextBox != null && (this._selectionMode & UpDownSelectionMode.Focus) != 0)
                {
                    this._theNewTextBox.SelectOnFocus = true;
                }
                else
                {
                    this._theNewTextBox.SelectOnFocus = false;
                }
            }
        }

        #endregion

        public void ForceDisplayRefresh()
        {
            DoUpdateEditText(true);
        }

        private void OnTextBoxSelectionRequired(object sender, HandledEventArgs args)
        {
            // Price reads as 0 or -double.Epsilon rather than NaN, so the NaN check below only
            // guards against a NaN in the field.
            var price = this.Price;

            if (double.IsNaN(price))
            {
                return;
            }

            double integralPortion = Math.Truncate(price);

            // only re-handle single-pip prices in this fashion
            // because otherwise the standard Windows selection behavior
            // results in an un-intuitive caret positioning on description 
            // of Enter Key semantics on MSDN, only do the re-handling if we
            // are passed a single pip increment, in which case the cursor
            // should be positioned just after the decimal on click, and after
            // the last pip on key press.
            if (Math.Abs(price) >= 10.0 || price == integralPortion)
            {
                return;
            }

            TextBox textBox = GetTextBox();

            // The caret starts after the integer digit and separator. For example, 3 formats as
            // "3.0", whose length minus 1 is 2, the index just past "3.".
            int numberOfPrefixDigits = Math.Abs(integralPortion)
                .ToString("0.0", CultureInfo.CurrentCulture.NumberFormat)
                .Length - 1;

            // Indices assume the text starts with the integer digit, so a negative sign or
            // parenthesis is adjusted for below.
            int startSelectionIndex = numberOfPrefixDigits;

            int selectionLength = textBox.Text.Length - startSelectionIndex;

            // if it's negative
            if (price < 0)
            {
                // depending on the negative format, decrement start selection and the seletion length appropriately
                switch (CultureInfo.CurrentCulture.NumberFormat.NumberNegativePattern)
                {
                    case 0:
                        // this ugly pattern puts the "minus" BEFORE the number outside any parenthesis,
                        // so we need to up the start selection index by one, and decrement the selection
                        // length by two because of the two brackets that we just ate
                        startSelectionIndex++;
                        selectionLength -= 2;
                        break;

                    case 1:
                        // prefixes with "minus" sign, so increment the starting selection point by one
                        // and decrement the selection length for the minus sign
                        startSelectionIndex++;
                        selectionLength--;
                        break;

                    case 2:
                        // this puts the minus BEFORE the whole thing, but inside of any symbol, so just
                        // decrement the end of the selection by 2 (to hit the last tick)
                        startSelectionIndex += 2;
                        selectionLength -= 2;
                        break;

                    case 3:
                        // this appends minus sign to the end of any number, so we need to decrement 
                        // selection lenght by one
                        selectionLength--;
                        break;

                    case 4:
                        // this is the one with parens around it, so we need to just decrement the selection
                        // end by two
                        selectionLength -= 2;
                        break;
                }
            }

            // finally, if this is a price value that is less than one,
            // skip leading zeroes in the price
            if (Math.Abs(price) < 1.0)
            {
                // For values below 1, leading zeros after the separator are skipped. For example,
                // "0.0045" selects from "45".
                while (startSelectionIndex < textBox.Text.Length
                    && textBox.Text[startSelectionIndex] == '0')
                {
                    startSelectionIndex++;
                    selectionLength--;
                }
            }

            textBox.Select(startSelectionIndex, Math.Max(0, selectionLength));

            args.Handled = true;
        }

        // Set the value to the next appropriate Price for this control.
        private void DoSetPrice(double price)
        {
            // once we set a bogus value (exception be damned) we would wind up wiping
            // out the price value, so if it's a bogus value (negative) just skip the
            // checking and work around it all together
            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(price))
            {
                // Make sure that the value falls between the minimum and maximum.
                price = Math.Min(this._maximum, Math.Max(price, this._minimum));
            }

            // If it's NOT equal, we need to adjust the text on the spinner
            if (price != this._price)
            {
                // NaN != NaN is always true, so this second check stops NaN-to-NaN assignments
                // from refreshing the text and raising events.
                if (!double.IsNaN(price) || !double.IsNaN(this._price))
                {
                    this._price = price;
                    UpdateEditText();
                    OnPriceSet();
                }
            }
        }

        // Fires both PriceChanged and normal events
        protected void OnPriceSet()
        {
            // A non-zero counter means a property setter is running. Only direct user changes
            // count as a selection.
            if (this._codeBasedChange == 0)
            {
                OnPriceSelected();
            }

            OnPriceChanged();
        }

        // Converts the text of the control to a decimal and sets the Price property.
        private void ParseEditText()
        {
            try
            {
                double value;
                // A false result keeps the previous price, and the text is reformatted from that
                // price afterwards.
                if (GetParsedValue(out value))
                {
                    DoSetPrice(value);
                }
            }
            catch (ArgumentException)
            {
                return;
            }
            finally
            {
                // The edit is marked committed even when parsing throws, so the Price getter does
                // not try to re-parse it on every read.
                UserEdit = false;
            }
        }

        private bool GetParsedValue(out double value)
        {
            value = double.NaN;
            try
            {
                if (Text == string.Empty)
                {
                    // Empty text yields NaN with success, which clears the price.
                    return true;
                }

                string priceString = Text;

                PriceFormatFlags flags = GetFormatFlagsInternal();

                // Futures prices pass DisplayDecimals as the second precision, and other prices
                // pass Decimals twice. Rounding follows GetFormatFlagsInternal.
                return Parsing.TryParsePrice(priceString, Decimals,
                    FormatFlags.HasFlag(PriceFormatFlags.FuturesPrice) ? DisplayDecimals : Decimals,
                    flags, Increment, CultureInfo.CurrentCulture, out value);
            }
            catch (ArgumentException)
            {
                return false;
            }
            finally
            {
                UserEdit = false;
            }
        }

        private PriceFormatFlags GetFormatFlagsInternal()
        {
            // The NoRounding bit is always driven by UseRounding, whatever FormatFlags holds.
            var flags = FormatFlags;
            if (UseRounding)
            {
                flags &= ~PriceFormatFlags.NoRounding;
            }
            else
            {
                flags |= PriceFormatFlags.NoRounding;
            }
            return flags;
        }

        // Updates the text displayed in the up-down control.
        private void DoUpdateEditText(bool force)
        {
            string currentValue = Text;
            string newValue = PriceHelper.IsNaNOrAutoSuggestPriceValue(this._price) ? string.Empty :
                Formatting.FormatPrice(
                this._price,
                this.Decimals,
                FormatFlags.HasFlag(PriceFormatFlags.FuturesPrice) ? this.DisplayDecimals : this.Decimals,
                this.FormatFlags);

            double currentRounded;
            var roundedFlags = GetFormatFlagsInternal();
            // The return value is ignored. After a failed parse, currentRounded holds whatever
            // TryParsePrice wrote to its out value.
            Parsing.TryParsePrice(currentValue, Decimals, 
                FormatFlags.HasFlag(PriceFormatFlags.FuturesPrice) ? DisplayDecimals : Decimals, roundedFlags, 
                Increment, CultureInfo.CurrentCulture, out currentRounded);

            // Without rounding, the unrounded form replaces the formatted text only when the
            // rounded text no longer parses back to the price within a tolerance of 10.
            if (!UseRounding)
            {
                var noRoundFlags = roundedFlags | PriceFormatFlags.NoRounding;
                var noRounding = Formatting.FormatPrice(
                this._price,
                this.Decimals,
                FormatFlags.HasFlag(PriceFormatFlags.FuturesPrice) ? this.DisplayDecimals : this.Decimals,
                noRoundFlags);

                roundedFlags |= PriceFormatFlags.NoRounding;
                double roundedRounded;
                if (Parsing.TryParsePrice(newValue, Decimals,
                    FormatFlags.HasFlag(PriceFormatFlags.FuturesPrice) ? DisplayDecimals : Decimals,
                    roundedFlags, Increment, CultureInfo.CurrentCulture, out roundedRounded)
                    // we don't want to display the decimal precision number if its the same at this precision
                    // this means it won't have a decimal pip, but that doesn't matter for displaying this number
                    && !MathHelper.AlmostEqual2(_price, roundedRounded, 10))
                {
                    newValue = noRounding;
                }
            }

            // The text is rewritten only when forced, or when the current text no longer parses to
            // the stored price. This leaves a user's equivalent typing, such as "1.50" for 1.5,
            // untouched.
            bool forceRefresh = currentRounded != _price;
            // Empty text with a price of 0 is always refreshed, so the 0 gets displayed.
            if (currentValue == "" && _price == 0)
            {
                force = true;
            }

            if (currentValue != newValue && (force || forceRefresh))
            {
                try
                {
                    this._internalTextChange = true;
                    // ChangingText tells UpDownBase that the text change comes from code, and
                    // _internalTextChange keeps OnChanged from re-parsing it.
                    this.ChangingText = true;

                    if (this.Enabled)
                    {
                        this.Text = newValue;
                    }
                    else
                    {
                        // A disabled control always shows blank text, matching OnEnabledChanged.
                        this.Text = "";
                    }
                }
                finally
                {
                    this._internalTextChange = false;
                    this.UserEdit = false;
                }
            }
        }

        private double RoundPrice(double value)
        {
            return Rounding.RoundPriceToTickSize(value, GetRoundingSize(value));
        }

        private double GetRoundingSize(double value)
        {
            double increment;


            // if we are in normal mode, the increment value IS the rounding size
            if (this.Mode == PriceUpDownMode.Normal)
            {
                increment = GetIncrement(value);
            }
            else
            {
                // if we are in DISTANCE mode, the increment value indicates how much distance to add/subtract from the
                // base price, NOT the rounding size which needs to be based on the DECIMALS, NOT the increment.  So
                // we first determine the rounding size from the decimals
                int decimals = (this._allowDeciPips && this._decimals >= 0) ? this._decimals + 1 : this._decimals;
                increment = PriceHelper.GetTickSizeFromDecimals(decimals);
            }

            return increment;
        }

        // Fires the PriceSelected event.
        private void OnPriceSelected()
        {
            this.PriceSelected.SafeInvoke(this, EventArgs.Empty);
        }

        // Fires the PriceChanged event.
        private void OnPriceChanged()
        {
            this.PriceChanged.SafeInvoke(this, EventArgs.Empty);
        }

        protected virtual TextBox GetTextBox()
        {
            TextBox theTextBox = null;
            foreach (Control control in this.Controls)
            {
                if (control as TextBox != null)
                {
                    theTextBox = control as TextBox;
                    break;
                }
            }

            return theTextBox;
        }

        private void UpDownEdit_SizeChanged(object sender, EventArgs e)
        {
            if (this._theOriginalTextBox != null)
            {
                this._theNewTextBox.Size = this._theOriginalTextBox.Size;
            }
        }

        private void UpDownEdit_LocationChanged(object sender, EventArgs e)
        {
            if (this._theOriginalTextBox != null)
            {
                this._theNewTextBox.Location = this._theOriginalTextBox.Location;
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            if (!this.Enabled)
            {
                // Set the internalTextChange flag so that changes to the Text will
                // not cause the underlying Value to change.
                try
                {
                    this._internalTextChange = true;
                    this.ChangingText = true;
                    this.Text = "";
                }
                finally
                {
                    this._internalTextChange = false;
                }
            }
            else
            {
                DoUpdateEditText(true);
            }
        }

        protected override void OnImeModeChanged(EventArgs e)
        {
            // Any attempt to change the IME mode is reverted, because IME composition would bypass
            // the KeyPress filtering.
            if (ImeMode.Disable != this.ImeMode)
            {
                this.ImeMode = ImeMode.Disable;
            }
            base.OnImeModeChanged(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Prior to losing focus, parse and validate the text in the control.             
            base.OnLostFocus(e);

            ValidateEditText();

            // because we are validating, IF we are rounding, we need to force a format update
            // at this point only.  If we are not rounding, then force should be false, as we'd
            // like to format it to the highest possible decimals (say, not rounding 100.6666666
            // as 100.67
            DoUpdateEditText(this.UseRounding);
        }

        protected override void OnChanged(object source, EventArgs e)
        {
            // Let's see if this is a user change or code based change
            base.OnChanged(source, e);

            if (!this._internalTextChange)
            {
                // Input that does not parse yet or lies outside Minimum..Maximum, such as the
                // first digits of a larger price, is left as typed and checked when focus leaves
                // or Price is read; any other input is taken at once.
                double value;
                if (GetParsedValue(out value) && (PriceHelper.IsNaNOrAutoSuggestPriceValue(value) || (value >= this._minimum && value <= this._maximum)))
                {
                    ValidateEditText();
                }
                else
                {
                    this.UserEdit = true;
                }
            }
        }

        protected override void OnTextBoxKeyPress(object source, KeyPressEventArgs e)
        {
            base.OnTextBoxKeyPress(source, e);

            bool isFutures = (this.FormatFlags & PriceFormatFlags.FuturesPrice) != 0;
            bool isValueMode = !isFutures && this.Decimals < 0;
            var numberFormat = CultureInfo.CurrentCulture.NumberFormat;
            var fractionSeparator = '\0';
            if (isFutures)
            {
                // A futures fraction denominator is a power of two from DisplayDecimals. For
                // example, a value of 5 or -5 gives 32nds.
                int fractionDenominator = 1 << Math.Abs(this.DisplayDecimals);
                fractionSeparator = Formatting.GetSpecialFuturesSeparator(fractionDenominator, numberFormat);
            }

            string keyValue = e.KeyChar.ToString();
            bool mightBeNegative = this.Minimum < 0;
            // Keys are blocked only when they fail every allowance below: digits, separators, a
            // minus sign when Minimum < 0, '/' and space in value mode, the futures separator,
            // backspace, Enter, or a Ctrl or Alt chord.
            if (!char.IsDigit(e.KeyChar) && !keyValue.Equals(numberFormat.NumberDecimalSeparator) && !keyValue.Equals(numberFormat.NumberGroupSeparator))
            {
                if (!mightBeNegative || !keyValue.Equals(numberFormat.NegativeSign))
                {
                    if (isValueMode ? (e.KeyChar != '/') && (e.KeyChar != ' ') : true)
                    {
                        if ((isFutures ? (e.KeyChar != fractionSeparator) : true) && (e.KeyChar != '\b') && (e.KeyChar != '\r') && (ModifierKeys & (Keys.Control | Keys.Alt)) == Keys.None)
                        {
                            e.Handled = true;
                            NativeMethods.MessageBeep(NativeMethods.MessageBeepType.Default);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clear the selection when changing price by key mapping
        /// </summary>
        public override void UpButton()
        {
            double value = this.Price;
            double increment = GetIncrement(value, PriceDirection.Up);
            // At or above Maximum, the step starts from Maximum. DoSetPrice then clamps the
            // result, so it never goes past Maximum.
            double newValue = RoundPrice((value >= this._maximum ? this._maximum : value) + increment);

            // Allow the logic to get a little stupid...in the case where the increment is ridiculously small, increment could
            // be very small, causing the result of GetIncrement to be the value passed in, so we need to force it up to
            // the next tick size
            newValue = ForcePriceIncreaseIfNecessary(value, newValue, increment);
           
            DoSetPrice(newValue);

            // Ensure that the text box has focus just as it did when the up-down control received focus.
            this._theNewTextBox.Focus();

            if ((this._selectionMode & UpDownSelectionMode.ButtonsKeys) != 0)
            {
                this._theNewTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Clear the selection when changing price by key mapping
        /// </summary>
        public override void DownButton()
        {
            double value = this.Price;
            double increment = GetIncrement(value, PriceDirection.Down);
            // At or below Minimum, the step starts from Minimum, mirroring UpButton.
            double newValue = RoundPrice((value <= this._minimum ? this._minimum : value) - increment);

            // Allow the logic to get a little stupid...in the case where the increment is ridiculously small, increment could
            // be very small, causing the result of GetIncrement to be the value passed in, so we need to force it up to
            // the next tick size
            newValue = ForcePriceDecreaseIfNecessary(value, newValue, increment);

            DoSetPrice(newValue);

            // Ensure that the text box has focus just as it did when the up-down control received focus.
            this._theNewTextBox.Focus();

            if ((this._selectionMode & UpDownSelectionMode.ButtonsKeys) != 0)
            {
                this._theNewTextBox.SelectAll();
            }
        }

        private double ForcePriceIncreaseIfNecessary(double startingPrice, double newPrice, double increment)
        {
            if (!PriceHasIncreased(newPrice, startingPrice))
            {
                increment = GetIncrement((startingPrice >= _maximum ? _maximum : startingPrice) + increment,
                    PriceDirection.Up);
                newPrice = RoundPrice((startingPrice >= _maximum ? _maximum : startingPrice) + increment);
            }
            return newPrice;
        }

        private double ForcePriceDecreaseIfNecessary(double startingPrice, double newPrice, double increment)
        {
            if (!PriceHasDecreased(newPrice, startingPrice))
            {
                increment = GetIncrement((startingPrice <= _minimum ? _minimum : startingPrice) - increment,
                    PriceDirection.Down);
                newPrice = RoundPrice((startingPrice <= _minimum ? _minimum : startingPrice) - increment);
            }
            return newPrice;
        }

        private static bool PriceHasIncreased(double newPrice, double oldPrice)
        {
            // The 1e-10 tolerance keeps floating-point noise, such as 1.1 + 0.1 - 1.2, from
            // counting as a move.
            return newPrice - oldPrice > 1e-10;
        }

        private static bool PriceHasDecreased(double newPrice, double oldPrice)
        {
            return PriceHasIncreased(oldPrice, newPrice);
        }

        /// <summary>
        /// Sets the text showed in the textbox in the specified format
        /// </summary>
        protected override void UpdateEditText()
        {
            DoUpdateEditText(this._forceTextUpdateOnNextPriceSet);
            // The force flag is one-shot. It is cleared after a single update whether or not the
            // text changed.
            _forceTextUpdateOnNextPriceSet = false;
        }

        protected override void ValidateEditText()
        {
            ParseEditText();
            UpdateEditText();
        }

        protected override void OnTextBoxLostFocus(object source, EventArgs e)
        {
            // Prior to losing focus, parse and validate the text in the control.             
            ParseEditText();

            DoUpdateEditText(true);
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case NativeMethods.WM_SETFOCUS:
                    // Focus sent to the container is always passed to the clone, never to the
                    // hidden original box.
                    if (this.ActiveControl == null)
                    {
                        this.ActiveControl = this._theNewTextBox;
                    }
                    else
                    {
                        this._theNewTextBox.Focus();
                    }
                    break;
                case NativeMethods.WM_KILLFOCUS:
                    // WM_KILLFOCUS skips UpDownBase and goes straight to default processing.
                    // Commit on focus loss happens in the LostFocus overrides.
                    this.DefWndProc(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }
    }
}
