/*
 * Shows a compact forex tile: the designer code shrinks the layout to 164 by 204 and uses
 * small-price bid and ask controls. The value date label and selector get zero size, and the
 * constructor also hides them and turns off forward support. UpdatePriceButtonText picks the price
 * button layout by whether the instrument supports direct trade, and when it does not, it fills
 * the info text from each button's label after the base update.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary> This class represents a Forex instrument in the Price List. </summary>
    [Serializable]
    [System.ComponentModel.DefaultEvent("InstrumentChanged")]
    public class TileForexSmall : TileForex
    {
        private System.ComponentModel.IContainer components;

        #region Construction

        private TileForexSmall()
            : this(null, false, false, false, null, null, null)
        {
        }

        public TileForexSmall(IShellMethods shell, bool showNetPosition, bool showHighLowPrices, bool showSelection,
                              IInstrumentStateProvider stateProvider, IClientInformation clientInformation,
                              IViewModelDisplayHost host)
            : base(shell, showNetPosition, showHighLowPrices, showSelection, stateProvider, clientInformation, host)
        {
            // Runs after the TileForex constructor, so these layout values replace the ones set
            // there. The value date is then hidden and forwards switched off.
            InitializeComponent();
            SetValueDateVisibility(false);
            SupportForwards = false;
        }
        #endregion Construction

        #region Methods

        protected override void UpdatePriceButtonText()
        {
            // A null instrument is treated like one that supports direct trade: centred text, no
            // price movement shown, and empty info text.
            if (Instrument == null || Instrument.SupportsDirectTrade)
            {
                priceBid.PriceButtonTextAlignment = priceAsk.PriceButtonTextAlignment = ContentAlignment.TopCenter;
                priceBid.ShowPriceMovementInButton = priceAsk.ShowPriceMovementInButton = false;
                priceBid.InfoText = priceAsk.InfoText = string.Empty;
            }
            else
            {
                // Without direct trade, the button text moves to the bottom left, price movement
                // is shown, and the info text is placed at the top right.
                priceBid.PriceButtonTextAlignment = priceAsk.PriceButtonTextAlignment =
                    ContentAlignment.BottomLeft;
                priceBid.ShowPriceMovementInButton = priceAsk.ShowPriceMovementInButton = true;
                priceBid.InfoTextAlignment = priceAsk.InfoTextAlignment =
                    ContentAlignment.TopRight;
            }
            base.UpdatePriceButtonText();

            // This runs after the base update, so the info text copies whatever Label each button
            // has at that point.
            if (Instrument != null && !Instrument.SupportsDirectTrade)
            {
                priceBid.InfoText = priceBid.Label;
                priceAsk.InfoText = priceAsk.Label;
            }
        }

        #endregion Methods

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the container created for this class is disposed here; the base then releases
            // the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // instrumentSelector
            // 
            this.instrumentSelector.DisplayInstrumentIconAtBottom = true;
            this.instrumentSelector.Location = new System.Drawing.Point(4, 3);
            this.instrumentSelector.Size = new System.Drawing.Size(156, 31);
            // 
            // txtInfo
            // 
            this.colorProvider.SetBackColorType(this.txtInfo, ColorType.TabBackground);
            this.txtInfo.Location = new System.Drawing.Point(4, 158);
            this.txtInfo.Size = new System.Drawing.Size(156, 21);
            // 
            // priceBid
            // 
            this.priceBid.DisplayMode = PriceDisplayMode.SmallPrice;
            this.priceBid.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceBid.Location = new System.Drawing.Point(4, 38);
            this.priceBid.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceBid.PriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.priceBid.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.priceBid.PriceButtonTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.priceBid.PriceFont = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceBid.ShowPriceMovementInButton = false;
            this.priceBid.Size = new System.Drawing.Size(76, 68);
            // 
            // priceAsk
            // 
            this.priceAsk.DisplayMode = PriceDisplayMode.SmallPrice;
            this.priceAsk.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceAsk.Location = new System.Drawing.Point(84, 38);
            this.priceAsk.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceAsk.PriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.priceAsk.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.priceAsk.PriceButtonTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.priceAsk.PriceFont = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceAsk.ShowPriceMovementInButton = false;
            this.priceAsk.Size = new System.Drawing.Size(76, 68);
            // 
            // speedAmount
            // 
            this.speedAmount.AmountValueFormat = Dalneza.Mits2.Communication.Clients.AmountInputFormat.WholeAmount;
            this.speedAmount.Location = new System.Drawing.Point(44, 133);
            this.speedAmount.Size = new System.Drawing.Size(116, 23);
            // 
            // txtHighLow
            // 
            this.txtHighLow.Location = new System.Drawing.Point(4, 181);
            this.txtHighLow.Size = new System.Drawing.Size(156, 21);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(144, 1);
            // 
            // lblAmount
            // 
            this.lblAmount.Location = new System.Drawing.Point(3, 131);
            // 
            // spreadLabel
            // 
            this.spreadLabel.Location = new System.Drawing.Point(64, 76);
            // 
            // lblForwardDate
            // 
            this.lblForwardDate.Size = new System.Drawing.Size(0, 0);
            // 
            // valueDateSelector
            // 
            this.valueDateSelector.Size = new System.Drawing.Size(0, 0);
            // 
            // maxSlippageSelector
            // 
            this.maxSlippageSelector.Location = new System.Drawing.Point(4, 109);
            this.maxSlippageSelector.ShowMaxSlippageFormat = false;
            this.maxSlippageSelector.Size = new System.Drawing.Size(156, 21);
            // 
            // TileForexSmall
            // 
            this.Name = "TileForexSmall";
            this.Size = new System.Drawing.Size(164, 204);
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Component Designer generated code
    }
}
