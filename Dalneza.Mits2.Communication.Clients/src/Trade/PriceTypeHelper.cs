#region using

using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

#endregion using

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Derives the PriceType of prices and monitors mismatches between the PriceType sent by FEDS and the one calculated by the ClientStation.
    /// </summary>
    public static class PriceTypeHelper
    {
        /// <summary>
        /// Creates the PriceType from bid and ask prices.
        /// </summary>
        /// <param name="bid">bid Price</param>
        /// <param name="ask">asked Price</param>
        /// <param name="validForTrade">trade is possible </param>
        /// <param name="delayedOrModified">prices are delayed or modified</param>
        /// <param name="reason">reject reason of the message</param>
        /// <returns></returns>
        public static Dalneza.Mits2.Communication.Clients.PriceType CreatePriceType(double bid, double ask, bool validForTrade, bool delayedOrModified, RejectReason reason)
        {
            PriceType priceType;
            // A negative bid or ask marks an old price, so this test comes before validForTrade. A
            // trade-valid quote with one negative side is still reported as Old.
            if (bid < 0 || ask < 0)
            {
                // negative prices
                priceType = PriceType.Old;
            }
            else if (validForTrade)
            {
                priceType = PriceType.Live;
            }
            else
            {
                priceType = PriceType.Indicative;
            }
            // This override runs after the first choice and wins over all of it. Market-logic
            // suppression, or delayed or modified prices with both sides exactly zero, always
            // gives None. For example, bid 0, ask 0 and delayedOrModified true gives None, while
            // bid 0, ask 0 and delayedOrModified false gives Live or Indicative.
            if (reason == RejectReason.SupressedByMarketLogic || (delayedOrModified && bid == 0 && ask == 0))
            {
                priceType = PriceType.None;
            }
            return priceType;
        }

        /// <summary>
        /// Creates the PriceType from the age of the data.
        /// </summary>
        /// <param name="oldData"> true means old</param>
        /// <param name="reason">reject reason of the message</param>
        /// <returns></returns>
        public static Dalneza.Mits2.Communication.Clients.PriceType CreatePriceType(bool oldData, RejectReason reason)
        {
            PriceType priceType;
            // Suppression wins over the age of the data, the same as in the bid/ask overload.
            if (reason == RejectReason.SupressedByMarketLogic)
            {
                priceType = PriceType.None;
            }
            else
            {
                // This overload never returns Live. Data that is not old is only ever Indicative.
                priceType = oldData ? PriceType.Old : PriceType.Indicative;
            }
            return priceType;
        }

        #region AddMonitorMessage with a pop up window
        private static PriceTypeMessageBox s_priceTypeMessageBox;
        private static bool s_priceTypeMessageBoxOn;

        /// <summary>
        /// Indicates if The PriceType Message Box Pop up is needed.
        /// </summary>
        public static bool PriceTypeMessageBoxOn
        {
            get
            {
                // The monitor is never shown under a unit test, whatever the stored flag holds, so
                // tests never open a window.
                return (UnitTestDetector.IsInUnitTest == false) && (s_priceTypeMessageBoxOn == true);
            }
            set
            {
                s_priceTypeMessageBoxOn = value;
            }
        }

        /// <summary>
        /// Called from OnOrderPriceUpdate and OnMarketDepthUpdate to report mismatches between the PriceType from FEDS and the one calculated by the ClientStation.
        /// UnderlyingCash and Settlement from FEDS are taken over, otherwise the ClientStation PriceType is kept.
        /// </summary>
        /// <param name="newPriceType">new read from FEDS</param>
        /// <param name="oldPriceType">PriceType calculated by the ClientStation</param>
        /// <param name="title">title for function of the caller</param>
        /// <param name="tradeData">tradeData the prices belong to</param>
        /// <returns></returns>
        public static PriceType ProcessAndCheckPriceTypeFromFeds(PriceType newPriceType, PriceType oldPriceType, string title, TradeData tradeData)
        {
            // UnderlyingCash and Settlement come only from FEDS and are passed through without a
            // check. Every other FEDS value is only monitored, and the ClientStation value is
            // returned.
            if (newPriceType == PriceType.UnderlyingCash || newPriceType == PriceType.Settlement)
            {
                return newPriceType;
            }

            // tradeData must not be null here, because its fields are read before any check.
            CheckNewPriceTypeFromFeds(newPriceType, oldPriceType, title, tradeData.Instrument, tradeData.InstrumentType, tradeData.DealerAsk, tradeData.DealerBid);

            return oldPriceType;
        }

        /// <summary>
        /// Monitors the changes that come from FEDS and compares them to the actual set PriceType in the CS TradeData
        /// </summary>
        /// <param name="fedsPriceType"></param>
        /// <param name="csPriceType"></param>
        /// <param name="title"></param>
        /// <param name="symbol"></param>
        /// <param name="instrumentType"></param>
        /// <param name="dealerAsk"></param>
        /// <param name="dealerBid"></param>
        public static void CheckNewPriceTypeFromFeds(PriceType fedsPriceType, PriceType csPriceType, string title, string symbol, InstrumentTypes instrumentType, double dealerAsk, double dealerBid)
        {
            bool equal = (fedsPriceType == csPriceType);

            if (!equal)
            {
                // For UndecidableShare, an Old and Indicative disagreement that matches the sign
                // of the dealer prices is expected. It is dropped silently in either direction.
                if (instrumentType == InstrumentTypes.UndecidableShare)
                {
                    bool oneAskIsNegative = ((dealerAsk < 0) || (dealerBid < 0));

                    // A negative side means the ClientStation sees Old. FEDS reporting Indicative
                    // in that case is tolerated.
                    if ((oneAskIsNegative == true)
                        && (csPriceType == PriceType.Old)
                        && (fedsPriceType == PriceType.Indicative))
                    {
                        return;
                    }
                    if ((oneAskIsNegative == false)
                        && (csPriceType == PriceType.Indicative)
                        && (fedsPriceType == PriceType.Old))
                    {
                        return;
                    }
                }
                // For these instrument types only a ClientStation value of None is reported. Any
                // other mismatch is ignored.
                if ((instrumentType == InstrumentTypes.NonUsEquity) ||
                    (instrumentType == InstrumentTypes.LegacyOption))
                {
                    if (csPriceType != PriceType.None)
                    {
                        return;
                    }
                }
                // The placeholders are out of argument order on purpose: {3} is the fixed prefix,
                // {2} is the caller title, and Bid comes before Ask.
                string format = "{3} {2}. FEDS={0}, ClientStation={1}. Instrument={4}, Bid={5}, Ask={6}";
                string message = String.Format(format, fedsPriceType, csPriceType, title, "PriceType mismatch detected: ", symbol + " (" + instrumentType.ToString() + ")", dealerBid, dealerAsk);
                AddMonitorMessage(message);
            }
        }

        /// <summary>
        /// Adds a message to the monitor pop up window if PriceTypeMessageBoxOn is set.
        /// </summary>
        /// <param name="message"></param>
        public static void AddMonitorMessage(string message)
        {
            if (PriceTypeHelper.PriceTypeMessageBoxOn == true)
            {
                AddMonitorMessageInternal(message);
            }
        }

        /// <summary>
        /// Creates the monitor pop up window if there is none and adds the message to it.
        /// If the window has been closed, a new one is opened with the next message.
        /// Double click with mouse will copy text to clip board.
        /// </summary>
        /// <param name="message"></param>
        private static void AddMonitorMessageInternal(string message)
        {
            // The window is created lazily on the first message. It is recreated after the user
            // closes it, because the Closed handler clears the static field.
            if (s_priceTypeMessageBox == null)
            {
                s_priceTypeMessageBox = new PriceTypeMessageBox()
                {
                    Height = 250,
                    Width = 850,
                    Text = "ClientStation Monitor"
                };

                // Clearing the field on close keeps AddMessage from being called on a disposed
                // form.
                s_priceTypeMessageBox.Closed += (sender, args) => s_priceTypeMessageBox = null;
                // The list box must exist before Show or AddMessage, since AddMessage dereferences
                // _listBox.
                s_priceTypeMessageBox.CreateListBox();
                s_priceTypeMessageBox.Show();
            }
            s_priceTypeMessageBox.AddMessage(message);
        }

        private class PriceTypeMessageBox : Form
        {
            private ListBox _listBox;

            public void CreateListBox()
            {
                _listBox = new ListBox()
                {
                    Dock = System.Windows.Forms.DockStyle.Fill,
                    Location = new System.Drawing.Point(0, 0),
                };
                _listBox.DoubleClick += new EventHandler((object sender, EventArgs args) =>
                {
                    // Copy to clipboard
                    string textToCopy = this.Text + Environment.NewLine + "---------------------------------------------------------------" + Environment.NewLine;

                    foreach (object o in _listBox.Items)
                    {
                        // String concatenation in a loop costs quadratic time for very long
                        // monitor lists.
                        textToCopy += (o.ToString() + Environment.NewLine);
                    }
                    // Clipboard.SetText requires an STA thread and throws on an empty string. The
                    // header line means the text is never empty here.
                    Clipboard.SetText(textToCopy);
                });

                AddMessage("Monitor created. Double-click list to copy contents to clipboard.");

                this.Controls.Add(_listBox);
            }

            public void AddMessage(string message)
            {
                // The "s" format gives a sortable local timestamp with no time zone.
                _listBox.Items.Add(DateTime.Now.ToString("s") + " | " + message);
            }
        }
        #endregion AddMonitorMessage with a pop up window
    }
}
