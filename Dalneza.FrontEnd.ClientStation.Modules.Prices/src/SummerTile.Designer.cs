namespace Dalneza.FrontEnd.ClientStation.Modules
{
    partial class SummerTile
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummerTile));
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // instrumentSelector
            // 
            this.instrumentSelector.InstrumentTypes = ((Dalneza.Mits2.Communication.InstrumentTypes)((((Dalneza.Mits2.Communication.InstrumentTypes.Bond | Dalneza.Mits2.Communication.InstrumentTypes.Cash) 
            | Dalneza.Mits2.Communication.InstrumentTypes.Forex) 
            | Dalneza.Mits2.Communication.InstrumentTypes.Space)));
            resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
            // 
            // txtInfo
            // 
            this.colorProvider.SetBackColorType(this.txtInfo, Dalneza.FrontEnd.ClientStation.ColorType.Temp);
            resources.ApplyResources(this.txtInfo, "txtInfo");
            // 
            // priceBid
            // 
            this.priceBid.AlignPriceToButtonBounds = false;
            resources.ApplyResources(this.priceBid, "priceBid");
            // 
            // priceAsk
            // 
            this.priceAsk.AlignPriceToButtonBounds = false;
            resources.ApplyResources(this.priceAsk, "priceAsk");
            // 
            // speedAmount
            // 
            this.speedAmount.AmountValueFormat = Dalneza.Mits2.Communication.Clients.AmountInputFormat.Wind;
            resources.ApplyResources(this.speedAmount, "speedAmount");
            // 
            // txtHighLow
            // 
            resources.ApplyResources(this.txtHighLow, "txtHighLow");
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            // 
            // txtForwardSpot
            // 
            resources.ApplyResources(this.txtForwardSpot, "txtForwardSpot");
            // 
            // txtForwardSwap
            // 
            resources.ApplyResources(this.txtForwardSwap, "txtForwardSwap");
            // 
            // maxSlippageSelector
            // 
            resources.ApplyResources(this.maxSlippageSelector, "maxSlippageSelector");
            // 
            // SummerTile
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Name = "SummerTile";
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion //Component Designer generated code

        #region Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion //Dispose
    }
}
