using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    partial class SpotTradeView
    {
        private IContainer components = null;

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotTradeView));
            this.panelValueDate = new System.Windows.Forms.Panel();
            this.valueDateSelectorSimple = new ValueDateSelectorSimple();
            this.labelValueDate = new System.Windows.Forms.Label();
            this.panelPriceAndButtonsOuter = new System.Windows.Forms.Panel();
            this.panelMaxSlippage = new System.Windows.Forms.Panel();
            this.maxSlippage = new Dalneza.FrontEnd.ClientStation.Controls.MaxSlippageSelector();
            this.panelRequestPrice = new System.Windows.Forms.Panel();
            this.buttonRequestPrice = new System.Windows.Forms.Button();
            this.panelJoinButtons = new System.Windows.Forms.Panel();
            this.buttonJoinOffer = new System.Windows.Forms.Button();
            this.buttonJoinBid = new System.Windows.Forms.Button();
            this.panelAddRelatedOrders = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.checkBoxOpenRelatedOrders = new System.Windows.Forms.CheckBox();
            this.panelMargin = new Dalneza.FrontEnd.ClientStation.Modules.Panels.MarginPanelControl();
            this.panelInformation = new Dalneza.FrontEnd.ClientStation.Modules.Panels.InformationPanelControl();
            this.panelAaopInfo = new Dalneza.FrontEnd.ClientStation.Modules.Panels.AaopInfoPanelControl();
            this.panelPriceButtons = new Dalneza.FrontEnd.ClientStation.Modules.Panels.TradeButtonsControl();
            this.panelAmount = new Dalneza.FrontEnd.ClientStation.Modules.Panels.AmountPanelControl();
            this.panelAllocation = new Dalneza.FrontEnd.ClientStation.Modules.Panels.AllocationPanelControl();
            this.panelValueDate.SuspendLayout();
            this.panelPriceAndButtonsOuter.SuspendLayout();
            this.panelMaxSlippage.SuspendLayout();
            this.panelRequestPrice.SuspendLayout();
            this.panelJoinButtons.SuspendLayout();
            this.panelAddRelatedOrders.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelValueDate
            // 
            this.panelValueDate.Controls.Add(this.valueDateSelectorSimple);
            this.panelValueDate.Controls.Add(this.labelValueDate);
            resources.ApplyResources(this.panelValueDate, "panelValueDate");
            this.panelValueDate.Name = "panelValueDate";
            // 
            // valueDateSelectorSimple
            // 
            this.valueDateSelectorSimple.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.valueDateSelectorSimple, "valueDateSelectorSimple");
            this.valueDateSelectorSimple.Name = "valueDateSelectorSimple";
            // 
            // labelValueDate
            // 
            resources.ApplyResources(this.labelValueDate, "labelValueDate");
            this.labelValueDate.Name = "labelValueDate";
            // 
            // panelPriceAndButtonsOuter
            // 
            resources.ApplyResources(this.panelPriceAndButtonsOuter, "panelPriceAndButtonsOuter");
            this.panelPriceAndButtonsOuter.Controls.Add(this.panelMaxSlippage);
            this.panelPriceAndButtonsOuter.Controls.Add(this.panelRequestPrice);
            this.panelPriceAndButtonsOuter.Controls.Add(this.panelPriceButtons);
            this.panelPriceAndButtonsOuter.Controls.Add(this.panelJoinButtons);
            this.panelPriceAndButtonsOuter.Name = "panelPriceAndButtonsOuter";
            // 
            // panelMaxSlippage
            // 
            this.panelMaxSlippage.Controls.Add(this.maxSlippage);
            resources.ApplyResources(this.panelMaxSlippage, "panelMaxSlippage");
            this.panelMaxSlippage.Name = "panelMaxSlippage";
            // 
            // maxSlippage
            // 
            resources.ApplyResources(this.maxSlippage, "maxSlippage");
            this.maxSlippage.BackColor = System.Drawing.Color.Transparent;
            this.maxSlippage.Name = "maxSlippage";
            this.maxSlippage.MaxSlippageFormatWidth = 58;
            // 
            // panelRequestPrice
            // 
            this.panelRequestPrice.Controls.Add(this.buttonRequestPrice);
            resources.ApplyResources(this.panelRequestPrice, "panelRequestPrice");
            this.panelRequestPrice.Name = "panelRequestPrice";
            // 
            // buttonRequestPrice
            // 
            resources.ApplyResources(this.buttonRequestPrice, "buttonRequestPrice");
            this.buttonRequestPrice.Name = "buttonRequestPrice";
            // 
            // panelJoinButtons
            // 
            resources.ApplyResources(this.panelJoinButtons, "panelJoinButtons");
            this.panelJoinButtons.Controls.Add(this.buttonJoinOffer);
            this.panelJoinButtons.Controls.Add(this.buttonJoinBid);
            this.panelJoinButtons.Name = "panelJoinButtons";
            // 
            // buttonJoinOffer
            // 
            resources.ApplyResources(this.buttonJoinOffer, "buttonJoinOffer");
            this.buttonJoinOffer.Name = "buttonJoinOffer";
            // 
            // buttonJoinBid
            // 
            resources.ApplyResources(this.buttonJoinBid, "buttonJoinBid");
            this.buttonJoinBid.Name = "buttonJoinBid";
            // 
            // panelAddRelatedOrders
            // 
            this.panelAddRelatedOrders.Controls.Add(this.checkBoxOpenRelatedOrders);
            resources.ApplyResources(this.panelAddRelatedOrders, "panelAddRelatedOrders");
            this.panelAddRelatedOrders.Name = "panelAddRelatedOrders";
            // 
            // checkBoxOpenRelatedOrders
            // 
            resources.ApplyResources(this.checkBoxOpenRelatedOrders, "checkBoxOpenRelatedOrders");
            this.checkBoxOpenRelatedOrders.Name = "checkBoxOpenRelatedOrders";
            this.checkBoxOpenRelatedOrders.UseVisualStyleBackColor = true;
            // 
            // panelMargin
            // 
            resources.ApplyResources(this.panelMargin, "panelMargin");
            this.panelMargin.Name = "panelMargin";
            this.panelMargin.ToolTipProvider = null;
            // 
            // panelInformation
            // 
            resources.ApplyResources(this.panelInformation, "panelInformation");
            this.panelInformation.Name = "panelInformation";
            this.panelInformation.ToolTipProvider = null;
            // 
            // panelAaopInfo
            // 
            resources.ApplyResources(this.panelAaopInfo, "panelAaopInfo");
            this.panelAaopInfo.Name = "panelAaopInfo";
            this.panelAaopInfo.ToolTipProvider = null;
            // 
            // panelPriceButtons
            // 
            resources.ApplyResources(this.panelPriceButtons, "panelPriceButtons");

            this.panelPriceButtons.Name = "panelPriceButtons";
            this.panelPriceButtons.ToolTipProvider = null;
            // 
            // panelAmount
            // 
            resources.ApplyResources(this.panelAmount, "panelAmount");
            this.panelAmount.Name = "panelAmount";
            // 
            // panelAllocation
            // 
            resources.ApplyResources(this.panelAllocation, "panelAllocation");
            this.panelAllocation.Name = "panelAllocation";
            this.panelAllocation.ToolTipProvider = null;
            // 
            // SpotTradeView
            // 
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panelMargin);
            this.Controls.Add(this.panelInformation);
            this.Controls.Add(this.panelAaopInfo);
            this.Controls.Add(this.panelAddRelatedOrders);
            this.Controls.Add(this.panelValueDate);
            this.Controls.Add(this.panelPriceAndButtonsOuter);
            this.Controls.Add(this.panelAmount);
            this.Controls.Add(this.panelAllocation);
            resources.ApplyResources(this, "$this");
            this.Name = "SpotTradeView";
            this.panelValueDate.ResumeLayout(false);
            this.panelPriceAndButtonsOuter.ResumeLayout(false);
            this.panelPriceAndButtonsOuter.PerformLayout();
            this.panelMaxSlippage.ResumeLayout(false);
            this.panelRequestPrice.ResumeLayout(false);
            this.panelJoinButtons.ResumeLayout(false);
            this.panelAddRelatedOrders.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        event EventHandler ITradeTicketTabView.SizeChanged  
        {
            add 
            {
                SizeChanged += value; 
            }

            remove 
            {
                SizeChanged -= value;
            }
        }

        private System.Windows.Forms.Panel panelValueDate;
        private ValueDateSelectorSimple valueDateSelectorSimple;
        private System.Windows.Forms.Label labelValueDate;
        private System.Windows.Forms.Panel panelPriceAndButtonsOuter;
        private System.Windows.Forms.Panel panelJoinButtons;
        private System.Windows.Forms.Button buttonJoinOffer;
        private System.Windows.Forms.Button buttonJoinBid;
        private TradeButtonsControl panelPriceButtons;
        private MarginPanelControl panelMargin;
        private InformationPanelControl panelInformation;
        private AllocationPanelControl panelAllocation;
        private System.Windows.Forms.CheckBox checkBoxOpenRelatedOrders;
        private MinSizePanel panelAddRelatedOrders;
        private System.Windows.Forms.Panel panelRequestPrice;
        private System.Windows.Forms.Button buttonRequestPrice;
        private AmountPanelControl panelAmount;
        private AaopInfoPanelControl panelAaopInfo;
        private System.Windows.Forms.Panel panelMaxSlippage;
        private MaxSlippageSelector maxSlippage;
    }
}
