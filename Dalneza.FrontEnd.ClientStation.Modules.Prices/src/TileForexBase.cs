/*
 * Holds the shared behaviour of forex price tiles on top of Tile. The constructor styles the bid
 * and ask controls for spot FX, makes clicks on the date and spread labels focus the tile, and
 * maps "ForwardDate" validation to the value date selector. When the instrument or its spot date
 * changes, the value date selector is filled with the spot date and generated forward dates, but
 * only for FxSpot and FxForward instruments. When the user changes the value date, a new
 * instrument is built for either the forward or the spot type, applied, and announced through a
 * cancelable change event; if a listener cancels, the previous instrument is restored. Each price
 * update also refreshes the forward spot and swap text and the spread label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary> This class represents a Forex instrument in the Price List. </summary>
    public class TileForexBase : Tile
    {
        /// <summary>
        /// Holds the amount label's font as it was on the first UpdateAmountLabel call, so it can
        /// be restored after the tile font has been used.
        /// </summary>
        private Font _amountLabelAmountFont;

        public TileForexBase()
            : this(null, false, false, false, null, null)
        {
        }

        public TileForexBase(IShellMethods shell, bool showNetPosition, bool showHighLowPrices, bool showSelection,
                             IClientInformation clientInformation, IViewModelDisplayHost host)
            : base(shell, showNetPosition, showHighLowPrices, showSelection, clientInformation, host)
        {
            priceBid.DisplayMode = PriceDisplayMode.LargePrice;
            priceBid.PipsFont = new Font("Tahoma", 18.0f);
            priceBid.PriceAlignment = ContentAlignment.TopLeft;
            priceBid.PriceButtonPriceAlignment = ContentAlignment.TopLeft;
            priceBid.PriceFont = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            priceAsk.DisplayMode = PriceDisplayMode.LargePrice;
            priceAsk.PipsFont = new Font("Tahoma", 18.0f);
            priceAsk.PriceAlignment = ContentAlignment.TopLeft;
            priceAsk.PriceButtonPriceAlignment = ContentAlignment.TopLeft;
            priceAsk.PriceFont = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);

            lblAmount.Font = new Font("Tahoma", 9.0f, FontStyle.Bold, GraphicsUnit.Point, 0);
            UIHelper.SetupPriceControl(priceAsk, InstrumentTypes.FxSpot, MarketSide.Ask);
            UIHelper.SetupPriceControl(priceBid, InstrumentTypes.FxSpot, MarketSide.Bid);

            lblForwardDate.Text = Strings.BoardValueDateLabel;
            // Labels do not take focus themselves, so a mouse-down on them moves focus to the tile
            // instead.
            lblForwardDate.MouseDown += (sender, e) => { Focus(); };
            spreadLabel.MouseDown += (sender, e) => { Focus(); };
            // add the value date control to the validation provider
            validationProvider.AddMapping("ForwardDate", valueDateSelector);
        }

        protected override void OnInstrumentChanged()
        {
            if (Instrument.InstrumentData != null)
            {
                if (Instrument.InstrumentData.Type == InstrumentTypes.FxForward ||
                    Instrument.InstrumentData.Type == InstrumentTypes.FxSpot)
                {
                    // The selector is enabled only when the instrument can also trade as
                    // FxForward. A spot-only cross therefore keeps it disabled even though the
                    // instrument is FxSpot.
                    bool isTradable = Instrument.InstrumentData.IsTradableAs(InstrumentTypes.FxForward);

                    valueDateSelector.Enabled = isTradable;

                    //SMDC-377 - set the spot vailue date before setting the forward valuedates.
                    valueDateSelector.SpotValueDate = Instrument.SpotValueDate;
                    //Set the forward value dates
                    if (Instrument.ContractParameters.ForwardDate.IsValid)
                    {
                        // Forward dates are regenerated only for a valid forward date. If the date
                        // is not valid the old list stays, but the date type below is still
                        // updated.
                        valueDateSelector.ForwardDates = TradeHelper.GenerateForwardDates(
                            Instrument.ContractParameters.ForwardDate, Instrument.SpotValueDate);
                    }
                    valueDateSelector.ForwardDateType = Instrument.ContractParameters.ForwardDate.Type;
                }
            }
        }

        public override void PriceUpdate()
        {
            // Base prices are refreshed first, because the spread label reads the bid and ask
            // controls after they have been updated.
            base.PriceUpdate();

            if (Instrument != null)
            {
                UpdateForwardInfo();
                spreadLabel.UpdateData(priceBid, priceAsk, Instrument.InstrumentData);
            }
        }

        /// <summary>
        /// Unlike OnInstrumentChanged, this also sets MinDate and regenerates forward dates without
        /// checking whether the forward date is valid. Instrument must not be null, because it is
        /// dereferenced without a check.
        /// </summary>
        public void SpotValueDateUpdate()
        {
            if (Instrument.InstrumentData != null)
            {
                if (Instrument.InstrumentData.Type == InstrumentTypes.FxSpot ||
                    Instrument.InstrumentData.Type == InstrumentTypes.FxForward)
                {
                    valueDateSelector.SpotValueDate = Instrument.SpotValueDate;
                    valueDateSelector.MinDate = Instrument.MinForwardDate;
                    valueDateSelector.ForwardDates = TradeHelper.GenerateForwardDates(
                        Instrument.ContractParameters.ForwardDate, Instrument.SpotValueDate);
                }
            }
        }

        protected override void UpdateButtons()
        {
            base.UpdateButtons();
            // The spread label is redrawn from the bid and ask controls after the base has updated
            // the buttons.
            spreadLabel.UpdateUI(priceBid, priceAsk);
        }

        protected override void UpdateTooltips()
        {
            if (!DesignMode)
                valueDateSelector.ToolTipProvider = ToolTipProvider;
            base.UpdateTooltips();
        }

        private void UpdateForwardInfo()
        {
            // Each line is written only when its flag is on. Bid and ask are formatted with the
            // instrument's own data.
            if (ShowForwardSpotInfo)
            {
                txtForwardSpot.Text = string.Format(Strings.BoardSpotLabel,
                    Formatting.FormatMarketPrice(Instrument.ForwardSpotBid, Instrument.InstrumentData),
                    Formatting.FormatMarketPrice(Instrument.ForwardSpotAsk, Instrument.InstrumentData));
            }
            if (ShowForwardSwapInfo)
            {
                txtForwardSwap.Text = string.Format(Strings.BoardSwapLabel,
                    Formatting.FormatMarketPrice(Instrument.SwapBid, Instrument.InstrumentData),
                    Formatting.FormatMarketPrice(Instrument.SwapAsk, Instrument.InstrumentData));
            }
        }

        protected override void UpdateAmountLabel()
        {
            if (Instrument != null)
            {
                string tradeCurrency = Instrument.InstrumentData.GetTradeCurrency();

                UIHelper.SetAmountLabel(lblAmount, Instrument.InstrumentData, tradeCurrency, true);

                // The label's font is cached once, before any later assignment replaces it.
                if (_amountLabelAmountFont == null)
                {
                    _amountLabelAmountFont = lblAmount.Font;
                }
                // If the label text is exactly the trade currency, for example "EUR" with trade
                // currency "EUR", the cached font is used. Any other text switches the label to
                // the tile's Font.
                lblAmount.Font = (lblAmount.Text != tradeCurrency ? Font : _amountLabelAmountFont);
            }
        }

        protected override void valueDateSelector_ValueDateChanged(object sender, EventArgs e)
        {
            if (Instrument == null || Instrument.InstrumentData == null)
                return;

            // Saved before the switch, because the cancel branch needs this reference to put
            // PreviousInstrument back.
            PriceListInstrument prevInstrument = PreviousInstrument;
            // MinValue stays as the forward date whenever the spot type is chosen.
            DateTime forwardDate = DateTime.MinValue;

            InstrumentTypes preferedType;
            // With a spot date type the result is FxSpot. With a non-spot date type on an
            // instrument tradable as forward, the result is FxForward, using the selector's
            // forward value date. With a non-spot date type on an instrument that cannot trade as
            // forward, the result is FxSpot with MinValue.
            if (valueDateSelector.ForwardDateType != ForwardDateType.Spot
                && Instrument.InstrumentData.IsTradableAs(InstrumentTypes.FxForward))
            {
                preferedType = InstrumentTypes.FxForward;
                forwardDate = valueDateSelector.ForwardValueDate;
            }
            else
                preferedType = InstrumentTypes.FxSpot;

            InstrumentData instrumentToSelect;
            // When the type has to change, the same Uic is looked up under the preferred type.
            // Otherwise the instrument currently in the selector is reused.
            if (Shell != null && Instrument.InstrumentData.Type != preferedType)
            {
                instrumentToSelect = Shell.Instruments.GetInstrument(
                    Instrument.InstrumentData.Uic, preferedType);
            }
            else
                instrumentToSelect = SelectedInstrument;

            PriceListInstrument instrument = new PriceListInstrument(instrumentToSelect, Shell?.Instruments, ClientInformation);

            // Account, trading permission and amount are copied from the current instrument, so
            // changing the date keeps them.
            instrument.Account = Instrument.Account;
            instrument.IsTradingEnabled = IsTradingEnabled;
            instrument.Amount = Instrument.Amount;
            instrument.SpotValueDate = valueDateSelector.SpotValueDate;
            instrument.ContractParameters.ForwardDate = new ForwardDate(forwardDate, valueDateSelector.ForwardDateType,
                valueDateSelector.SpotValueDate);

            CancelEventArgs cancelEventArgs = new CancelEventArgs();
            // The new instrument is applied before the cancelable event, so listeners see it while
            // InstrumentBeingSelected is true.
            SetInstrumentInternal(instrument);
            InstrumentBeingSelected = true;
            OnInstrumentChanged(cancelEventArgs);
            if (cancelEventArgs.Cancel)
            {
                // On cancel the old instrument and old previous reference are restored, and the
                // selector is written back. In TileForex that write does not raise a new
                // selection.
                SetInstrumentInternal(PreviousInstrument);
                PreviousInstrument = prevInstrument;
                SelectedInstrument = Instrument.InstrumentData;
            }
            // The speed amount control is updated from whichever instrument remains, whether the
            // change was kept or rolled back.
            speedAmount.Instrument = Instrument.InstrumentData;
            speedAmount.TradeSubType = Instrument.TradeSubType;
            speedAmount.OrderTypefilter = Instrument.IsSupportedOrderType;
            // The flag is cleared before tooltips and the UI are refreshed.
            InstrumentBeingSelected = false;
            UpdateTooltips();
            UpdateUI();
        }
    }
}
