/*
 * Fills a draggable pop-up with the details of one position, then sizes the pop-up to what stays
 * visible. SetPositionModelItem stores the client base currency and netting mode, then runs the
 * panel setup methods in turn. Each setup method writes formatted values into labels and collapses
 * the TableLayoutPanel row or column of data that does not apply, by zeroing its row height or
 * column width. The window height and the shared caption column are then measured from those
 * styles and from the label texts, so every setup call must run before the sizing calls.
 */
using System;

using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls.Grid.Model;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.OpenPositionDetailsComponents {

	public sealed class PositionDetailsForm : Controls.DropDownBase {
		/// <summary>
		/// Shared resource handler that supplies colours, icons and resource strings for every
		/// panel.
		/// </summary>
		private static ResourceHandler Resources => ClientStation.Resources;
		/// <summary>
		/// Text that SetNACaption writes into values the form cannot show and into every control
		/// whose row or column it collapses.
		/// </summary>
		private const string NAString = "";
		/// <summary>
		/// Used both as the separator between symbol and description and as the placeholder for NaN
		/// amounts and missing conversion rates; SetupControl shows a NaN inside parentheses as "(
		/// - )".
		/// </summary>
		private const string IncorrectString = " - ";
		
		/// <summary>
		/// Bold font created in the constructor and shared by all section titles; the form owns it
		/// and releases it in Dispose.
		/// </summary>
		private Font _boldTitlesFont;
		/// <summary>
		/// Italic font shared by the footer labels and by every value flagged as an estimate; it
		/// must outlive all labels that use it, so it is released only in Dispose.
		/// </summary>
		private Font _italicLabelsFont;
		/// <summary>
		/// Client base currency code, used as the last currency in the conversion-rate caption. It
		/// must be set before SetupProfitLossDetailsPanel runs, which SetPositionModelItem
		/// guarantees.
		/// </summary>
		private string _clientBaseCurrencyCode;
		/// <summary>
		/// Netting mode passed in with the position; under AverageCost it hides a zero closed
		/// profit/loss row for net positions.
		/// </summary>
		private PositionNettingMode _positionNettingMode;
		/// <summary>
		/// Cursor position inside the header control at the moment the left button went down;
		/// HeaderControlsMouseMove uses it as the drag anchor.
		/// </summary>
		private int _mouseDownX;
		private int _mouseDownY;

		/// <summary>
		/// Container that owns components such as toolTip; disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The seven direct children of the form are tlpPosition, tlpDetails, tlpCosts,
		/// tlpProfitLossDetails, tlpRelatedOrders, tlpExposure and tlpFooter. The sizing helpers
		/// iterate over exactly these, and the setup code hides data by collapsing their rows or
		/// the rows and columns of panels nested inside them.
		/// </summary>
		private System.Windows.Forms.TableLayoutPanel tlpPosition;
		private System.Windows.Forms.Label lblPositionTitle;
		private System.Windows.Forms.Label lblExchangeCaption;
		private System.Windows.Forms.Label lblLongShortCaption;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblCurrentPriceCaption;
		private System.Windows.Forms.Label lblAmount;
		private System.Windows.Forms.Label lblOpenPrice;
		private System.Windows.Forms.TableLayoutPanel tlpPositionHeader;
		private System.Windows.Forms.Label lblInstrumentDescription;
		private System.Windows.Forms.PictureBox pbxInstrumentIcon;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblSquare;
		private System.Windows.Forms.TableLayoutPanel tlpExchange;
		private System.Windows.Forms.PictureBox pbxExchangeIcon;
		private System.Windows.Forms.Label lblExchangeName;
		private System.Windows.Forms.TableLayoutPanel tlpCurrentPrice;
		private System.Windows.Forms.PictureBox pbxPriceDelayIcon;
		private System.Windows.Forms.Label lblCurrentPrice;
		private System.Windows.Forms.Label lblPercentPrice;
		private System.Windows.Forms.TableLayoutPanel tlpDetails;
		private System.Windows.Forms.TableLayoutPanel tlpCosts;
		private System.Windows.Forms.TableLayoutPanel tlpRelatedOrders;
		private System.Windows.Forms.Label lblDetailsTitle;
		private System.Windows.Forms.TableLayoutPanel tlpLimitOrderCaption;
		private System.Windows.Forms.TableLayoutPanel tlpStopOrderCaption;
		private System.Windows.Forms.PictureBox pbxTakeProfitOrder;
		private System.Windows.Forms.PictureBox pbxStopLossOrder;
		private System.Windows.Forms.Label lblTakeProfitOrderCaption;
		private System.Windows.Forms.Label lblStopLossOrderCaption;
		private System.Windows.Forms.Label lblRelatedTitle;
		private System.Windows.Forms.Label lblCostsTitle;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label lblPerformanceFeeCaption;
		private System.Windows.Forms.Label lblStampDutyTaxCaption;
		private System.Windows.Forms.Label lblCostsExchangeFeeCaption;
		private System.Windows.Forms.Label lblPositionIDCaption;
		private System.Windows.Forms.Label lblAccountCaption;
		private System.Windows.Forms.Label lblStatusCaption;
		private System.Windows.Forms.Label lblExecutionCaption;
		private System.Windows.Forms.Label lblClosedExecutionCaption;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblExecution;
		private System.Windows.Forms.Label lblClosedExecution;
		private System.Windows.Forms.Label lblValueDateCaption;
		private System.Windows.Forms.Label lblValueDate;
		private System.Windows.Forms.Label lblClosedValueDateCaption;
		private System.Windows.Forms.Label lblClosedValueDate;
		private System.Windows.Forms.Label lblExpiryDateCaption;
		private System.Windows.Forms.Label lblNoticeDateCaption;
		private System.Windows.Forms.Label lblExpiryDate;
		private System.Windows.Forms.Label lblNoticeDate;
		private System.Windows.Forms.Label lblOpenInterestCaption;
		private System.Windows.Forms.Label lblOpenInterest;
		private System.Windows.Forms.Label lblStrikePriceCaption;
		private System.Windows.Forms.Label lblExpirationCutCaption;
		private System.Windows.Forms.Label lblBarrierCaption;
		private System.Windows.Forms.Label lblBarrierEventCaption;
		private System.Windows.Forms.Label lblSpotValueDateCaption;
		private System.Windows.Forms.Label lblPremiumDateCaption;
		private System.Windows.Forms.Label lblClosePremiumDateCaption;
		private System.Windows.Forms.Label lblExerciseMethodCaption;
		private System.Windows.Forms.Label lblDeltaCaption;
		private System.Windows.Forms.Label lblGammaCaption;
		private System.Windows.Forms.Label lblThetaCaption;
		private System.Windows.Forms.Label lblVegaCaption;
		private System.Windows.Forms.Label lblVolatilityCaption;
		private System.Windows.Forms.Label lblStrikePrice;
		private System.Windows.Forms.Label lblExpirationCut;
		private System.Windows.Forms.Label lblBarrierEvent;
		private System.Windows.Forms.Label lblSpotValueDate;
		private System.Windows.Forms.Label lblPremiumDate;
		private System.Windows.Forms.Label lblClosePremiumDate;
		private System.Windows.Forms.Label lblExerciseMethod;
		private System.Windows.Forms.Label lblDelta;
		private System.Windows.Forms.Label lblGamma;
		private System.Windows.Forms.Label lblTheta;
		private System.Windows.Forms.Label lblVega;
		private System.Windows.Forms.Label lblVolatility;
		private System.Windows.Forms.TableLayoutPanel tlpPerformanceFee;
		private System.Windows.Forms.TableLayoutPanel tlpStampDutyTax;
		private System.Windows.Forms.TableLayoutPanel tlpExchangeFee;
		private System.Windows.Forms.TableLayoutPanel tlpTotal;
		private System.Windows.Forms.TableLayoutPanel tlpCostsHeaders;
		private System.Windows.Forms.Label lblOpenTitle;
		private System.Windows.Forms.TableLayoutPanel tlpCommission;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TableLayoutPanel tlpProfitLossDetails;
		private System.Windows.Forms.Label lblProfitLossDetails;
		private System.Windows.Forms.TableLayoutPanel tlpPldConversionRate;
		private System.Windows.Forms.Label lblPldConversionRateCurrencyCaption;
		private System.Windows.Forms.Label lblPldConversionRatesCaption;
		private System.Windows.Forms.Label lblPldMarketValueCaption;
		private System.Windows.Forms.Label lblPldTradeProfitLossCaption;
		private System.Windows.Forms.Label lblPldCostsCaption;
		private System.Windows.Forms.Label lblPldOpenTitle;
		private System.Windows.Forms.Label lblPldConversionProfilLossCaption;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Label lblOpenConversionRate;
		private System.Windows.Forms.TableLayoutPanel tlpMarketValueClose;
		private System.Windows.Forms.Label lblCloseMarketValue;
		private System.Windows.Forms.Label lblCloseMarketValueAccount;
		private System.Windows.Forms.TableLayoutPanel tlpMarketValueInclCostsClose;
		private System.Windows.Forms.Label lblCloseMarketValueInclClosingCosts;
		private System.Windows.Forms.Label lblCloseMarketValueInclClosingCostsAccount;
		private System.Windows.Forms.TableLayoutPanel tlpMarketValueOpen;
		private System.Windows.Forms.Label lblOpenMarketValue;
		private System.Windows.Forms.Label lblOpenMarketValueAccount;
		private System.Windows.Forms.TableLayoutPanel tlpMarketValueInclCostsOpen;
		private System.Windows.Forms.Label lblOpenMarketValueInclClosingCosts;
		private System.Windows.Forms.Label lblOpenMarketValueInclClosingCostsAccount;
		private System.Windows.Forms.Label lblCloseConversionRate;
		private System.Windows.Forms.Label lblPldClosedProfitLossCaption;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label lblCommissionOpenAccount;
		private System.Windows.Forms.Label lblCommissionOpen;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
		private System.Windows.Forms.Label lblCommissionCostsEstAccount;
		private System.Windows.Forms.Label lblCommissionCostsEst;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.Label lblPerformanceFeeOpenAccount;
		private System.Windows.Forms.Label lblPerformanceFeeOpen;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel8;
		private System.Windows.Forms.Label lblPerformanceFeeCostsEstAccount;
		private System.Windows.Forms.Label lblPerformanceFeeCostsEst;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private System.Windows.Forms.Label lblStampDutyTaxOpenAccount;
		private System.Windows.Forms.Label lblStampDutyTaxOpen;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel9;
		private System.Windows.Forms.Label lblStampDutyTaxCostsEstAccount;
		private System.Windows.Forms.Label lblStampDutyTaxCostsEst;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
		private System.Windows.Forms.Label lblCostsExchangeFeeOpenAccount;
		private System.Windows.Forms.Label lblCostsExchangeFeeOpen;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel10;
		private System.Windows.Forms.Label lblCostsExchangeFeeCostsEstAccount;
		private System.Windows.Forms.Label lblCostsExchangeFeeCostsEst;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
		private System.Windows.Forms.Label lblTotalOpenAccount;
		private System.Windows.Forms.Label lblTotalOpen;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel11;
		private System.Windows.Forms.Label lblTotalCostsEstAccount;
		private System.Windows.Forms.Label lblTotalCostsEst;
		private System.Windows.Forms.TableLayoutPanel tlpFooter;
		private System.Windows.Forms.Label lblDetailsLoadTime;
		private System.Windows.Forms.Label lblProfitLossHeader;
		private System.Windows.Forms.Label lblForwardDate;
		private System.Windows.Forms.Label lblForwardDateCaption;
		private System.Windows.Forms.Label lblTradeAllocationKeyCaption;
		private System.Windows.Forms.Label lblTradeMakerIdCaption;
		private System.Windows.Forms.TextBox txtTradeMakerId;
		private System.Windows.Forms.TextBox txtTradeAllocationKey;
		private System.Windows.Forms.Label lblGreeks;
		private System.Windows.Forms.TextBox txtPositionID;
		private System.Windows.Forms.TextBox txtAccount;
		private System.Windows.Forms.TextBox txtTakeProfitOrderID;
		private System.Windows.Forms.TextBox txtStopLossOrderID;
		private System.Windows.Forms.TableLayoutPanel tlpPldProfitLoss;
		private System.Windows.Forms.Label lblProfilLossIncCost;
		private System.Windows.Forms.Label lblProfilLossIncCostAccountCurrency;
		private System.Windows.Forms.Label lblClosedProfitLoss;
		private System.Windows.Forms.Label lblConversionProfilLossAccountCurrency;
		private System.Windows.Forms.Label lblCosts;
		private System.Windows.Forms.Label lblCostsAccountCurrency;
		private System.Windows.Forms.Label lblTradeProfitLoss;
		private System.Windows.Forms.Label lblTradeProfitLossAccountCurrency;
		private System.Windows.Forms.Label lblClosedProfitLossAccountCurrency;
		private System.Windows.Forms.TableLayoutPanel tlpProfitLoss;
		private System.Windows.Forms.Label lblProfitLossIncludingCosts;
		private System.Windows.Forms.Label lblProfitLoss;
		private System.Windows.Forms.Label lblProfitLossAccountCurrency;
		private System.Windows.Forms.Label lblProfitLossIncludingCostsAccountCurrency;
		private System.Windows.Forms.Label lblCostsConversionFeeCaption;
		private System.Windows.Forms.TableLayoutPanel tlpConversionFee;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel12;
		private System.Windows.Forms.Label lblCostsConversionFeeOpenAccount;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel13;
		private System.Windows.Forms.Label lblCostsConversionFeeCloseAccount;
		private System.Windows.Forms.TableLayoutPanel tlpProfitLossDetailsHeaders;
		private System.Windows.Forms.Label lblDisclaimer;
		private System.Windows.Forms.Label lblPldCloseTitle;
		private System.Windows.Forms.Label lblCloseTitle;
		private System.Windows.Forms.Label lblPLIncCostsCaption;
		private System.Windows.Forms.Label lblPldPLIncCostsCaption;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Label lblBarrier;
		private System.Windows.Forms.Label lblEffectiveYieldCaption;
		private System.Windows.Forms.Label lblDurationCaption;
		private System.Windows.Forms.Label lblAccruedInterestCaption;
		private System.Windows.Forms.Label lblDirtyPriceCaption;
		private System.Windows.Forms.Label lblBondPriceHeaderOpen;
		private System.Windows.Forms.Label lblBondPriceHeaderClose;
		private System.Windows.Forms.Label lblAccruedInterestOpen;
		private System.Windows.Forms.Label lblAccruedInterestClose;
		private System.Windows.Forms.Label lblDirtyPriceOpen;
		private System.Windows.Forms.Label lblDirtyPriceClose;
		private System.Windows.Forms.Label lblDuration;
		private System.Windows.Forms.Label lblEffectiveYield;
		private System.Windows.Forms.TableLayoutPanel tlpBondPrices;
		private System.Windows.Forms.TableLayoutPanel tlpMarketValueNoInterestOpen;
		private System.Windows.Forms.Label lblOpenMarketValueExclInterest;
		private System.Windows.Forms.Label lblOpenMarketValueExclInterestAccount;
		private System.Windows.Forms.TableLayoutPanel tlpMarketValueNoInterestClose;
		private System.Windows.Forms.Label lblCloseMarketValueExclInterest;
		private System.Windows.Forms.Label lblCloseMarketValueExclInterestAccount;
		private System.Windows.Forms.TableLayoutPanel tlpAccruedInterestOpen;
		private System.Windows.Forms.Label lblOpenAccruedInterest;
		private System.Windows.Forms.Label lblOpenAccruedInterestAccount;
		private System.Windows.Forms.TableLayoutPanel tlpAccruedInterestClose;
		private System.Windows.Forms.Label lblCloseAccruedInterest;
		private System.Windows.Forms.Label lblCloseAccruedInterestAccount;
		private System.Windows.Forms.Label lblPldMarketValueExclInterestCaption;
		private System.Windows.Forms.Label lblPldAccruedInterestCaption;
		private System.Windows.Forms.Label lblPLCaption;
		private System.Windows.Forms.TableLayoutPanel tlpBondMarketValues;
		private System.Windows.Forms.TableLayoutPanel tlpMarketValues;
		private System.Windows.Forms.TableLayoutPanel tlpMarketValueCaptions;
		private System.Windows.Forms.Label lblPldPremiumCaption;
		private System.Windows.Forms.TableLayoutPanel tlpExposure;
		private System.Windows.Forms.Label lblExposureHeading;
		private System.Windows.Forms.Label lblExposureCaption;
		private System.Windows.Forms.Label lblExposure;
		private System.Windows.Forms.Label lblExposureBaseCurrency;
		private System.Windows.Forms.TableLayoutPanel tlpExposureInner1;
		private System.Windows.Forms.Label lblAaopYearlyExpensePercent;
		private System.Windows.Forms.Label lblAaopTitle;
		private System.Windows.Forms.Label lblAaopTrailingCommission;
		private System.Windows.Forms.Label lblAaopDisclaimer;
		private System.Windows.Forms.TextBox txtYearlyExpensePercent;
		private System.Windows.Forms.TextBox txtTrailingCommission;
		private System.Windows.Forms.TableLayoutPanel tlpMarketValueInclCostsCaptions;
		private System.Windows.Forms.Label lblPldMarketValueInclClosingCostsCaption;
		private System.Windows.Forms.Label lblPldPremiumInclCostCaption;

		/// <summary>
		/// Builds the designer layout first, because the derived fonts copy the Font that
		/// InitializeComponent applies from resources.
		/// </summary>
		public PositionDetailsForm() {
			InitializeComponent();
			
			_boldTitlesFont = new Font(Font, UIHelper.GetBoldStyle(Font));
			_italicLabelsFont = new Font(Font, UIHelper.GetItalicStyle(Font));

			// One Font instance is assigned to many labels, so none of them may dispose it;
			// Dispose releases it once.
			lblProfitLossDetails.Font = lblRelatedTitle.Font = lblOpenTitle.Font = lblCostsTitle.Font = lblGreeks.Font = lblDetailsTitle.Font = lblPldOpenTitle.Font = lblProfitLossHeader.Font = lblInstrumentDescription.Font = lblPositionTitle.Font = _boldTitlesFont;
			lblDetailsLoadTime.Font = lblDisclaimer.Font = _italicLabelsFont;

			_clientBaseCurrencyCode = string.Empty;
			_positionNettingMode = PositionNettingMode.Unknown;

			// The header label, the description and the icon all act as a drag handle, because
			// DropDownBase pop-ups are moved by these controls rather than by a title bar.
			lblPositionTitle.MouseDown += HeaderControlsMouseDown;
			lblPositionTitle.MouseMove += HeaderControlsMouseMove;
			lblInstrumentDescription.MouseDown += HeaderControlsMouseDown;
			lblInstrumentDescription.MouseMove += HeaderControlsMouseMove;
			pbxInstrumentIcon.MouseDown += HeaderControlsMouseDown;
			pbxInstrumentIcon.MouseMove += HeaderControlsMouseMove;

			// The three header controls take the pop-up header colour so that the drag area reads
			// as one strip.
			lblInstrumentDescription.BackColor = pbxInstrumentIcon.BackColor = lblPositionTitle.BackColor = Resources.GetColor(ColorType.PopUpHeaderPanel);

			UIHelper.SetToolTip(toolTip, lblAaopYearlyExpensePercent, ClientStation.Strings.AaopInfoControlTooltip);
		}
		
		/// <summary>
		/// Moves the form by the cursor's offset from the press point. The event coordinates are
		/// relative to the control, and the control moves with the form, so the anchor stays valid.
		/// Example: pressed at (10,5) and moved to (14,3) gives Top -= 2 and Left += 4.
		/// </summary>
		private void HeaderControlsMouseMove(object sender, MouseEventArgs e) {
			// Only a held left button drags; plain hovering does nothing.
			if(e.Button == MouseButtons.Left) {
				Control c = sender as Control;
				if(c != null) {
					Top = Top + e.Y - _mouseDownY;
					Left = Left + e.X - _mouseDownX;
				}
			}
		}
		
		/// <summary>
		/// Records the press point for later moves; it must be called before any move with the
		/// button held, or the first move jumps by the stale anchor.
		/// </summary>
		private void HeaderControlsMouseDown(object sender, MouseEventArgs e) {
			Control c = sender as Control;
			if(c != null) {
				_mouseDownX = e.X;
				_mouseDownY = e.Y;
			}
		}

		/// <summary>
		/// Releases the designer components only when disposing, but always releases the two shared
		/// fonts, then lets the base class finish.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}

			// Setting the fields to null makes a second Dispose call skip the fonts already
			// released.
			if (_boldTitlesFont != null) {
				_boldTitlesFont.Dispose();
				_boldTitlesFont = null;
			}
			if (_italicLabelsFont != null) {
				_italicLabelsFont.Dispose();
				_italicLabelsFont = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Entry point that fills every panel for the given position. It is meant to run once per
		/// form instance: the helpers only collapse rows and columns or switch fonts and colours
		/// and never restore them. The two stored fields must be set before the panel setups that
		/// read them.
		/// </summary>
		public void SetPositionModelItem(IPositionModelItem mi, string clientBaseCurrencyCode, PositionNettingMode positionNettingMode) {
			_clientBaseCurrencyCode = clientBaseCurrencyCode;
			_positionNettingMode = positionNettingMode;
			SetupPositionPanel(mi);
			SetupDetailsPanel(mi);
			SetupCostsPanel(mi);
			SetupProfitLossDetailsPanel(mi);
			SetupRelatedOrdersPanel(mi);
			SetupExposurePanel(mi);

			// Same estimate test as in the profit/loss sections. When no value on the form is an
			// estimate, the disclaimer that explains italic values is replaced by NAString.
			var showSomeNA = mi.ShowAccountToBase || mi.ClosePriceForProfitLossCalculationIsAnEstimate || mi.OpenExchangeRateInstrumentToAccountIsAnEstimate || mi.CloseExchangeRateInstrumentToAccountIsAnEstimate;
			if(!showSomeNA) {
				SetNACaption(lblDisclaimer);
			}

			// Height is fixed first; width comes second because AutoSizeTableLayoutPanelColumns
			// measures label texts that the setup methods have just written.
			AdjustWindowHeightByTableLayoutPanels(this);
			AutoSizeTableLayoutPanelColumns(this);
		}

		/// <summary>
		/// Keeps the designer from repositioning the pop-up onto the screen; at run time the base
		/// class may move it to fit.
		/// </summary>
		protected override bool ShouldFitOnScreen {
			get {
				return !DesignMode;
			}
		}

		/// <summary>
		/// Fills tlpPosition: instrument header, exchange, direction with amount, strike, barrier,
		/// forward and expiry dates, open and current prices, percent change and the profit/loss
		/// summary. It ends by stamping the load time in the footer.
		/// </summary>
		private void SetupPositionPanel(IPositionModelItem mi) {
			InstrumentTypeIconFormatter iconFormatter = new InstrumentTypeIconFormatter();
			pbxInstrumentIcon.BackgroundImage = (Image) iconFormatter.FormatValue(mi);

			// When symbol and description differ both are shown, for example "ABC - Abc Corp";
			// otherwise only the description.
			if (mi.Description != mi.Symbol) {
				lblInstrumentDescription.Text = mi.Symbol + IncorrectString + mi.Description;
			}else {
				lblInstrumentDescription.Text = mi.Description;
			}

			pbxExchangeIcon.BackgroundImage = Resources.Icons.Images[Resources.GetIconIndex(OtherIcon.OpenPositionDetailsExchange)];

			// Bonds get a fixed market caption and ignore the Exchange object. A missing exchange
			// on other types collapses the whole exchange row, icon included.
			if ((mi.InstrumentType & InstrumentTypes.ProductMarginForexBond) != 0) {
				lblExchangeName.Text = ClientStation.Strings.MarketBonds;
			} else if (mi.Exchange != null) {
				if (mi.Exchange.Description != mi.Exchange.ShortDescription) {
					lblExchangeName.Text = string.Format("{0} - {1}", mi.Exchange.ShortDescription, mi.Exchange.Description);
				}
				else {
					lblExchangeName.Text = mi.Exchange.ShortDescription;
				}
			} else {
				HidePanelRowByControl(lblExchangeCaption);
			}

			LongShortFormatter directionFormatter = new LongShortFormatter();
			// Builds the caption in front of the amount from the direction text. Options add
			// put/call. The two barrier option families add open/close while the position is open.
			// Futures add the option type, and other types show only the direction, always
			// followed by a colon.
			if ((mi.InstrumentType & InstrumentData.GetInstrumentTypes(InstrumentCategory.Options)) != 0) {
				lblLongShortCaption.Text = string.Format("{0} {1}:", Convert.ToString(directionFormatter.FormatValue(mi.BuySell, mi)), StringHelper.GetString(mi.PutCall));
			} else if ((mi.InstrumentType & (InstrumentTypes.ProductMarginCefOption | InstrumentTypes.ProductMarginLifOption)) != 0) {
				if (mi.IsOpen) {
					lblLongShortCaption.Text = string.Format("{0} {1} {2}:", Convert.ToString(directionFormatter.FormatValue(mi.BuySell, mi)), StringHelper.GetString(mi.OpenClose), StringHelper.GetString(mi.PutCall));
				} else {
					lblLongShortCaption.Text = string.Format("{0} {1}:", Convert.ToString(directionFormatter.FormatValue(mi.BuySell, mi)), StringHelper.GetString(mi.PutCall));
				}
			} else if ((mi.InstrumentType & InstrumentData.GetInstrumentTypes(InstrumentCategory.Futures)) != 0) {
				lblLongShortCaption.Text = string.Format("{0} {1}:", Convert.ToString(directionFormatter.FormatValue(mi.BuySell, mi)), StringHelper.GetString(mi.GetOptionType(mi.InstrumentType)));
			} else {
				lblLongShortCaption.Text = Convert.ToString(directionFormatter.FormatValue(mi.BuySell, mi))+":";
			}

			// A zero amount (per MathHelper.DoublesDiffer) shows NAString instead of the
			// NonZeroAmountFormatter output.
			if (MathHelper.DoublesDiffer(mi.Amount, 0.0)) {
				lblAmount.Text = Convert.ToString(new NonZeroAmountFormatter().FormatValue(mi.Amount, mi));
			} else {
				SetNACaption(lblAmount);
			}

			// The row of label3 and lblSquare is always collapsed, whatever the position.
			HidePanelRowByControl(lblSquare);

			SetupStrikeLabels(mi);
			
			SetupBarrierAndEventLabels(mi);

			// Equality, not a flag test: only a type equal to ProductMarginForex with a set value
			// date shows the forward date row; DateTime.MinValue means unset.
			if (mi.InstrumentType == InstrumentTypes.ProductMarginForex && mi.OpenValueDate != DateTime.MinValue) {
				lblForwardDate.Text = Convert.ToString(new ValueDateFormatter().FormatValue(mi.OpenValueDate, mi));
			} else {
				HidePanelRowByControl(lblForwardDate);
			}

			SetupExpiryDateLabel(mi);

			// A null, invalid or NaN open price collapses the open price row instead of showing a
			// placeholder.
			if (mi.OpenPrice != null && mi.OpenPrice.IsValidValue && !double.IsNaN(mi.OpenPrice.Value)) {
				lblOpenPrice.Text = Formatting.FormatPrice(mi.OpenPrice, null, false);
			} else {
				HidePanelRowByControl(lblOpenPrice);
			}

			// A missing current price passes NaN as the delay. When no image comes back, column 2
			// of tlpCurrentPrice is collapsed so the price and percentage keep the width.
			IGridItemImageSource imageSource = new OpenPositionDelayImageSource();
			pbxPriceDelayIcon.BackgroundImage = imageSource.ProvideImage(mi.CurrentPrice?.Delay ?? double.NaN, mi, GridViewButtonColumn.ButtonCellState.Normal);
			if (pbxPriceDelayIcon.BackgroundImage == null) {
				HidePanelColumnByControl(pbxPriceDelayIcon);
			}

			// A closed net position, or no current price at all, collapses the current price row.
			// Otherwise the caption switches to the closed-price wording for Closed and Allocated
			// statuses.
			if (mi.CurrentPrice == null || (mi is NetPositionModelItem && !mi.IsOpen)) {
				HidePanelRowByControl(lblCurrentPriceCaption);
			} else {
				var status = mi.Status;
				if (status == PositionStatus.Closed || status == PositionStatus.Allocated) {
					lblCurrentPriceCaption.Text = Strings.CaptionClosedPrice;
				}
				else {
					lblCurrentPriceCaption.Text = Strings.CaptionCurrentPrice;
				}
				// A price of Unknown type keeps the row but shows NAString as the value.
				if (mi.CurrentPrice.PriceType != PriceType.Unknown) {
					lblCurrentPrice.Text = Formatting.FormatPrice(mi.CurrentPrice, null, false, false);
				} else {
					SetNACaptions(new[] { lblCurrentPrice });
				}
			}

			var formatter = new PercentFormatterWithSign();
			// PercentPrice is in percent and the formatter expects a fraction: 2.5 becomes 0.025
			// and, with the sign formatter, is shown in parentheses. A negative percentage is
			// coloured as a bad value.
			string resultString = Convert.ToString(formatter.FormatValue(mi.PercentPrice/100, mi));
			if (mi.CurrentPrice == null || string.IsNullOrEmpty(resultString)) {
				SetNACaptions(new[] { lblPercentPrice });
			}
			else if (mi.CurrentPrice.PriceType != PriceType.Unknown) {
				lblPercentPrice.Text = string.Format("({0})", resultString);
				if(mi.PercentPrice < 0.0) {
					lblPercentPrice.ForeColor = Resources.GetColor(ColorType.ValueMightyBad);
				}
			} else {
				SetNACaptions(new[] { lblPercentPrice });
			}

			// Allocated positions show no profit/loss. For the rest, lblProfitLoss shows P/L
			// before costs by adding the costs back: 90 including costs plus 10 costs gives 100.
			if (mi.Status != PositionStatus.Allocated) {
				ProfitLossFormatterWithDecimals formatterPl = new ProfitLossFormatterWithDecimals();
				ProfitLossBaseCurrencyFormatterWithDecimals formatterBc = new ProfitLossBaseCurrencyFormatterWithDecimals();

				SetupControlHighlightNegativeValue(lblProfitLoss,
					mi.ProfitLossIncludingCostsInstrumentCurrency + mi.CostsInstrumentCurrency, mi,
					formatterPl, false, mi.ClosePriceForProfitLossCalculationIsAnEstimate);

				// The "including costs" row only makes sense when costs are non-zero; otherwise
				// its caption and both value cells are collapsed.
				if (MathHelper.DoublesDiffer(mi.CostsInstrumentCurrency, 0.0)) {
					SetupControlHighlightNegativeValue(lblProfitLossIncludingCosts,
						mi.ProfitLossIncludingCostsInstrumentCurrency, mi,
						formatterPl, false, mi.ClosePriceForProfitLossCalculationIsAnEstimate);
				}
				else {
					HidePanelRowByControls(new[]
					{
						lblPLIncCostsCaption, lblProfitLossIncludingCosts, lblProfitLossIncludingCostsAccountCurrency
					});
				}

				// Account-currency figures are italic when any conversion step or the close price
				// is an estimate. Without a currency conversion, both account cells show NAString.
				if (mi.ConversionHappening) {
					bool isEstimate = mi.ShowAccountToBase || mi.ClosePriceForProfitLossCalculationIsAnEstimate ||
					                  mi.OpenExchangeRateInstrumentToAccountIsAnEstimate ||
					                  mi.CloseExchangeRateInstrumentToAccountIsAnEstimate;
					SetupControlHighlightNegativeValue(lblProfitLossAccountCurrency, mi.ProfitLossIncludingCosts + mi.Costs,
						mi, formatterBc, true, isEstimate);

					if (MathHelper.DoublesDiffer(mi.CostsInstrumentCurrency, 0.0)) {
						SetupControlHighlightNegativeValue(lblProfitLossIncludingCostsAccountCurrency,
							mi.ProfitLossIncludingCosts, mi, formatterBc, true, isEstimate);
					}
				}
				else {
					SetNACaptions(new[] { lblProfitLossAccountCurrency, lblProfitLossIncludingCostsAccountCurrency });
				}
			}
			else {
				// Collapses the inner rows of tlpProfitLoss; the captions in tlpPosition keep
				// their rows.
				HidePanelRowByControls(new[]
				{
					lblProfitLoss, lblProfitLossAccountCurrency, lblProfitLossIncludingCosts,
					lblProfitLossIncludingCostsAccountCurrency
				});
			}

			// Stamps when the data was shown, in local format on the label and as GMT in the
			// tooltip.
			var detailsLoadTime = DateTime.UtcNow;
			lblDetailsLoadTime.Text = string.Format(Strings.PositionDetailsLoadTime1, Formatting.FormatDateTime(detailsLoadTime, DateTimeFormatFlags.Default));
			UIHelper.SetToolTip(toolTip, lblDetailsLoadTime, string.Format(Strings.PositionDetailsLoadTime1, UIHelper.FormatDateTimeToolTip(detailsLoadTime, DateTimeFormatType.YearDayMonth, DateTimeToolTipType.Gmt)));
		}

		/// <summary>
		/// Expiry is shown only for valid instrument data of option, barrier option or forex type.
		/// Forex gets a date-time tooltip formatter, the others a medium date; everything else
		/// collapses the row.
		/// </summary>
		private void SetupExpiryDateLabel(IPositionModelItem mi) {
			if (mi.InstrumentData.IsValid && (mi.InstrumentType & (InstrumentTypes.ProductMarginOption | InstrumentTypes.ProductMarginCefOption | InstrumentTypes.ProductMarginForex)) != 0) {
				IGridItemPropertyFormatter expiryDateFormatter = (mi.InstrumentType == InstrumentTypes.ProductMarginForex) ? new DateTimeTooltipFormatter(DateTimeFormatType.YearDayMonthTime, DateTimeToolTipType.Full) : (IGridItemPropertyFormatter)new DateFormatter(DateTimeFormatFlags.MediumDateFormat);
				lblExpiryDate.Text = Convert.ToString(expiryDateFormatter.FormatValue(mi.ExpiryDate, mi));
			} else {
				HidePanelRowByControl(lblExpiryDate);
			}
		}

		/// <summary>
		/// Only the two barrier option families show barrier rows. Each barrier is rounded to the
		/// instrument's tick size, and a rounded zero is passed as NaN so the formatter treats it
		/// as no barrier.
		/// </summary>
		private void SetupBarrierAndEventLabels(IPositionModelItem mi) {
			if ((mi.InstrumentType & (InstrumentTypes.ProductMarginCefOption | InstrumentTypes.ProductMarginLifOption)) == 0) {
				HidePanelRowByControls(new[] { lblBarrier, lblBarrierEvent });
				return;
			}

			PriceFormatter priceFormatter = new PriceFormatter(false);
			double lowerBarrier = Rounding.RoundPriceToTickSize(mi.LowerBarrier, mi.InstrumentData);
			double upperBarrier = Rounding.RoundPriceToTickSize(mi.UpperBarrier, mi.InstrumentData);
			string lower = Convert.ToString(priceFormatter.FormatValue((lowerBarrier == 0) ? double.NaN : lowerBarrier, mi));
			string upper = Convert.ToString(priceFormatter.FormatValue((upperBarrier == 0) ? double.NaN : upperBarrier, mi));
			// A null or empty formatter result is normalised to string.Empty before both sides go
			// to GetOptionBarrierString.
			if (string.IsNullOrEmpty(lower)) {
				lower = string.Empty;
			}
			if (string.IsNullOrEmpty(upper)) {
				upper = string.Empty;
			}
			lblBarrier.Text = StringHelper.GetOptionBarrierString(lower, upper);
			lblBarrierEvent.Text = mi.BarrierEventHasOccurred ? Strings.BarrierEventYes : Strings.BarrierEventNo;
		}

		/// <summary>
		/// Shows the strike through StrikePriceFormatter when IsStrikePriceAvailable allows it;
		/// otherwise collapses the strike row.
		/// </summary>
		private void SetupStrikeLabels(IPositionModelItem mi) {
			if (IsStrikePriceAvailable(mi.InstrumentType, mi.GetOptionType(mi.InstrumentType))) {
				var strikeFormatter = new StrikePriceFormatter();
				lblStrikePrice.Text = Convert.ToString(strikeFormatter.FormatValue(mi.Strike, mi));
			}
			else {
				HidePanelRowByControl(lblStrikePrice);
			}
		}

		/// <summary>
		/// The barrier option families always have a strike. Forward options, Leps and plain
		/// options have one only for the ten option types listed; any other option type, or any
		/// other instrument type, returns false.
		/// </summary>
		private static bool IsStrikePriceAvailable(InstrumentTypes type, OptionType optionType) {
			if ((type & (InstrumentTypes.ProductMarginCefOption | InstrumentTypes.ProductMarginLifOption)) != 0) {
				return true;
			}
			if ((type & (InstrumentTypes.ProductMarginForwardOption | InstrumentTypes.ProductMarginLeps | InstrumentTypes.ProductMarginOption)) != 0) {
				switch (optionType) {
					case OptionType.Call:
					case OptionType.Put:
					case OptionType.KnockInCall:
					case OptionType.KnockInPut:
					case OptionType.KnockOutCall:
					case OptionType.KnockOutPut:
					case OptionType.OneTouch:
					case OptionType.OneTouchCall:
					case OptionType.OneTouchPut:
					case OptionType.NoTouch:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Market values are shown only for non-margin products with a non-zero FigureSize, and for
		/// net positions only while open.
		/// </summary>
		private bool ShowMarketValues(IPositionModelItem mi) {
			return (!mi.IsMarginProduct) && (!(mi is NetPositionModelItem) || mi.IsOpen) && mi.FigureSize != 0.0;
		}

		/// <summary>
		/// Fills the market value block of the profit/loss details: open and close nominal values,
		/// bond interest split, values net of costs, and account-currency columns. Cells are
		/// collapsed where they do not apply.
		/// </summary>
		private void SetupMarketValueLabels(IPositionModelItem mi) {
			if (!ShowMarketValues(mi)) {
				// tlpMarketValues shares rows 3 and 4 of tlpProfitLossDetails with the caption
				// panels, so collapsing those panels and the two-row bond block removes the whole
				// market value block.
				HidePanelRowByControls(new Control[]{tlpBondMarketValues, tlpMarketValueCaptions, tlpMarketValueInclCostsCaptions});
				return;
			}
			MarketValueFormatterWithDecimals formatter = new MarketValueFormatterWithDecimals();

			if ((mi.InstrumentType & InstrumentTypes.ProductMarginForexBond) == 0) {
				HidePanelRowByControls(new[] {
					lblPldMarketValueExclInterestCaption, lblPldAccruedInterestCaption,
					lblOpenMarketValueExclInterest, lblOpenMarketValueExclInterestAccount,
					lblCloseMarketValueExclInterest, lblCloseMarketValueExclInterestAccount,
					lblOpenAccruedInterest, lblOpenAccruedInterestAccount,
					lblCloseAccruedInterest, lblCloseAccruedInterestAccount
				});
			}
			else {
				// For bonds the value excluding interest is nominal minus accrued interest: 1000
				// nominal with 15 accrued shows 985. Close values become italic when the close
				// price is an estimate.
				SetupControl(lblOpenMarketValueExclInterest, mi.NominalValueAtOpenInstrumentCurrency - mi.OpenAccruedInterestValueInstrumentCurrency, mi, formatter, false, false);
				SetupControl(lblOpenAccruedInterest, mi.OpenAccruedInterestValueInstrumentCurrency, mi, formatter, false, false);
				SetupControl(lblCloseMarketValueExclInterest, mi.NominalValueAtCloseInstrumentCurrency-mi.CloseAccruedInterestValueInstrumentCurrency, mi, formatter, false, mi.ClosePriceForProfitLossCalculationIsAnEstimate);
				SetupControl(lblCloseAccruedInterest, mi.CloseAccruedInterestValueInstrumentCurrency, mi, formatter, false, mi.ClosePriceForProfitLossCalculationIsAnEstimate);
			}

			// Options show premium captions and the others market value captions; each pair sits
			// in columns 0 and 1 of the caption panels, so one column of each is zeroed.
			if (Instrument.IsForexOption(mi.InstrumentType) || (mi.InstrumentType & (InstrumentTypes.ProductMarginCefOption | InstrumentTypes.ProductMarginLifOption)) != 0) {
				HidePanelColumnByControl(lblPldMarketValueCaption);
				HidePanelColumnByControl(lblPldMarketValueInclClosingCostsCaption);
			}
			else {
				HidePanelColumnByControl(lblPldPremiumCaption);
				HidePanelColumnByControl(lblPldPremiumInclCostCaption);
			}
			SetupControl(lblOpenMarketValue, mi.NominalValueAtOpenInstrumentCurrency, mi, formatter, false, false);
			SetupControl(lblCloseMarketValue, mi.NominalValueAtCloseInstrumentCurrency, mi, formatter, false, mi.ClosePriceForProfitLossCalculationIsAnEstimate);

			// The net-of-costs rows appear when either open or close total costs are non-zero:
			// 1000 nominal with 12 open costs shows 988. If both are zero, the captions and cells
			// of that row are collapsed.
			if (mi.OpenCostsInstrumentCurrency.Total != 0 || mi.CloseCostsInstrumentCurrency.Total != 0) {
				SetupControl(lblOpenMarketValueInclClosingCosts, mi.NominalValueAtOpenInstrumentCurrency - mi.OpenCostsInstrumentCurrency.Total, mi, formatter, false, false);
				SetupControl(lblCloseMarketValueInclClosingCosts, mi.NominalValueAtCloseInstrumentCurrency-mi.CloseCostsInstrumentCurrency.Total, mi, formatter, false, mi.ClosePriceForProfitLossCalculationIsAnEstimate);
			} else {
				HidePanelRowByControls(new Control[]{lblPldMarketValueInclClosingCostsCaption, tlpMarketValueInclCostsCaptions, tlpMarketValueInclCostsOpen, tlpMarketValueInclCostsClose, lblOpenMarketValueInclClosingCosts, lblCloseMarketValueInclClosingCosts} );
			}

			if (mi.ConversionHappening) {
				MarketValueBaseCurrencyFormatterWithDecimals baseCurrencyFormatter = new MarketValueBaseCurrencyFormatterWithDecimals();

				// Open-side account values are estimates if the account-to-base step is shown or
				// the open rate is estimated; a net position with related positions takes the
				// first related position's flag.
				var isEstimatedNominalValueAtOpen = mi.ShowAccountToBase;
				if (mi.IsMarginProduct) {
					isEstimatedNominalValueAtOpen |= mi.CloseExchangeRateInstrumentToAccountIsAnEstimate;
				} else if (mi is NetPositionModelItem && (mi as NetPositionModelItem).RelatedPositions.Count > 0) {
					isEstimatedNominalValueAtOpen |= (mi as NetPositionModelItem).RelatedPositions[0].OpenExchangeRateInstrumentToAccountIsAnEstimate;
				} else {
					isEstimatedNominalValueAtOpen |= mi.OpenExchangeRateInstrumentToAccountIsAnEstimate;
				}

				// Close-side account values are estimates under the same account-to-base rule or
				// an estimated close rate.
				var isEstimatedNominalValueAtClose = mi.ShowAccountToBase || mi.CloseExchangeRateInstrumentToAccountIsAnEstimate;
				if ((mi.InstrumentType & InstrumentTypes.ProductMarginForexBond) == InstrumentTypes.ProductMarginForexBond) {
					SetupControl(lblOpenMarketValueExclInterestAccount, mi.NominalValueAtOpen - mi.OpenAccruedInterestValue, mi, baseCurrencyFormatter, true, isEstimatedNominalValueAtOpen);
					SetupControl(lblOpenAccruedInterestAccount, mi.OpenAccruedInterestValue, mi, baseCurrencyFormatter, true, isEstimatedNominalValueAtOpen);
					SetupControl(lblCloseMarketValueExclInterestAccount, mi.NominalValueAtClose - mi.CloseAccruedInterestValue, mi, baseCurrencyFormatter, true, isEstimatedNominalValueAtClose);
					SetupControl(lblCloseAccruedInterestAccount, mi.CloseAccruedInterestValue, mi, baseCurrencyFormatter, true, isEstimatedNominalValueAtClose);
				}

				SetupControl(lblOpenMarketValueAccount, mi.NominalValueAtOpen, mi, baseCurrencyFormatter, true, isEstimatedNominalValueAtOpen);
				SetupControl(lblCloseMarketValueAccount, mi.NominalValueAtClose, mi, baseCurrencyFormatter, true, isEstimatedNominalValueAtClose);

				if (mi.OpenCostsInstrumentCurrency.Total != 0 || mi.CloseCostsInstrumentCurrency.Total != 0) {
					SetupControl(lblOpenMarketValueInclClosingCostsAccount, mi.NominalValueAtOpen - mi.OpenCosts.Total, mi, baseCurrencyFormatter, true, isEstimatedNominalValueAtOpen);
					SetupControl(lblCloseMarketValueInclClosingCostsAccount, mi.NominalValueAtClose - mi.CloseCosts.Total, mi, baseCurrencyFormatter, true, isEstimatedNominalValueAtClose);
				}
			} else {
				// Without conversion the account-currency column (column 1 of each inner panel) is
				// zeroed in every market value panel.
				HidePanelColumnByControl(lblOpenMarketValueExclInterestAccount);
				HidePanelColumnByControl(lblCloseMarketValueExclInterestAccount);
				HidePanelColumnByControl(lblOpenAccruedInterestAccount);
				HidePanelColumnByControl(lblCloseAccruedInterestAccount);
				HidePanelColumnByControl(lblOpenMarketValueAccount);
				HidePanelColumnByControl(lblCloseMarketValueAccount);
				HidePanelColumnByControl(lblOpenMarketValueInclClosingCostsAccount);
				HidePanelColumnByControl(lblCloseMarketValueInclClosingCostsAccount);
			}
		}

		/// <summary>
		/// A conversion rate row needs an account currency code, a positive FigureSize and an
		/// actual currency conversion.
		/// </summary>
		private bool ShowConversionRate(IPositionModelItem mi) {
			return (mi.AccountBaseCurrencyCode.Length > 0 && mi.FigureSize > 0 && mi.ConversionHappening);
		}

		/// <summary>
		/// Fills row 5 of tlpProfitLossDetails with the currency path and the open and close rates
		/// from FormatCurrencyCutValues. Rates flagged as estimates are italic, and the row is
		/// collapsed when no conversion is to be shown.
		/// </summary>
		private void SetupConversionRateLabels(IPositionModelItem mi) {
			if (!ShowConversionRate(mi)) {
				HidePanelRowByControl(tlpPldConversionRate);
				return;
			}

			string conversionCaption;
			string closeConversionRate;
			string openConversionRate;
			bool closeConversionRateIsAnEstimate;
			bool openConversionRateIsAnEstimate;
			bool showConversion;
			FormatCurrencyCutValues(mi, out conversionCaption, out openConversionRate, out openConversionRateIsAnEstimate, out closeConversionRate, out closeConversionRateIsAnEstimate, out showConversion);
			if (showConversion) {
				lblPldConversionRateCurrencyCaption.Text = conversionCaption;
				lblOpenConversionRate.Text = openConversionRate;
				if (openConversionRateIsAnEstimate) {
					lblOpenConversionRate.Font = _italicLabelsFont;
				}

				lblCloseConversionRate.Text = closeConversionRate;
				if (closeConversionRateIsAnEstimate) {
					lblCloseConversionRate.Font = _italicLabelsFont;
				}
			} else {
				HidePanelRowByControl(tlpPldConversionRate);
			}
		}

		/// <summary>
		/// Works out the conversion caption, open and close rates and their estimate flags, all
		/// starting empty or false. Instrument-to-account shows one or two steps, for example
		/// "(USD-&gt;EUR-&gt;CHF):" when account-to-base also applies; account-to-base alone shows
		/// one step. Two-step rates are always marked as estimates.
		/// </summary>
		private void FormatCurrencyCutValues(IPositionModelItem mi, out string conversionCaption, out string openConversionRate, out bool openConversionRateIsAnEstimate, out string closeConversionRate, out bool closeConversionRateIsAnEstimate, out bool showConversion) {
			var formatter = new ConversionRateFormatter();
			conversionCaption = string.Empty;
			openConversionRate = string.Empty;
			closeConversionRate = string.Empty;
			showConversion = false;
			openConversionRateIsAnEstimate = closeConversionRateIsAnEstimate = false;
			if (mi.ShowInstrumentToAccount) {
				showConversion = true;
				if (mi.ShowAccountToBase) {
					conversionCaption = string.Format("({0}->{1}->{2}):", mi.InstrumentCurrencyCode, mi.AccountBaseCurrencyCode, _clientBaseCurrencyCode);
					openConversionRate = Convert.ToString(formatter.FormatValue(mi.OpenExchangeRate, mi));
					closeConversionRate = Convert.ToString(formatter.FormatValue(mi.CloseExchangeRate, mi));
					openConversionRateIsAnEstimate = closeConversionRateIsAnEstimate = true;
				}
				else {
					conversionCaption = string.Format("({0}->{1}):", mi.InstrumentCurrencyCode, mi.AccountBaseCurrencyCode);
					openConversionRate = Convert.ToString(formatter.FormatValue(mi.OpenExchangeRate, mi));
					openConversionRateIsAnEstimate = mi.OpenExchangeRateInstrumentToAccountIsAnEstimate;
					closeConversionRate = Convert.ToString(formatter.FormatValue(mi.CloseExchangeRate, mi));
					closeConversionRateIsAnEstimate = mi.CloseExchangeRateInstrumentToAccountIsAnEstimate;
				}
			}
			else if (mi.ShowAccountToBase) {
				showConversion = true;
				conversionCaption = string.Format("({0}->{1}):", mi.AccountBaseCurrencyCode, _clientBaseCurrencyCode);
				openConversionRate = Convert.ToString(formatter.FormatValue(mi.OpenExchangeRate, mi));
				closeConversionRate = Convert.ToString(formatter.FormatValue(mi.CloseExchangeRate, mi));
				openConversionRateIsAnEstimate = closeConversionRateIsAnEstimate = true;
			}

			// Blank rates become IncorrectString. For margin products the open rate also does when
			// open costs are zero, since nothing was converted at open.
			if (string.IsNullOrEmpty(openConversionRate) || ((mi.IsMarginProduct) && !MathHelper.DoublesDiffer(mi.OpenCostsInstrumentCurrency.Total, 0.0))) {
				openConversionRate = IncorrectString;
			}
			if (string.IsNullOrEmpty(closeConversionRate)) {
				closeConversionRate = IncorrectString;
			}

			// Net positions never show an open rate; it is always IncorrectString.
			if (mi is NetPositionModelItem) {
				openConversionRate = IncorrectString;
			}
		}

		/// <summary>
		/// Fills tlpDetails. Open and closed positions carry IDs, account and execution times, and
		/// only the former carry allocation key and trade maker. Any other model item has all six
		/// rows collapsed. Status and the date, option, bond, greek and Aaop rows follow for every
		/// item.
		/// </summary>
		private void SetupDetailsPanel(IPositionModelItem mi) {
			var positionMi = mi as PositionModelItem;
			var closedPositionMi = mi as ClosedPositionModelItem;
			if (positionMi != null) {
				if (mi.IsOpen) {
					// An open position shows its opening ID; a closed one shows opening and
					// closing IDs separated by a space, for example "1001 1002".
					txtPositionID.Text = positionMi.OpeningPositionId.ToString();
				}
				else {
					txtPositionID.Text = string.Format("{0} {1}", positionMi.OpeningPositionId, positionMi.ClosingPositionId);
				}

				// The account is shown as ID with its base currency in parentheses, for example
				// "A1 (EUR)".
				txtAccount.Text = string.Format("{0} ({1})", positionMi.AccountID, positionMi.AccountBaseCurrencyCode);

				var executionDateTimeFormatter = new DateTimeFormatter();
				var executionTime = Convert.ToString(executionDateTimeFormatter.FormatValue(positionMi.OpenExecutionTime, positionMi));
				lblExecution.Text = executionTime;
				if (positionMi.IsOpen) {
					HidePanelRowByControl(lblClosedExecution);
				}
				else {
					var closedPositionExecutionTime = Convert.ToString(executionDateTimeFormatter.FormatValue(positionMi.CloseExecutionTime, positionMi));
					lblClosedExecution.Text = closedPositionExecutionTime;
				}
				if (positionMi.AllocationKey != null) {
					txtTradeAllocationKey.Text = positionMi.AllocationKey.Name;
				}
				else {
					HidePanelRowByControl(txtTradeAllocationKey);
				}
				// Trade maker IDs of zero or less count as unset and collapse the row.
				if (positionMi.TradeMakerId > 0) {
					txtTradeMakerId.Text = positionMi.TradeMakerId.ToString();
				}
				else {
					HidePanelRowByControl(txtTradeMakerId);
				}
			}
			else if (closedPositionMi != null) {
				txtPositionID.Text = string.Format("{0} {1}", closedPositionMi.OpeningPositionId, closedPositionMi.ClosingPositionId);
				txtAccount.Text = string.Format("{0} ({1})", closedPositionMi.AccountID, closedPositionMi.AccountBaseCurrencyCode);

				var executionDateTimeFormatter = new DateTimeFormatter();
				var executionTime = Convert.ToString(executionDateTimeFormatter.FormatValue(closedPositionMi.OpenExecutionTime, closedPositionMi));
				lblExecution.Text = executionTime;

				var closedPositionExecutionTime = Convert.ToString(executionDateTimeFormatter.FormatValue(closedPositionMi.CloseExecutionTime, closedPositionMi));
				lblClosedExecution.Text = closedPositionExecutionTime;

				HidePanelRowByControl(txtTradeAllocationKey);
				HidePanelRowByControl(txtTradeMakerId);
			}
			else {
				// Model items of neither position class carry no IDs or execution times, so those
				// six rows are collapsed.
				HidePanelRowByControls(new Control[] {txtPositionID, txtAccount, lblExecution, lblClosedExecution, txtTradeAllocationKey, txtTradeMakerId});
			}

			var statusFormatter = new StatusFormatter();
			lblStatus.Text = Convert.ToString(statusFormatter.FormatValue(mi.Status, mi));

			SetupValueDateLabel(mi);

			SetupNotificationDateLabel(mi);

			SetupExpirationCutLabels(mi);

			SetupSpotPremiumAndExerciseLabels(mi);
			
			SetupOpenInterestLabel(mi);

			SetupBondLabels(mi);

			SetupGreekLettersAndVolatilityLabels(mi);

			SetupAaopInfo(mi);
		}

		/// <summary>
		/// Shows yearly expense and trailing commission from AaopInfo, or collapses all six Aaop
		/// rows when the instrument has none. Zero values are formatted with 0 decimals; others use
		/// the default percent format. The disclaimer row collapses when its resource string is
		/// empty.
		/// </summary>
		private void SetupAaopInfo(IPositionModelItem mi) {
			if (mi.InstrumentData.AaopInfo == null) {
				HidePanelRowByControls(new Control[]{lblAaopTitle, lblAaopYearlyExpensePercent, lblAaopTrailingCommission, lblAaopDisclaimer, txtYearlyExpensePercent, txtTrailingCommission});
				return;
			}
			
			var yearlyExpensePercent = mi.InstrumentData.AaopInfo.YearlyExpensePercent == 0.0 ? Formatting.FormatPercent(mi.InstrumentData.AaopInfo.YearlyExpensePercent, 0, false) : Formatting.FormatPercent(mi.InstrumentData.AaopInfo.YearlyExpensePercent);
			txtYearlyExpensePercent.Text = yearlyExpensePercent;

			var trailingCommission = mi.InstrumentData.AaopInfo.TrailingCommission == 0.0 ? Formatting.FormatPercent(mi.InstrumentData.AaopInfo.TrailingCommission, 0, false) : Formatting.FormatPercent(mi.InstrumentData.AaopInfo.TrailingCommission);
			txtTrailingCommission.Text = trailingCommission;
			
			lblAaopDisclaimer.Text = Resources.GetString("Aaop_Disclaimer");
			if (string.IsNullOrEmpty(lblAaopDisclaimer.Text)) {
				HidePanelRowByControl(lblAaopDisclaimer);
			}
		}

		/// <summary>
		/// Options and forward options never show value dates, and an unset open value date
		/// (MinValue) hides both rows. The close value date additionally needs a closed position
		/// with a set close date.
		/// </summary>
		private void SetupValueDateLabel(IPositionModelItem mi) {
			if ((mi.InstrumentType & (InstrumentTypes.ProductMarginOption | InstrumentTypes.ProductMarginForwardOption)) != 0 || mi.OpenValueDate == DateTime.MinValue) {
				HidePanelRowByControl(lblValueDate);
				HidePanelRowByControl(lblClosedValueDate);
				return;
			}

			ValueDateFormatter openValueDateFormatter = new ValueDateFormatter();
			lblValueDate.Text = Convert.ToString(openValueDateFormatter.FormatValue(mi.OpenValueDate, mi));

			if (mi.IsOpen || mi.CloseValueDate == DateTime.MinValue) {
				HidePanelRowByControl(lblClosedValueDate);
				return;
			}

			ValueDateFormatter closedValueDateFormatter = new ValueDateFormatter();
			lblClosedValueDate.Text = Convert.ToString(closedValueDateFormatter.FormatValue(mi.CloseValueDate, mi));
		}

		/// <summary>
		/// Only forward options, Leps and plain options use these rows. The exercise method needs
		/// an open PositionModelItem of American option type. The spot value date, taken from
		/// OpenValueDate, is shown only when neither the forward option nor the Leps flag is set.
		/// The premium date is always shown and the close premium date only for closed positions.
		/// </summary>
		private void SetupSpotPremiumAndExerciseLabels(IPositionModelItem mi) {
			if ((mi.InstrumentType & (InstrumentTypes.ProductMarginForwardOption | InstrumentTypes.ProductMarginLeps | InstrumentTypes.ProductMarginOption)) == 0) {
				HidePanelRowByControls(new[] { lblSpotValueDate, lblPremiumDate, lblClosePremiumDate, lblExerciseMethod });
				return;
			}

			PositionModelItem pMi = mi as PositionModelItem;
			if (pMi != null && mi.IsOpen && (mi.InstrumentType & InstrumentTypes.ProductMarginAmericanOption) != 0) {
				ExerciseMethodFormatter formatter = new ExerciseMethodFormatter();
				lblExerciseMethod.Text = Convert.ToString(formatter.FormatValue(pMi.ExerciseMethod, mi));
			} else {
				HidePanelRowByControl(lblExerciseMethod);
			}

			if ((mi.InstrumentType & (InstrumentTypes.ProductMarginForwardOption | InstrumentTypes.ProductMarginLeps)) == 0) {
				ValueDateFormatter spotValueDateFormatter = new ValueDateFormatter();
				lblSpotValueDate.Text = Convert.ToString(spotValueDateFormatter.FormatValue(mi.OpenValueDate, mi));
			} else {
				HidePanelRowByControl(lblSpotValueDate);
			}

			ValueDateFormatter premiumDateFormatter = new ValueDateFormatter();
			lblPremiumDate.Text = Convert.ToString(premiumDateFormatter.FormatValue(mi.PremiumDate, mi));
			if (!mi.IsOpen) {
				ValueDateFormatter closePremiumDateFormatter = new ValueDateFormatter();
				lblClosePremiumDate.Text = Convert.ToString(closePremiumDateFormatter.FormatValue(mi.ClosePremiumDate, mi));
			} else {
				HidePanelRowByControl(lblClosePremiumDate);
			}
		}

		/// <summary>
		/// The notice date is shown only for American options with a set date.
		/// </summary>
		private void SetupNotificationDateLabel(IPositionModelItem mi) {
			if ((mi.InstrumentType & InstrumentTypes.ProductMarginAmericanOption) == 0 || mi.NoticeDate == DateTime.MinValue) {
				HidePanelRowByControl(lblNoticeDate);
				return;
			}

			DateFormatter noticeDateFormatter = new DateFormatter(DateTimeFormatFlags.MediumDateFormat);
			lblNoticeDate.Text = Convert.ToString(noticeDateFormatter.FormatValue(mi.NoticeDate, mi));
		}

		/// <summary>
		/// NaN open interest collapses the row; any other value is formatted as an amount.
		/// </summary>
		private void SetupOpenInterestLabel(IPositionModelItem mi) {
			if (double.IsNaN(mi.OpenInterest)) {
				HidePanelRowByControl(lblOpenInterest);
			} else {
				lblOpenInterest.Text = Formatting.FormatAmount(mi.OpenInterest, false, null);
			}
		}

		/// <summary>
		/// Exposure is shown only for open positions with a non-zero amount (exact comparison) and
		/// a defined exposure. The instrument-currency figure is followed by the account figure in
		/// parentheses.
		/// </summary>
		private void SetupExposurePanel(IPositionModelItem mi) {
			if ((!mi.IsOpen) || (mi.Amount == 0.0) || double.IsNaN(mi.ExposureInstrumentCurrency)) {
				HidePanelRowByControls(new Label[] { lblExposureHeading, lblExposure, lblExposureCaption, lblExposureBaseCurrency });
			} else {
				lblExposure.Text = Formatting.FormatCurrency(mi.ExposureInstrumentCurrency, mi.ExposureCurrencyCode, PriceValidity.Unknown);
				ProfitLossBaseCurrencyFormatterWithDecimals formatter = new ProfitLossBaseCurrencyFormatterWithDecimals();
				lblExposureBaseCurrency.Text = "(" + formatter.FormatValue(mi.Exposure, mi) + ")";
			}
		}

		/// <summary>
		/// Expiration cut applies to the same option families as the spot and premium rows; others
		/// collapse it.
		/// </summary>
		private void SetupExpirationCutLabels(IPositionModelItem mi) {
			if ((mi.InstrumentType & (InstrumentTypes.ProductMarginForwardOption | InstrumentTypes.ProductMarginLeps | InstrumentTypes.ProductMarginOption)) == 0) {
				HidePanelRowByControl(lblExpirationCut);
				return;
			}

			lblExpirationCut.Text = StringHelper.GetString(mi.ExpirationCut);
		}

		/// <summary>
		/// Bond rows: effective yield with 2 decimals, duration, and accrued interest and dirty
		/// price for open and close. The close column is italic while the position is open, because
		/// those figures are not final yet.
		/// </summary>
		private void SetupBondLabels(IPositionModelItem mi) {
			if ((mi.InstrumentType & InstrumentTypes.ProductMarginForexBond) == 0) {
				HidePanelRowByControls(new Control[] { tlpBondPrices, lblEffectiveYield, lblDuration, lblBondPriceHeaderOpen, lblBondPriceHeaderClose, lblAccruedInterestOpen, lblAccruedInterestClose, lblDirtyPriceOpen, lblDirtyPriceClose });
				return;
			}

			lblEffectiveYield.Text = Formatting.FormatPercent(mi.EffectiveYield, 2, false);

			ProfitLossNoCurrencyFormatterWithDecimals formatter = new ProfitLossNoCurrencyFormatterWithDecimals();
			lblDuration.Text = Convert.ToString(formatter.FormatValue(mi.BondDuration, mi));

			AveragePriceFormatter priceFormatter = new AveragePriceFormatter(false);
			SetupControl(lblAccruedInterestOpen, mi.OpenAccruedInterest, mi, priceFormatter, false, false);
			SetupControl(lblAccruedInterestClose, mi.CloseAccruedInterest, mi, priceFormatter, false, mi.IsOpen);
			SetupControl(lblDirtyPriceOpen, mi.OpenPriceForProfitLossCalculation, mi, priceFormatter, false, false);
			SetupControl(lblDirtyPriceClose, mi.ClosePriceForProfitLossCalculation, mi, priceFormatter, false, mi.IsOpen);
		}

		/// <summary>
		/// Greeks and volatility are shown only for open positions of an option family. Delta's
		/// formatter is built with 2 and gamma's, theta's and vega's with 4.
		/// </summary>
		private void SetupGreekLettersAndVolatilityLabels(IPositionModelItem mi) {
			if ((mi.InstrumentType & (InstrumentTypes.ProductMarginCefOption | InstrumentTypes.ProductMarginLifOption | InstrumentTypes.ProductMarginOption | InstrumentTypes.ProductMarginForwardOption | InstrumentTypes.ProductMarginLeps)) == 0 || !mi.IsOpen) {
				HidePanelRowByControls(new Control[] { lblGreeks, lblDelta, lblGamma, lblTheta, lblVega, lblVolatility });
				return;
			}

			IGridItemPropertyFormatter volatilityFormatter = new VolatilityFormatter();
			lblVolatility.Text = Convert.ToString(volatilityFormatter.FormatValue(mi.VolatilityMid, mi));
			IGridItemPropertyFormatter formatter = new DeltaGammaFormatter(2);
			lblDelta.Text = Convert.ToString(formatter.FormatValue(mi.Delta, mi));

			formatter = new DeltaGammaFormatter(4);
			lblGamma.Text = Convert.ToString(formatter.FormatValue(mi.Gamma, mi));

			formatter = new ThetaVegaFormatter(4);
			lblTheta.Text = Convert.ToString(formatter.FormatValue(mi.Theta, mi));
			lblVega.Text = Convert.ToString(formatter.FormatValue(mi.Vega, mi));
		}

		/// <summary>
		/// Fills tlpCosts as open and close columns, each with an instrument-currency cell and an
		/// optional account-currency cell. Zero total costs collapse every row, headers included.
		/// </summary>
		private void SetupCostsPanel(IPositionModelItem mi) {
			if (!MathHelper.DoublesDiffer(mi.CostsInstrumentCurrency, 0.0)) {
				HidePanelRowByControls(new Control[] { tlpCostsHeaders, tlpCommission, tlpPerformanceFee, tlpStampDutyTax, tlpExchangeFee, tlpConversionFee, tlpTotal });
				return;
			}

			ProfitLossFormatterWithDecimals formatter = new ProfitLossFormatterWithDecimals();
			ProfitLossBaseCurrencyFormatterWithDecimals baseCurrencyFormatter = new ProfitLossBaseCurrencyFormatterWithDecimals();

			var costOpenInstrumentCurrency = mi.OpenCostsInstrumentCurrency;
			var costCloseInstrumentCurrency = mi.CloseCostsInstrumentCurrency;
			bool isEstimatedOpenCosts;
			// Open costs in account currency are estimates under the account-to-base step, or when
			// the open rate is estimated; net positions take the flag from their first related
			// position.
			if (mi is NetPositionModelItem && (mi as NetPositionModelItem).RelatedPositions.Count > 0) {
				isEstimatedOpenCosts = mi.ShowAccountToBase || (mi as NetPositionModelItem).RelatedPositions[0].OpenExchangeRateInstrumentToAccountIsAnEstimate;
			} else {
				isEstimatedOpenCosts = mi.ShowAccountToBase || mi.OpenExchangeRateInstrumentToAccountIsAnEstimate;
			}
			var isEstimatedCloseCosts = mi.ShowAccountToBase || mi.CloseExchangeRateInstrumentToAccountIsAnEstimate;

			// Commission
			SetupControl(lblCommissionOpen, costOpenInstrumentCurrency.Commission, mi, formatter, false, false);
			// Close costs of an open position are not yet incurred, so they are italic; the
			// account figures are also rounded with Math.Round to 2 decimals before SetupControl
			// formats them.
			SetupControl(lblCommissionCostsEst, costCloseInstrumentCurrency.Commission, mi, formatter, false, mi.IsOpen);
			if (mi.ConversionHappening) {
				SetupControl(lblCommissionOpenAccount, Math.Round(mi.OpenCosts.Commission, 2), mi, baseCurrencyFormatter, true, isEstimatedOpenCosts);
				SetupControl(lblCommissionCostsEstAccount, Math.Round(mi.CloseCosts.Commission, 2), mi, baseCurrencyFormatter, true, mi.IsOpen | isEstimatedCloseCosts);
			} else {
				HidePanelColumnByControl(lblCommissionOpenAccount);
				HidePanelColumnByControl(lblCommissionCostsEstAccount);
			}

			// Performance Fee
			if ((MathHelper.DoublesDiffer(costOpenInstrumentCurrency.PerformanceFee, 0.0) && !double.IsNaN(costOpenInstrumentCurrency.PerformanceFee)) ||
			    (MathHelper.DoublesDiffer(costCloseInstrumentCurrency.PerformanceFee, 0.0) && !double.IsNaN(costCloseInstrumentCurrency.PerformanceFee)) ||
			     (double.IsNaN(costOpenInstrumentCurrency.PerformanceFee) && double.IsNaN(costCloseInstrumentCurrency.PerformanceFee) && ((mi.InstrumentType & InstrumentTypes.ProductMarginOption) != 0))) {
				// A fee row appears when either side has a real non-zero fee, or when both sides
				// are NaN for an instrument type that carries that fee. Both NaN shows " - " in
				// both cells; both zero collapses the row. Performance fee applies to options.
				SetupControl(lblPerformanceFeeOpen, costOpenInstrumentCurrency.PerformanceFee, mi, formatter, false, false);
				SetupControl(lblPerformanceFeeCostsEst, costCloseInstrumentCurrency.PerformanceFee, mi, formatter, false, mi.IsOpen);
				if (mi.ConversionHappening) {
					SetupControl(lblPerformanceFeeOpenAccount, Math.Round(mi.OpenCosts.PerformanceFee, 2), mi, baseCurrencyFormatter, true, isEstimatedOpenCosts);
					SetupControl(lblPerformanceFeeCostsEstAccount, Math.Round(mi.CloseCosts.PerformanceFee, 2), mi, baseCurrencyFormatter, true, mi.IsOpen | isEstimatedCloseCosts);
				} else {
					HidePanelColumnByControl(lblPerformanceFeeOpenAccount);
					HidePanelColumnByControl(lblPerformanceFeeCostsEstAccount);
				}
			} else {
				HidePanelRowByControls(new Control[] {tlpPerformanceFee, lblPerformanceFeeOpen, lblPerformanceFeeOpenAccount, lblPerformanceFeeCostsEst, lblPerformanceFeeCostsEstAccount});
			}

			// Stamp Duty
			if ((MathHelper.DoublesDiffer(costOpenInstrumentCurrency.StampDuty, 0.0) && !double.IsNaN(costOpenInstrumentCurrency.StampDuty)) ||
			    (MathHelper.DoublesDiffer(costCloseInstrumentCurrency.StampDuty, 0.0) && !double.IsNaN(costCloseInstrumentCurrency.StampDuty)) ||
			    (double.IsNaN(costOpenInstrumentCurrency.StampDuty) && double.IsNaN(costCloseInstrumentCurrency.StampDuty) && ((mi.InstrumentType & (InstrumentTypes.ProductMarginStock | InstrumentTypes.ProductMarginCfd | InstrumentTypes.ProductContractForDifference | InstrumentTypes.ProductMarginForexBond)) != 0))) {
				// Stamp duty follows the same rule for stocks, CFD types and bonds.
				SetupControl(lblStampDutyTaxOpen, costOpenInstrumentCurrency.StampDuty, mi, formatter, false, false);
				SetupControl(lblStampDutyTaxCostsEst, costCloseInstrumentCurrency.StampDuty, mi, formatter, false, mi.IsOpen);
				if (mi.ConversionHappening) {
					SetupControl(lblStampDutyTaxOpenAccount, Math.Round(mi.OpenCosts.StampDuty, 2), mi, baseCurrencyFormatter, true, isEstimatedOpenCosts);
					SetupControl(lblStampDutyTaxCostsEstAccount, Math.Round(mi.CloseCosts.StampDuty, 2), mi, baseCurrencyFormatter, true, mi.IsOpen | isEstimatedCloseCosts);
				} else {
					HidePanelColumnByControl(lblStampDutyTaxOpenAccount);
					HidePanelColumnByControl(lblStampDutyTaxCostsEstAccount);
				}
			}
			else {
				HidePanelRowByControls(new Control[]
				{
					tlpStampDutyTax, lblStampDutyTaxOpen, lblStampDutyTaxCostsEst, lblStampDutyTaxOpenAccount,
					lblStampDutyTaxCostsEstAccount
				});
			}

			// Exchange Fee
			if ((MathHelper.DoublesDiffer(costOpenInstrumentCurrency.ExchangeFee, 0.0) && !double.IsNaN(costOpenInstrumentCurrency.ExchangeFee)) ||
			    (MathHelper.DoublesDiffer(costCloseInstrumentCurrency.ExchangeFee, 0.0) && !double.IsNaN(costCloseInstrumentCurrency.ExchangeFee)) ||
			    (double.IsNaN(costOpenInstrumentCurrency.ExchangeFee) && double.IsNaN(costCloseInstrumentCurrency.ExchangeFee) && (( mi.InstrumentType & InstrumentTypes.ProductMarginForexBond) != 0))) {
				// Exchange fee follows the same rule for bonds. Collapsing tlpExchangeFee removes
				// row 4 of tlpCosts and with it the open cells.
				SetupControl(lblCostsExchangeFeeOpen, costOpenInstrumentCurrency.ExchangeFee, mi, formatter, false, false);
				SetupControl(lblCostsExchangeFeeCostsEst, costCloseInstrumentCurrency.ExchangeFee, mi, formatter, false, mi.IsOpen);
				if (mi.ConversionHappening) {
					SetupControl(lblCostsExchangeFeeOpenAccount, Math.Round(mi.OpenCosts.ExchangeFee, 2), mi, baseCurrencyFormatter, true, isEstimatedOpenCosts);
					SetupControl(lblCostsExchangeFeeCostsEstAccount, Math.Round(mi.CloseCosts.ExchangeFee, 2), mi, baseCurrencyFormatter, true, mi.IsOpen | isEstimatedCloseCosts);
				} else {
					HidePanelColumnByControl(lblCostsExchangeFeeOpenAccount);
					HidePanelColumnByControl(lblCostsExchangeFeeCostsEstAccount);
				}
			} else {
				HidePanelRowByControls(new Control[] {tlpExchangeFee, lblCostsExchangeFeeCostsEst, lblCostsExchangeFeeCostsEstAccount});
			}

			//Conversion fee
			HidePanelRowByControls(new Control[] { tlpConversionFee, lblCostsConversionFeeOpenAccount, lblCostsConversionFeeCloseAccount });

			// Total
			SetupControl(lblTotalOpen, costOpenInstrumentCurrency.Total, mi, formatter, false, false);
			SetupControl(lblTotalCostsEst, costCloseInstrumentCurrency.Total, mi, formatter, false, mi.IsOpen);
			if (mi.ConversionHappening) {
				SetupControl(lblTotalOpenAccount, Math.Round(mi.OpenCosts.Total, 2), mi, baseCurrencyFormatter, true, isEstimatedOpenCosts);
				SetupControl(lblTotalCostsEstAccount, Math.Round(mi.CloseCosts.Total, 2), mi, baseCurrencyFormatter, true, mi.IsOpen | isEstimatedCloseCosts);
			} else {
				HidePanelColumnByControl(lblTotalOpenAccount);
				HidePanelColumnByControl(lblTotalCostsEstAccount);
			}
		}

		/// <summary>
		/// Fills tlpProfitLossDetails: market values and conversion rates first, then closed, trade
		/// and conversion profit/loss, costs, and P/L including costs. Each has an
		/// instrument-currency cell and an account-currency cell.
		/// </summary>
		private void SetupProfitLossDetailsPanel(IPositionModelItem mi) {
			SetupMarketValueLabels(mi);
			SetupConversionRateLabels(mi);
			// With neither market values nor conversion rates there is nothing for the open and
			// close column titles to head, so both show NAString.
			if (!ShowMarketValues(mi)&& !ShowConversionRate(mi))
			{
				SetNACaptions(new[]{lblPldOpenTitle, lblPldCloseTitle});
			}

			// A zero FigureSize collapses the details title and the profit/loss caption rows and
			// stops before any value is written.
			if (mi.FigureSize == 0.0) {
				HidePanelRowByControls(new Control[] { lblProfitLossDetails, lblPldClosedProfitLossCaption, lblPldTradeProfitLossCaption, lblPldCostsCaption, lblPldConversionProfilLossCaption });
				return;
			}

			var formatter = new ProfitLossFormatterWithDecimals();
			var baseCurrencyFormatter = new ProfitLossBaseCurrencyFormatterWithDecimals();
			var showSomeNA = mi.ShowAccountToBase || mi.ClosePriceForProfitLossCalculationIsAnEstimate || mi.OpenExchangeRateInstrumentToAccountIsAnEstimate || mi.CloseExchangeRateInstrumentToAccountIsAnEstimate;
			var miCp = mi as NetPositionModelItem;
			// Closed P/L belongs to net positions only; in AverageCost netting a zero value is
			// hidden rather than shown. In all-accounts mode the account cell shows the client
			// base currency figure.
			if (miCp != null && (_positionNettingMode != PositionNettingMode.AverageCost || miCp.ClosedProfitLossInstrumentCurrency != 0.0)) {
				SetupControlHighlightNegativeValue(lblClosedProfitLoss, miCp.ClosedProfitLossInstrumentCurrency, mi, formatter, false, false);

				if (mi.ConversionHappening) {
					var value = mi.IsInAllAccountsMode ? miCp.ClosedProfitLossClientBaseCurrency : miCp.ClosedProfitLossAccountCurrency;
					SetupControlHighlightNegativeValue(lblClosedProfitLossAccountCurrency, value, mi, baseCurrencyFormatter, true, mi.ShowAccountToBase || mi.OpenExchangeRateInstrumentToAccountIsAnEstimate);
				} else {
					SetNACaptions(new[] { lblClosedProfitLossAccountCurrency });
				}
			} else {
				HidePanelRowByControls(new[] { lblPldClosedProfitLossCaption, lblClosedProfitLoss, lblClosedProfitLossAccountCurrency });
			}

			// Trade P/L is hidden for closed net positions. The account figure adds
			// ConversionProfitLoss, NaN counting as 0, unless the product is cash with a real
			// conversion rate: 50 rate P/L and -5 conversion show 45.
			if (!(mi is NetPositionModelItem) || mi.IsOpen) {
				SetupControlHighlightNegativeValue(lblTradeProfitLoss, mi.RateProfitLossInstrumentCurrency, mi, formatter, false, mi.ClosePriceForProfitLossCalculationIsAnEstimate);

				if (mi.ConversionHappening) {
					var value = mi.RateProfitLoss;
					if (!mi.UsesRealConversionRate || !mi.IsCashProduct) {
						value += (double.IsNaN(mi.ConversionProfitLoss) ? 0 : mi.ConversionProfitLoss);
					}
					SetupControlHighlightNegativeValue(lblTradeProfitLossAccountCurrency, value, mi, baseCurrencyFormatter, true, showSomeNA);
				}
				else {
					SetNACaptions(new[] { lblTradeProfitLossAccountCurrency });
				}
			}
			else {
				HidePanelRowByControls(new[] { lblPldTradeProfitLossCaption, lblTradeProfitLoss, lblTradeProfitLossAccountCurrency });
			}

			// The conversion P/L gets its own row in exactly the case where it was not added into
			// trade P/L above.
			if (mi.ConversionHappening && mi.UsesRealConversionRate && mi.IsCashProduct && (!(mi is NetPositionModelItem) || mi.IsOpen)) {
				SetupControlHighlightNegativeValue(lblConversionProfilLossAccountCurrency, mi.ConversionProfitLoss, mi, baseCurrencyFormatter, true, showSomeNA);
			} else {
				HidePanelRowByControls(new Control[] { lblPldConversionProfilLossCaption, lblConversionProfilLossAccountCurrency });
			}

			// Costs are negated so they read as a deduction: costs of 10 show as -10 in the
			// warning colour.
			SetupControlHighlightNegativeValue(lblCosts, -mi.CostsInstrumentCurrency, mi, formatter, false, mi.ClosePriceForProfitLossCalculationIsAnEstimate);
			if (mi.ConversionHappening) {
				SetupControlHighlightNegativeValue(lblCostsAccountCurrency, -mi.Costs, mi, baseCurrencyFormatter, true, showSomeNA);
			} else {
				SetNACaptions(new[] { lblCostsAccountCurrency });
			}

			SetupControlHighlightNegativeValue(lblProfilLossIncCost, mi.ProfitLossIncludingCostsInstrumentCurrency, mi, formatter, false, mi.ClosePriceForProfitLossCalculationIsAnEstimate);
			if (mi.ConversionHappening) {
				SetupControlHighlightNegativeValue(lblProfilLossIncCostAccountCurrency, mi.ProfitLossIncludingCosts, mi, baseCurrencyFormatter, true, showSomeNA);
			} else {
				SetNACaptions(new[] { lblProfilLossIncCostAccountCurrency });
			}
		}

		/// <summary>
		/// Fills tlpRelatedOrders with the take-profit (limit) and stop-loss (stop) orders. The
		/// title row collapses when both are missing, and each order's row collapses when it is
		/// null.
		/// </summary>
		private void SetupRelatedOrdersPanel(IPositionModelItem mi) {
			if (mi.LimitOrder == null && mi.StopOrder == null) {
				HidePanelRowByControl(lblRelatedTitle);
			}

			if (mi.LimitOrder == null) {
				HidePanelRowByControl(txtTakeProfitOrderID);
			}
			else {
				// Buy and sell pick different arrow icons; any other BuySell value keeps
				// ActiveChartsTP.
				var orderIcon = OtherIcon.ActiveChartsTP;
				switch (mi.LimitOrder.BuySell) {
					case BuySellType.Buy:
						orderIcon = OtherIcon.EconomicCalendarUp;
						break;
					case BuySellType.Sell:
						orderIcon = OtherIcon.ActiveChartsShortUp;
						break;
				}

				// The caption text depends on both order type and instrument type and always ends
				// with a colon; the ID sits in a read-only text box.
				pbxTakeProfitOrder.BackgroundImage = Resources.Icons.Images[Resources.GetIconIndex(orderIcon)];
				lblTakeProfitOrderCaption.Text = StringHelper.GetString(mi.LimitOrder.OrderType, mi.InstrumentType) + ":";
				txtTakeProfitOrderID.Text = mi.LimitOrder.OrderId.ToString();
			}

			if (mi.StopOrder == null) {
				HidePanelRowByControl(txtStopLossOrderID);
			}
			else {
				var slOrderIcon = OtherIcon.ActiveChartsTP;
				switch (mi.StopOrder.BuySell) {
					case BuySellType.Buy:
						slOrderIcon = OtherIcon.EconomicCalendarDown;
						break;
					case BuySellType.Sell:
						slOrderIcon = OtherIcon.ActiveChartsShortDown;
						break;
				}

				pbxStopLossOrder.BackgroundImage = Resources.Icons.Images[Resources.GetIconIndex(slOrderIcon)];
				lblStopLossOrderCaption.Text = StringHelper.GetString(mi.StopOrder.OrderType, mi.InstrumentType) + ":";
				txtStopLossOrderID.Text = mi.StopOrder.OrderId.ToString();
			}
		}
		
		/// <summary>
		/// Formats like SetupControl and then colours strictly negative values; NaN compares false
		/// and is never coloured. The colour is never set back.
		/// </summary>
		private void SetupControlHighlightNegativeValue(Control control, double value, IPositionModelItem mi,
			IGridItemPropertyFormatter formatter, bool useParentecies, bool isEstimate) {
			SetupControl(control, value, mi, formatter, useParentecies, isEstimate);
			if (value < 0.0) {
				control.ForeColor = Resources.GetColor(ColorType.ValueMightyBad);
			}
		}

		/// <summary>
		/// NaN shows IncorrectString; any other value is rounded to 2 decimals with
		/// Rounding.RoundToDecimals before formatting. Account-currency cells pass useParentecies,
		/// so 12.5 formatted by the formatter is wrapped as "(…)". Estimates switch to the shared
		/// italic font.
		/// </summary>
		private void SetupControl(Control control, double value, IPositionModelItem mi, IGridItemPropertyFormatter formatter, bool useParentecies, bool isEstimate) {
			var resultString = double.IsNaN(value) ? IncorrectString : Convert.ToString(formatter.FormatValue(Rounding.RoundToDecimals(value,2), mi));
			if (useParentecies) {
				control.Text = string.Format("({0})", resultString);
			}
			else {
				control.Text = resultString;
			}
			if (isEstimate) {
				control.Font = _italicLabelsFont;
			}
		}

		/// <summary>
		/// Collapses every row the control spans in its parent TableLayoutPanel by setting those
		/// row style heights to 0, then sets the panel height to the sum of all row style heights.
		/// The control must sit directly in a TableLayoutPanel.
		/// </summary>
		private static void HidePanelRowByControl(Control c) {
			SetNACaption(c);

			var panel = c.Parent as TableLayoutPanel;
			var row = panel.GetCellPosition(c).Row;

			// TextBoxes are also set invisible; labels are left visible in their zero-height row.
			if (c is TextBox) {
				c.Visible = false;
			}

            // A spanning control collapses all its rows: tlpBondPrices spans 3, so rows 17 to 19
            // of tlpDetails go to 0.
            var spanRows = panel.GetRowSpan(c);
			for (var i=0; i<spanRows; i++) {
                var rowStyle = panel.RowStyles[row];
                rowStyle.Height = 0;
                row++;
			}

			// Heights are summed over the larger of the computed row count and RowCount, each
			// truncated to int; for example rows of 20, 0 and 18.5 give 38.
			var h = 0;
			var count = Math.Max(panel.GetRowHeights().Length, panel.RowCount);
			for (var i = 0; i < count; i++) {
				var rowStyle = panel.RowStyles[i];
				h += (int) rowStyle.Height;
			}

			panel.Height = h;
		}

		private static void HidePanelRowByControls(IEnumerable<Control> controls) {
			foreach(var c in controls) {
				HidePanelRowByControl(c);
			}
		}

		/// <summary>
		/// Makes the control's column Absolute with width 0. The width helpers skip such columns,
		/// so a hidden account-currency cell removes the whole column of its inner panel.
		/// </summary>
		private static void HidePanelColumnByControl(Control c) {
			SetNACaption(c);

			var panel = c.Parent as TableLayoutPanel;
			var column = panel.GetCellPosition(c).Column;

			var colStyle = panel.ColumnStyles[column];

			colStyle.SizeType = System.Windows.Forms.SizeType.Absolute;
			colStyle.Width = 0;
		}

		private static void SetNACaptions(IEnumerable<Control> controls) {
			foreach(var c in controls) {
				SetNACaption(c);
			}
		}

		/// <summary>
		/// Also called before collapsing a row or column, so hidden controls add no text to later
		/// measurements.
		/// </summary>
		private static void SetNACaption(Control control) {
			control.Text = NAString;
		}

		/// <summary>
		/// Sets the client height to the sum of the measured heights of the top-level panels plus
		/// top and bottom padding.
		/// </summary>
		private static void AdjustWindowHeightByTableLayoutPanels(PositionDetailsForm window) {
			var h = 0;
			foreach (var c in window.Controls) {
				if (c is TableLayoutPanel)
				{
					h += MeasureTableLayoutPanelHeight(c as TableLayoutPanel);
				}
			}

			window.ClientSize = new Size(window.ClientSize.Width, h + window.Padding.Top + window.Padding.Bottom);
		}

		/// <summary>
		/// Counts only Absolute rows, each rounded up: 20, 20.5 and 0 give 41. Rows of other size
		/// types add nothing.
		/// </summary>
		private static int MeasureTableLayoutPanelHeight(TableLayoutPanel tableLayoutPanel) {
			var result = 0;

			var count = Math.Max(tableLayoutPanel.GetRowHeights().Length, tableLayoutPanel.RowCount);
			for (var i = 0; i < count; i++) {
				var rowStyle = tableLayoutPanel.RowStyles[i];
				if (rowStyle.SizeType == System.Windows.Forms.SizeType.Absolute) {
					result += Convert.ToInt32(Math.Ceiling(rowStyle.Height));
				}
			}

			return result;
		}

		/// <summary>
		/// Column 0 must be unified before the width is computed, because
		/// AdjustWindowWidthByTableLayoutPanels reads column 0 from just one panel.
		/// </summary>
		private static void AutoSizeTableLayoutPanelColumns(PositionDetailsForm window) {
			AutoSizeFirstColumnTopLevelPanels(window);

			AdjustWindowWidthByTableLayoutPanels(window);
		}

		/// <summary>
		/// Finds the widest visible caption across all top-level panels and gives every panel an
		/// Absolute column 0 of that width, so the captions line up in one column.
		/// </summary>
		private static void AutoSizeFirstColumnTopLevelPanels(PositionDetailsForm window) {
			var first = 0;
			foreach (var c in window.Controls) {
				var control = c as TableLayoutPanel;
				if(control != null) {
					first = Math.Max(first, GetTableLayoutPanelColumnFitWidth(control, 0));
				}
			}

			foreach (var c in window.Controls) {
				var control = c as TableLayoutPanel;
				if(control != null) {
					var colStyle = control.ColumnStyles[0];
					colStyle.SizeType = System.Windows.Forms.SizeType.Absolute;
					colStyle.Width = first;
				}
			}
		}

		/// <summary>
		/// Widest single-column control in the given column, skipping zeroed columns, zero-height
		/// rows and controls that span several columns.
		/// </summary>
		private static int GetTableLayoutPanelColumnFitWidth(TableLayoutPanel tableLayoutPanel, int columnIndex) {
			var columnWidth = 0;
			foreach (Control c in tableLayoutPanel.Controls)
			{
				if ((tableLayoutPanel.GetColumn(c) == columnIndex) && (tableLayoutPanel.GetColumnSpan(c) == 1))
				{
					var cellPosition = tableLayoutPanel.GetCellPosition(c);
					var colStyle = tableLayoutPanel.ColumnStyles[cellPosition.Column];
					if ((colStyle.SizeType != System.Windows.Forms.SizeType.Absolute) || (colStyle.Width != 0))
					{
						var rowStyle = tableLayoutPanel.RowStyles[cellPosition.Row];
						if (rowStyle.Height != 0)
						{
							columnWidth = Math.Max(columnWidth, MeasureControlWidth(c));
						}
					}
				}
			}
			return columnWidth;
		}
		
		/// <summary>
		/// Text controls are measured with an extra "W" for slack, so "Status:" is measured as
		/// "Status:W". Picture boxes use their width and nested panels recurse; margin and padding
		/// are added except for panels, which add their own. Other control types measure 0.
		/// </summary>
		private static int MeasureControlWidth(Control control) {
			var right = 0;
			if (control is Label) {
				var label = control as Label;
				right = TextRenderer.MeasureText(label.Text + "W", label.Font).Width + label.Margin.Left + label.Margin.Right + label.Padding.Left + label.Padding.Right;
			}
			else if (control is TextBox) {
				var textBox = control as TextBox;
				right = TextRenderer.MeasureText(textBox.Text + "W", textBox.Font).Width + textBox.Margin.Left + textBox.Margin.Right + textBox.Padding.Left + textBox.Padding.Right;
			}
			else if (control is PictureBox) {
				var pictureBox = control as PictureBox;
				right = pictureBox.Width + pictureBox.Margin.Left + pictureBox.Margin.Right + pictureBox.Padding.Left + pictureBox.Padding.Right;
			}
			else if (control is TableLayoutPanel) {
				right = MeasureTableLayoutPanelWidth((control) as TableLayoutPanel);
			} else if (control == null) {
				return 0;
			}

			return right;
		}

		/// <summary>
		/// For each row, adds up the widths of controls in visible columns. Empty percent columns
		/// are added in proportion to the filled percent ones, then 2 pixels per column. Example:
		/// two 50% columns, one holding 80 pixels, one empty: 80 + 50/100·(80/0.5) = 160, plus 4
		/// gives 164. The widest row plus margin and padding is the result.
		/// </summary>
		private static int MeasureTableLayoutPanelWidth(TableLayoutPanel tableLayoutPanel) {
			var result = 0;
			var columns = tableLayoutPanel.GetColumnWidths().Length;

			var count = Math.Max(tableLayoutPanel.GetRowHeights().Length, tableLayoutPanel.RowCount);
			for (var iRow = 0; iRow < count; iRow++) {
				var width = 0;
				float percent = 0;
				float unspecifiedWidth = 0;
				for (var iCol = 0; iCol < columns; iCol++) {
					var columnStyle = tableLayoutPanel.ColumnStyles[iCol];
					if ((columnStyle.SizeType != System.Windows.Forms.SizeType.Absolute) || (columnStyle.Width != 0)) {
						var control = tableLayoutPanel.GetControlFromPosition(iCol, iRow);
						if (control != null) {
							if (columnStyle.SizeType == System.Windows.Forms.SizeType.Percent) {
								percent += columnStyle.Width;
							}
							width += MeasureControlWidth(control);
						}
						else {
							if (columnStyle.SizeType == System.Windows.Forms.SizeType.Percent) {
								unspecifiedWidth += columnStyle.Width;
							}
						}
					}
				}
				if (unspecifiedWidth > 0) {
					width += (int)(unspecifiedWidth / 100 * (width / (percent / 100)));
				}
				width += columns * 2;
				result = Math.Max(result, width);
			}

			result += tableLayoutPanel.Margin.Left + tableLayoutPanel.Margin.Right + tableLayoutPanel.Padding.Left + tableLayoutPanel.Padding.Right;
			return result;
		}

		/// <summary>
		/// Client width is the unified column 0 width, taken from the first top-level panel found,
		/// plus the widest column-1 content of any top-level panel, plus left and right padding.
		/// </summary>
		private static void AdjustWindowWidthByTableLayoutPanels(PositionDetailsForm window) {
			var result1 = 0;
			foreach(var c in window.Controls) {
				if (c is TableLayoutPanel) {
					result1 = Convert.ToInt32(Math.Ceiling((c as TableLayoutPanel).ColumnStyles[0].Width));
					break;
				}
			}

			var result2 = 0;
			foreach (var c in window.Controls) {
				var control = c as TableLayoutPanel;
				if (control != null) {
					result2 = Math.Max(result2, GetTableLayoutPanelColumnFitWidth(control, 1));
				}
			}

			window.ClientSize = new Size(window.Padding.Left + window.Padding.Right + result1 + result2, window.ClientSize.Height);
		}

		/// <summary>
		/// Builds the control tree from resources. The cell coordinates given to Controls.Add and
		/// the SetRowSpan calls are what HidePanelRowByControl reads back, so moving a control here
		/// changes which row the setup code collapses.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PositionDetailsForm));
			this.tlpPosition = new System.Windows.Forms.TableLayoutPanel();
			this.tlpProfitLoss = new System.Windows.Forms.TableLayoutPanel();
			this.lblProfitLossIncludingCosts = new System.Windows.Forms.Label();
			this.lblProfitLoss = new System.Windows.Forms.Label();
			this.lblProfitLossAccountCurrency = new System.Windows.Forms.Label();
			this.lblProfitLossIncludingCostsAccountCurrency = new System.Windows.Forms.Label();
			this.lblProfitLossHeader = new System.Windows.Forms.Label();
			this.lblForwardDate = new System.Windows.Forms.Label();
			this.lblForwardDateCaption = new System.Windows.Forms.Label();
			this.lblPositionTitle = new System.Windows.Forms.Label();
			this.lblExchangeCaption = new System.Windows.Forms.Label();
			this.lblLongShortCaption = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblCurrentPriceCaption = new System.Windows.Forms.Label();
			this.lblAmount = new System.Windows.Forms.Label();
			this.lblOpenPrice = new System.Windows.Forms.Label();
			this.tlpPositionHeader = new System.Windows.Forms.TableLayoutPanel();
			this.lblInstrumentDescription = new System.Windows.Forms.Label();
			this.pbxInstrumentIcon = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.lblSquare = new System.Windows.Forms.Label();
			this.tlpExchange = new System.Windows.Forms.TableLayoutPanel();
			this.lblExchangeName = new System.Windows.Forms.Label();
			this.pbxExchangeIcon = new System.Windows.Forms.PictureBox();
			this.tlpCurrentPrice = new System.Windows.Forms.TableLayoutPanel();
			this.lblCurrentPrice = new System.Windows.Forms.Label();
			this.pbxPriceDelayIcon = new System.Windows.Forms.PictureBox();
			this.lblPercentPrice = new System.Windows.Forms.Label();
			this.lblStrikePriceCaption = new System.Windows.Forms.Label();
			this.lblBarrierCaption = new System.Windows.Forms.Label();
			this.lblBarrierEventCaption = new System.Windows.Forms.Label();
			this.lblExpiryDateCaption = new System.Windows.Forms.Label();
			this.lblStrikePrice = new System.Windows.Forms.Label();
			this.lblExpiryDate = new System.Windows.Forms.Label();
			this.lblBarrierEvent = new System.Windows.Forms.Label();
			this.lblBarrier = new System.Windows.Forms.Label();
			this.lblPLIncCostsCaption = new System.Windows.Forms.Label();
			this.lblPLCaption = new System.Windows.Forms.Label();
			this.tlpPldConversionRate = new System.Windows.Forms.TableLayoutPanel();
			this.lblPldConversionRateCurrencyCaption = new System.Windows.Forms.Label();
			this.lblPldConversionRatesCaption = new System.Windows.Forms.Label();
			this.lblPldMarketValueCaption = new System.Windows.Forms.Label();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.lblOpenConversionRate = new System.Windows.Forms.Label();
			this.lblCloseConversionRate = new System.Windows.Forms.Label();
			this.tlpMarketValueNoInterestOpen = new System.Windows.Forms.TableLayoutPanel();
			this.lblOpenMarketValueExclInterest = new System.Windows.Forms.Label();
			this.lblOpenMarketValueExclInterestAccount = new System.Windows.Forms.Label();
			this.tlpAccruedInterestOpen = new System.Windows.Forms.TableLayoutPanel();
			this.lblOpenAccruedInterest = new System.Windows.Forms.Label();
			this.lblOpenAccruedInterestAccount = new System.Windows.Forms.Label();
			this.tlpMarketValueOpen = new System.Windows.Forms.TableLayoutPanel();
			this.lblOpenMarketValue = new System.Windows.Forms.Label();
			this.lblOpenMarketValueAccount = new System.Windows.Forms.Label();
			this.tlpMarketValueInclCostsClose = new System.Windows.Forms.TableLayoutPanel();
			this.lblCloseMarketValueInclClosingCosts = new System.Windows.Forms.Label();
			this.lblCloseMarketValueInclClosingCostsAccount = new System.Windows.Forms.Label();
			this.tlpMarketValueNoInterestClose = new System.Windows.Forms.TableLayoutPanel();
			this.lblCloseMarketValueExclInterest = new System.Windows.Forms.Label();
			this.lblCloseMarketValueExclInterestAccount = new System.Windows.Forms.Label();
			this.tlpAccruedInterestClose = new System.Windows.Forms.TableLayoutPanel();
			this.lblCloseAccruedInterest = new System.Windows.Forms.Label();
			this.lblCloseAccruedInterestAccount = new System.Windows.Forms.Label();
			this.tlpMarketValueClose = new System.Windows.Forms.TableLayoutPanel();
			this.lblCloseMarketValue = new System.Windows.Forms.Label();
			this.lblCloseMarketValueAccount = new System.Windows.Forms.Label();
			this.tlpMarketValueInclCostsOpen = new System.Windows.Forms.TableLayoutPanel();
			this.lblOpenMarketValueInclClosingCosts = new System.Windows.Forms.Label();
			this.lblOpenMarketValueInclClosingCostsAccount = new System.Windows.Forms.Label();
			this.lblPldOpenTitle = new System.Windows.Forms.Label();
			this.tlpDetails = new System.Windows.Forms.TableLayoutPanel();
			this.lblDetailsTitle = new System.Windows.Forms.Label();
			this.lblPositionIDCaption = new System.Windows.Forms.Label();
			this.txtPositionID = new System.Windows.Forms.TextBox();
			this.lblAccountCaption = new System.Windows.Forms.Label();
			this.txtAccount = new System.Windows.Forms.TextBox();
			this.lblStatusCaption = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.lblExecutionCaption = new System.Windows.Forms.Label();
			this.lblExecution = new System.Windows.Forms.Label();
			this.lblClosedExecutionCaption = new System.Windows.Forms.Label();
			this.lblClosedExecution = new System.Windows.Forms.Label();
			this.lblValueDateCaption = new System.Windows.Forms.Label();
			this.lblValueDate = new System.Windows.Forms.Label();
			this.lblClosedValueDateCaption = new System.Windows.Forms.Label();
			this.lblClosedValueDate = new System.Windows.Forms.Label();
			this.lblNoticeDateCaption = new System.Windows.Forms.Label();
			this.lblNoticeDate = new System.Windows.Forms.Label();
			this.lblSpotValueDateCaption = new System.Windows.Forms.Label();
			this.lblSpotValueDate = new System.Windows.Forms.Label();
			this.lblPremiumDateCaption = new System.Windows.Forms.Label();
			this.lblPremiumDate = new System.Windows.Forms.Label();
			this.lblClosePremiumDateCaption = new System.Windows.Forms.Label();
			this.lblClosePremiumDate = new System.Windows.Forms.Label();
			this.lblExpirationCutCaption = new System.Windows.Forms.Label();
			this.lblExpirationCut = new System.Windows.Forms.Label();
			this.lblExerciseMethodCaption = new System.Windows.Forms.Label();
			this.lblExerciseMethod = new System.Windows.Forms.Label();
			this.lblEffectiveYieldCaption = new System.Windows.Forms.Label();
			this.lblEffectiveYield = new System.Windows.Forms.Label();
			this.lblDurationCaption = new System.Windows.Forms.Label();
			this.lblDuration = new System.Windows.Forms.Label();
			this.lblOpenInterestCaption = new System.Windows.Forms.Label();
			this.lblOpenInterest = new System.Windows.Forms.Label();
			this.tlpBondPrices = new System.Windows.Forms.TableLayoutPanel();
			this.lblBondPriceHeaderOpen = new System.Windows.Forms.Label();
			this.lblBondPriceHeaderClose = new System.Windows.Forms.Label();
			this.lblAccruedInterestOpen = new System.Windows.Forms.Label();
			this.lblAccruedInterestClose = new System.Windows.Forms.Label();
			this.lblDirtyPriceOpen = new System.Windows.Forms.Label();
			this.lblDirtyPriceClose = new System.Windows.Forms.Label();
			this.lblAccruedInterestCaption = new System.Windows.Forms.Label();
			this.lblDirtyPriceCaption = new System.Windows.Forms.Label();
			this.lblTradeAllocationKeyCaption = new System.Windows.Forms.Label();
			this.lblTradeMakerIdCaption = new System.Windows.Forms.Label();
			this.txtTradeMakerId = new System.Windows.Forms.TextBox();
			this.txtTradeAllocationKey = new System.Windows.Forms.TextBox();
			this.lblGreeks = new System.Windows.Forms.Label();
			this.lblVolatilityCaption = new System.Windows.Forms.Label();
			this.lblDeltaCaption = new System.Windows.Forms.Label();
			this.lblGammaCaption = new System.Windows.Forms.Label();
			this.lblThetaCaption = new System.Windows.Forms.Label();
			this.lblVegaCaption = new System.Windows.Forms.Label();
			this.lblVolatility = new System.Windows.Forms.Label();
			this.lblDelta = new System.Windows.Forms.Label();
			this.lblGamma = new System.Windows.Forms.Label();
			this.lblTheta = new System.Windows.Forms.Label();
			this.lblVega = new System.Windows.Forms.Label();
			this.lblAaopTitle = new System.Windows.Forms.Label();
			this.lblAaopYearlyExpensePercent = new System.Windows.Forms.Label();
			this.txtYearlyExpensePercent = new System.Windows.Forms.TextBox();
			this.lblAaopTrailingCommission = new System.Windows.Forms.Label();
			this.txtTrailingCommission = new System.Windows.Forms.TextBox();
			this.lblAaopDisclaimer = new System.Windows.Forms.Label();
			this.tlpCosts = new System.Windows.Forms.TableLayoutPanel();
			this.lblCostsTitle = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.lblPerformanceFeeCaption = new System.Windows.Forms.Label();
			this.lblStampDutyTaxCaption = new System.Windows.Forms.Label();
			this.lblCostsExchangeFeeCaption = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.tlpCostsHeaders = new System.Windows.Forms.TableLayoutPanel();
			this.lblOpenTitle = new System.Windows.Forms.Label();
			this.lblCloseTitle = new System.Windows.Forms.Label();
			this.tlpCommission = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblCommissionOpenAccount = new System.Windows.Forms.Label();
			this.lblCommissionOpen = new System.Windows.Forms.Label();
			this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
			this.lblCommissionCostsEstAccount = new System.Windows.Forms.Label();
			this.lblCommissionCostsEst = new System.Windows.Forms.Label();
			this.tlpPerformanceFee = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.lblPerformanceFeeOpenAccount = new System.Windows.Forms.Label();
			this.lblPerformanceFeeOpen = new System.Windows.Forms.Label();
			this.tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
			this.lblPerformanceFeeCostsEstAccount = new System.Windows.Forms.Label();
			this.lblPerformanceFeeCostsEst = new System.Windows.Forms.Label();
			this.tlpStampDutyTax = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.lblStampDutyTaxOpenAccount = new System.Windows.Forms.Label();
			this.lblStampDutyTaxOpen = new System.Windows.Forms.Label();
			this.tableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
			this.lblStampDutyTaxCostsEstAccount = new System.Windows.Forms.Label();
			this.lblStampDutyTaxCostsEst = new System.Windows.Forms.Label();
			this.tlpExchangeFee = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
			this.lblCostsExchangeFeeOpenAccount = new System.Windows.Forms.Label();
			this.lblCostsExchangeFeeOpen = new System.Windows.Forms.Label();
			this.tableLayoutPanel10 = new System.Windows.Forms.TableLayoutPanel();
			this.lblCostsExchangeFeeCostsEstAccount = new System.Windows.Forms.Label();
			this.lblCostsExchangeFeeCostsEst = new System.Windows.Forms.Label();
			this.tlpTotal = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
			this.lblTotalOpenAccount = new System.Windows.Forms.Label();
			this.lblTotalOpen = new System.Windows.Forms.Label();
			this.tableLayoutPanel11 = new System.Windows.Forms.TableLayoutPanel();
			this.lblTotalCostsEstAccount = new System.Windows.Forms.Label();
			this.lblTotalCostsEst = new System.Windows.Forms.Label();
			this.lblCostsConversionFeeCaption = new System.Windows.Forms.Label();
			this.tlpConversionFee = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel12 = new System.Windows.Forms.TableLayoutPanel();
			this.lblCostsConversionFeeOpenAccount = new System.Windows.Forms.Label();
			this.tableLayoutPanel13 = new System.Windows.Forms.TableLayoutPanel();
			this.lblCostsConversionFeeCloseAccount = new System.Windows.Forms.Label();
			this.tlpRelatedOrders = new System.Windows.Forms.TableLayoutPanel();
			this.tlpLimitOrderCaption = new System.Windows.Forms.TableLayoutPanel();
			this.pbxTakeProfitOrder = new System.Windows.Forms.PictureBox();
			this.lblTakeProfitOrderCaption = new System.Windows.Forms.Label();
			this.tlpStopOrderCaption = new System.Windows.Forms.TableLayoutPanel();
			this.pbxStopLossOrder = new System.Windows.Forms.PictureBox();
			this.lblStopLossOrderCaption = new System.Windows.Forms.Label();
			this.lblRelatedTitle = new System.Windows.Forms.Label();
			this.txtTakeProfitOrderID = new System.Windows.Forms.TextBox();
			this.txtStopLossOrderID = new System.Windows.Forms.TextBox();
			this.tlpProfitLossDetails = new System.Windows.Forms.TableLayoutPanel();
			this.lblPldPLIncCostsCaption = new System.Windows.Forms.Label();
			this.tlpPldProfitLoss = new System.Windows.Forms.TableLayoutPanel();
			this.lblProfilLossIncCost = new System.Windows.Forms.Label();
			this.lblProfilLossIncCostAccountCurrency = new System.Windows.Forms.Label();
			this.lblClosedProfitLoss = new System.Windows.Forms.Label();
			this.lblTradeProfitLoss = new System.Windows.Forms.Label();
			this.lblTradeProfitLossAccountCurrency = new System.Windows.Forms.Label();
			this.lblClosedProfitLossAccountCurrency = new System.Windows.Forms.Label();
			this.lblCostsAccountCurrency = new System.Windows.Forms.Label();
			this.lblConversionProfilLossAccountCurrency = new System.Windows.Forms.Label();
			this.lblCosts = new System.Windows.Forms.Label();
			this.lblProfitLossDetails = new System.Windows.Forms.Label();
			this.lblPldClosedProfitLossCaption = new System.Windows.Forms.Label();
			this.lblPldTradeProfitLossCaption = new System.Windows.Forms.Label();
			this.lblPldConversionProfilLossCaption = new System.Windows.Forms.Label();
			this.tlpProfitLossDetailsHeaders = new System.Windows.Forms.TableLayoutPanel();
			this.lblPldCloseTitle = new System.Windows.Forms.Label();
			this.lblPldCostsCaption = new System.Windows.Forms.Label();
			this.lblPldMarketValueExclInterestCaption = new System.Windows.Forms.Label();
			this.lblPldAccruedInterestCaption = new System.Windows.Forms.Label();
			this.tlpBondMarketValues = new System.Windows.Forms.TableLayoutPanel();
			this.tlpMarketValues = new System.Windows.Forms.TableLayoutPanel();
			this.tlpMarketValueCaptions = new System.Windows.Forms.TableLayoutPanel();
			this.lblPldPremiumCaption = new System.Windows.Forms.Label();
			this.tlpMarketValueInclCostsCaptions = new System.Windows.Forms.TableLayoutPanel();
			this.lblPldMarketValueInclClosingCostsCaption = new System.Windows.Forms.Label();
			this.lblPldPremiumInclCostCaption = new System.Windows.Forms.Label();
			this.tlpFooter = new System.Windows.Forms.TableLayoutPanel();
			this.lblDetailsLoadTime = new System.Windows.Forms.Label();
			this.lblDisclaimer = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tlpExposure = new System.Windows.Forms.TableLayoutPanel();
			this.tlpExposureInner1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblExposure = new System.Windows.Forms.Label();
			this.lblExposureBaseCurrency = new System.Windows.Forms.Label();
			this.lblExposureHeading = new System.Windows.Forms.Label();
			this.lblExposureCaption = new System.Windows.Forms.Label();
			this.tlpPosition.SuspendLayout();
			this.tlpProfitLoss.SuspendLayout();
			this.tlpPositionHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxInstrumentIcon)).BeginInit();
			this.tlpExchange.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxExchangeIcon)).BeginInit();
			this.tlpCurrentPrice.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxPriceDelayIcon)).BeginInit();
			this.tlpPldConversionRate.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tlpMarketValueNoInterestOpen.SuspendLayout();
			this.tlpAccruedInterestOpen.SuspendLayout();
			this.tlpMarketValueOpen.SuspendLayout();
			this.tlpMarketValueInclCostsClose.SuspendLayout();
			this.tlpMarketValueNoInterestClose.SuspendLayout();
			this.tlpAccruedInterestClose.SuspendLayout();
			this.tlpMarketValueClose.SuspendLayout();
			this.tlpMarketValueInclCostsOpen.SuspendLayout();
			this.tlpDetails.SuspendLayout();
			this.tlpBondPrices.SuspendLayout();
			this.tlpCosts.SuspendLayout();
			this.tlpCostsHeaders.SuspendLayout();
			this.tlpCommission.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel7.SuspendLayout();
			this.tlpPerformanceFee.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.tableLayoutPanel8.SuspendLayout();
			this.tlpStampDutyTax.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			this.tableLayoutPanel9.SuspendLayout();
			this.tlpExchangeFee.SuspendLayout();
			this.tableLayoutPanel5.SuspendLayout();
			this.tableLayoutPanel10.SuspendLayout();
			this.tlpTotal.SuspendLayout();
			this.tableLayoutPanel6.SuspendLayout();
			this.tableLayoutPanel11.SuspendLayout();
			this.tlpConversionFee.SuspendLayout();
			this.tableLayoutPanel12.SuspendLayout();
			this.tableLayoutPanel13.SuspendLayout();
			this.tlpRelatedOrders.SuspendLayout();
			this.tlpLimitOrderCaption.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxTakeProfitOrder)).BeginInit();
			this.tlpStopOrderCaption.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxStopLossOrder)).BeginInit();
			this.tlpProfitLossDetails.SuspendLayout();
			this.tlpPldProfitLoss.SuspendLayout();
			this.tlpProfitLossDetailsHeaders.SuspendLayout();
			this.tlpBondMarketValues.SuspendLayout();
			this.tlpMarketValues.SuspendLayout();
			this.tlpMarketValueCaptions.SuspendLayout();
			this.tlpMarketValueInclCostsCaptions.SuspendLayout();
			this.tlpFooter.SuspendLayout();
			this.tlpExposure.SuspendLayout();
			this.tlpExposureInner1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tlpPosition
			// 
			resources.ApplyResources(this.tlpPosition, "tlpPosition");
			this.tlpPosition.Controls.Add(this.tlpProfitLoss, 1, 12);
			this.tlpPosition.Controls.Add(this.lblProfitLossHeader, 0, 9);
			this.tlpPosition.Controls.Add(this.lblForwardDate, 1, 7);
			this.tlpPosition.Controls.Add(this.lblForwardDateCaption, 0, 7);
			this.tlpPosition.Controls.Add(this.lblPositionTitle, 0, 0);
			this.tlpPosition.Controls.Add(this.lblExchangeCaption, 0, 1);
			this.tlpPosition.Controls.Add(this.lblLongShortCaption, 0, 3);
			this.tlpPosition.Controls.Add(this.label4, 0, 10);
			this.tlpPosition.Controls.Add(this.lblCurrentPriceCaption, 0, 11);
			this.tlpPosition.Controls.Add(this.lblAmount, 1, 3);
			this.tlpPosition.Controls.Add(this.lblOpenPrice, 1, 10);
			this.tlpPosition.Controls.Add(this.tlpPositionHeader, 1, 0);
			this.tlpPosition.Controls.Add(this.label3, 0, 2);
			this.tlpPosition.Controls.Add(this.lblSquare, 1, 2);
			this.tlpPosition.Controls.Add(this.tlpExchange, 1, 1);
			this.tlpPosition.Controls.Add(this.tlpCurrentPrice, 1, 11);
			this.tlpPosition.Controls.Add(this.lblStrikePriceCaption, 0, 4);
			this.tlpPosition.Controls.Add(this.lblBarrierCaption, 0, 5);
			this.tlpPosition.Controls.Add(this.lblBarrierEventCaption, 0, 6);
			this.tlpPosition.Controls.Add(this.lblExpiryDateCaption, 0, 8);
			this.tlpPosition.Controls.Add(this.lblStrikePrice, 1, 4);
			this.tlpPosition.Controls.Add(this.lblExpiryDate, 1, 8);
			this.tlpPosition.Controls.Add(this.lblBarrierEvent, 1, 6);
			this.tlpPosition.Controls.Add(this.lblBarrier, 1, 5);
			this.tlpPosition.Controls.Add(this.lblPLIncCostsCaption, 0, 13);
			this.tlpPosition.Controls.Add(this.lblPLCaption, 0, 12);
			this.tlpPosition.Name = "tlpPosition";
			// 
			// tlpProfitLoss
			// 
			resources.ApplyResources(this.tlpProfitLoss, "tlpProfitLoss");
			this.tlpProfitLoss.Controls.Add(this.lblProfitLossIncludingCosts, 0, 1);
			this.tlpProfitLoss.Controls.Add(this.lblProfitLoss, 0, 0);
			this.tlpProfitLoss.Controls.Add(this.lblProfitLossAccountCurrency, 1, 0);
			this.tlpProfitLoss.Controls.Add(this.lblProfitLossIncludingCostsAccountCurrency, 1, 1);
			this.tlpProfitLoss.Name = "tlpProfitLoss";
			this.tlpPosition.SetRowSpan(this.tlpProfitLoss, 2);
			// 
			// lblProfitLossIncludingCosts
			// 
			resources.ApplyResources(this.lblProfitLossIncludingCosts, "lblProfitLossIncludingCosts");
			this.lblProfitLossIncludingCosts.Name = "lblProfitLossIncludingCosts";
			// 
			// lblProfitLoss
			// 
			this.lblProfitLoss.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.lblProfitLoss, "lblProfitLoss");
			this.lblProfitLoss.Name = "lblProfitLoss";
			// 
			// lblProfitLossAccountCurrency
			// 
			this.lblProfitLossAccountCurrency.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.lblProfitLossAccountCurrency, "lblProfitLossAccountCurrency");
			this.lblProfitLossAccountCurrency.Name = "lblProfitLossAccountCurrency";
			// 
			// lblProfitLossIncludingCostsAccountCurrency
			// 
			resources.ApplyResources(this.lblProfitLossIncludingCostsAccountCurrency, "lblProfitLossIncludingCostsAccountCurrency");
			this.lblProfitLossIncludingCostsAccountCurrency.Name = "lblProfitLossIncludingCostsAccountCurrency";
			// 
			// lblProfitLossHeader
			// 
			resources.ApplyResources(this.lblProfitLossHeader, "lblProfitLossHeader");
			this.lblProfitLossHeader.Name = "lblProfitLossHeader";
			// 
			// lblForwardDate
			// 
			resources.ApplyResources(this.lblForwardDate, "lblForwardDate");
			this.lblForwardDate.Name = "lblForwardDate";
			// 
			// lblForwardDateCaption
			// 
			resources.ApplyResources(this.lblForwardDateCaption, "lblForwardDateCaption");
			this.lblForwardDateCaption.Name = "lblForwardDateCaption";
			// 
			// lblPositionTitle
			// 
			resources.ApplyResources(this.lblPositionTitle, "lblPositionTitle");
			this.lblPositionTitle.Name = "lblPositionTitle";
			// 
			// lblExchangeCaption
			// 
			resources.ApplyResources(this.lblExchangeCaption, "lblExchangeCaption");
			this.lblExchangeCaption.Name = "lblExchangeCaption";
			// 
			// lblLongShortCaption
			// 
			resources.ApplyResources(this.lblLongShortCaption, "lblLongShortCaption");
			this.lblLongShortCaption.Name = "lblLongShortCaption";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// lblCurrentPriceCaption
			// 
			resources.ApplyResources(this.lblCurrentPriceCaption, "lblCurrentPriceCaption");
			this.lblCurrentPriceCaption.Name = "lblCurrentPriceCaption";
			// 
			// lblAmount
			// 
			resources.ApplyResources(this.lblAmount, "lblAmount");
			this.lblAmount.Name = "lblAmount";
			// 
			// lblOpenPrice
			// 
			resources.ApplyResources(this.lblOpenPrice, "lblOpenPrice");
			this.lblOpenPrice.Name = "lblOpenPrice";
			// 
			// tlpPositionHeader
			// 
			resources.ApplyResources(this.tlpPositionHeader, "tlpPositionHeader");
			this.tlpPositionHeader.Controls.Add(this.lblInstrumentDescription, 1, 0);
			this.tlpPositionHeader.Controls.Add(this.pbxInstrumentIcon, 0, 0);
			this.tlpPositionHeader.Name = "tlpPositionHeader";
			// 
			// lblInstrumentDescription
			// 
			resources.ApplyResources(this.lblInstrumentDescription, "lblInstrumentDescription");
			this.lblInstrumentDescription.Name = "lblInstrumentDescription";
			// 
			// pbxInstrumentIcon
			// 
			resources.ApplyResources(this.pbxInstrumentIcon, "pbxInstrumentIcon");
			this.pbxInstrumentIcon.Name = "pbxInstrumentIcon";
			this.pbxInstrumentIcon.TabStop = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// lblSquare
			// 
			resources.ApplyResources(this.lblSquare, "lblSquare");
			this.lblSquare.Name = "lblSquare";
			// 
			// tlpExchange
			// 
			resources.ApplyResources(this.tlpExchange, "tlpExchange");
			this.tlpExchange.Controls.Add(this.lblExchangeName, 1, 0);
			this.tlpExchange.Controls.Add(this.pbxExchangeIcon, 0, 0);
			this.tlpExchange.Name = "tlpExchange";
			// 
			// lblExchangeName
			// 
			resources.ApplyResources(this.lblExchangeName, "lblExchangeName");
			this.lblExchangeName.Name = "lblExchangeName";
			// 
			// pbxExchangeIcon
			// 
			resources.ApplyResources(this.pbxExchangeIcon, "pbxExchangeIcon");
			this.pbxExchangeIcon.Name = "pbxExchangeIcon";
			this.pbxExchangeIcon.TabStop = false;
			// 
			// tlpCurrentPrice
			// 
			resources.ApplyResources(this.tlpCurrentPrice, "tlpCurrentPrice");
			this.tlpCurrentPrice.Controls.Add(this.lblCurrentPrice, 0, 0);
			this.tlpCurrentPrice.Controls.Add(this.pbxPriceDelayIcon, 2, 0);
			this.tlpCurrentPrice.Controls.Add(this.lblPercentPrice, 1, 0);
			this.tlpCurrentPrice.Name = "tlpCurrentPrice";
			// 
			// lblCurrentPrice
			// 
			resources.ApplyResources(this.lblCurrentPrice, "lblCurrentPrice");
			this.lblCurrentPrice.Name = "lblCurrentPrice";
			// 
			// pbxPriceDelayIcon
			// 
			resources.ApplyResources(this.pbxPriceDelayIcon, "pbxPriceDelayIcon");
			this.pbxPriceDelayIcon.Name = "pbxPriceDelayIcon";
			this.pbxPriceDelayIcon.TabStop = false;
			// 
			// lblPercentPrice
			// 
			resources.ApplyResources(this.lblPercentPrice, "lblPercentPrice");
			this.lblPercentPrice.Name = "lblPercentPrice";
			// 
			// lblStrikePriceCaption
			// 
			resources.ApplyResources(this.lblStrikePriceCaption, "lblStrikePriceCaption");
			this.lblStrikePriceCaption.Name = "lblStrikePriceCaption";
			// 
			// lblBarrierCaption
			// 
			resources.ApplyResources(this.lblBarrierCaption, "lblBarrierCaption");
			this.lblBarrierCaption.Name = "lblBarrierCaption";
			// 
			// lblBarrierEventCaption
			// 
			resources.ApplyResources(this.lblBarrierEventCaption, "lblBarrierEventCaption");
			this.lblBarrierEventCaption.Name = "lblBarrierEventCaption";
			// 
			// lblExpiryDateCaption
			// 
			resources.ApplyResources(this.lblExpiryDateCaption, "lblExpiryDateCaption");
			this.lblExpiryDateCaption.Name = "lblExpiryDateCaption";
			// 
			// lblStrikePrice
			// 
			resources.ApplyResources(this.lblStrikePrice, "lblStrikePrice");
			this.lblStrikePrice.Name = "lblStrikePrice";
			// 
			// lblExpiryDate
			// 
			resources.ApplyResources(this.lblExpiryDate, "lblExpiryDate");
			this.lblExpiryDate.Name = "lblExpiryDate";
			// 
			// lblBarrierEvent
			// 
			resources.ApplyResources(this.lblBarrierEvent, "lblBarrierEvent");
			this.lblBarrierEvent.Name = "lblBarrierEvent";
			// 
			// lblBarrier
			// 
			resources.ApplyResources(this.lblBarrier, "lblBarrier");
			this.lblBarrier.Name = "lblBarrier";
			// 
			// lblPLIncCostsCaption
			// 
			resources.ApplyResources(this.lblPLIncCostsCaption, "lblPLIncCostsCaption");
			this.lblPLIncCostsCaption.Name = "lblPLIncCostsCaption";
			// 
			// lblPLCaption
			// 
			resources.ApplyResources(this.lblPLCaption, "lblPLCaption");
			this.lblPLCaption.Name = "lblPLCaption";
			// 
			// tlpPldConversionRate
			// 
			resources.ApplyResources(this.tlpPldConversionRate, "tlpPldConversionRate");
			this.tlpPldConversionRate.Controls.Add(this.lblPldConversionRateCurrencyCaption, 0, 0);
			this.tlpPldConversionRate.Controls.Add(this.lblPldConversionRatesCaption, 0, 0);
			this.tlpPldConversionRate.Name = "tlpPldConversionRate";
			// 
			// lblPldConversionRateCurrencyCaption
			// 
			resources.ApplyResources(this.lblPldConversionRateCurrencyCaption, "lblPldConversionRateCurrencyCaption");
			this.lblPldConversionRateCurrencyCaption.Name = "lblPldConversionRateCurrencyCaption";
			// 
			// lblPldConversionRatesCaption
			// 
			resources.ApplyResources(this.lblPldConversionRatesCaption, "lblPldConversionRatesCaption");
			this.lblPldConversionRatesCaption.Name = "lblPldConversionRatesCaption";
			// 
			// lblPldMarketValueCaption
			// 
			resources.ApplyResources(this.lblPldMarketValueCaption, "lblPldMarketValueCaption");
			this.lblPldMarketValueCaption.Name = "lblPldMarketValueCaption";
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.lblOpenConversionRate, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.lblCloseConversionRate, 1, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// lblOpenConversionRate
			// 
			resources.ApplyResources(this.lblOpenConversionRate, "lblOpenConversionRate");
			this.lblOpenConversionRate.Name = "lblOpenConversionRate";
			// 
			// lblCloseConversionRate
			// 
			resources.ApplyResources(this.lblCloseConversionRate, "lblCloseConversionRate");
			this.lblCloseConversionRate.Name = "lblCloseConversionRate";
			// 
			// tlpMarketValueNoInterestOpen
			// 
			resources.ApplyResources(this.tlpMarketValueNoInterestOpen, "tlpMarketValueNoInterestOpen");
			this.tlpMarketValueNoInterestOpen.Controls.Add(this.lblOpenMarketValueExclInterest, 0, 0);
			this.tlpMarketValueNoInterestOpen.Controls.Add(this.lblOpenMarketValueExclInterestAccount, 1, 0);
			this.tlpMarketValueNoInterestOpen.Name = "tlpMarketValueNoInterestOpen";
			// 
			// lblOpenMarketValueExclInterest
			// 
			resources.ApplyResources(this.lblOpenMarketValueExclInterest, "lblOpenMarketValueExclInterest");
			this.lblOpenMarketValueExclInterest.Name = "lblOpenMarketValueExclInterest";
			// 
			// lblOpenMarketValueExclInterestAccount
			// 
			resources.ApplyResources(this.lblOpenMarketValueExclInterestAccount, "lblOpenMarketValueExclInterestAccount");
			this.lblOpenMarketValueExclInterestAccount.Name = "lblOpenMarketValueExclInterestAccount";
			// 
			// tlpAccruedInterestOpen
			// 
			resources.ApplyResources(this.tlpAccruedInterestOpen, "tlpAccruedInterestOpen");
			this.tlpAccruedInterestOpen.Controls.Add(this.lblOpenAccruedInterest, 0, 0);
			this.tlpAccruedInterestOpen.Controls.Add(this.lblOpenAccruedInterestAccount, 1, 0);
			this.tlpAccruedInterestOpen.Name = "tlpAccruedInterestOpen";
			// 
			// lblOpenAccruedInterest
			// 
			resources.ApplyResources(this.lblOpenAccruedInterest, "lblOpenAccruedInterest");
			this.lblOpenAccruedInterest.Name = "lblOpenAccruedInterest";
			// 
			// lblOpenAccruedInterestAccount
			// 
			resources.ApplyResources(this.lblOpenAccruedInterestAccount, "lblOpenAccruedInterestAccount");
			this.lblOpenAccruedInterestAccount.Name = "lblOpenAccruedInterestAccount";
			// 
			// tlpMarketValueOpen
			// 
			resources.ApplyResources(this.tlpMarketValueOpen, "tlpMarketValueOpen");
			this.tlpMarketValueOpen.Controls.Add(this.lblOpenMarketValue, 0, 0);
			this.tlpMarketValueOpen.Controls.Add(this.lblOpenMarketValueAccount, 1, 0);
			this.tlpMarketValueOpen.Name = "tlpMarketValueOpen";
			// 
			// lblOpenMarketValue
			// 
			resources.ApplyResources(this.lblOpenMarketValue, "lblOpenMarketValue");
			this.lblOpenMarketValue.Name = "lblOpenMarketValue";
			// 
			// lblOpenMarketValueAccount
			// 
			resources.ApplyResources(this.lblOpenMarketValueAccount, "lblOpenMarketValueAccount");
			this.lblOpenMarketValueAccount.Name = "lblOpenMarketValueAccount";
			// 
			// tlpMarketValueInclCostsClose
			// 
			resources.ApplyResources(this.tlpMarketValueInclCostsClose, "tlpMarketValueInclCostsClose");
			this.tlpMarketValueInclCostsClose.Controls.Add(this.lblCloseMarketValueInclClosingCosts, 0, 0);
			this.tlpMarketValueInclCostsClose.Controls.Add(this.lblCloseMarketValueInclClosingCostsAccount, 1, 0);
			this.tlpMarketValueInclCostsClose.Name = "tlpMarketValueInclCostsClose";
			// 
			// lblCloseMarketValueInclClosingCosts
			// 
			resources.ApplyResources(this.lblCloseMarketValueInclClosingCosts, "lblCloseMarketValueInclClosingCosts");
			this.lblCloseMarketValueInclClosingCosts.Name = "lblCloseMarketValueInclClosingCosts";
			// 
			// lblCloseMarketValueInclClosingCostsAccount
			// 
			resources.ApplyResources(this.lblCloseMarketValueInclClosingCostsAccount, "lblCloseMarketValueInclClosingCostsAccount");
			this.lblCloseMarketValueInclClosingCostsAccount.Name = "lblCloseMarketValueInclClosingCostsAccount";
			// 
			// tlpMarketValueNoInterestClose
			// 
			resources.ApplyResources(this.tlpMarketValueNoInterestClose, "tlpMarketValueNoInterestClose");
			this.tlpMarketValueNoInterestClose.Controls.Add(this.lblCloseMarketValueExclInterest, 0, 0);
			this.tlpMarketValueNoInterestClose.Controls.Add(this.lblCloseMarketValueExclInterestAccount, 1, 0);
			this.tlpMarketValueNoInterestClose.Name = "tlpMarketValueNoInterestClose";
			// 
			// lblCloseMarketValueExclInterest
			// 
			resources.ApplyResources(this.lblCloseMarketValueExclInterest, "lblCloseMarketValueExclInterest");
			this.lblCloseMarketValueExclInterest.Name = "lblCloseMarketValueExclInterest";
			// 
			// lblCloseMarketValueExclInterestAccount
			// 
			resources.ApplyResources(this.lblCloseMarketValueExclInterestAccount, "lblCloseMarketValueExclInterestAccount");
			this.lblCloseMarketValueExclInterestAccount.Name = "lblCloseMarketValueExclInterestAccount";
			// 
			// tlpAccruedInterestClose
			// 
			resources.ApplyResources(this.tlpAccruedInterestClose, "tlpAccruedInterestClose");
			this.tlpAccruedInterestClose.Controls.Add(this.lblCloseAccruedInterest, 0, 0);
			this.tlpAccruedInterestClose.Controls.Add(this.lblCloseAccruedInterestAccount, 1, 0);
			this.tlpAccruedInterestClose.Name = "tlpAccruedInterestClose";
			// 
			// lblCloseAccruedInterest
			// 
			resources.ApplyResources(this.lblCloseAccruedInterest, "lblCloseAccruedInterest");
			this.lblCloseAccruedInterest.Name = "lblCloseAccruedInterest";
			// 
			// lblCloseAccruedInterestAccount
			// 
			resources.ApplyResources(this.lblCloseAccruedInterestAccount, "lblCloseAccruedInterestAccount");
			this.lblCloseAccruedInterestAccount.Name = "lblCloseAccruedInterestAccount";
			// 
			// tlpMarketValueClose
			// 
			resources.ApplyResources(this.tlpMarketValueClose, "tlpMarketValueClose");
			this.tlpMarketValueClose.Controls.Add(this.lblCloseMarketValue, 0, 0);
			this.tlpMarketValueClose.Controls.Add(this.lblCloseMarketValueAccount, 1, 0);
			this.tlpMarketValueClose.Name = "tlpMarketValueClose";
			// 
			// lblCloseMarketValue
			// 
			resources.ApplyResources(this.lblCloseMarketValue, "lblCloseMarketValue");
			this.lblCloseMarketValue.Name = "lblCloseMarketValue";
			// 
			// lblCloseMarketValueAccount
			// 
			resources.ApplyResources(this.lblCloseMarketValueAccount, "lblCloseMarketValueAccount");
			this.lblCloseMarketValueAccount.Name = "lblCloseMarketValueAccount";
			// 
			// tlpMarketValueInclCostsOpen
			// 
			resources.ApplyResources(this.tlpMarketValueInclCostsOpen, "tlpMarketValueInclCostsOpen");
			this.tlpMarketValueInclCostsOpen.Controls.Add(this.lblOpenMarketValueInclClosingCosts, 0, 0);
			this.tlpMarketValueInclCostsOpen.Controls.Add(this.lblOpenMarketValueInclClosingCostsAccount, 1, 0);
			this.tlpMarketValueInclCostsOpen.Name = "tlpMarketValueInclCostsOpen";
			// 
			// lblOpenMarketValueInclClosingCosts
			// 
			resources.ApplyResources(this.lblOpenMarketValueInclClosingCosts, "lblOpenMarketValueInclClosingCosts");
			this.lblOpenMarketValueInclClosingCosts.Name = "lblOpenMarketValueInclClosingCosts";
			// 
			// lblOpenMarketValueInclClosingCostsAccount
			// 
			resources.ApplyResources(this.lblOpenMarketValueInclClosingCostsAccount, "lblOpenMarketValueInclClosingCostsAccount");
			this.lblOpenMarketValueInclClosingCostsAccount.Name = "lblOpenMarketValueInclClosingCostsAccount";
			// 
			// lblPldOpenTitle
			// 
			resources.ApplyResources(this.lblPldOpenTitle, "lblPldOpenTitle");
			this.lblPldOpenTitle.Name = "lblPldOpenTitle";
			// 
			// tlpDetails
			// 
			resources.ApplyResources(this.tlpDetails, "tlpDetails");
			this.tlpDetails.Controls.Add(this.lblDetailsTitle, 0, 0);
			this.tlpDetails.Controls.Add(this.lblPositionIDCaption, 0, 1);
			this.tlpDetails.Controls.Add(this.txtPositionID, 1, 1);
			this.tlpDetails.Controls.Add(this.lblAccountCaption, 0, 2);
			this.tlpDetails.Controls.Add(this.txtAccount, 1, 2);
			this.tlpDetails.Controls.Add(this.lblStatusCaption, 0, 3);
			this.tlpDetails.Controls.Add(this.lblStatus, 1, 3);
			this.tlpDetails.Controls.Add(this.lblExecutionCaption, 0, 4);
			this.tlpDetails.Controls.Add(this.lblExecution, 1, 4);
			this.tlpDetails.Controls.Add(this.lblClosedExecutionCaption, 0, 5);
			this.tlpDetails.Controls.Add(this.lblClosedExecution, 1, 5);
			this.tlpDetails.Controls.Add(this.lblValueDateCaption, 0, 6);
			this.tlpDetails.Controls.Add(this.lblValueDate, 1, 6);
			this.tlpDetails.Controls.Add(this.lblClosedValueDateCaption, 0, 7);
			this.tlpDetails.Controls.Add(this.lblClosedValueDate, 1, 7);
			this.tlpDetails.Controls.Add(this.lblNoticeDateCaption, 0, 8);
			this.tlpDetails.Controls.Add(this.lblNoticeDate, 1, 8);
			this.tlpDetails.Controls.Add(this.lblSpotValueDateCaption, 0, 9);
			this.tlpDetails.Controls.Add(this.lblSpotValueDate, 1, 9);
			this.tlpDetails.Controls.Add(this.lblPremiumDateCaption, 0, 10);
			this.tlpDetails.Controls.Add(this.lblPremiumDate, 1, 10);
			this.tlpDetails.Controls.Add(this.lblClosePremiumDateCaption, 0, 11);
			this.tlpDetails.Controls.Add(this.lblClosePremiumDate, 1, 11);
			this.tlpDetails.Controls.Add(this.lblExpirationCutCaption, 0, 12);
			this.tlpDetails.Controls.Add(this.lblExpirationCut, 1, 12);
			this.tlpDetails.Controls.Add(this.lblExerciseMethodCaption, 0, 13);
			this.tlpDetails.Controls.Add(this.lblExerciseMethod, 1, 13);
			this.tlpDetails.Controls.Add(this.lblEffectiveYieldCaption, 0, 14);
			this.tlpDetails.Controls.Add(this.lblEffectiveYield, 1, 14);
			this.tlpDetails.Controls.Add(this.lblDurationCaption, 0, 15);
			this.tlpDetails.Controls.Add(this.lblDuration, 1, 15);
			this.tlpDetails.Controls.Add(this.lblOpenInterestCaption, 0, 16);
			this.tlpDetails.Controls.Add(this.lblOpenInterest, 1, 16);
			this.tlpDetails.Controls.Add(this.tlpBondPrices, 1, 17);
			this.tlpDetails.Controls.Add(this.lblAccruedInterestCaption, 0, 18);
			this.tlpDetails.Controls.Add(this.lblDirtyPriceCaption, 0, 19);
			this.tlpDetails.Controls.Add(this.lblTradeAllocationKeyCaption, 0, 20);
			this.tlpDetails.Controls.Add(this.lblTradeMakerIdCaption, 0, 21);
			this.tlpDetails.Controls.Add(this.txtTradeMakerId, 1, 21);
			this.tlpDetails.Controls.Add(this.txtTradeAllocationKey, 1, 20);
			this.tlpDetails.Controls.Add(this.lblGreeks, 0, 22);
			this.tlpDetails.Controls.Add(this.lblVolatilityCaption, 0, 23);
			this.tlpDetails.Controls.Add(this.lblDeltaCaption, 0, 24);
			this.tlpDetails.Controls.Add(this.lblGammaCaption, 0, 25);
			this.tlpDetails.Controls.Add(this.lblThetaCaption, 0, 26);
			this.tlpDetails.Controls.Add(this.lblVegaCaption, 0, 27);
			this.tlpDetails.Controls.Add(this.lblVolatility, 1, 23);
			this.tlpDetails.Controls.Add(this.lblDelta, 1, 24);
			this.tlpDetails.Controls.Add(this.lblGamma, 1, 25);
			this.tlpDetails.Controls.Add(this.lblTheta, 1, 26);
			this.tlpDetails.Controls.Add(this.lblVega, 1, 27);
			this.tlpDetails.Controls.Add(this.lblAaopTitle, 0, 28);
			this.tlpDetails.Controls.Add(this.lblAaopYearlyExpensePercent, 0, 29);
			this.tlpDetails.Controls.Add(this.txtYearlyExpensePercent, 1, 29);
			this.tlpDetails.Controls.Add(this.lblAaopTrailingCommission, 0, 30);
			this.tlpDetails.Controls.Add(this.txtTrailingCommission, 1, 30);
			this.tlpDetails.Controls.Add(this.lblAaopDisclaimer, 0, 31);
			this.tlpDetails.Name = "tlpDetails";
			// 
			// lblDetailsTitle
			// 
			resources.ApplyResources(this.lblDetailsTitle, "lblDetailsTitle");
			this.lblDetailsTitle.Name = "lblDetailsTitle";
			// 
			// lblPositionIDCaption
			// 
			resources.ApplyResources(this.lblPositionIDCaption, "lblPositionIDCaption");
			this.lblPositionIDCaption.Name = "lblPositionIDCaption";
			// 
			// txtPositionID
			// 
			this.txtPositionID.BackColor = System.Drawing.Color.White;
			this.txtPositionID.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.txtPositionID, "txtPositionID");
			this.txtPositionID.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtPositionID.Name = "txtPositionID";
			this.txtPositionID.ReadOnly = true;
			// 
			// lblAccountCaption
			// 
			resources.ApplyResources(this.lblAccountCaption, "lblAccountCaption");
			this.lblAccountCaption.Name = "lblAccountCaption";
			// 
			// txtAccount
			// 
			this.txtAccount.BackColor = System.Drawing.Color.White;
			this.txtAccount.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.txtAccount, "txtAccount");
			this.txtAccount.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtAccount.Name = "txtAccount";
			this.txtAccount.ReadOnly = true;
			// 
			// lblStatusCaption
			// 
			resources.ApplyResources(this.lblStatusCaption, "lblStatusCaption");
			this.lblStatusCaption.Name = "lblStatusCaption";
			// 
			// lblStatus
			// 
			resources.ApplyResources(this.lblStatus, "lblStatus");
			this.lblStatus.Name = "lblStatus";
			// 
			// lblExecutionCaption
			// 
			resources.ApplyResources(this.lblExecutionCaption, "lblExecutionCaption");
			this.lblExecutionCaption.Name = "lblExecutionCaption";
			// 
			// lblExecution
			// 
			resources.ApplyResources(this.lblExecution, "lblExecution");
			this.lblExecution.Name = "lblExecution";
			// 
			// lblClosedExecutionCaption
			// 
			resources.ApplyResources(this.lblClosedExecutionCaption, "lblClosedExecutionCaption");
			this.lblClosedExecutionCaption.Name = "lblClosedExecutionCaption";
			// 
			// lblClosedExecution
			// 
			resources.ApplyResources(this.lblClosedExecution, "lblClosedExecution");
			this.lblClosedExecution.Name = "lblClosedExecution";
			// 
			// lblValueDateCaption
			// 
			resources.ApplyResources(this.lblValueDateCaption, "lblValueDateCaption");
			this.lblValueDateCaption.Name = "lblValueDateCaption";
			// 
			// lblValueDate
			// 
			resources.ApplyResources(this.lblValueDate, "lblValueDate");
			this.lblValueDate.Name = "lblValueDate";
			// 
			// lblClosedValueDateCaption
			// 
			resources.ApplyResources(this.lblClosedValueDateCaption, "lblClosedValueDateCaption");
			this.lblClosedValueDateCaption.Name = "lblClosedValueDateCaption";
			// 
			// lblClosedValueDate
			// 
			resources.ApplyResources(this.lblClosedValueDate, "lblClosedValueDate");
			this.lblClosedValueDate.Name = "lblClosedValueDate";
			// 
			// lblNoticeDateCaption
			// 
			resources.ApplyResources(this.lblNoticeDateCaption, "lblNoticeDateCaption");
			this.lblNoticeDateCaption.Name = "lblNoticeDateCaption";
			// 
			// lblNoticeDate
			// 
			resources.ApplyResources(this.lblNoticeDate, "lblNoticeDate");
			this.lblNoticeDate.Name = "lblNoticeDate";
			// 
			// lblSpotValueDateCaption
			// 
			resources.ApplyResources(this.lblSpotValueDateCaption, "lblSpotValueDateCaption");
			this.lblSpotValueDateCaption.Name = "lblSpotValueDateCaption";
			// 
			// lblSpotValueDate
			// 
			resources.ApplyResources(this.lblSpotValueDate, "lblSpotValueDate");
			this.lblSpotValueDate.Name = "lblSpotValueDate";
			// 
			// lblPremiumDateCaption
			// 
			resources.ApplyResources(this.lblPremiumDateCaption, "lblPremiumDateCaption");
			this.lblPremiumDateCaption.Name = "lblPremiumDateCaption";
			// 
			// lblPremiumDate
			// 
			resources.ApplyResources(this.lblPremiumDate, "lblPremiumDate");
			this.lblPremiumDate.Name = "lblPremiumDate";
			// 
			// lblClosePremiumDateCaption
			// 
			resources.ApplyResources(this.lblClosePremiumDateCaption, "lblClosePremiumDateCaption");
			this.lblClosePremiumDateCaption.Name = "lblClosePremiumDateCaption";
			// 
			// lblClosePremiumDate
			// 
			resources.ApplyResources(this.lblClosePremiumDate, "lblClosePremiumDate");
			this.lblClosePremiumDate.Name = "lblClosePremiumDate";
			// 
			// lblExpirationCutCaption
			// 
			resources.ApplyResources(this.lblExpirationCutCaption, "lblExpirationCutCaption");
			this.lblExpirationCutCaption.Name = "lblExpirationCutCaption";
			// 
			// lblExpirationCut
			// 
			resources.ApplyResources(this.lblExpirationCut, "lblExpirationCut");
			this.lblExpirationCut.Name = "lblExpirationCut";
			// 
			// lblExerciseMethodCaption
			// 
			resources.ApplyResources(this.lblExerciseMethodCaption, "lblExerciseMethodCaption");
			this.lblExerciseMethodCaption.Name = "lblExerciseMethodCaption";
			// 
			// lblExerciseMethod
			// 
			resources.ApplyResources(this.lblExerciseMethod, "lblExerciseMethod");
			this.lblExerciseMethod.Name = "lblExerciseMethod";
			// 
			// lblEffectiveYieldCaption
			// 
			resources.ApplyResources(this.lblEffectiveYieldCaption, "lblEffectiveYieldCaption");
			this.lblEffectiveYieldCaption.Name = "lblEffectiveYieldCaption";
			// 
			// lblEffectiveYield
			// 
			resources.ApplyResources(this.lblEffectiveYield, "lblEffectiveYield");
			this.lblEffectiveYield.Name = "lblEffectiveYield";
			// 
			// lblDurationCaption
			// 
			resources.ApplyResources(this.lblDurationCaption, "lblDurationCaption");
			this.lblDurationCaption.Name = "lblDurationCaption";
			// 
			// lblDuration
			// 
			resources.ApplyResources(this.lblDuration, "lblDuration");
			this.lblDuration.Name = "lblDuration";
			// 
			// lblOpenInterestCaption
			// 
			resources.ApplyResources(this.lblOpenInterestCaption, "lblOpenInterestCaption");
			this.lblOpenInterestCaption.Name = "lblOpenInterestCaption";
			// 
			// lblOpenInterest
			// 
			resources.ApplyResources(this.lblOpenInterest, "lblOpenInterest");
			this.lblOpenInterest.Name = "lblOpenInterest";
			// 
			// tlpBondPrices
			// 
			resources.ApplyResources(this.tlpBondPrices, "tlpBondPrices");
			this.tlpBondPrices.Controls.Add(this.lblBondPriceHeaderOpen, 0, 0);
			this.tlpBondPrices.Controls.Add(this.lblBondPriceHeaderClose, 1, 0);
			this.tlpBondPrices.Controls.Add(this.lblAccruedInterestOpen, 0, 1);
			this.tlpBondPrices.Controls.Add(this.lblAccruedInterestClose, 1, 1);
			this.tlpBondPrices.Controls.Add(this.lblDirtyPriceOpen, 0, 2);
			this.tlpBondPrices.Controls.Add(this.lblDirtyPriceClose, 1, 2);
			this.tlpBondPrices.Name = "tlpBondPrices";
			this.tlpDetails.SetRowSpan(this.tlpBondPrices, 3);
			// 
			// lblBondPriceHeaderOpen
			// 
			resources.ApplyResources(this.lblBondPriceHeaderOpen, "lblBondPriceHeaderOpen");
			this.lblBondPriceHeaderOpen.Name = "lblBondPriceHeaderOpen";
			// 
			// lblBondPriceHeaderClose
			// 
			resources.ApplyResources(this.lblBondPriceHeaderClose, "lblBondPriceHeaderClose");
			this.lblBondPriceHeaderClose.Name = "lblBondPriceHeaderClose";
			// 
			// lblAccruedInterestOpen
			// 
			resources.ApplyResources(this.lblAccruedInterestOpen, "lblAccruedInterestOpen");
			this.lblAccruedInterestOpen.Name = "lblAccruedInterestOpen";
			// 
			// lblAccruedInterestClose
			// 
			resources.ApplyResources(this.lblAccruedInterestClose, "lblAccruedInterestClose");
			this.lblAccruedInterestClose.Name = "lblAccruedInterestClose";
			// 
			// lblDirtyPriceOpen
			// 
			resources.ApplyResources(this.lblDirtyPriceOpen, "lblDirtyPriceOpen");
			this.lblDirtyPriceOpen.Name = "lblDirtyPriceOpen";
			// 
			// lblDirtyPriceClose
			// 
			resources.ApplyResources(this.lblDirtyPriceClose, "lblDirtyPriceClose");
			this.lblDirtyPriceClose.Name = "lblDirtyPriceClose";
			// 
			// lblAccruedInterestCaption
			// 
			resources.ApplyResources(this.lblAccruedInterestCaption, "lblAccruedInterestCaption");
			this.lblAccruedInterestCaption.Name = "lblAccruedInterestCaption";
			// 
			// lblDirtyPriceCaption
			// 
			resources.ApplyResources(this.lblDirtyPriceCaption, "lblDirtyPriceCaption");
			this.lblDirtyPriceCaption.Name = "lblDirtyPriceCaption";
			// 
			// lblTradeAllocationKeyCaption
			// 
			resources.ApplyResources(this.lblTradeAllocationKeyCaption, "lblTradeAllocationKeyCaption");
			this.lblTradeAllocationKeyCaption.Name = "lblTradeAllocationKeyCaption";
			// 
			// lblTradeMakerIdCaption
			// 
			resources.ApplyResources(this.lblTradeMakerIdCaption, "lblTradeMakerIdCaption");
			this.lblTradeMakerIdCaption.Name = "lblTradeMakerIdCaption";
			// 
			// txtTradeMakerId
			// 
			this.txtTradeMakerId.BackColor = System.Drawing.Color.White;
			this.txtTradeMakerId.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.txtTradeMakerId, "txtTradeMakerId");
			this.txtTradeMakerId.Name = "txtTradeMakerId";
			this.txtTradeMakerId.ReadOnly = true;
			// 
			// txtTradeAllocationKey
			// 
			this.txtTradeAllocationKey.BackColor = System.Drawing.Color.White;
			this.txtTradeAllocationKey.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.txtTradeAllocationKey, "txtTradeAllocationKey");
			this.txtTradeAllocationKey.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtTradeAllocationKey.Name = "txtTradeAllocationKey";
			this.txtTradeAllocationKey.ReadOnly = true;
			// 
			// lblGreeks
			// 
			resources.ApplyResources(this.lblGreeks, "lblGreeks");
			this.lblGreeks.Name = "lblGreeks";
			// 
			// lblVolatilityCaption
			// 
			resources.ApplyResources(this.lblVolatilityCaption, "lblVolatilityCaption");
			this.lblVolatilityCaption.Name = "lblVolatilityCaption";
			// 
			// lblDeltaCaption
			// 
			resources.ApplyResources(this.lblDeltaCaption, "lblDeltaCaption");
			this.lblDeltaCaption.Name = "lblDeltaCaption";
			// 
			// lblGammaCaption
			// 
			resources.ApplyResources(this.lblGammaCaption, "lblGammaCaption");
			this.lblGammaCaption.Name = "lblGammaCaption";
			// 
			// lblThetaCaption
			// 
			resources.ApplyResources(this.lblThetaCaption, "lblThetaCaption");
			this.lblThetaCaption.Name = "lblThetaCaption";
			// 
			// lblVegaCaption
			// 
			resources.ApplyResources(this.lblVegaCaption, "lblVegaCaption");
			this.lblVegaCaption.Name = "lblVegaCaption";
			// 
			// lblVolatility
			// 
			resources.ApplyResources(this.lblVolatility, "lblVolatility");
			this.lblVolatility.Name = "lblVolatility";
			// 
			// lblDelta
			// 
			resources.ApplyResources(this.lblDelta, "lblDelta");
			this.lblDelta.Name = "lblDelta";
			// 
			// lblGamma
			// 
			resources.ApplyResources(this.lblGamma, "lblGamma");
			this.lblGamma.Name = "lblGamma";
			// 
			// lblTheta
			// 
			resources.ApplyResources(this.lblTheta, "lblTheta");
			this.lblTheta.Name = "lblTheta";
			// 
			// lblVega
			// 
			resources.ApplyResources(this.lblVega, "lblVega");
			this.lblVega.Name = "lblVega";
			// 
			// lblAaopTitle
			// 
			resources.ApplyResources(this.lblAaopTitle, "lblAaopTitle");
			this.lblAaopTitle.Name = "lblAaopTitle";
			// 
			// lblAaopYearlyExpensePercent
			// 
			resources.ApplyResources(this.lblAaopYearlyExpensePercent, "lblAaopYearlyExpensePercent");
			this.lblAaopYearlyExpensePercent.Name = "lblAaopYearlyExpensePercent";
			// 
			// txtYearlyExpensePercent
			// 
			this.txtYearlyExpensePercent.BackColor = System.Drawing.Color.White;
			this.txtYearlyExpensePercent.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.txtYearlyExpensePercent, "txtYearlyExpensePercent");
			this.txtYearlyExpensePercent.Name = "txtYearlyExpensePercent";
			// 
			// lblAaopTrailingCommission
			// 
			resources.ApplyResources(this.lblAaopTrailingCommission, "lblAaopTrailingCommission");
			this.lblAaopTrailingCommission.Name = "lblAaopTrailingCommission";
			// 
			// txtTrailingCommission
			// 
			this.txtTrailingCommission.BackColor = System.Drawing.Color.White;
			this.txtTrailingCommission.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.txtTrailingCommission, "txtTrailingCommission");
			this.txtTrailingCommission.Name = "txtTrailingCommission";
			// 
			// lblAaopDisclaimer
			// 
			resources.ApplyResources(this.lblAaopDisclaimer, "lblAaopDisclaimer");
			this.lblAaopDisclaimer.Name = "lblAaopDisclaimer";
			// 
			// tlpCosts
			// 
			resources.ApplyResources(this.tlpCosts, "tlpCosts");
			this.tlpCosts.Controls.Add(this.lblCostsTitle, 0, 0);
			this.tlpCosts.Controls.Add(this.label10, 0, 1);
			this.tlpCosts.Controls.Add(this.lblPerformanceFeeCaption, 0, 2);
			this.tlpCosts.Controls.Add(this.lblStampDutyTaxCaption, 0, 3);
			this.tlpCosts.Controls.Add(this.lblCostsExchangeFeeCaption, 0, 4);
			this.tlpCosts.Controls.Add(this.label14, 0, 6);
			this.tlpCosts.Controls.Add(this.tlpCostsHeaders, 1, 0);
			this.tlpCosts.Controls.Add(this.tlpCommission, 1, 1);
			this.tlpCosts.Controls.Add(this.tlpPerformanceFee, 1, 2);
			this.tlpCosts.Controls.Add(this.tlpStampDutyTax, 1, 3);
			this.tlpCosts.Controls.Add(this.tlpExchangeFee, 1, 4);
			this.tlpCosts.Controls.Add(this.tlpTotal, 1, 6);
			this.tlpCosts.Controls.Add(this.lblCostsConversionFeeCaption, 0, 5);
			this.tlpCosts.Controls.Add(this.tlpConversionFee, 1, 5);
			this.tlpCosts.Name = "tlpCosts";
			// 
			// lblCostsTitle
			// 
			resources.ApplyResources(this.lblCostsTitle, "lblCostsTitle");
			this.lblCostsTitle.Name = "lblCostsTitle";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// lblPerformanceFeeCaption
			// 
			resources.ApplyResources(this.lblPerformanceFeeCaption, "lblPerformanceFeeCaption");
			this.lblPerformanceFeeCaption.Name = "lblPerformanceFeeCaption";
			// 
			// lblStampDutyTaxCaption
			// 
			resources.ApplyResources(this.lblStampDutyTaxCaption, "lblStampDutyTaxCaption");
			this.lblStampDutyTaxCaption.Name = "lblStampDutyTaxCaption";
			// 
			// lblCostsExchangeFeeCaption
			// 
			resources.ApplyResources(this.lblCostsExchangeFeeCaption, "lblCostsExchangeFeeCaption");
			this.lblCostsExchangeFeeCaption.Name = "lblCostsExchangeFeeCaption";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// tlpCostsHeaders
			// 
			resources.ApplyResources(this.tlpCostsHeaders, "tlpCostsHeaders");
			this.tlpCostsHeaders.Controls.Add(this.lblOpenTitle, 0, 0);
			this.tlpCostsHeaders.Controls.Add(this.lblCloseTitle, 1, 0);
			this.tlpCostsHeaders.Name = "tlpCostsHeaders";
			// 
			// lblOpenTitle
			// 
			resources.ApplyResources(this.lblOpenTitle, "lblOpenTitle");
			this.lblOpenTitle.Name = "lblOpenTitle";
			// 
			// lblCloseTitle
			// 
			resources.ApplyResources(this.lblCloseTitle, "lblCloseTitle");
			this.lblCloseTitle.Name = "lblCloseTitle";
			// 
			// tlpCommission
			// 
			resources.ApplyResources(this.tlpCommission, "tlpCommission");
			this.tlpCommission.Controls.Add(this.tableLayoutPanel1, 0, 0);
			this.tlpCommission.Controls.Add(this.tableLayoutPanel7, 1, 0);
			this.tlpCommission.Name = "tlpCommission";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.lblCommissionOpenAccount, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblCommissionOpen, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// lblCommissionOpenAccount
			// 
			resources.ApplyResources(this.lblCommissionOpenAccount, "lblCommissionOpenAccount");
			this.lblCommissionOpenAccount.BackColor = System.Drawing.Color.White;
			this.lblCommissionOpenAccount.Name = "lblCommissionOpenAccount";
			// 
			// lblCommissionOpen
			// 
			resources.ApplyResources(this.lblCommissionOpen, "lblCommissionOpen");
			this.lblCommissionOpen.BackColor = System.Drawing.Color.White;
			this.lblCommissionOpen.Name = "lblCommissionOpen";
			// 
			// tableLayoutPanel7
			// 
			resources.ApplyResources(this.tableLayoutPanel7, "tableLayoutPanel7");
			this.tableLayoutPanel7.Controls.Add(this.lblCommissionCostsEstAccount, 1, 0);
			this.tableLayoutPanel7.Controls.Add(this.lblCommissionCostsEst, 0, 0);
			this.tableLayoutPanel7.Name = "tableLayoutPanel7";
			// 
			// lblCommissionCostsEstAccount
			// 
			resources.ApplyResources(this.lblCommissionCostsEstAccount, "lblCommissionCostsEstAccount");
			this.lblCommissionCostsEstAccount.Name = "lblCommissionCostsEstAccount";
			// 
			// lblCommissionCostsEst
			// 
			resources.ApplyResources(this.lblCommissionCostsEst, "lblCommissionCostsEst");
			this.lblCommissionCostsEst.Name = "lblCommissionCostsEst";
			// 
			// tlpPerformanceFee
			// 
			resources.ApplyResources(this.tlpPerformanceFee, "tlpPerformanceFee");
			this.tlpPerformanceFee.Controls.Add(this.tableLayoutPanel3, 0, 0);
			this.tlpPerformanceFee.Controls.Add(this.tableLayoutPanel8, 1, 0);
			this.tlpPerformanceFee.Name = "tlpPerformanceFee";
			// 
			// tableLayoutPanel3
			// 
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.Controls.Add(this.lblPerformanceFeeOpenAccount, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this.lblPerformanceFeeOpen, 0, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// lblPerformanceFeeOpenAccount
			// 
			resources.ApplyResources(this.lblPerformanceFeeOpenAccount, "lblPerformanceFeeOpenAccount");
			this.lblPerformanceFeeOpenAccount.Name = "lblPerformanceFeeOpenAccount";
			// 
			// lblPerformanceFeeOpen
			// 
			resources.ApplyResources(this.lblPerformanceFeeOpen, "lblPerformanceFeeOpen");
			this.lblPerformanceFeeOpen.Name = "lblPerformanceFeeOpen";
			// 
			// tableLayoutPanel8
			// 
			resources.ApplyResources(this.tableLayoutPanel8, "tableLayoutPanel8");
			this.tableLayoutPanel8.Controls.Add(this.lblPerformanceFeeCostsEstAccount, 1, 0);
			this.tableLayoutPanel8.Controls.Add(this.lblPerformanceFeeCostsEst, 0, 0);
			this.tableLayoutPanel8.Name = "tableLayoutPanel8";
			// 
			// lblPerformanceFeeCostsEstAccount
			// 
			resources.ApplyResources(this.lblPerformanceFeeCostsEstAccount, "lblPerformanceFeeCostsEstAccount");
			this.lblPerformanceFeeCostsEstAccount.Name = "lblPerformanceFeeCostsEstAccount";
			// 
			// lblPerformanceFeeCostsEst
			// 
			resources.ApplyResources(this.lblPerformanceFeeCostsEst, "lblPerformanceFeeCostsEst");
			this.lblPerformanceFeeCostsEst.Name = "lblPerformanceFeeCostsEst";
			// 
			// tlpStampDutyTax
			// 
			resources.ApplyResources(this.tlpStampDutyTax, "tlpStampDutyTax");
			this.tlpStampDutyTax.Controls.Add(this.tableLayoutPanel4, 0, 0);
			this.tlpStampDutyTax.Controls.Add(this.tableLayoutPanel9, 1, 0);
			this.tlpStampDutyTax.Name = "tlpStampDutyTax";
			// 
			// tableLayoutPanel4
			// 
			resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
			this.tableLayoutPanel4.Controls.Add(this.lblStampDutyTaxOpenAccount, 1, 0);
			this.tableLayoutPanel4.Controls.Add(this.lblStampDutyTaxOpen, 0, 0);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			// 
			// lblStampDutyTaxOpenAccount
			// 
			resources.ApplyResources(this.lblStampDutyTaxOpenAccount, "lblStampDutyTaxOpenAccount");
			this.lblStampDutyTaxOpenAccount.Name = "lblStampDutyTaxOpenAccount";
			// 
			// lblStampDutyTaxOpen
			// 
			resources.ApplyResources(this.lblStampDutyTaxOpen, "lblStampDutyTaxOpen");
			this.lblStampDutyTaxOpen.Name = "lblStampDutyTaxOpen";
			// 
			// tableLayoutPanel9
			// 
			resources.ApplyResources(this.tableLayoutPanel9, "tableLayoutPanel9");
			this.tableLayoutPanel9.Controls.Add(this.lblStampDutyTaxCostsEstAccount, 1, 0);
			this.tableLayoutPanel9.Controls.Add(this.lblStampDutyTaxCostsEst, 0, 0);
			this.tableLayoutPanel9.Name = "tableLayoutPanel9";
			// 
			// lblStampDutyTaxCostsEstAccount
			// 
			resources.ApplyResources(this.lblStampDutyTaxCostsEstAccount, "lblStampDutyTaxCostsEstAccount");
			this.lblStampDutyTaxCostsEstAccount.Name = "lblStampDutyTaxCostsEstAccount";
			// 
			// lblStampDutyTaxCostsEst
			// 
			resources.ApplyResources(this.lblStampDutyTaxCostsEst, "lblStampDutyTaxCostsEst");
			this.lblStampDutyTaxCostsEst.Name = "lblStampDutyTaxCostsEst";
			// 
			// tlpExchangeFee
			// 
			resources.ApplyResources(this.tlpExchangeFee, "tlpExchangeFee");
			this.tlpExchangeFee.Controls.Add(this.tableLayoutPanel5, 0, 0);
			this.tlpExchangeFee.Controls.Add(this.tableLayoutPanel10, 1, 0);
			this.tlpExchangeFee.Name = "tlpExchangeFee";
			// 
			// tableLayoutPanel5
			// 
			resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
			this.tableLayoutPanel5.Controls.Add(this.lblCostsExchangeFeeOpenAccount, 1, 0);
			this.tableLayoutPanel5.Controls.Add(this.lblCostsExchangeFeeOpen, 0, 0);
			this.tableLayoutPanel5.Name = "tableLayoutPanel5";
			// 
			// lblCostsExchangeFeeOpenAccount
			// 
			resources.ApplyResources(this.lblCostsExchangeFeeOpenAccount, "lblCostsExchangeFeeOpenAccount");
			this.lblCostsExchangeFeeOpenAccount.Name = "lblCostsExchangeFeeOpenAccount";
			// 
			// lblCostsExchangeFeeOpen
			// 
			resources.ApplyResources(this.lblCostsExchangeFeeOpen, "lblCostsExchangeFeeOpen");
			this.lblCostsExchangeFeeOpen.Name = "lblCostsExchangeFeeOpen";
			// 
			// tableLayoutPanel10
			// 
			resources.ApplyResources(this.tableLayoutPanel10, "tableLayoutPanel10");
			this.tableLayoutPanel10.Controls.Add(this.lblCostsExchangeFeeCostsEstAccount, 1, 0);
			this.tableLayoutPanel10.Controls.Add(this.lblCostsExchangeFeeCostsEst, 0, 0);
			this.tableLayoutPanel10.Name = "tableLayoutPanel10";
			// 
			// lblCostsExchangeFeeCostsEstAccount
			// 
			resources.ApplyResources(this.lblCostsExchangeFeeCostsEstAccount, "lblCostsExchangeFeeCostsEstAccount");
			this.lblCostsExchangeFeeCostsEstAccount.Name = "lblCostsExchangeFeeCostsEstAccount";
			// 
			// lblCostsExchangeFeeCostsEst
			// 
			resources.ApplyResources(this.lblCostsExchangeFeeCostsEst, "lblCostsExchangeFeeCostsEst");
			this.lblCostsExchangeFeeCostsEst.Name = "lblCostsExchangeFeeCostsEst";
			// 
			// tlpTotal
			// 
			resources.ApplyResources(this.tlpTotal, "tlpTotal");
			this.tlpTotal.Controls.Add(this.tableLayoutPanel6, 0, 0);
			this.tlpTotal.Controls.Add(this.tableLayoutPanel11, 1, 0);
			this.tlpTotal.Name = "tlpTotal";
			// 
			// tableLayoutPanel6
			// 
			resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
			this.tableLayoutPanel6.Controls.Add(this.lblTotalOpenAccount, 1, 0);
			this.tableLayoutPanel6.Controls.Add(this.lblTotalOpen, 0, 0);
			this.tableLayoutPanel6.Name = "tableLayoutPanel6";
			// 
			// lblTotalOpenAccount
			// 
			resources.ApplyResources(this.lblTotalOpenAccount, "lblTotalOpenAccount");
			this.lblTotalOpenAccount.Name = "lblTotalOpenAccount";
			// 
			// lblTotalOpen
			// 
			resources.ApplyResources(this.lblTotalOpen, "lblTotalOpen");
			this.lblTotalOpen.Name = "lblTotalOpen";
			// 
			// tableLayoutPanel11
			// 
			resources.ApplyResources(this.tableLayoutPanel11, "tableLayoutPanel11");
			this.tableLayoutPanel11.Controls.Add(this.lblTotalCostsEstAccount, 1, 0);
			this.tableLayoutPanel11.Controls.Add(this.lblTotalCostsEst, 0, 0);
			this.tableLayoutPanel11.Name = "tableLayoutPanel11";
			// 
			// lblTotalCostsEstAccount
			// 
			resources.ApplyResources(this.lblTotalCostsEstAccount, "lblTotalCostsEstAccount");
			this.lblTotalCostsEstAccount.Name = "lblTotalCostsEstAccount";
			// 
			// lblTotalCostsEst
			// 
			resources.ApplyResources(this.lblTotalCostsEst, "lblTotalCostsEst");
			this.lblTotalCostsEst.Name = "lblTotalCostsEst";
			// 
			// lblCostsConversionFeeCaption
			// 
			resources.ApplyResources(this.lblCostsConversionFeeCaption, "lblCostsConversionFeeCaption");
			this.lblCostsConversionFeeCaption.Name = "lblCostsConversionFeeCaption";
			// 
			// tlpConversionFee
			// 
			resources.ApplyResources(this.tlpConversionFee, "tlpConversionFee");
			this.tlpConversionFee.Controls.Add(this.tableLayoutPanel12, 0, 0);
			this.tlpConversionFee.Controls.Add(this.tableLayoutPanel13, 1, 0);
			this.tlpConversionFee.Name = "tlpConversionFee";
			// 
			// tableLayoutPanel12
			// 
			resources.ApplyResources(this.tableLayoutPanel12, "tableLayoutPanel12");
			this.tableLayoutPanel12.Controls.Add(this.lblCostsConversionFeeOpenAccount, 1, 0);
			this.tableLayoutPanel12.Name = "tableLayoutPanel12";
			// 
			// lblCostsConversionFeeOpenAccount
			// 
			resources.ApplyResources(this.lblCostsConversionFeeOpenAccount, "lblCostsConversionFeeOpenAccount");
			this.lblCostsConversionFeeOpenAccount.Name = "lblCostsConversionFeeOpenAccount";
			// 
			// tableLayoutPanel13
			// 
			resources.ApplyResources(this.tableLayoutPanel13, "tableLayoutPanel13");
			this.tableLayoutPanel13.Controls.Add(this.lblCostsConversionFeeCloseAccount, 1, 0);
			this.tableLayoutPanel13.Name = "tableLayoutPanel13";
			// 
			// lblCostsConversionFeeCloseAccount
			// 
			resources.ApplyResources(this.lblCostsConversionFeeCloseAccount, "lblCostsConversionFeeCloseAccount");
			this.lblCostsConversionFeeCloseAccount.Name = "lblCostsConversionFeeCloseAccount";
			// 
			// tlpRelatedOrders
			// 
			resources.ApplyResources(this.tlpRelatedOrders, "tlpRelatedOrders");
			this.tlpRelatedOrders.Controls.Add(this.tlpLimitOrderCaption, 0, 1);
			this.tlpRelatedOrders.Controls.Add(this.tlpStopOrderCaption, 0, 2);
			this.tlpRelatedOrders.Controls.Add(this.lblRelatedTitle, 0, 0);
			this.tlpRelatedOrders.Controls.Add(this.txtTakeProfitOrderID, 1, 1);
			this.tlpRelatedOrders.Controls.Add(this.txtStopLossOrderID, 1, 2);
			this.tlpRelatedOrders.Name = "tlpRelatedOrders";
			// 
			// tlpLimitOrderCaption
			// 
			resources.ApplyResources(this.tlpLimitOrderCaption, "tlpLimitOrderCaption");
			this.tlpLimitOrderCaption.Controls.Add(this.pbxTakeProfitOrder, 0, 0);
			this.tlpLimitOrderCaption.Controls.Add(this.lblTakeProfitOrderCaption, 1, 0);
			this.tlpLimitOrderCaption.Name = "tlpLimitOrderCaption";
			// 
			// pbxTakeProfitOrder
			// 
			resources.ApplyResources(this.pbxTakeProfitOrder, "pbxTakeProfitOrder");
			this.pbxTakeProfitOrder.Name = "pbxTakeProfitOrder";
			this.pbxTakeProfitOrder.TabStop = false;
			// 
			// lblTakeProfitOrderCaption
			// 
			resources.ApplyResources(this.lblTakeProfitOrderCaption, "lblTakeProfitOrderCaption");
			this.lblTakeProfitOrderCaption.Name = "lblTakeProfitOrderCaption";
			// 
			// tlpStopOrderCaption
			// 
			resources.ApplyResources(this.tlpStopOrderCaption, "tlpStopOrderCaption");
			this.tlpStopOrderCaption.Controls.Add(this.pbxStopLossOrder, 0, 0);
			this.tlpStopOrderCaption.Controls.Add(this.lblStopLossOrderCaption, 1, 0);
			this.tlpStopOrderCaption.Name = "tlpStopOrderCaption";
			// 
			// pbxStopLossOrder
			// 
			resources.ApplyResources(this.pbxStopLossOrder, "pbxStopLossOrder");
			this.pbxStopLossOrder.Name = "pbxStopLossOrder";
			this.pbxStopLossOrder.TabStop = false;
			// 
			// lblStopLossOrderCaption
			// 
			resources.ApplyResources(this.lblStopLossOrderCaption, "lblStopLossOrderCaption");
			this.lblStopLossOrderCaption.Name = "lblStopLossOrderCaption";
			// 
			// lblRelatedTitle
			// 
			resources.ApplyResources(this.lblRelatedTitle, "lblRelatedTitle");
			this.lblRelatedTitle.Name = "lblRelatedTitle";
			// 
			// txtTakeProfitOrderID
			// 
			this.txtTakeProfitOrderID.BackColor = System.Drawing.Color.White;
			this.txtTakeProfitOrderID.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.txtTakeProfitOrderID, "txtTakeProfitOrderID");
			this.txtTakeProfitOrderID.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtTakeProfitOrderID.Name = "txtTakeProfitOrderID";
			this.txtTakeProfitOrderID.ReadOnly = true;
			// 
			// txtStopLossOrderID
			// 
			this.txtStopLossOrderID.BackColor = System.Drawing.Color.White;
			this.txtStopLossOrderID.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.txtStopLossOrderID, "txtStopLossOrderID");
			this.txtStopLossOrderID.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtStopLossOrderID.Name = "txtStopLossOrderID";
			this.txtStopLossOrderID.ReadOnly = true;
			// 
			// tlpProfitLossDetails
			// 
			resources.ApplyResources(this.tlpProfitLossDetails, "tlpProfitLossDetails");
			this.tlpProfitLossDetails.Controls.Add(this.lblPldPLIncCostsCaption, 0, 10);
			this.tlpProfitLossDetails.Controls.Add(this.tlpPldProfitLoss, 1, 6);
			this.tlpProfitLossDetails.Controls.Add(this.tableLayoutPanel2, 1, 5);
			this.tlpProfitLossDetails.Controls.Add(this.lblProfitLossDetails, 0, 0);
			this.tlpProfitLossDetails.Controls.Add(this.lblPldClosedProfitLossCaption, 0, 6);
			this.tlpProfitLossDetails.Controls.Add(this.lblPldTradeProfitLossCaption, 0, 7);
			this.tlpProfitLossDetails.Controls.Add(this.lblPldConversionProfilLossCaption, 0, 8);
			this.tlpProfitLossDetails.Controls.Add(this.tlpPldConversionRate, 0, 5);
			this.tlpProfitLossDetails.Controls.Add(this.tlpProfitLossDetailsHeaders, 1, 0);
			this.tlpProfitLossDetails.Controls.Add(this.lblPldCostsCaption, 0, 9);
			this.tlpProfitLossDetails.Controls.Add(this.lblPldMarketValueExclInterestCaption, 0, 1);
			this.tlpProfitLossDetails.Controls.Add(this.lblPldAccruedInterestCaption, 0, 2);
			this.tlpProfitLossDetails.Controls.Add(this.tlpBondMarketValues, 1, 1);
			this.tlpProfitLossDetails.Controls.Add(this.tlpMarketValues, 1, 3);
			this.tlpProfitLossDetails.Controls.Add(this.tlpMarketValueCaptions, 0, 3);
			this.tlpProfitLossDetails.Controls.Add(this.tlpMarketValueInclCostsCaptions, 0, 4);
			this.tlpProfitLossDetails.Name = "tlpProfitLossDetails";
			// 
			// lblPldPLIncCostsCaption
			// 
			resources.ApplyResources(this.lblPldPLIncCostsCaption, "lblPldPLIncCostsCaption");
			this.lblPldPLIncCostsCaption.Name = "lblPldPLIncCostsCaption";
			// 
			// tlpPldProfitLoss
			// 
			resources.ApplyResources(this.tlpPldProfitLoss, "tlpPldProfitLoss");
			this.tlpPldProfitLoss.Controls.Add(this.lblProfilLossIncCost, 0, 4);
			this.tlpPldProfitLoss.Controls.Add(this.lblProfilLossIncCostAccountCurrency, 1, 4);
			this.tlpPldProfitLoss.Controls.Add(this.lblClosedProfitLoss, 0, 0);
			this.tlpPldProfitLoss.Controls.Add(this.lblTradeProfitLoss, 0, 1);
			this.tlpPldProfitLoss.Controls.Add(this.lblTradeProfitLossAccountCurrency, 1, 1);
			this.tlpPldProfitLoss.Controls.Add(this.lblClosedProfitLossAccountCurrency, 1, 0);
			this.tlpPldProfitLoss.Controls.Add(this.lblCostsAccountCurrency, 1, 3);
			this.tlpPldProfitLoss.Controls.Add(this.lblConversionProfilLossAccountCurrency, 1, 2);
			this.tlpPldProfitLoss.Controls.Add(this.lblCosts, 0, 3);
			this.tlpPldProfitLoss.Name = "tlpPldProfitLoss";
			this.tlpProfitLossDetails.SetRowSpan(this.tlpPldProfitLoss, 5);
			// 
			// lblProfilLossIncCost
			// 
			resources.ApplyResources(this.lblProfilLossIncCost, "lblProfilLossIncCost");
			this.lblProfilLossIncCost.BackColor = System.Drawing.Color.White;
			this.lblProfilLossIncCost.Name = "lblProfilLossIncCost";
			// 
			// lblProfilLossIncCostAccountCurrency
			// 
			this.lblProfilLossIncCostAccountCurrency.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.lblProfilLossIncCostAccountCurrency, "lblProfilLossIncCostAccountCurrency");
			this.lblProfilLossIncCostAccountCurrency.Name = "lblProfilLossIncCostAccountCurrency";
			// 
			// lblClosedProfitLoss
			// 
			resources.ApplyResources(this.lblClosedProfitLoss, "lblClosedProfitLoss");
			this.lblClosedProfitLoss.BackColor = System.Drawing.Color.White;
			this.lblClosedProfitLoss.Name = "lblClosedProfitLoss";
			// 
			// lblTradeProfitLoss
			// 
			resources.ApplyResources(this.lblTradeProfitLoss, "lblTradeProfitLoss");
			this.lblTradeProfitLoss.BackColor = System.Drawing.Color.White;
			this.lblTradeProfitLoss.Name = "lblTradeProfitLoss";
			// 
			// lblTradeProfitLossAccountCurrency
			// 
			this.lblTradeProfitLossAccountCurrency.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.lblTradeProfitLossAccountCurrency, "lblTradeProfitLossAccountCurrency");
			this.lblTradeProfitLossAccountCurrency.Name = "lblTradeProfitLossAccountCurrency";
			// 
			// lblClosedProfitLossAccountCurrency
			// 
			resources.ApplyResources(this.lblClosedProfitLossAccountCurrency, "lblClosedProfitLossAccountCurrency");
			this.lblClosedProfitLossAccountCurrency.BackColor = System.Drawing.Color.White;
			this.lblClosedProfitLossAccountCurrency.Name = "lblClosedProfitLossAccountCurrency";
			// 
			// lblCostsAccountCurrency
			// 
			this.lblCostsAccountCurrency.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.lblCostsAccountCurrency, "lblCostsAccountCurrency");
			this.lblCostsAccountCurrency.Name = "lblCostsAccountCurrency";
			// 
			// lblConversionProfilLossAccountCurrency
			// 
			resources.ApplyResources(this.lblConversionProfilLossAccountCurrency, "lblConversionProfilLossAccountCurrency");
			this.lblConversionProfilLossAccountCurrency.BackColor = System.Drawing.Color.White;
			this.lblConversionProfilLossAccountCurrency.Name = "lblConversionProfilLossAccountCurrency";
			// 
			// lblCosts
			// 
			resources.ApplyResources(this.lblCosts, "lblCosts");
			this.lblCosts.BackColor = System.Drawing.Color.White;
			this.lblCosts.Name = "lblCosts";
			// 
			// lblProfitLossDetails
			// 
			resources.ApplyResources(this.lblProfitLossDetails, "lblProfitLossDetails");
			this.lblProfitLossDetails.Name = "lblProfitLossDetails";
			// 
			// lblPldClosedProfitLossCaption
			// 
			resources.ApplyResources(this.lblPldClosedProfitLossCaption, "lblPldClosedProfitLossCaption");
			this.lblPldClosedProfitLossCaption.Name = "lblPldClosedProfitLossCaption";
			// 
			// lblPldTradeProfitLossCaption
			// 
			resources.ApplyResources(this.lblPldTradeProfitLossCaption, "lblPldTradeProfitLossCaption");
			this.lblPldTradeProfitLossCaption.Name = "lblPldTradeProfitLossCaption";
			// 
			// lblPldConversionProfilLossCaption
			// 
			resources.ApplyResources(this.lblPldConversionProfilLossCaption, "lblPldConversionProfilLossCaption");
			this.lblPldConversionProfilLossCaption.Name = "lblPldConversionProfilLossCaption";
			// 
			// tlpProfitLossDetailsHeaders
			// 
			resources.ApplyResources(this.tlpProfitLossDetailsHeaders, "tlpProfitLossDetailsHeaders");
			this.tlpProfitLossDetailsHeaders.Controls.Add(this.lblPldCloseTitle, 1, 0);
			this.tlpProfitLossDetailsHeaders.Controls.Add(this.lblPldOpenTitle, 0, 0);
			this.tlpProfitLossDetailsHeaders.Name = "tlpProfitLossDetailsHeaders";
			// 
			// lblPldCloseTitle
			// 
			resources.ApplyResources(this.lblPldCloseTitle, "lblPldCloseTitle");
			this.lblPldCloseTitle.Name = "lblPldCloseTitle";
			// 
			// lblPldCostsCaption
			// 
			resources.ApplyResources(this.lblPldCostsCaption, "lblPldCostsCaption");
			this.lblPldCostsCaption.Name = "lblPldCostsCaption";
			// 
			// lblPldMarketValueExclInterestCaption
			// 
			resources.ApplyResources(this.lblPldMarketValueExclInterestCaption, "lblPldMarketValueExclInterestCaption");
			this.lblPldMarketValueExclInterestCaption.Name = "lblPldMarketValueExclInterestCaption";
			// 
			// lblPldAccruedInterestCaption
			// 
			resources.ApplyResources(this.lblPldAccruedInterestCaption, "lblPldAccruedInterestCaption");
			this.lblPldAccruedInterestCaption.Name = "lblPldAccruedInterestCaption";
			// 
			// tlpBondMarketValues
			// 
			resources.ApplyResources(this.tlpBondMarketValues, "tlpBondMarketValues");
			this.tlpBondMarketValues.Controls.Add(this.tlpAccruedInterestOpen, 0, 1);
			this.tlpBondMarketValues.Controls.Add(this.tlpMarketValueNoInterestOpen, 0, 0);
			this.tlpBondMarketValues.Controls.Add(this.tlpAccruedInterestClose, 1, 1);
			this.tlpBondMarketValues.Controls.Add(this.tlpMarketValueNoInterestClose, 1, 0);
			this.tlpBondMarketValues.Name = "tlpBondMarketValues";
			this.tlpProfitLossDetails.SetRowSpan(this.tlpBondMarketValues, 2);
			// 
			// tlpMarketValues
			// 
			resources.ApplyResources(this.tlpMarketValues, "tlpMarketValues");
			this.tlpMarketValues.Controls.Add(this.tlpMarketValueInclCostsOpen, 0, 1);
			this.tlpMarketValues.Controls.Add(this.tlpMarketValueInclCostsClose, 1, 1);
			this.tlpMarketValues.Controls.Add(this.tlpMarketValueOpen, 0, 0);
			this.tlpMarketValues.Controls.Add(this.tlpMarketValueClose, 1, 0);
			this.tlpMarketValues.Name = "tlpMarketValues";
			this.tlpProfitLossDetails.SetRowSpan(this.tlpMarketValues, 2);
			// 
			// tlpMarketValueCaptions
			// 
			resources.ApplyResources(this.tlpMarketValueCaptions, "tlpMarketValueCaptions");
			this.tlpMarketValueCaptions.Controls.Add(this.lblPldMarketValueCaption, 0, 0);
			this.tlpMarketValueCaptions.Controls.Add(this.lblPldPremiumCaption, 1, 0);
			this.tlpMarketValueCaptions.Name = "tlpMarketValueCaptions";
			// 
			// lblPldPremiumCaption
			// 
			resources.ApplyResources(this.lblPldPremiumCaption, "lblPldPremiumCaption");
			this.lblPldPremiumCaption.Name = "lblPldPremiumCaption";
			// 
			// tlpMarketValueInclCostsCaptions
			// 
			resources.ApplyResources(this.tlpMarketValueInclCostsCaptions, "tlpMarketValueInclCostsCaptions");
			this.tlpMarketValueInclCostsCaptions.Controls.Add(this.lblPldMarketValueInclClosingCostsCaption, 0, 0);
			this.tlpMarketValueInclCostsCaptions.Controls.Add(this.lblPldPremiumInclCostCaption, 1, 0);
			this.tlpMarketValueInclCostsCaptions.Name = "tlpMarketValueInclCostsCaptions";
			// 
			// lblPldMarketValueInclClosingCostsCaption
			// 
			resources.ApplyResources(this.lblPldMarketValueInclClosingCostsCaption, "lblPldMarketValueInclClosingCostsCaption");
			this.lblPldMarketValueInclClosingCostsCaption.Name = "lblPldMarketValueInclClosingCostsCaption";
			// 
			// lblPldPremiumInclCostCaption
			// 
			resources.ApplyResources(this.lblPldPremiumInclCostCaption, "lblPldPremiumInclCostCaption");
			this.lblPldPremiumInclCostCaption.Name = "lblPldPremiumInclCostCaption";
			// 
			// tlpFooter
			// 
			resources.ApplyResources(this.tlpFooter, "tlpFooter");
			this.tlpFooter.Controls.Add(this.lblDetailsLoadTime, 0, 0);
			this.tlpFooter.Controls.Add(this.lblDisclaimer, 1, 0);
			this.tlpFooter.Name = "tlpFooter";
			// 
			// lblDetailsLoadTime
			// 
			resources.ApplyResources(this.lblDetailsLoadTime, "lblDetailsLoadTime");
			this.lblDetailsLoadTime.Name = "lblDetailsLoadTime";
			// 
			// lblDisclaimer
			// 
			resources.ApplyResources(this.lblDisclaimer, "lblDisclaimer");
			this.lblDisclaimer.Name = "lblDisclaimer";
			// 
			// tlpExposure
			// 
			resources.ApplyResources(this.tlpExposure, "tlpExposure");
			this.tlpExposure.Controls.Add(this.tlpExposureInner1, 1, 1);
			this.tlpExposure.Controls.Add(this.lblExposureHeading, 0, 0);
			this.tlpExposure.Controls.Add(this.lblExposureCaption, 0, 1);
			this.tlpExposure.Name = "tlpExposure";
			// 
			// tlpExposureInner1
			// 
			resources.ApplyResources(this.tlpExposureInner1, "tlpExposureInner1");
			this.tlpExposureInner1.Controls.Add(this.lblExposure, 0, 0);
			this.tlpExposureInner1.Controls.Add(this.lblExposureBaseCurrency, 1, 0);
			this.tlpExposureInner1.Name = "tlpExposureInner1";
			// 
			// lblExposure
			// 
			resources.ApplyResources(this.lblExposure, "lblExposure");
			this.lblExposure.BackColor = System.Drawing.Color.White;
			this.lblExposure.Name = "lblExposure";
			// 
			// lblExposureBaseCurrency
			// 
			resources.ApplyResources(this.lblExposureBaseCurrency, "lblExposureBaseCurrency");
			this.lblExposureBaseCurrency.BackColor = System.Drawing.Color.White;
			this.lblExposureBaseCurrency.Name = "lblExposureBaseCurrency";
			// 
			// lblExposureHeading
			// 
			resources.ApplyResources(this.lblExposureHeading, "lblExposureHeading");
			this.lblExposureHeading.Name = "lblExposureHeading";
			// 
			// lblExposureCaption
			// 
			resources.ApplyResources(this.lblExposureCaption, "lblExposureCaption");
			this.lblExposureCaption.Name = "lblExposureCaption";
			// 
			// PositionDetailsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.tlpFooter);
			this.Controls.Add(this.tlpExposure);
			this.Controls.Add(this.tlpRelatedOrders);
			this.Controls.Add(this.tlpProfitLossDetails);
			this.Controls.Add(this.tlpCosts);
			this.Controls.Add(this.tlpDetails);
			this.Controls.Add(this.tlpPosition);
			this.Name = "PositionDetailsForm";
			this.tlpPosition.ResumeLayout(false);
			this.tlpPosition.PerformLayout();
			this.tlpProfitLoss.ResumeLayout(false);
			this.tlpProfitLoss.PerformLayout();
			this.tlpPositionHeader.ResumeLayout(false);
			this.tlpPositionHeader.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxInstrumentIcon)).EndInit();
			this.tlpExchange.ResumeLayout(false);
			this.tlpExchange.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxExchangeIcon)).EndInit();
			this.tlpCurrentPrice.ResumeLayout(false);
			this.tlpCurrentPrice.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxPriceDelayIcon)).EndInit();
			this.tlpPldConversionRate.ResumeLayout(false);
			this.tlpPldConversionRate.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tlpMarketValueNoInterestOpen.ResumeLayout(false);
			this.tlpMarketValueNoInterestOpen.PerformLayout();
			this.tlpAccruedInterestOpen.ResumeLayout(false);
			this.tlpAccruedInterestOpen.PerformLayout();
			this.tlpMarketValueOpen.ResumeLayout(false);
			this.tlpMarketValueOpen.PerformLayout();
			this.tlpMarketValueInclCostsClose.ResumeLayout(false);
			this.tlpMarketValueInclCostsClose.PerformLayout();
			this.tlpMarketValueNoInterestClose.ResumeLayout(false);
			this.tlpMarketValueNoInterestClose.PerformLayout();
			this.tlpAccruedInterestClose.ResumeLayout(false);
			this.tlpAccruedInterestClose.PerformLayout();
			this.tlpMarketValueClose.ResumeLayout(false);
			this.tlpMarketValueClose.PerformLayout();
			this.tlpMarketValueInclCostsOpen.ResumeLayout(false);
			this.tlpMarketValueInclCostsOpen.PerformLayout();
			this.tlpDetails.ResumeLayout(false);
			this.tlpDetails.PerformLayout();
			this.tlpBondPrices.ResumeLayout(false);
			this.tlpBondPrices.PerformLayout();
			this.tlpCosts.ResumeLayout(false);
			this.tlpCosts.PerformLayout();
			this.tlpCostsHeaders.ResumeLayout(false);
			this.tlpCostsHeaders.PerformLayout();
			this.tlpCommission.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel7.ResumeLayout(false);
			this.tableLayoutPanel7.PerformLayout();
			this.tlpPerformanceFee.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.tableLayoutPanel8.ResumeLayout(false);
			this.tableLayoutPanel8.PerformLayout();
			this.tlpStampDutyTax.ResumeLayout(false);
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this.tableLayoutPanel9.ResumeLayout(false);
			this.tableLayoutPanel9.PerformLayout();
			this.tlpExchangeFee.ResumeLayout(false);
			this.tableLayoutPanel5.ResumeLayout(false);
			this.tableLayoutPanel5.PerformLayout();
			this.tableLayoutPanel10.ResumeLayout(false);
			this.tableLayoutPanel10.PerformLayout();
			this.tlpTotal.ResumeLayout(false);
			this.tableLayoutPanel6.ResumeLayout(false);
			this.tableLayoutPanel6.PerformLayout();
			this.tableLayoutPanel11.ResumeLayout(false);
			this.tableLayoutPanel11.PerformLayout();
			this.tlpConversionFee.ResumeLayout(false);
			this.tableLayoutPanel12.ResumeLayout(false);
			this.tableLayoutPanel12.PerformLayout();
			this.tableLayoutPanel13.ResumeLayout(false);
			this.tableLayoutPanel13.PerformLayout();
			this.tlpRelatedOrders.ResumeLayout(false);
			this.tlpRelatedOrders.PerformLayout();
			this.tlpLimitOrderCaption.ResumeLayout(false);
			this.tlpLimitOrderCaption.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxTakeProfitOrder)).EndInit();
			this.tlpStopOrderCaption.ResumeLayout(false);
			this.tlpStopOrderCaption.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxStopLossOrder)).EndInit();
			this.tlpProfitLossDetails.ResumeLayout(false);
			this.tlpProfitLossDetails.PerformLayout();
			this.tlpPldProfitLoss.ResumeLayout(false);
			this.tlpPldProfitLoss.PerformLayout();
			this.tlpProfitLossDetailsHeaders.ResumeLayout(false);
			this.tlpProfitLossDetailsHeaders.PerformLayout();
			this.tlpBondMarketValues.ResumeLayout(false);
			this.tlpMarketValues.ResumeLayout(false);
			this.tlpMarketValueCaptions.ResumeLayout(false);
			this.tlpMarketValueCaptions.PerformLayout();
			this.tlpMarketValueInclCostsCaptions.ResumeLayout(false);
			this.tlpMarketValueInclCostsCaptions.PerformLayout();
			this.tlpFooter.ResumeLayout(false);
			this.tlpFooter.PerformLayout();
			this.tlpExposure.ResumeLayout(false);
			this.tlpExposure.PerformLayout();
			this.tlpExposureInner1.ResumeLayout(false);
			this.tlpExposureInner1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
