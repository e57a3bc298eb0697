/*
 * Shows one tradable instrument as a compact price tile. The tile has a header, bid and ask price
 * buttons, an amount selector, a max-slippage selector, an optional forward value date, and
 * read-only boxes for net position, high/low and forward spot/swap info. The owner assigns
 * Instrument and then pushes changes through PriceUpdate, InformationUpdate and TimerPulse; most
 * paths end in UpdateUI, which copies instrument state into the child controls and restacks the
 * lower boxes to set the tile's height. UpdateUI does nothing until Activate has been called, so
 * settings can be applied before the first layout. Quick trade can be gated behind an arming step:
 * a link-label click starts a countdown advanced by TimerPulse, and UpdateButtons reads that state
 * to decide what each price button offers. User actions leave the tile only through its events.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.PriceFeed;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Summary description for Tile.
	/// </summary>
	[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use if this class prohibits the protected fields to be private")]
	[DefaultEvent("InstrumentChanged")]
	[Serializable]
	public class Tile : UserControl
	{
		/// <summary>
		/// Each event starts with an empty delegate, so the private On... raisers below can invoke
		/// it with no null check even when nobody has subscribed.
		/// </summary>
		public event EventHandler Action = delegate { };
		public event EventHandler AmountChanged = delegate { };
		public event EventHandler AskPriceButtonClicked = delegate { };
		public event EventHandler BidPriceButtonClicked = delegate { };
		public event EventHandler CloseButtonClicked = delegate { };
		public event EventHandler InstrumentChanged = delegate { };
		public event EventHandler MaxSlippageSetupChanged = delegate { };

		/// <summary>
		/// Placeholder shown in the info and high/low boxes when there is nothing to display, e.g.
		/// no instrument, no valid net position or high/low turned off.
		/// </summary>
		private const string NoPriceText = "-";
		/// <summary>
		/// Pixel distance by which LayoutForwardRelatedControls and LayoutSlippageRelatedControls
		/// move controls up or down when the forward-date row or the slippage row is toggled.
		/// </summary>
		private const int SectionHeight = 25;
		/// <summary>
		/// Bit mask ANDed with the instrument type in GetHasAdvancedOrderPrices; any shared bit
		/// rules out advanced-order prices unless the instrument has forex DMA or RTC prices.
		/// </summary>
		private const int RestrictedInstrumentTypesMask = 253959;

		private IShellMethods _shell;
		private IViewModelDisplayHost _host;
		private readonly IClientInformation _clientInformation;
		/// <summary>
		/// Recomputed from the instrument data in SetInstrumentInternal and passed to both price
		/// controls by UpdateButtons.
		/// </summary>
		private PriceFormatFlags _priceFormatFlags;
		private string _defaultAmountLabel;
		/// <summary>
		/// True only while speedAmount_AmountSelected runs; UpdateButtons then forces both price
		/// types to Ignore.
		/// </summary>
		private bool _amountBeingSelected;
		/// <summary>
		/// Countdown measured in TimerPulse calls; 0 means no quick-trade arming is in progress.
		/// </summary>
		private int _timerCounter;
		/// <summary>
		/// Set by StartTimer and cleared by ResetTimer; together with _linkToButtonPause it decides
		/// IsQuickTradeManuallyEnabled and whether cancel is offered.
		/// </summary>
		private bool _isEnableQuickTradeRequested;
		/// <summary>
		/// True during the first, short arming phase, when the request is pending but quick trade
		/// is not yet enabled.
		/// </summary>
		private bool _linkToButtonPause;
		private ToolTip _toolTip;
		/// <summary>
		/// Stays false until Activate; UpdateUI returns at once while it is false.
		/// </summary>
		private bool _active;

		private bool _showForwardSpotInfo;
		private bool _showForwardSwapInfo;
		private bool _showSelection;
		private bool _selected;

		/// <summary>
		/// Set around the instrument swap in InstrumentSelected so any UpdateButtons call in
		/// between shows no price type.
		/// </summary>
		private bool _instrumentBeingSelected;
		/// <summary>
		/// Instrument that was current before the last change in SetInstrumentInternal; its Account
		/// is copied to a new instrument that has none.
		/// </summary>
		private PriceListInstrument _previousInstrument;
		private PriceListInstrument _instrument;
		private TradeSubTypes _tradeSubType;
		private bool _isTradingEnabled;
		private TradingSafetyFlags _tradingSafetySettings;
        private bool _showGuideRight;
        private bool _showGuideLeft;
		private bool _isHighlighted;

		private System.ComponentModel.IContainer components;
        protected TextBox txtInfo;
        protected Controls.ColorProvider colorProvider;
        protected Controls.ValidationProvider validationProvider;
        protected Controls.PriceControl priceBid;
        protected Controls.PriceControl priceAsk;
        protected Controls.AmountSelector speedAmount;
        protected TextBox txtHighLow;
        protected CloseButton btnClose;
        protected Label lblAmount;
        private Controls.HeaderBar headerBar;
        protected Controls.SpreadLabel spreadLabel;
        protected Label lblForwardDate;
        protected ValueDateSelectorSimple valueDateSelector;
        protected TextBox txtForwardSpot;
        protected TextBox txtForwardSwap;
        protected MaxSlippageSelector maxSlippageSelector;

        /// <summary>
        /// Display flags start as true; the public constructor then overrides net position and
        /// high/low from its arguments.
        /// </summary>
        private bool _showNetPosition = true;
		private bool _showForwardDate = true;
		private bool _showHighLowPrices = true;
		private bool _showSlippage = true;
		private bool _showForexSpread = true;
		private bool _showHeader = true;
		private bool _supportForwards = true;

		/// <summary>
		/// Builds the child controls; the public constructor chains here first so they exist before
		/// it configures them.
		/// </summary>
		private Tile()
		{
			// ResizeRedraw repaints the border and guide lines on every resize, Selectable lets
			// the tile take focus on mouse down, and double buffering avoids flicker from the
			// custom background drawing.
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			DoubleBuffered = true;

			InitializeComponent();
		}

		public Tile(IShellMethods shell, bool showNetPosition, bool showHighLowPrices, bool showSelection, IClientInformation clientInformation, IViewModelDisplayHost host) 
			: this()
		{
			// Ties the two read-only boxes to the Prices color type so their background follows
			// the shared color scheme.
			colorProvider.SetBackColorType(txtInfo, ColorType.Prices);
			colorProvider.SetBackColorType(txtHighLow, ColorType.Prices);

			// Starts both price controls with no instrument type or side; UpdateButtons fills in
			// real data once an instrument is set.
			UIHelper.SetupPriceControl(priceAsk, InstrumentTypes.None, MarketSide.None);
			UIHelper.SetupPriceControl(priceBid, InstrumentTypes.None, MarketSide.None);

			// Clicking the amount label, or right-clicking the slippage selector, moves focus to
			// the tile itself.
			lblAmount.MouseDown += (sender, e) => Focus();
            maxSlippageSelector.MaxSlippageMouseDown += (sender, e) =>
                                                    {
                                                        if (e.Button == MouseButtons.Right)
                                                        {
                                                            Focus();
                                                        }
                                                    };
            UIHelper.InitializeValidationProvider(validationProvider);
			// Errors keyed "Amount", keyed with an empty string or keyed "Unmapped" all show their
			// icon left of the amount selector with 2 pixels of padding, so each of these keys has
			// a place to appear.
			validationProvider.AddMapping("Amount", speedAmount, ErrorIconAlignment.MiddleLeft, 2);
			validationProvider.AddMapping("", speedAmount, ErrorIconAlignment.MiddleLeft, 2);
			validationProvider.AddMapping("Unmapped", speedAmount, ErrorIconAlignment.MiddleLeft, 2);

			_shell = shell;
			_showNetPosition = showNetPosition;
			_showHighLowPrices = showHighLowPrices;
			_showSelection = showSelection;
			_clientInformation = clientInformation;
			_host = host;
		}

		/// <summary>
		/// Removes tooltips and the instrument's ValidationResultChanged handler so the instrument
		/// stops calling into a disposed tile; child components are disposed only when disposing is
		/// true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_toolTip != null)
			{
				UIHelper.SetToolTip(_toolTip, btnClose, null);
				UIHelper.SetToolTip(_toolTip, txtInfo, null);
			}

			if (_instrument != null)
			{
				_instrument.ValidationResultChanged -= ValidationResultChanged;
			}

			_shell = null;

			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Adds an extended window style bit at run time only, leaving the window created in design
		/// mode unchanged.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				if (!DesignMode)
				{
					createParams.ExStyle |= 0x02000000;
				}

				return createParams;
			}
		}

		private void OnAction()
		{
			Action(this, EventArgs.Empty);
		}

		private void OnAmountChanged()
		{
			AmountChanged(this, EventArgs.Empty);
		}

		private void OnAskPriceButtonClicked()
		{
			AskPriceButtonClicked(this, EventArgs.Empty);
		}

		private void OnBidPriceButtonClicked()
		{
			BidPriceButtonClicked(this, EventArgs.Empty);
		}

		private void OnCloseButtonClicked()
		{
            CloseButtonClicked(this, EventArgs.Empty);
		}

		/// <summary>
		/// Protected so derived tiles can raise InstrumentChanged with their own arguments;
		/// InstrumentSelected passes the selection event's arguments through.
		/// </summary>
		protected void OnInstrumentChanged(EventArgs args)
		{
			InstrumentChanged(this, args);
		}

		private void OnMaxSlippageSetupChanged()
		{
			MaxSlippageSetupChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// A change reruns UpdateUI, which shows or hides txtInfo and restacks the boxes below the
		/// amount selector.
		/// </summary>
		[Browsable(true), DefaultValue(true), Category("Appearance")]
		public bool ShowNetPosition
		{
			get { return _showNetPosition; }
			set
			{
				if (_showNetPosition != value)
				{
					_showNetPosition = value;
					UpdateUI();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Ignored while SupportForwards is false. A real change shifts the amount row and info
		/// boxes by SectionHeight, rebuilds the header text and relays out; the inequality check
		/// keeps the relative shift from being applied twice.
		/// </summary>
		[Browsable(true), DefaultValue(true), Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowForwardDate
		{
			get { return _showForwardDate; }
			set
			{
				if (_supportForwards && _showForwardDate != value)
				{
					_showForwardDate = value;
					LayoutForwardRelatedControls(_showForwardDate && _supportForwards);
					InitializeHeader();
					UpdateUI();
					Invalidate();
				}
			}
		}

		[Browsable(true), DefaultValue(true), Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowHighLowPrices
		{
			get { return _showHighLowPrices; }
			set
			{
				if (_showHighLowPrices != value)
				{
					_showHighLowPrices = value;
					UpdateUI();
					Invalidate();
				}
			}
		}

		[Browsable(true), DefaultValue(false), Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowForwardSpotInfo
		{
			get { return _showForwardSpotInfo; }
			set
			{
				if (_showForwardSpotInfo != value)
				{
					_showForwardSpotInfo = value;
					UpdateUI();
					Invalidate();
				}
			}
		}

		[Browsable(true), DefaultValue(false), Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowForwardSwapInfo
		{
			get { return _showForwardSwapInfo; }
			set
			{
				if (_showForwardSwapInfo != value)
				{
					_showForwardSwapInfo = value;
					UpdateUI();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The inequality check matters because LayoutSlippageRelatedControls moves controls by a
		/// fixed offset rather than to a fixed position.
		/// </summary>
		[Browsable(true), DefaultValue(false), Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowSlippage
		{
			get { return _showSlippage; }
			set
			{
				if (_showSlippage != value)
				{
					_showSlippage = value;
					LayoutSlippageRelatedControls(_showSlippage);
					UpdateUI();
					Invalidate();
				}
			}
		}

		[Browsable(true), DefaultValue(false), Category("Appearance")]
		public bool ShowSelection
		{
			get { return _showSelection; }
			set
			{
				if (_showSelection != value)
				{
					_showSelection = value;
					UpdateUI();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Selection changes the painted background and border, and can change validation display,
		/// since UpdateValidationUI shows results for a selected tile even when the instrument
		/// supports no trading.
		/// </summary>
		[Browsable(true), DefaultValue(false), Category("Appearance")]
		public bool Selected
		{
			get { return _selected; }
			set
			{
				if (_selected != value)
				{
					_selected = value;
					UpdateValidationUI();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Reads and writes the current instrument's amount, so Instrument must be set first. A
		/// change cancels any quick-trade arming, raises AmountChanged, then refreshes the
		/// controls.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double Amount
		{
			get { return _instrument.Amount; }
			set
			{
				if (_instrument.Amount != value)
				{
					_instrument.Amount = value;
					ResetTimer();

					OnAmountChanged();
					UpdateUI();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool InstrumentBeingSelected
		{
			get { return _instrumentBeingSelected; }
			protected set { _instrumentBeingSelected = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PriceListInstrument PreviousInstrument
		{
			get { return _previousInstrument; }
			protected set { _previousInstrument = value; }
		}

		/// <summary>
		/// The new instrument is installed through SetInstrumentInternal before anything reads
		/// _instrument. The amount selector and trade sub type are then synced to it, the
		/// derived-class hook runs, and the UI and amount label are refreshed. The value must not
		/// be null, since its properties are read right after it is installed.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual PriceListInstrument Instrument
		{
			get { return _instrument; }
			set
			{
				if (_instrument != value)
				{
					SetInstrumentInternal(value);
					SelectedInstrument = _instrument.InstrumentData;
					speedAmount.Instrument = _instrument.InstrumentData;
					speedAmount.OrderTypefilter = _instrument.IsSupportedOrderType;
					TradeSubType = _instrument.TradeSubType;

					OnInstrumentChanged();

					UpdateUI();
					UpdateAmountLabel();
				}
			}
		}

		/// <summary>
		/// Hook for derived tiles, called after the new instrument is installed and synced but
		/// before the UI refresh.
		/// </summary>
		protected virtual void OnInstrumentChanged()
		{
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TradeSubTypes TradeSubType
		{
			get { return _tradeSubType; }
			set
			{
				if (_tradeSubType != value)
				{
					_tradeSubType = value;
					speedAmount.TradeSubType = _instrument.TradeSubType;
				}
			}
		}

		/// <summary>
		/// Turning trading on or off cancels any quick-trade arming, so quick trade has to be armed
		/// again after re-enabling.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsTradingEnabled
		{
			get { return _isTradingEnabled; }
			set
			{
                if (_isTradingEnabled != value)
                {
                    _isTradingEnabled = value;
                    ResetTimer();
                    UpdateUI();
                }
            }
		}

		/// <summary>
		/// These flags feed EnableBeforeQuickTrade. A change cancels arming and redraws the
		/// buttons, but only when an instrument exists, because UpdateButtons reads it.
		/// </summary>
		[Category("Board")]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValue(typeof(TradingSafetyFlags), "None")]
		public TradingSafetyFlags TradingSafetySettings
		{
			get { return _tradingSafetySettings; }
			set
			{
				if (_tradingSafetySettings != value)
				{
					_tradingSafetySettings = value;
					ResetTimer();
					if (_instrument != null)
					{
						UpdateButtons();
					}
				}
			}
		}

		[Category("Board")]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValue(true)]
		public bool ShowForexSpread
		{
			get { return _showForexSpread; }
			set
			{
				if (_showForexSpread != value)
				{
					_showForexSpread = value;
					UpdateUI();
				}
			}
		}

		[Category("Board")]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValue(false)]
		public bool ShowGuideRight
        {
            get
            {
                return _showGuideRight;
            }
            set
            {
                if (_showGuideRight != value)
                {
                    _showGuideRight = value;
                    Invalidate();
                }
            }
        }

		[Category("Board")]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValue(false)]
		public bool ShowGuideLeft
        {
            get
            {
                return _showGuideLeft;
            }
            set
            {
                if (_showGuideLeft != value)
                {
                    _showGuideLeft = value;
                    Invalidate();
                }
            }
        }

		/// <summary>
		/// Setting the provider, even to null, pushes it to the child controls and rebuilds the
		/// tooltip texts; a non-null provider needs an instrument already set, because
		/// UpdateTooltips reads it.
		/// </summary>
		[Browsable(true), Category("Board"), DefaultValue(null), Description("Tooltip provider to use")]
		public ToolTip ToolTipProvider
		{
			get { return _toolTip; }
			set
			{
				_toolTip = value;
				UpdateTooltips();
			}
		}

		[Browsable(true), Category("Board"), DefaultValue(true), Description("Shows a header on the board.")]
		public bool ShowHeader
		{
			get { return _showHeader; }
			set
			{
				if (_showHeader != value)
				{
					_showHeader = value;
					headerBar.Visible = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Highlighting sets the header gradient's end color to the resource black and reverts it
		/// to ControlLight; Refresh repaints the header at once instead of waiting for the next
		/// paint cycle.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsHighlighted
		{
			get { return _isHighlighted; }

			set
			{
				if (_isHighlighted != value)
				{
					_isHighlighted = value;
					if (_isHighlighted)
					{
						headerBar.GradientStopColor = ClientStation.Resources.GetColor(ColorType.Black);
					}
					else
					{
						headerBar.GradientStopColor = SystemColors.ControlLight;
					}

					headerBar.Refresh();
				}
			}
		}

		/// <summary>
		/// A change passes the combined forward visibility to LayoutForwardRelatedControls, which
		/// shifts the lower controls by SectionHeight.
		/// </summary>
		[Browsable(false), DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected bool SupportForwards
		{
			get { return _supportForwards; }
			set
			{
				if (_supportForwards != value)
				{
					_supportForwards = value;
					LayoutForwardRelatedControls(_showForwardDate && _supportForwards);
				}
			}
		}

		/// <summary>
		/// True only for an FxForward instrument with both the spot-info flag and forward support
		/// on; needs a non-null instrument. UpdateUI uses it for visibility but reserves the row
		/// from the two flags alone.
		/// </summary>
		protected bool IsSpotInfoVisible
		{
			get { return _showForwardSpotInfo && _supportForwards && _instrument.InstrumentData.Type == InstrumentTypes.FxForward; }
		}

		protected bool IsSwapInfoVisible
		{
			get { return _showForwardSwapInfo && _supportForwards && _instrument.InstrumentData.Type == InstrumentTypes.FxForward; }
		}

        /// <summary>
        /// Refreshes the parts that depend on instrument information rather than prices: the
        /// header, the price button captions and the tooltips. Does nothing without an instrument.
        /// </summary>
        public virtual void InformationUpdate()
		{
			if (_instrument != null)
			{
				Amount = _instrument.Amount;
                InitializeHeader();
				UpdatePriceButtonText();
				UpdateTooltips();
			}
		}

		/// <summary>
		/// Copies the latest bid, ask and their movement into the price controls, then runs
		/// UpdateUI, which also rebuilds the buttons, net position and high/low from the same
		/// instrument.
		/// </summary>
		public virtual void PriceUpdate()
		{
			if (_instrument != null)
			{
				priceAsk.Price = _instrument.Ask;
				priceAsk.PriceMovement = _instrument.AskMovement;
				priceBid.Price = _instrument.Bid;
				priceBid.PriceMovement = _instrument.BidMovement;

				UpdateUI();
			}
		}

		/// <summary>
		/// Must be called before the tile shows anything; until then UpdateUI returns without
		/// touching the controls.
		/// </summary>
		public void Activate()
		{
			_active = true;

			UpdateUI();
		}

		public virtual void ResetState()
		{
			ResetTimer();
			UpdateUI();
		}

		/// <summary>
		/// Each call decrements the count, and the method acts only when it reaches 0. After
		/// StartTimer the count is 5 with the pause flag set. On the fifth pulse the pause ends and
		/// the count restarts at 100, which turns IsQuickTradeManuallyEnabled on. On the 100th
		/// pulse after that the pause flag is already off, so ResetTimer clears the request and
		/// disarms quick trade. UpdateButtons runs at both transitions.
		/// </summary>
		public virtual void TimerPulse()
		{
			if (_timerCounter > 0)
			{
				_timerCounter--;
				if (_timerCounter == 0)
				{
					if (_linkToButtonPause)
					{
						_linkToButtonPause = false;
						_timerCounter = 100;
					}
					else
					{
						ResetTimer();
					}

					UpdateButtons();
				}
			}
		}

		[Conditional("DEBUG")]
		private void DebugPrint(string text)
		{
		}

		/// <summary>
		/// Clicking anywhere on the tile gives it focus before the base handling runs.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!Focused)
			{
				Focus();
			}
			
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Draws the selection gradient, a 2-pixel border and optional red guide lines over the
		/// standard background. The border uses the highlight color when the tile is both
		/// selectable and selected, otherwise dark gray.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);

            Graphics g = pevent.Graphics;
			using (Pen penHighlight = new Pen(SystemColors.Highlight, 2))
			{
				using (Pen penDarkGray = new Pen(SystemColors.ControlDarkDark, 2))
				{
					using (Pen penRed = new Pen(Color.Red, 2))
					{
						Pen penBorder = penDarkGray;
						if (_showSelection && _selected)
						{
							// Inflating by minus the header height moves the top down by that
							// height and shrinks the rectangle by twice it; the offset moves it
							// down once more. With a 20-pixel header on a 265-pixel tile, the fill
							// runs from y 40 to the bottom edge.
							Rectangle r = ClientRectangle;
							if (_showHeader)
							{
								r.Inflate(0, -headerBar.Height);
								r.Offset(0, headerBar.Height);
							}

							using (LinearGradientBrush brush = new LinearGradientBrush(r, BackColor, SystemColors.Highlight, LinearGradientMode.ForwardDiagonal))
							{
								// The blend keeps the gradient close to BackColor over most of the
								// diagonal: 30% highlight at 90% of the way, and full highlight
								// only at the far corner.
								var blend = new Blend(3);
								blend.Factors = new float[] { 0.0f, 0.3f, 1.0f };
								blend.Positions = new float[] { 0.0f, 0.9f, 1.0f };

								brush.Blend = blend;

								g.FillRectangle(brush, r);
							}

							penBorder = penHighlight;
						}

                        var width = (int)penRed.Width;
						// Inset alignment keeps the 2-pixel border stroke inside the client
						// rectangle.
						penBorder.Alignment = PenAlignment.Inset;
						g.DrawRectangle(penBorder, ClientRectangle);

                        // draw guide line
                        if (_showGuideLeft)
                        {
                            // With the 2-pixel red pen, the left guide is centered at x = 1,
                            // covering the first two columns; the right guide is centered on the
                            // last column, Width - 1.
                            g.DrawLine(penRed, width - 1, 0, width - 1, Height);
						}

						if (_showGuideRight)
                        {
                            g.DrawLine(penRed, Width - 1, 0, Width - 1, Height);
                        }
                    }
				}
			}
		}

		/// <summary>
		/// Shows the instrument's combined validation result when the tile is selected or the
		/// instrument supports direct trade, order placement or a trade ticket; otherwise it clears
		/// the result so no error icon appears.
		/// </summary>
		protected virtual void UpdateValidationUI()
		{
			if (_instrument != null && (Selected || _instrument.SupportsDirectTrade || _instrument.SupportsPlaceOrder || _instrument.SupportsLaunchTradeTicket))
			{
				validationProvider.ValidationResult = _instrument.ValidationResult(MarketSide.None);
			}
			else {
				validationProvider.ValidationResult = ValidationResult.Empty;
			}
		}

		/// <summary>
		/// Central refresh that pushes instrument state into every child control, then restacks the
		/// boxes below the amount selector and resizes the tile. Without an instrument it marks
		/// both prices invalid but still runs the layout part.
		/// </summary>
		protected virtual void UpdateUI()
		{
			if (!_active) return;

			if (_instrument != null)
			{
                UpdateButtons();

				// Also reassigns when the selector shows 0, so a zero amount is pushed again even
				// when it equals the instrument's amount.
				if (speedAmount.Amount != _instrument.Amount || speedAmount.Amount == 0.0)
				{
					speedAmount.Amount = _instrument.Amount;
				}

				lblAmount.Enabled = speedAmount.Enabled = _instrument.InstrumentData.IsTradable;

                // The slippage selector gets the bid as its reference price, plus whether both
                // MarketToLimit and StopToLimit order types are supported.
                maxSlippageSelector.SetDisplayValues(_instrument.InstrumentData, _instrument.Bid, _instrument.IsSupportedOrderType(OrderType.MarketToLimit) && _instrument.IsSupportedOrderType(OrderType.StopToLimit));
			    maxSlippageSelector.UseMaxSlippage = _instrument.UseMaxSlippage;
			    maxSlippageSelector.SetFormatAndValue(_instrument.MaxSlippageFormat, _instrument.MaxSlippageValue);

				if (_showHighLowPrices)
				{
					UpdateHighLowPrices();
				}
				else
				{
					txtHighLow.Text = NoPriceText;
				}

				// Net position text appears only if the position is valid, and for a non-tradable
				// instrument only when the position is non-zero.
				if (_instrument.HasValidNetPosition)
				{
					if (_instrument.InstrumentData.IsTradable || _instrument.NetPosition != 0)
					{
                        txtInfo.Text = UIHelper.GetNetPositionText(
                            new NetPosition(_instrument.NetPosition, _instrument.NetPositionAverageOpenPrice),
                            _instrument.InstrumentData,
                            true,
                            false,
                            _instrument.IsDmaAccount);
					}
					else
					{
						txtInfo.Text = NoPriceText;
					}

					speedAmount.NetPositionAmount = _instrument.NetPosition;
                    speedAmount.ToCoverAmount = _instrument.ToCoverAmount;
				}
				else
				{
					txtInfo.Text = NoPriceText;
					speedAmount.NetPositionAmount = 0;
				}

				// The value-date row shows only for FxForward and FxSwap instruments while both
				// ShowForwardDate and forward support are on.
				bool showForward = ShowForwardDate && _supportForwards && (_instrument.InstrumentData.Type == InstrumentTypes.FxForward || _instrument.InstrumentData.Type == InstrumentTypes.FxSwap);
				SetValueDateVisibility(showForward);

				// The slippage row is visible only when orders can be placed, and editable only if
				// the instrument also enables max slippage.
				bool showSlippage = ShowSlippage && _instrument.SupportsPlaceOrder;
				maxSlippageSelector.Visible = showSlippage;
				maxSlippageSelector.Enabled = showSlippage && _instrument.EnableMaxSlippage;

				// if instrument is anything but Forex (all forex instrument types contains the bit 2^0))
				// don't show the forex spread control.
				if (_instrument != null && (((int)_instrument.InstrumentData.InstrumentTypes) & 1) == 1)
				{
					spreadLabel.Visible = _showForexSpread;
				}
				else
				{
					if (spreadLabel.Visible)
					{
						spreadLabel.Visible = false;
					}
				}
			}
			else
			{
				priceAsk.Validity = priceBid.Validity = PriceValidity.Invalid;
				txtInfo.Text = NoPriceText;
			}

			// calculate position and make sure elements are not overlapping
			const int LayoutSpacing = 2;
			// Each shown box goes at nextTop and pushes it down by its height plus 2. With the
			// initial positions, speedAmount ends at 171, so txtInfo lands at 173, txtHighLow at
			// 196, spot at 219 and swap at 242. With all four rows the content ends at 265 and
			// Height becomes 267; with none, Height is 171 + 2 + 2 + 2 = 177.
			int nextTop = speedAmount.Bottom + LayoutSpacing;
			int contentBottom = nextTop + LayoutSpacing;

			if (_showNetPosition)
			{
				txtInfo.Top = nextTop;
				nextTop += txtInfo.Height + LayoutSpacing;
				contentBottom = nextTop;

				txtInfo.Visible = true;
			}
			else
			{
				txtInfo.Visible = false;
			}

			if (_showHighLowPrices)
			{
				txtHighLow.Top = nextTop;
				nextTop += txtHighLow.Height + LayoutSpacing;
				contentBottom = nextTop;

				txtHighLow.Visible = true;
			}
			else
			{
				txtHighLow.Visible = false;
			}
			
			// The spot row reserves space from the two flags alone, while its visibility below
			// also requires an FxForward instrument; the swap row works the same way.
			if (_showForwardSpotInfo && _supportForwards)
			{
				txtForwardSpot.Top = nextTop;
				nextTop += txtForwardSpot.Height + LayoutSpacing;
				contentBottom = nextTop;
			}

			txtForwardSpot.Visible = IsSpotInfoVisible;

			if (_showForwardSwapInfo && _supportForwards)
			{
				txtForwardSwap.Top = nextTop;
				nextTop += txtForwardSwap.Height + LayoutSpacing;
				contentBottom = nextTop;
			}

			txtForwardSwap.Visible = IsSwapInfoVisible;

			Height = contentBottom + LayoutSpacing;
		}

		/// <summary>
		/// The label's first text is cached as the default on the first call, before SetAmountLabel
		/// replaces it, so later instruments build from that text.
		/// </summary>
		protected virtual void UpdateAmountLabel()
		{
			if (_defaultAmountLabel == null)
			{
				_defaultAmountLabel = lblAmount.Text;
			}

			if (Instrument != null)
			{
				UIHelper.SetAmountLabel(lblAmount, _instrument.InstrumentData, _defaultAmountLabel, false);
			}
		}

		/// <summary>
		/// Needs an instrument. When the ask-before-trade gate applies, trading is on and quick
		/// trade is possible for a side, that price control offers enable and cancel options, and
		/// its button appears only once arming has completed. Otherwise no such options show, and
		/// the button appears when quick trade or a trade ticket is possible and trading is
		/// enabled.
		/// </summary>
		protected virtual void UpdateButtons()
		{
            //Get Price and Button Types for Ask
            if (EnableBeforeQuickTrade && IsTradingEnabled && _instrument.CanQuickTrade(BuySellType.Buy))
			{
				UIHelper.UpdatePriceControlsQuoteEnable(
				    priceAsk,
                    false,
                    false,
                    CanEnableQuickTrade,
                    CanCancelEnableQuickTrade);

				priceAsk.PriceButtonVisible = IsQuickTradeManuallyEnabled;
			}
			else
			{
				UIHelper.UpdatePriceControlsQuoteEnable(
                    priceAsk, 
                    false, 
                    false, 
                    false, 
                    false);

				priceAsk.PriceButtonVisible = (_instrument.CanQuickTrade(BuySellType.Buy) || _instrument.CanLaunchTradeTicket(MarketSide.Ask)) && IsTradingEnabled;
			}

			//Get Price and Button Types for Bid
			if (EnableBeforeQuickTrade && IsTradingEnabled && _instrument.CanQuickTrade(BuySellType.Sell))
			{
                UIHelper.UpdatePriceControlsQuoteEnable(
                    priceBid,
                    false,
                    false, 
                    CanEnableQuickTrade,
                    CanCancelEnableQuickTrade);

				priceBid.PriceButtonVisible = IsQuickTradeManuallyEnabled;
			}
			else
			{
				UIHelper.UpdatePriceControlsQuoteEnable(
                    priceBid, 
                    false,
                    false,
                    false,
                    false);
				priceBid.PriceButtonVisible = (_instrument.CanQuickTrade(BuySellType.Sell) || _instrument.CanLaunchTradeTicket(MarketSide.Bid)) && IsTradingEnabled;
			}

			// Price types come from the instrument for each side, but are replaced by Ignore while
			// an instrument or an amount is being chosen.
			PriceType priceTypeBid = GetPriceType(MarketSide.Bid);
			PriceType priceTypeAsk = GetPriceType(MarketSide.Ask);

			if (_instrumentBeingSelected || _amountBeingSelected)
			{
				// if instrument changed, default to ignore and don't show any price type
				priceTypeBid = PriceType.Ignore;
				priceTypeAsk = PriceType.Ignore;
			}

			TradingState tradingState = IsTradingEnabled ? TradingState.Enabled : TradingState.Disabled;
			PriceAttributes attributes = _instrument.PriceAttributes;
			// Both sides share price attributes, format flags, trading state and delay; only the
			// price, price type and movement differ.
			UIHelper.UpdatePriceControlData(priceBid, MarketSide.Bid, new Price(_instrument.Bid, priceTypeBid, _instrument.InstrumentPrice.DisplayExchangeId), _instrument.BidMovement, attributes, _instrument.InstrumentData, _priceFormatFlags, tradingState, _instrument.Delay, _instrument.InstrumentData != null);
			UIHelper.UpdatePriceControlData(priceAsk, MarketSide.Ask, new Price(_instrument.Ask, priceTypeAsk, _instrument.InstrumentPrice.DisplayExchangeId), _instrument.AskMovement, attributes, _instrument.InstrumentData, _priceFormatFlags, tradingState, _instrument.Delay, _instrument.InstrumentData != null);		

			UpdatePriceButtonText();
		}

        /// <summary>
        /// Builds the header icon and text from the instrument. The text is the smart display text
        /// on one line, plus ", date" for forwards and swaps when the date text is not empty, plus
        /// the DMA suffix for combinations on a DMA account.
        /// </summary>
        private void InitializeHeader()
        {
            if (_instrument != null)
            {
                headerBar.ImageList = ClientStation.Resources.Icons;
                headerBar.ImageIndex = _instrument.ImageIndex;
                // Replace newlines for headerbar text
                string instrumentString = UIHelper.GetInstrumentSmartDisplayText(_instrument.InstrumentData);
                instrumentString = instrumentString.Replace(Environment.NewLine, " ");
                var forwardString = string.Empty;
				if (_instrument.InstrumentData != null)
				{
					if (_instrument.InstrumentData.Type == InstrumentTypes.FxForward || _instrument.InstrumentData.Type == InstrumentTypes.FxSwap)
					{
						string dateString = StringHelper.GetTitleString(_instrument.ContractParameters.ForwardDate, false);
						if (dateString.Length > 0)
						{
							forwardString = ", " + dateString;
						}
					}

					if (_instrument.InstrumentData.Type == InstrumentTypes.Combination)
					{
						if (_instrument.IsDmaAccount) forwardString = forwardString + " " + ClientStation.Strings.DirectMarketAccessMode;
					}
				}
				instrumentString = instrumentString.Replace(Environment.NewLine, " ");

				headerBar.Text = instrumentString + forwardString;
			}
		}

		/// <summary>
		/// Sets the price button captions. Quick trade counts as available for a side when the
		/// instrument allows it and either the ask-before-trade gate does not apply or arming has
		/// completed. With no instrument the captions are reset.
		/// </summary>
		protected virtual void UpdatePriceButtonText()
		{
			if (_instrument != null)
			{
				UIHelper.UpdatePriceControlTexts(
					priceBid, 
					true, 
					BuySellType.Sell, 
					(!EnableBeforeQuickTrade || IsQuickTradeManuallyEnabled) && _instrument.CanQuickTrade(BuySellType.Sell), 
					_instrument.SupportsDirectTrade, 
					_instrument.UseMaxSlippage, 
					_instrument.MaxSlippageAdvancedTradeSellPrice, 
					_instrument.InstrumentData, 
					_instrument.GetHasAdvancedOrderPrice(_instrument.CurrentQuickTrade(BuySellType.Sell)),
					CanEnableQuickTrade || CanCancelEnableQuickTrade,
					_instrument.EnableMaxSlippage,
					_instrument.IsDmaAccount,
					true);
				UIHelper.UpdatePriceControlTexts(
					priceAsk, 
					true, 
					BuySellType.Buy, 
					(!EnableBeforeQuickTrade || IsQuickTradeManuallyEnabled ) && _instrument.CanQuickTrade(BuySellType.Buy), 
					_instrument.SupportsDirectTrade, 
					_instrument.UseMaxSlippage, 
					_instrument.MaxSlippageAdvancedTradeBuyPrice, 
					_instrument.InstrumentData, 
					_instrument.GetHasAdvancedOrderPrice(_instrument.CurrentQuickTrade(BuySellType.Buy)),
					CanEnableQuickTrade || CanCancelEnableQuickTrade,
					_instrument.EnableMaxSlippage,
					_instrument.IsDmaAccount,
					true);
			}
			else
			{
				UIHelper.ResetPriceControlTexts(priceBid);
				UIHelper.ResetPriceControlTexts(priceAsk);
			}
		}

		/// <summary>
		/// Skipped in design mode. Pushes the tooltip provider to the children and, when one is
		/// set, builds tooltips for the buy and sell buttons, the header, the net position box and
		/// the close button.
		/// </summary>
		protected virtual void UpdateTooltips()
		{
		    if (DesignMode)
		    {
		        return;
		    }

		    priceAsk.ToolTipProvider = _toolTip;
			priceBid.ToolTipProvider = _toolTip;
			headerBar.ToolTipProvider = _toolTip;
			maxSlippageSelector.ToolTipProvider = _toolTip;

			if (_toolTip != null)
			{
				// Order parameters are passed only when direct trade is not possible for that
				// side; the estimated CFD price is passed only when the instrument uses it, and
				// NaN otherwise.
				var buyFunctionName = UIHelper.QuickTradeButtonToolTip(
				    BuySellType.Buy,
				    _instrument.CanQuickTrade(BuySellType.Buy), 
				    _instrument.InstrumentData, 
				    _instrument.CanDirectTrade(BuySellType.Buy) ? null : _instrument.GetQuickTradeOrderParameters(BuySellType.Buy), 
				    _instrument.CanLaunchTradeTicket(MarketSide.Ask), 
					_instrument.SupportsRequestQuote, 
					_instrument.UseEstimatedCfdPrice ? _instrument.MaxSlippageAdvancedTradeBuyPrice : double.NaN, 
					_instrument.IsDmaAccount);

			    var sellFunctionName = UIHelper.QuickTradeButtonToolTip(
				    BuySellType.Sell, 
					_instrument.CanQuickTrade(BuySellType.Sell), 
					_instrument.InstrumentData, 
					_instrument.CanDirectTrade(BuySellType.Sell) ? null : _instrument.GetQuickTradeOrderParameters(BuySellType.Sell), 
					_instrument.CanLaunchTradeTicket(MarketSide.Bid), 
					_instrument.SupportsRequestQuote, 
					_instrument.UseEstimatedCfdPrice ? _instrument.MaxSlippageAdvancedTradeSellPrice : double.NaN, 
					_instrument.IsDmaAccount);

                // The source attribution text is appended to a side's tooltip only when quick
                // trade is possible on that side.
                var attrDescriptionText = UIHelper.GetSourceAttributionDescriptionTooltip(_instrument.InstrumentPrice.DisplayExchangeId, true);
			    if (!string.IsNullOrEmpty(attrDescriptionText) && _instrument.CanQuickTrade(BuySellType.Sell))
			    {
			        sellFunctionName += attrDescriptionText;
			    }
			    if (!string.IsNullOrEmpty(attrDescriptionText) && _instrument.CanQuickTrade(BuySellType.Buy))
			    {
			        buyFunctionName += attrDescriptionText;
			    }

                priceAsk.PriceButtonTooltip = buyFunctionName;
				priceBid.PriceButtonTooltip = sellFunctionName;

				// The header tooltip uses the full display text in edit mode and "symbol -
				// description" otherwise. The trade-maker text follows on a new line, then the
				// forward date for FxForward, the DMA suffix for combinations, and finally the
				// tradable status applied by UIHelper.
				string headerToolTipText = "";
				if (_instrument.InstrumentData != null)
				{
					if (_shell != null && _shell.EditMode)
					{
						headerToolTipText = UIHelper.GetInstrumentDisplayText(_instrument.InstrumentData);
					}
					else
					{
						headerToolTipText = _instrument.InstrumentData.Symbol + " - " + _instrument.InstrumentData.Description;
					}
				}

				if (!string.IsNullOrEmpty(_instrument.TradeMakerToolTipText))
				{
					headerToolTipText += Environment.NewLine + _instrument.TradeMakerToolTipText;
				}

				if (_instrument.InstrumentData != null)
				{
					if (_instrument.InstrumentData.Type == InstrumentTypes.FxForward)
					{
						string dateString = StringHelper.GetTitleString(_instrument.ContractParameters.ForwardDate, false);
						headerToolTipText += " - " + dateString;
					}

					if (_instrument.InstrumentData.Type == InstrumentTypes.Combination)
					{
						if (_instrument.IsDmaAccount) headerToolTipText = headerToolTipText + " " + ClientStation.Strings.DirectMarketAccessMode;
					}
				}

				headerToolTipText = UIHelper.GetTradableStatus(headerToolTipText, _instrument.InstrumentData);

				headerBar.ToolTipText = headerToolTipText;
				if (_instrument.InstrumentData.IsTradable)
				{
					UIHelper.SetToolTip(_toolTip, txtInfo, ClientStation.Strings.TooltipNetPosition);
				}
				else
				{
					UIHelper.SetToolTip(_toolTip, txtInfo, "");
				}

				UIHelper.SetToolTip(_toolTip, btnClose, Dalneza.FrontEnd.ClientStation.Modules.Strings.TooltipCloseBoard);
			}
		}

		/// <summary>
		/// Formats high and low with the instrument's market-price formatting, and keeps the dash
		/// for any field the feed marks invalid.
		/// </summary>
		private void UpdateHighLowPrices()
		{
			if (_showHighLowPrices)
			{
				string high = NoPriceText;
				string low = NoPriceText;
				if (_instrument.IsFieldValid(PriceFeedField.HighPrice))
				{
					high = Formatting.FormatMarketPrice(_instrument.High, _instrument.InstrumentData, _instrument.IsDmaAccount, PriceValidity.Valid);
				}

				if (_instrument.IsFieldValid(PriceFeedField.LowPrice))
				{
					low = Formatting.FormatMarketPrice(_instrument.Low, _instrument.InstrumentData, _instrument.IsDmaAccount, PriceValidity.Valid);
				}
				txtHighLow.Text = string.Format(Strings.HighLowPricesLabel2, high, low);
			}
		}

        /// <summary>
        /// Handles a choice from an instrument selector. It builds a fresh PriceListInstrument for
        /// SelectedInstrument, carries over the account and trading state, and installs it. The
        /// amount is kept unless the two default amounts differ: defaults of 100000 for the current
        /// data and 10000 for the chosen data give 10000. With no shell both defaults are 0, so the
        /// amount is kept.
        /// </summary>
        protected virtual void InstrumentSelected(object sender, EventArgs args)
        {
            ResetTimer();

            // reset the amount
            var defautlQuickTradeAmount = _shell?.Instruments.GetDefaultAmount(SelectedInstrument) ?? 0;
            var defautlAmount = _shell?.Instruments.GetDefaultAmount(_instrument.InstrumentData) ?? 0;
            bool isExceptionForInstrument = (defautlAmount == defautlQuickTradeAmount) == false;
            var instrument = new PriceListInstrument(SelectedInstrument, _shell?.Instruments, _clientInformation)
                {
                    Account = _instrument.Account,
                    IsTradingEnabled = IsTradingEnabled,
                    Amount = isExceptionForInstrument ? defautlQuickTradeAmount : _instrument.Amount
                };

            SetInstrumentInternal(instrument);
            // The flag stays set while derived handlers and the sub-type sync run, so any button
            // refresh in between shows no price type; it is cleared before the final UpdateUI.
            _instrumentBeingSelected = true;

            OnInstrumentChanged(args);

            speedAmount.Instrument = SelectedInstrument;
            speedAmount.OrderTypefilter = _instrument.IsSupportedOrderType;
            TradeSubType = _instrument.TradeSubType;

            _instrumentBeingSelected = false;
            UpdateUI();
        }

        /// <summary>
        /// The base getter reads the current instrument's data and ignores writes; the Instrument
        /// setter assigns it, and derived tiles may override both.
        /// </summary>
        protected virtual InstrumentData SelectedInstrument
		{
			get { return _instrument.InstrumentData; }
			set { }
		}

		protected IShellMethods Shell
		{
			get { return _shell; }
		}

		protected IClientInformation ClientInformation
		{
			get { return _clientInformation; }
		}

		/// <summary>
		/// Unsubscribes the old instrument's validation handler, records it as previous, and
		/// subscribes the new one. An empty Account on the new instrument is filled from the
		/// previous one. Limit orders are allowed, format flags recomputed and the header rebuilt
		/// even when the same instrument is passed again.
		/// </summary>
		protected virtual void SetInstrumentInternal(PriceListInstrument newInstrument)
		{
			if (_instrument != newInstrument)
			{
				if (_instrument != null)
				{
					_instrument.ValidationResultChanged -= ValidationResultChanged;
				}

				if (_previousInstrument != _instrument)
				{
					_previousInstrument = _instrument;
				}

				_instrument = newInstrument;

				if (_previousInstrument != null && string.IsNullOrEmpty(_instrument.Account))
				{
					_instrument.Account = _previousInstrument.Account;
				}

				if (_instrument != null)
				{
					_instrument.ValidationResultChanged += ValidationResultChanged;
				}
			}

			if (_instrument != null)
			{
				_instrument.AllowLimitOrder = true; // by default assume we always allow, until we actually perform an operation and rely on server for restriction
			}
			
			_priceFormatFlags = PriceFormatFlags.None;
			if (_instrument != null)
			{
				_priceFormatFlags = PriceAid.GetFormatFlagsFromInstrumentData(_instrument.InstrumentData);
			}

            InitializeHeader();
        }

		/// <summary>
		/// When the instrument's validation changes, this refreshes the error display, then the
		/// buttons, then the tooltips.
		/// </summary>
		private void ValidationResultChanged(object sender, EventArgs e)
		{
			UpdateValidationUI();
			UpdateButtons();
			UpdateTooltips();
		}

		/// <summary>
		/// True when TradingSafetySettings has AskBeforeQuickTrade or the instrument requires a
		/// pre-trade disclaimer; either one routes quick trade through the arming step.
		/// </summary>
		public bool EnableBeforeQuickTrade
		{
			get
			{
				return ((int)TradingSafetySettings & (int)TradingSafetyFlags.AskBeforeQuickTrade) != 0 ||
					   (_instrument.ShowPreTradeDisclaimerBeforeTrade);
			}
		}

		/// <summary>
		/// Maps the buy/sell side to a market side through PriceHelper and checks that this side's
		/// price type is Tradable.
		/// </summary>
		private bool GetHasTradablePrices(BuySellType buySell)
		{
			return GetPriceType(PriceHelper.GetMarketSide(buySell, OrderType.None, InstrumentTypes.None)) == PriceType.Tradable;
		}

		/// <summary>
		/// Advanced-order prices count only for delayed, indicative or tradable price types, and
		/// never for masked instrument types unless forex DMA or RTC prices are present.
		/// </summary>
		private bool GetHasAdvancedOrderPrices(BuySellType buySell)
		{
			if (((int)_instrument.InstrumentData.Type & RestrictedInstrumentTypesMask) != 0 && !_instrument.IsForexDmaPrice && !_instrument.HasForexRtcPrices)
			{
				return false;
			}

			MarketSide marketSide = PriceHelper.GetMarketSide(buySell, OrderType.None, InstrumentTypes.None);
			PriceType priceType = GetPriceType(marketSide);
			return priceType == PriceType.Delayed || priceType == PriceType.Indicative || priceType == PriceType.Tradable;
		}

		/// <summary>
		/// Bid and Ask map to the instrument's own price types; any other side gets the two
		/// combined by TradeHelper.
		/// </summary>
		private PriceType GetPriceType(MarketSide side)
		{
			switch (side)
			{
				case MarketSide.Bid: return _instrument.PriceTypeBid;
				case MarketSide.Ask: return _instrument.PriceTypeAsk;
				default: return TradeHelper.GetJoinedPriceType(_instrument.PriceTypeBid, _instrument.PriceTypeAsk);
			}
		}

		/// <summary>
		/// Arming may be offered when trading is enabled, the gate applies, no request is pending,
		/// and at least one side has tradable or advanced-order prices.
		/// </summary>
		private bool CanEnableQuickTrade
		{
			get 
			{
				bool flag = IsTradingEnabled
					&& EnableBeforeQuickTrade
					&& !_isEnableQuickTradeRequested
					&& (GetHasTradablePrices(BuySellType.Buy)
						|| GetHasTradablePrices(BuySellType.Sell)
						|| GetHasAdvancedOrderPrices(BuySellType.Buy)
						|| GetHasAdvancedOrderPrices(BuySellType.Sell));
				return flag;
			}
		}

		private bool CanCancelEnableQuickTrade
		{
			get 
			{
				bool flag = (EnableBeforeQuickTrade && _isEnableQuickTradeRequested);
				return flag;
			}
		}

		/// <summary>
		/// True only in the second timer phase: after the short pause ends and before the countdown
		/// disarms quick trade.
		/// </summary>
		protected bool IsQuickTradeManuallyEnabled
		{
			get { return (_isEnableQuickTradeRequested && !_linkToButtonPause); }
		}

		/// <summary>
		/// Cancels arming at once; TimerPulse then ignores the zero count.
		/// </summary>
		private void ResetTimer()
		{
			_timerCounter = 0;
			_isEnableQuickTradeRequested = false;
		}

		/// <summary>
		/// Starts arming with 5 pulses of pause before quick trade becomes enabled; see TimerPulse
		/// for the rest.
		/// </summary>
		private void StartTimer()
		{
			_timerCounter = 5;
			_linkToButtonPause = true;
			_isEnableQuickTradeRequested = true;
		}

		protected void SetValueDateVisibility(bool isVisible)
		{
			valueDateSelector.Visible = isVisible;
			lblForwardDate.Visible = isVisible;
		}

		/// <summary>
		/// Moves the info, high/low, amount and label controls down by SectionHeight when the
		/// forward row appears and up when it goes. Skipped when the selector has zero width. The
		/// move is relative, so each call must match a real change of state.
		/// </summary>
		private void LayoutForwardRelatedControls(bool forwardShown)
		{
			if (valueDateSelector.Size.Width == 0)
			{
				return;
			}

			if (forwardShown)
			{
				txtInfo.Top += SectionHeight;
				txtHighLow.Top += SectionHeight;
				speedAmount.Top += SectionHeight;
				lblAmount.Top += SectionHeight;
			}
			else
			{
				txtInfo.Top -= SectionHeight;
				txtHighLow.Top -= SectionHeight;
				speedAmount.Top -= SectionHeight;
				lblAmount.Top -= SectionHeight;
			}
		}

		/// <summary>
		/// Applies the same relative shift for the slippage row, which also moves the forward-date
		/// row; turning slippage off moves txtInfo from 173 to 148.
		/// </summary>
		private void LayoutSlippageRelatedControls(bool showSlippage)
		{
            if (showSlippage)
            {
				txtInfo.Top += SectionHeight;
				txtHighLow.Top += SectionHeight;
				speedAmount.Top += SectionHeight;
				lblAmount.Top += SectionHeight;
				valueDateSelector.Top += SectionHeight;
				lblForwardDate.Top += SectionHeight;

			}
			else
            {
				txtInfo.Top -= SectionHeight;
				txtHighLow.Top -= SectionHeight;
				speedAmount.Top -= SectionHeight;
				lblAmount.Top -= SectionHeight;
                valueDateSelector.Top -= SectionHeight;
				lblForwardDate.Top -= SectionHeight;
            }
		}

		/// <summary>
		/// A price click cancels any arming and redraws before notifying the owner, so each
		/// completed arming covers at most one click on this tile.
		/// </summary>
		private void PriceBid_PriceButtonClicked(object sender, EventArgs e)
		{
			ResetTimer();
			UpdateButtons();

			OnBidPriceButtonClicked();
		}

		private void PriceAsk_PriceButtonClicked(object sender, EventArgs e)
		{
			ResetTimer();
			UpdateButtons();

			OnAskPriceButtonClicked();
		}

		/// <summary>
		/// Handles an arming request from a price control's link label. If the instrument needs a
		/// pre-trade disclaimer, the host shows it first, and any result other than Approved leaves
		/// the tile unarmed.
		/// </summary>
		private void PriceControl_LinkLabelClicked(object sender, EventArgs e)
		{
			if (_instrument.ShowPreTradeDisclaimerBeforeTrade)
			{
				OrderApprovalResult orderApprovalResult = _host.OnShowPreTradeDisclaimer(_instrument);
				if (orderApprovalResult != OrderApprovalResult.Approved)
					return;
			}

			StartTimer();
			UpdateButtons();
		}

		private void PriceControl_CancelButtonClicked(object sender, EventArgs e)
		{
			ResetTimer();
			UpdateButtons();
		}

		/// <summary>
		/// Clicking a price control on a valid instrument asks the shell to ensure trading is
		/// enabled.
		/// </summary>
		private void Price_PriceControlClicked(object sender, EventArgs e)
		{
			if (_instrument != null && _instrument.InstrumentData != null && _instrument.InstrumentData.IsValid)
			{
				UIHelper.EnsureTradingEnabled(Shell);
			}
		}

		/// <summary>
		/// Pushes a user-chosen amount into the instrument. Unlike the Amount setter, UpdateUI runs
		/// before AmountChanged here, and the flag makes the buttons show no price type during that
		/// refresh.
		/// </summary>
		private void speedAmount_AmountSelected(object sender, EventArgs e)
		{
			_amountBeingSelected = true;
			if (_instrument != null)
			{
				bool updatePending = _instrument.Amount != speedAmount.Amount;
				if (updatePending)
				{
					_instrument.Amount = speedAmount.Amount;
					ResetTimer();
					UpdateUI();
					OnAmountChanged();
				}
			}
			_amountBeingSelected = false;
		}

		protected virtual void valueDateSelector_ValueDateChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// For tradable instruments, a double-click on the net position copies its size into
		/// Amount; a position of -50000 sets 50000. The Select call first collapses the selection
		/// the double-click made.
		/// </summary>
		private void txtInfo_DoubleClick(object sender, EventArgs e)
		{
			txtInfo.Select(100, 0);
			if (_instrument != null && _instrument.InstrumentData.IsTradable)
			{
				Amount = Math.Abs(_instrument.NetPosition);
				speedAmount.Focus();
			}
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			OnCloseButtonClicked();
		}

		private void headerBar_CloseButtonClicked(object sender, EventArgs e)
		{
			OnCloseButtonClicked();
		}

		private void headerBar_DoubleClick(object sender, EventArgs e)
		{
			OnAction();
		}

		/// <summary>
		/// Starts a drag from the header. The data object carries the tile itself plus the
		/// instrument's persisted data and a copy of its forward date, and it allows copy or move.
		/// </summary>
		private void headerBar_BeforeDragAndDrop(object sender, BeforeDragAndDropEventArgs e)
		{
			e.DataObject.SetData(this);
			e.DragDropEffects = DragDropEffects.Copy | DragDropEffects.Move;

			DragAssist dragAssist = new DragAssist();
			dragAssist.Add(Instrument.InstrumentData.GetPersistData());
			ContractParameters contractParameters = new ContractParameters(_instrument.ContractParameters.ForwardDate);
			dragAssist.AddContractParameters(contractParameters);
			dragAssist.PrepareDataObject(e.DataObject);
		}

		/// <summary>
		/// Forwards the header's drag query to this control's own drag handling and
		/// QueryContinueDrag subscribers.
		/// </summary>
		private void headerBar_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			OnQueryContinueDrag(e);
		}

		/// <summary>
		/// Copies one changed slippage setting back into the instrument, cancels arming, refreshes
		/// buttons and tooltips, and raises MaxSlippageSetupChanged. After a format change the
		/// value is shown again in the new format; after a value change the use flag is re-synced
		/// from the instrument.
		/// </summary>
		private void maxSlippage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "UseMaxSlippage":
					_instrument.UseMaxSlippage = maxSlippageSelector.UseMaxSlippage;
					ResetTimer();
					UpdateButtons();
					UpdateTooltips();
					OnMaxSlippageSetupChanged();
					break;
				case "MaxSlippageFormat":
					_instrument.MaxSlippageFormat = maxSlippageSelector.MaxSlippageFormat;
					maxSlippageSelector.SetFormatAndValue(_instrument.MaxSlippageFormat, _instrument.MaxSlippageValue);
					ResetTimer();
					UpdateButtons();
					UpdateTooltips();
					OnMaxSlippageSetupChanged();
					break;
				case "MaxSlippageValue":
					_instrument.MaxSlippageValue = maxSlippageSelector.MaxSlippageValue;
					maxSlippageSelector.UseMaxSlippage = _instrument.UseMaxSlippage;
					ResetTimer();
					UpdateButtons();
					UpdateTooltips();
					OnMaxSlippageSetupChanged();
					break;
			}
		}

	    /// <summary>
	    /// Creates the child controls, places them at fixed pixel positions on a 190 by 265
	    /// surface, and wires their events to the handlers above; the layout methods later shift
	    /// these positions by relative offsets.
	    /// </summary>
	    private void InitializeComponent()
	    {
	        this.components = new System.ComponentModel.Container();
	        this.priceBid = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
	        this.priceAsk = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
	        this.txtInfo = new System.Windows.Forms.TextBox();
	        this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
	        this.txtForwardSpot = new System.Windows.Forms.TextBox();
	        this.txtForwardSwap = new System.Windows.Forms.TextBox();
	        this.txtHighLow = new System.Windows.Forms.TextBox();
	        this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
	        this.speedAmount = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
	        this.btnClose = new Dalneza.FrontEnd.ClientStation.Controls.CloseButton();
	        this.lblAmount = new System.Windows.Forms.Label();
	        this.headerBar = new Dalneza.FrontEnd.ClientStation.Controls.HeaderBar();
	        this.spreadLabel = new Dalneza.FrontEnd.ClientStation.Controls.SpreadLabel();
	        this.valueDateSelector = new Dalneza.FrontEnd.ClientStation.Controls.ValueDateSelectorSimple();
	        this.lblForwardDate = new System.Windows.Forms.Label();
	        this.maxSlippageSelector = new Dalneza.FrontEnd.ClientStation.Controls.MaxSlippageSelector();
	        ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
	        this.SuspendLayout();
	        // 
	        // priceBid
	        // 
	        this.priceBid.AlignPriceToButtonBounds = true;
	        this.priceBid.DisplayDecimals = 5;
	        this.priceBid.Footer = null;
	        this.priceBid.ImageIndexDown = 0;
	        this.priceBid.ImageIndexUp = 0;
	        this.priceBid.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
	        this.priceBid.Label = null;
	        this.priceBid.Location = new System.Drawing.Point(4, 24);
	        this.priceBid.Name = "priceBid";
	        this.priceBid.PriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
	        this.priceBid.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
	        this.priceBid.PriceFont = new System.Drawing.Font("Tahoma", 14.25F);
	        this.priceBid.ReserveLinkLabelSpace = false;
	        this.priceBid.ShowPriceMovementInButton = true;
	        this.priceBid.Size = new System.Drawing.Size(90, 72);
	        this.priceBid.TabIndex = 2;
	        this.priceBid.LinkLabelClicked += new System.EventHandler(this.PriceControl_LinkLabelClicked);
	        this.priceBid.PriceButtonClicked += new System.EventHandler(this.PriceBid_PriceButtonClicked);
	        this.priceBid.CancelButtonClicked += new System.EventHandler(this.PriceControl_CancelButtonClicked);
	        this.priceBid.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);
	        // 
	        // priceAsk
	        // 
	        this.priceAsk.AlignPriceToButtonBounds = true;
	        this.priceAsk.DisplayDecimals = 5;
	        this.priceAsk.Footer = null;
	        this.priceAsk.ImageIndexDown = 0;
	        this.priceAsk.ImageIndexUp = 0;
	        this.priceAsk.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
	        this.priceAsk.Label = null;
	        this.priceAsk.Location = new System.Drawing.Point(96, 24);
	        this.priceAsk.Name = "priceAsk";
	        this.priceAsk.PriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
	        this.priceAsk.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
	        this.priceAsk.PriceFont = new System.Drawing.Font("Tahoma", 14.25F);
	        this.priceAsk.ReserveLinkLabelSpace = false;
	        this.priceAsk.ShowPriceMovementInButton = true;
	        this.priceAsk.Size = new System.Drawing.Size(90, 72);
	        this.priceAsk.TabIndex = 3;
	        this.priceAsk.LinkLabelClicked += new System.EventHandler(this.PriceControl_LinkLabelClicked);
	        this.priceAsk.PriceButtonClicked += new System.EventHandler(this.PriceAsk_PriceButtonClicked);
	        this.priceAsk.CancelButtonClicked += new System.EventHandler(this.PriceControl_CancelButtonClicked);
	        this.priceAsk.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);
	        // 
	        // txtInfo
	        // 
	        this.txtInfo.BackColor = System.Drawing.Color.White;
	        this.colorProvider.SetBackColorType(this.txtInfo, Dalneza.FrontEnd.ClientStation.ColorType.Prices);
	        this.txtInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.txtInfo.Location = new System.Drawing.Point(4, 173);
	        this.txtInfo.Name = "txtInfo";
	        this.txtInfo.ReadOnly = true;
	        this.txtInfo.Size = new System.Drawing.Size(182, 21);
	        this.txtInfo.TabIndex = 7;
	        this.txtInfo.TabStop = false;
	        this.txtInfo.DoubleClick += new System.EventHandler(this.txtInfo_DoubleClick);
	        // 
	        // txtForwardSpot
	        // 
	        this.txtForwardSpot.BackColor = System.Drawing.Color.White;
	        this.colorProvider.SetBackColorType(this.txtForwardSpot, Dalneza.FrontEnd.ClientStation.ColorType.Prices);
	        this.txtForwardSpot.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.txtForwardSpot.Location = new System.Drawing.Point(4, 219);
	        this.txtForwardSpot.Name = "txtForwardSpot";
	        this.txtForwardSpot.ReadOnly = true;
	        this.txtForwardSpot.Size = new System.Drawing.Size(182, 21);
	        this.txtForwardSpot.TabIndex = 9;
	        this.txtForwardSpot.TabStop = false;
	        // 
	        // txtForwardSwap
	        // 
	        this.txtForwardSwap.BackColor = System.Drawing.Color.White;
	        this.colorProvider.SetBackColorType(this.txtForwardSwap, Dalneza.FrontEnd.ClientStation.ColorType.Prices);
	        this.txtForwardSwap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.txtForwardSwap.Location = new System.Drawing.Point(4, 242);
	        this.txtForwardSwap.Name = "txtForwardSwap";
	        this.txtForwardSwap.ReadOnly = true;
	        this.txtForwardSwap.Size = new System.Drawing.Size(182, 21);
	        this.txtForwardSwap.TabIndex = 10;
	        this.txtForwardSwap.TabStop = false;
	        // 
	        // txtHighLow
	        // 
	        this.txtHighLow.BackColor = System.Drawing.Color.White;
	        this.colorProvider.SetBackColorType(this.txtHighLow, Dalneza.FrontEnd.ClientStation.ColorType.Prices);
	        this.txtHighLow.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.txtHighLow.Location = new System.Drawing.Point(4, 196);
	        this.txtHighLow.Name = "txtHighLow";
	        this.txtHighLow.ReadOnly = true;
	        this.txtHighLow.Size = new System.Drawing.Size(182, 21);
	        this.txtHighLow.TabIndex = 8;
	        this.txtHighLow.TabStop = false;
	        // 
	        // validationProvider
	        // 
	        this.validationProvider.ContainerControl = this;
	        // 
	        // speedAmount
	        // 
	        this.speedAmount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	        this.speedAmount.BackColor = System.Drawing.Color.Transparent;
	        this.speedAmount.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
	        this.speedAmount.Increment = 1D;
	        this.speedAmount.Location = new System.Drawing.Point(90, 148);
	        this.speedAmount.Name = "speedAmount";
	        this.speedAmount.Size = new System.Drawing.Size(96, 23);
	        this.speedAmount.TabIndex = 1;
	        this.speedAmount.AmountSelected += new System.EventHandler(this.speedAmount_AmountSelected);
	        // 
	        // btnClose
	        // 
	        this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	        this.btnClose.BackColor = System.Drawing.Color.Transparent;
	        this.btnClose.Location = new System.Drawing.Point(170, 3);
	        this.btnClose.Name = "btnClose";
	        this.btnClose.Size = new System.Drawing.Size(17, 17);
	        this.btnClose.TabIndex = 12;
	        this.btnClose.TabStop = false;
	        this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
	        // 
	        // lblAmount
	        // 
	        this.lblAmount.BackColor = System.Drawing.Color.Transparent;
	        this.lblAmount.Location = new System.Drawing.Point(3, 147);
	        this.lblAmount.Name = "lblAmount";
	        this.lblAmount.Size = new System.Drawing.Size(122, 21);
	        this.lblAmount.TabIndex = 0;
	        this.lblAmount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        // 
	        // headerBar
	        // 
	        this.headerBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	        this.headerBar.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold);
	        this.headerBar.Location = new System.Drawing.Point(2, 2);
	        this.headerBar.Name = "headerBar";
	        this.headerBar.Size = new System.Drawing.Size(186, 20);
	        this.headerBar.TabIndex = 11;
	        this.headerBar.TabStop = false;
	        this.headerBar.ToolTipText = "";
	        this.headerBar.CloseButtonClicked += new System.EventHandler(this.headerBar_CloseButtonClicked);
	        this.headerBar.BeforeDragAndDrop += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.BeforeDragAndDropEventArgs>(this.headerBar_BeforeDragAndDrop);
	        this.headerBar.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.headerBar_QueryContinueDrag);
	        this.headerBar.DoubleClick += new System.EventHandler(this.headerBar_DoubleClick);
	        // 
	        // spreadLabel
	        // 
	        this.spreadLabel.BorderColor = System.Drawing.Color.Empty;
	        this.spreadLabel.Location = new System.Drawing.Point(77, 64);
	        this.spreadLabel.Name = "spreadLabel";
	        this.spreadLabel.Size = new System.Drawing.Size(36, 14);
	        this.spreadLabel.TabIndex = 13;
	        // 
	        // valueDateSelector
	        // 
	        this.valueDateSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
	        this.valueDateSelector.Location = new System.Drawing.Point(90, 123);
	        this.valueDateSelector.Name = "valueDateSelector";
	        this.valueDateSelector.Size = new System.Drawing.Size(96, 21);
	        this.valueDateSelector.TabIndex = 6;
	        this.valueDateSelector.ValueDateChanged += new System.EventHandler(this.valueDateSelector_ValueDateChanged);
	        // 
	        // lblForwardDate
	        // 
	        this.lblForwardDate.BackColor = System.Drawing.Color.Transparent;
	        this.lblForwardDate.Location = new System.Drawing.Point(3, 121);
	        this.lblForwardDate.Name = "lblForwardDate";
	        this.lblForwardDate.Size = new System.Drawing.Size(88, 27);
	        this.lblForwardDate.TabIndex = 5;
	        this.lblForwardDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        // 
	        // maxSlippageSelector
	        // 
	        this.maxSlippageSelector.BackColor = System.Drawing.Color.Transparent;
	        this.maxSlippageSelector.Location = new System.Drawing.Point(4, 99);
	        this.maxSlippageSelector.Name = "maxSlippageSelector";
	        this.maxSlippageSelector.Size = new System.Drawing.Size(182, 21);
	        this.maxSlippageSelector.TabIndex = 4;
	        this.maxSlippageSelector.Enabled = false;
	        this.maxSlippageSelector.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.maxSlippage_PropertyChanged);
	        // 
	        // Tile
	        // 
	        this.BackColor = System.Drawing.SystemColors.ControlLight;
	        this.Controls.Add(this.txtForwardSwap);
	        this.Controls.Add(this.txtForwardSpot);
	        this.Controls.Add(this.txtHighLow);
	        this.Controls.Add(this.txtInfo);
	        this.Controls.Add(this.speedAmount);
	        this.Controls.Add(this.lblAmount);
	        this.Controls.Add(this.valueDateSelector);
	        this.Controls.Add(this.lblForwardDate);
	        this.Controls.Add(this.maxSlippageSelector);
	        this.Controls.Add(this.spreadLabel);
	        this.Controls.Add(this.priceAsk);
	        this.Controls.Add(this.priceBid);
	        this.Controls.Add(this.headerBar);
	        this.Controls.Add(this.btnClose);
	        this.Font = new System.Drawing.Font("Tahoma", 8.25F);
	        this.Name = "Tile";
	        this.Size = new System.Drawing.Size(190, 265);
	        ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
	        this.ResumeLayout(false);
	        this.PerformLayout();
	    }
	}
}
