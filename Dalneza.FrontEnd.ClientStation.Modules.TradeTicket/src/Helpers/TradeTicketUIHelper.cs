/*
 * Static helpers for the trade ticket that style and fill bid/ask PriceControls and build display
 * strings and date tooltips. Instrument type drives the styling. Spot and Forward get the pips
 * layout: top-left alignment, a bold regular font and a large pips font. FraFutures gets a
 * deci-pips font. All other types, including a null instrument, get centered text in a larger
 * regular font. Value formatting and control population are delegated to UIHelper and Formatting.
 * Display pairs are always written as "sell / buy".
 */
using System;
using System.Drawing;
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    public static class TradeTicketUIHelper
    {
        /// <summary>
        /// Passed unchanged to UIHelper.UpdatePriceControlData for both the bid and the ask side.
        /// </summary>
        private const double PriceDelay = 0.0;
        /// <summary>
        /// The fonts are created once and shared by every price control this helper styles.
        /// </summary>
        private static readonly Font s_nonPipsInstrumentRegularFont = new Font("Tahoma", 15.75f);
        private static readonly Font s_pipsInstrumentRegularFont = new Font("Tahoma", 9.75f, FontStyle.Bold);
        private static readonly Font s_pipsInstrumentPipsFont = new Font("Tahoma", 20.25f);
        private static readonly Font s_nonPipsInstrumentDeciPipsFont = new Font("Tahoma", 12f);

        /// <summary>
        /// A null instrument is allowed. It yields MiddleCenter alignment, no pips or deci-pips
        /// font, the 15.75pt regular font and default(InstrumentTypes) for UIHelper.
        /// </summary>
        public static void SetupPriceControlStyle(PriceControl priceControl, InstrumentData instrument, MarketSide side)
        {
            if (priceControl == null) return;

            priceControl.PriceAlignment = GetPriceAlignment(instrument);
            priceControl.PriceButtonPriceAlignment = GetPriceAlignment(instrument);
            priceControl.DeciPipsFont = GetDeciPipsFont(instrument);
            priceControl.PipsFont = GetPipsFont(instrument);
            priceControl.PriceFont = GetPriceFont(instrument);

            var instrumentType = instrument != null ? instrument.Type : default(InstrumentTypes);
            UIHelper.SetupPriceControl(priceControl, instrumentType, side);
        }

        public static void AdjustUiForThemeStyle(PriceControl priceControl)
        {
            // Only the Fluent theme changes the control; under any other theme it is left exactly
            // as it was.
            if (ClientStation.Resources.ThemeStyle != ThemeStyle.Fluent) return;

            priceControl.Size = new Size(104, 56);
            priceControl.AlignPriceToButtonBounds = false;
            priceControl.ReserveLinkLabelSpace = false;
        }

        public static void UpdatePriceControlData(PriceControl priceBid, PriceControl priceAsk, IDirectTradeViewModel viewModel)
        {
            // Does nothing without a view model or instrument. Otherwise the bid and ask controls
            // share the same attributes, format flags and trading state, and differ only in side,
            // dealer price and price movement.
            if (viewModel == null || viewModel.Instrument == null) return;

            UIHelper.UpdatePriceControlData(priceBid, MarketSide.Bid, viewModel.DealerBid, viewModel.BidPriceMovement, viewModel.PriceAttributes, viewModel.Instrument, viewModel.PriceFormatFlags, viewModel.TradingState, PriceDelay);
            UIHelper.UpdatePriceControlData(priceAsk, MarketSide.Ask, viewModel.DealerAsk, viewModel.AskPriceMovement, viewModel.PriceAttributes, viewModel.Instrument, viewModel.PriceFormatFlags, viewModel.TradingState, PriceDelay);
        }

        public static string GetValueDateLabelText(InstrumentData instrument)
        {
            // Only Forward labels its date as the spot date. Every other type, and a null
            // instrument, uses the value date label.
            if (instrument != null && instrument.Type == InstrumentTypes.Forward)
            {
                return Strings.SpotDate;
            }

            return Strings.ValueDate;
        }

        /// <summary>
        /// Sell comes first, for example ("1.2", "1.5") gives "1.2 / 1.5". The two methods below
        /// use the same layout.
        /// </summary>
        public static string GetCostsDisplayText(string sellCost, string buyCost)
        {
            return $"{sellCost} / {buyCost}";
        }

        public static string GetNominalValueDisplayText(string sellValue, string buyValue)
        {
            return $"{sellValue} / {buyValue}";
        }

        public static string GetInterestDisplayText(string sellInterest, string buyInterest)
        {
            return $"{sellInterest} / {buyInterest}";
        }

        public static string GetToolTipForDate(DateTime date, InstrumentData instrument = null)
        {
            // This is a bitwise flag test, so any type sharing a bit with the mask qualifies. For
            // example, Swap gets bank local time with InLocalTimeTemplate|Long, while Spot or a
            // null instrument gets client local time with Long.
            const InstrumentTypes supportedTypes = InstrumentTypes.AtmOption | InstrumentTypes.OtcOption | InstrumentTypes.Swap;
            if (instrument == null || (instrument.Type & supportedTypes) == 0)
            {
                return GetToolTipForDate(date, DateTimeFormatType.Long, DateTimeToolTipType.ClientLocalTime);
            }

            return GetToolTipForDate(date, DateTimeFormatType.InLocalTimeTemplate | DateTimeFormatType.Long, DateTimeToolTipType.BankLocalTime);
        }


        public static string FormatDateTime(DateTime date, DateTimeFormatType type = DateTimeFormatType.Long)
        {
            // Only the exact combination InLocalTimeTemplate|Long uses the StandardTimeZone flag.
            // Any other value, including plain Long, is formatted with the Expiration flag.
            return type == (DateTimeFormatType.InLocalTimeTemplate | DateTimeFormatType.Long) ?
                Formatting.FormatDateTime(date, type, DateTimeFormatFlags.StandardTimeZone) :
                Formatting.FormatDateTime(date, type, DateTimeFormatFlags.Expiration);
        }

        public static string GetVolumeReferenceText(VolumeReference reference)
        {
            switch (reference)
            {
                case VolumeReference.PrimaryCurrency:
                    return ClientStation.Strings.VolumeReferencePrimary;
                case VolumeReference.PrimaryAndAlternateCurrency:
                    return ClientStation.Strings.VolumeReferencePrimaryAndAlternate;
                default:
                    // References without a dedicated label produce an empty string rather than an
                    // error.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns string with mighty tool tip description.
        /// </summary>
        /// <param name="date"> is the date that should be described </param>
        /// <param name="type"> is a formatting type used to format the date </param>
        /// <param name="tooltipType"> is the type of time displayed in the tooltip (e.g. "Bank local time" or "Client local time") </param>
        public static string GetToolTipForDate(DateTime date, DateTimeFormatType type, DateTimeToolTipType tooltipType)
        {
            // DateTime.MinValue is treated as no date and gives an empty tooltip.
            return date == DateTime.MinValue ? string.Empty : UIHelper.FormatDateTimeToolTip(date, type, tooltipType);
        }

        #region private methods

        /// <summary>
        /// This is an exact equality check, not a flag mask, so only Spot and Forward use pips
        /// formatting.
        /// </summary>
        private static bool FormatPips(InstrumentData instrument)
        {
            return instrument != null &&
                (
                    instrument.Type == InstrumentTypes.Spot ||
                    instrument.Type == InstrumentTypes.Forward
                );
        }

        private static bool FormatDeciPips(InstrumentData instrument)
        {
            return instrument != null && instrument.Type == InstrumentTypes.FraFutures;
        }

        private static ContentAlignment GetPriceAlignment(InstrumentData instrument)
        {
            return FormatPips(instrument) ? ContentAlignment.TopLeft : ContentAlignment.MiddleCenter;
        }

        private static Font GetPipsFont(InstrumentData instrument)
        {
            return FormatPips(instrument) ? s_pipsInstrumentPipsFont : null;
        }

        private static Font GetDeciPipsFont(InstrumentData instrument)
        {
            return FormatDeciPips(instrument) ? s_nonPipsInstrumentDeciPipsFont : null;
        }

        /// <summary>
        /// Pips instruments get the smaller 9.75pt bold regular font, because the 20.25pt pips font
        /// carries the emphasis. Other instruments get the 15.75pt regular font.
        /// </summary>
        private static Font GetPriceFont(InstrumentData instrument)
        {
            return FormatPips(instrument) ? s_pipsInstrumentRegularFont : s_nonPipsInstrumentRegularFont;
        }
        #endregion
    }
}
