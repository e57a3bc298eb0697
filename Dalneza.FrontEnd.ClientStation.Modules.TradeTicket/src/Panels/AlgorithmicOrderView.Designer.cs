using Dalneza.FrontEnd.ClientStation.Modules.Panels.Components;
using OrderType = Dalneza.Mits2.Communication.OrderType;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    partial class AlgorithmicOrderView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlgorithmicOrderView));
            this.labelBuySell = new System.Windows.Forms.Label();
            this.buySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
            this.panelPlaceOrder = new System.Windows.Forms.Panel();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.btn_PlaceOrder = new System.Windows.Forms.Button();
            this.btn_Enable = new System.Windows.Forms.Button();
            this.panelBuySell = new System.Windows.Forms.Panel();
            this.panelEntryType = new System.Windows.Forms.Panel();
            this.orderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
            this.labelEntryType = new System.Windows.Forms.Label();
            this.panelInformation = new InformationPanelControl();
            this.panelDarkBlockPosting = new DarkBlockPostingPanelControl();
            this.panelDisplayQuantity = new DisplayQuantityControl();
            this.panelTimeConfiguration = new TimeConfigurationPanelControl();
            this.strategyProviderControl = new StrategyBrokerControl();
            this.panelAmount = new AmountPanelControl();
            this.panelAllocation = new AllocationPanelControl();
            this.panelUrgency = new System.Windows.Forms.Panel();
            this.comboBoxUrgency = new System.Windows.Forms.ComboBox();
            this.labelUrgency = new CheckLabel();
            this.panelMinVolume = new System.Windows.Forms.Panel();
            this.spinMinVolume = new Dalneza.FrontEnd.ClientStation.Controls.NumericSpinControl();
            this.labelMinVolume = new CheckLabel();
            this.panelLimitPrice = new System.Windows.Forms.Panel();
            this.limitPriceControl = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.labelLimitPrice = new System.Windows.Forms.Label();
            this.panelOrderDuration = new System.Windows.Forms.Panel();
            this.labelOrderDuration = new System.Windows.Forms.Label();
            this.orderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
            this.panelMinQuantity = new System.Windows.Forms.Panel();
            this.spinMinQuantity = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.labelMinQuantity = new CheckLabel();
            this.panelVolumeLimit = new System.Windows.Forms.Panel();
            this.labelVolumeLimit = new CheckLabel();
            this.spinVolumeLimit = new Dalneza.FrontEnd.ClientStation.Controls.NumericSpinControl();
            this.panelVolumeRef = new System.Windows.Forms.Panel();
            this.labelVolumeRef = new CheckLabel();
            this.cbVolumeRef = new System.Windows.Forms.ComboBox();
            this.panelIWould = new System.Windows.Forms.Panel();
            this.labelIWould = new CheckLabel();
            this.spinIWould = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.panelDarkPosting = new System.Windows.Forms.Panel();
            this.labelDarkPosting = new CheckLabel();
            this.radioBtnPassive = new System.Windows.Forms.RadioButton();
            this.radioBtnIWould = new System.Windows.Forms.RadioButton();
            this.panelExecutionStyle = new System.Windows.Forms.Panel();
            this.comboBoxExecutionStyle = new System.Windows.Forms.ComboBox();
            this.labelExecutionStyle = new CheckLabel();
            this.panelAlgorithmicOrderControls = new System.Windows.Forms.Panel();
            this.panelPlaceOrder.SuspendLayout();
            this.panelBuySell.SuspendLayout();
            this.panelEntryType.SuspendLayout();
            this.panelUrgency.SuspendLayout();
            this.panelMinVolume.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinMinVolume)).BeginInit();
            this.panelLimitPrice.SuspendLayout();
            this.panelOrderDuration.SuspendLayout();
            this.panelMinQuantity.SuspendLayout();
            this.panelVolumeLimit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinVolumeLimit)).BeginInit();
            this.panelVolumeRef.SuspendLayout();
            this.panelIWould.SuspendLayout();
            this.panelDarkPosting.SuspendLayout();
            this.panelExecutionStyle.SuspendLayout();
            this.panelAlgorithmicOrderControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelBuySell
            // 
            resources.ApplyResources(this.labelBuySell, "labelBuySell");
            this.labelBuySell.Name = "labelBuySell";
            // 
            // buySellSelector
            // 
            resources.ApplyResources(this.buySellSelector, "buySellSelector");
            this.buySellSelector.Name = "buySellSelector";
            // 
            // panelPlaceOrder
            // 
            this.panelPlaceOrder.Controls.Add(this.btn_Cancel);
            this.panelPlaceOrder.Controls.Add(this.btn_PlaceOrder);
            this.panelPlaceOrder.Controls.Add(this.btn_Enable);
            resources.ApplyResources(this.panelPlaceOrder, "panelPlaceOrder");
            this.panelPlaceOrder.Name = "panelPlaceOrder";
            // 
            // btn_Cancel
            // 
            resources.ApplyResources(this.btn_Cancel, "btn_Cancel");
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // btn_PlaceOrder
            // 
            resources.ApplyResources(this.btn_PlaceOrder, "btn_PlaceOrder");
            this.btn_PlaceOrder.Name = "btn_PlaceOrder";
            this.btn_PlaceOrder.UseVisualStyleBackColor = true;
            // 
            // btn_Enable
            // 
            resources.ApplyResources(this.btn_Enable, "btn_Enable");
            this.btn_Enable.Name = "btn_Enable";
            this.btn_Enable.UseVisualStyleBackColor = true;
            // 
            // panelBuySell
            // 
            this.panelBuySell.Controls.Add(this.labelBuySell);
            this.panelBuySell.Controls.Add(this.buySellSelector);
            resources.ApplyResources(this.panelBuySell, "panelBuySell");
            this.panelBuySell.Name = "panelBuySell";
            // 
            // panelEntryType
            // 
            this.panelEntryType.Controls.Add(this.orderTypeSelector);
            this.panelEntryType.Controls.Add(this.labelEntryType);
            resources.ApplyResources(this.panelEntryType, "panelEntryType");
            this.panelEntryType.Name = "panelEntryType";
            // 
            // orderTypeSelector
            // 
            this.orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
            this.orderTypeSelector.Name = "orderTypeSelector";
            // 
            // labelEntryType
            // 
            resources.ApplyResources(this.labelEntryType, "labelEntryType");
            this.labelEntryType.Name = "labelEntryType";
            // 
            // panelInformation
            // 
            resources.ApplyResources(this.panelInformation, "panelInformation");
            this.panelInformation.Name = "panelInformation";
            this.panelInformation.ToolTipProvider = null;
            // 
            // panelDarkBlockPosting
            // 
            resources.ApplyResources(this.panelDarkBlockPosting, "panelDarkBlockPosting");
            this.panelDarkBlockPosting.Name = "panelDarkBlockPosting";
            this.panelDarkBlockPosting.ToolTipProvider = null;
            // 
            // panelDisplayQuantity
            // 
            resources.ApplyResources(this.panelDisplayQuantity, "panelDisplayQuantity");
            this.panelDisplayQuantity.Name = "panelDisplayQuantity";
            this.panelDisplayQuantity.ToolTipProvider = null;
            // 
            // panelTimeConfiguration
            // 
            resources.ApplyResources(this.panelTimeConfiguration, "panelTimeConfiguration");
            this.panelTimeConfiguration.Name = "panelTimeConfiguration";
            this.panelTimeConfiguration.ToolTipProvider = null;
            // 
            // strategyProviderControl
            // 
            resources.ApplyResources(this.strategyProviderControl, "strategyProviderControl");
            this.strategyProviderControl.Name = "strategyProviderControl";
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
            // panelUrgency
            // 
            resources.ApplyResources(this.panelUrgency, "panelUrgency");
            this.panelUrgency.Controls.Add(this.comboBoxUrgency);
            this.panelUrgency.Controls.Add(this.labelUrgency);
            this.panelUrgency.Name = "panelUrgency";
            // 
            // comboBoxUrgency
            // 
            this.comboBoxUrgency.DisplayMember = "Value";
            this.comboBoxUrgency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUrgency.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxUrgency, "comboBoxUrgency");
            this.comboBoxUrgency.Name = "comboBoxUrgency";
            // 
            // labelUrgency
            // 
            resources.ApplyResources(this.labelUrgency, "labelUrgency");
            this.labelUrgency.Name = "labelUrgency";
            this.labelUrgency.TabStop = false;
            // 
            // panelMinVolume
            // 
            resources.ApplyResources(this.panelMinVolume, "panelMinVolume");
            this.panelMinVolume.Controls.Add(this.spinMinVolume);
            this.panelMinVolume.Controls.Add(this.labelMinVolume);
            this.panelMinVolume.Name = "panelMinVolume";
            // 
            // spinMinVolume
            // 
            this.spinMinVolume.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            resources.ApplyResources(this.spinMinVolume, "spinMinVolume");
            this.spinMinVolume.Name = "spinMinVolume";
            this.spinMinVolume.UpdatingText = false;
            // 
            // labelMinVolume
            // 
            resources.ApplyResources(this.labelMinVolume, "labelMinVolume");
            this.labelMinVolume.Name = "labelMinVolume";
            this.labelMinVolume.TabStop = false;
            // 
            // panelLimitPrice
            // 
            resources.ApplyResources(this.panelLimitPrice, "panelLimitPrice");
            this.panelLimitPrice.Controls.Add(this.limitPriceControl);
            this.panelLimitPrice.Controls.Add(this.labelLimitPrice);
            this.panelLimitPrice.Name = "panelLimitPrice";
            // 
            // limitPriceControl
            // 
            this.limitPriceControl.Increment = 1D;
            resources.ApplyResources(this.limitPriceControl, "limitPriceControl");
            this.limitPriceControl.Name = "limitPriceControl";
            this.limitPriceControl.UseRounding = false;
            // 
            // labelLimitPrice
            // 
            resources.ApplyResources(this.labelLimitPrice, "labelLimitPrice");
            this.labelLimitPrice.Name = "labelLimitPrice";
            // 
            // panelOrderDuration
            // 
            resources.ApplyResources(this.panelOrderDuration, "panelOrderDuration");
            this.panelOrderDuration.Controls.Add(this.labelOrderDuration);
            this.panelOrderDuration.Controls.Add(this.orderDurationSelector);
            this.panelOrderDuration.Name = "panelOrderDuration";
            // 
            // labelOrderDuration
            // 
            resources.ApplyResources(this.labelOrderDuration, "labelOrderDuration");
            this.labelOrderDuration.Name = "labelOrderDuration";
            // 
            // orderDurationSelector
            // 
            this.orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.orderDurationSelector.DurationSetByUser = false;
            resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
            this.orderDurationSelector.Name = "orderDurationSelector";
            // 
            // panelMinQuantity
            // 
            resources.ApplyResources(this.panelMinQuantity, "panelMinQuantity");
            this.panelMinQuantity.Controls.Add(this.spinMinQuantity);
            this.panelMinQuantity.Controls.Add(this.labelMinQuantity);
            this.panelMinQuantity.Name = "panelMinQuantity";
            // 
            // spinMinQuantity
            // 
            resources.ApplyResources(this.spinMinQuantity, "spinMinQuantity");
            this.spinMinQuantity.Increment = 1D;
            this.spinMinQuantity.Name = "spinMinQuantity";
            // 
            // labelMinQuantity
            // 
            resources.ApplyResources(this.labelMinQuantity, "labelMinQuantity");
            this.labelMinQuantity.Name = "labelMinQuantity";
            this.labelMinQuantity.TabStop = false;
            // 
            // panelVolumeLimit
            // 
            resources.ApplyResources(this.panelVolumeLimit, "panelVolumeLimit");
            this.panelVolumeLimit.Controls.Add(this.labelVolumeLimit);
            this.panelVolumeLimit.Controls.Add(this.spinVolumeLimit);
            this.panelVolumeLimit.Name = "panelVolumeLimit";
            // 
            // labelVolumeLimit
            // 
            resources.ApplyResources(this.labelVolumeLimit, "labelVolumeLimit");
            this.labelVolumeLimit.Name = "labelVolumeLimit";
            this.labelVolumeLimit.TabStop = false;
            // 
            // spinVolumeLimit
            // 
            this.spinVolumeLimit.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            resources.ApplyResources(this.spinVolumeLimit, "spinVolumeLimit");
            this.spinVolumeLimit.Name = "spinVolumeLimit";
            this.spinVolumeLimit.UpdatingText = false;
            // 
            // panelVolumeRef
            // 
            resources.ApplyResources(this.panelVolumeRef, "panelVolumeRef");
            this.panelVolumeRef.Controls.Add(this.labelVolumeRef);
            this.panelVolumeRef.Controls.Add(this.cbVolumeRef);
            this.panelVolumeRef.Name = "panelVolumeRef";
            // 
            // labelVolumeRef
            // 
            resources.ApplyResources(this.labelVolumeRef, "labelVolumeRef");
            this.labelVolumeRef.Name = "labelVolumeRef";
            this.labelVolumeRef.TabStop = false;
            // 
            // cbVolumeRef
            // 
            this.cbVolumeRef.DisplayMember = "Value";
            this.cbVolumeRef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbVolumeRef.FormattingEnabled = true;
            resources.ApplyResources(this.cbVolumeRef, "cbVolumeRef");
            this.cbVolumeRef.Name = "cbVolumeRef";
            // 
            // panelIWould
            // 
            resources.ApplyResources(this.panelIWould, "panelIWould");
            this.panelIWould.Controls.Add(this.labelIWould);
            this.panelIWould.Controls.Add(this.spinIWould);
            this.panelIWould.Name = "panelIWould";
            // 
            // labelIWould
            // 
            resources.ApplyResources(this.labelIWould, "labelIWould");
            this.labelIWould.Name = "labelIWould";
            this.labelIWould.TabStop = false;
            // 
            // spinIWould
            // 
            this.spinIWould.Increment = 1D;
            resources.ApplyResources(this.spinIWould, "spinIWould");
            this.spinIWould.Name = "spinIWould";
            // 
            // panelDarkPosting
            // 
            this.panelDarkPosting.Controls.Add(this.labelDarkPosting);
            this.panelDarkPosting.Controls.Add(this.radioBtnPassive);
            this.panelDarkPosting.Controls.Add(this.radioBtnIWould);
            resources.ApplyResources(this.panelDarkPosting, "panelDarkPosting");
            this.panelDarkPosting.Name = "panelDarkPosting";
            // 
            // labelDarkPosting
            // 
            resources.ApplyResources(this.labelDarkPosting, "labelDarkPosting");
            this.labelDarkPosting.Name = "labelDarkPosting";
            this.labelDarkPosting.TabStop = false;
            // 
            // radioBtnPassive
            // 
            resources.ApplyResources(this.radioBtnPassive, "radioBtnPassive");
            this.radioBtnPassive.Name = "radioBtnPassive";
            this.radioBtnPassive.TabStop = true;
            this.radioBtnPassive.UseVisualStyleBackColor = true;
            // 
            // radioBtnIWould
            // 
            resources.ApplyResources(this.radioBtnIWould, "radioBtnIWould");
            this.radioBtnIWould.Name = "radioBtnIWould";
            this.radioBtnIWould.TabStop = true;
            this.radioBtnIWould.UseVisualStyleBackColor = true;
            // 
            // panelExecutionStyle
            // 
            resources.ApplyResources(this.panelExecutionStyle, "panelExecutionStyle");
            this.panelExecutionStyle.Controls.Add(this.comboBoxExecutionStyle);
            this.panelExecutionStyle.Controls.Add(this.labelExecutionStyle);
            this.panelExecutionStyle.Name = "panelExecutionStyle";
            // 
            // comboBoxExecutionStyle
            // 
            this.comboBoxExecutionStyle.DisplayMember = "Value";
            this.comboBoxExecutionStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxExecutionStyle.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxExecutionStyle, "comboBoxExecutionStyle");
            this.comboBoxExecutionStyle.Name = "comboBoxExecutionStyle";
            // 
            // labelExecutionStyle
            // 
            resources.ApplyResources(this.labelExecutionStyle, "labelExecutionStyle");
            this.labelExecutionStyle.Name = "labelExecutionStyle";
            this.labelExecutionStyle.TabStop = false;
            // 
            // panelAlgorithmicOrderControls
            // 
            resources.ApplyResources(this.panelAlgorithmicOrderControls, "panelAlgorithmicOrderControls");
            this.panelAlgorithmicOrderControls.Controls.Add(this.panelExecutionStyle);
            this.panelAlgorithmicOrderControls.Controls.Add(this.panelDarkPosting);
            this.panelAlgorithmicOrderControls.Controls.Add(this.panelIWould);
            this.panelAlgorithmicOrderControls.Controls.Add(this.panelVolumeRef);
            this.panelAlgorithmicOrderControls.Controls.Add(this.panelVolumeLimit);
            this.panelAlgorithmicOrderControls.Controls.Add(this.panelMinQuantity);
            this.panelAlgorithmicOrderControls.Controls.Add(this.panelOrderDuration);
            this.panelAlgorithmicOrderControls.Controls.Add(this.panelLimitPrice);
            this.panelAlgorithmicOrderControls.Controls.Add(this.panelMinVolume);
            this.panelAlgorithmicOrderControls.Controls.Add(this.panelUrgency);
            this.panelAlgorithmicOrderControls.Name = "panelAlgorithmicOrderControls";
            // 
            // AlgorithmicOrderView
            // 
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panelPlaceOrder);
            this.Controls.Add(this.panelInformation);
            this.Controls.Add(this.panelDarkBlockPosting);
            this.Controls.Add(this.panelDisplayQuantity);
            this.Controls.Add(this.panelTimeConfiguration);
            this.Controls.Add(this.panelAlgorithmicOrderControls);
            this.Controls.Add(this.panelEntryType);
            this.Controls.Add(this.strategyProviderControl);
            this.Controls.Add(this.panelBuySell);
            this.Controls.Add(this.panelAmount);
            this.Controls.Add(this.panelAllocation);
            resources.ApplyResources(this, "$this");
            this.Name = "AlgorithmicOrderView";
            this.panelPlaceOrder.ResumeLayout(false);
            this.panelBuySell.ResumeLayout(false);
            this.panelEntryType.ResumeLayout(false);
            this.panelUrgency.ResumeLayout(false);
            this.panelMinVolume.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spinMinVolume)).EndInit();
            this.panelLimitPrice.ResumeLayout(false);
            this.panelOrderDuration.ResumeLayout(false);
            this.panelMinQuantity.ResumeLayout(false);
            this.panelVolumeLimit.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spinVolumeLimit)).EndInit();
            this.panelVolumeRef.ResumeLayout(false);
            this.panelIWould.ResumeLayout(false);
            this.panelDarkPosting.ResumeLayout(false);
            this.panelDarkPosting.PerformLayout();
            this.panelExecutionStyle.ResumeLayout(false);
            this.panelAlgorithmicOrderControls.ResumeLayout(false);
            this.panelAlgorithmicOrderControls.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelBuySell;
        private Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector buySellSelector;
        private System.Windows.Forms.Panel panelPlaceOrder;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.Button btn_PlaceOrder;
        private System.Windows.Forms.Button btn_Enable;
        private System.Windows.Forms.Panel panelBuySell;
        private System.Windows.Forms.Panel panelEntryType;
        private System.Windows.Forms.Label labelEntryType;
        private Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector orderTypeSelector;
        private InformationPanelControl panelInformation;


        private DarkBlockPostingPanelControl panelDarkBlockPosting;
        private DisplayQuantityControl panelDisplayQuantity;
        private TimeConfigurationPanelControl panelTimeConfiguration;
        private StrategyBrokerControl strategyProviderControl;
        private AmountPanelControl panelAmount;
        private AllocationPanelControl panelAllocation;
        private System.Windows.Forms.Panel panelUrgency;
        private System.Windows.Forms.ComboBox comboBoxUrgency;
        private CheckLabel labelUrgency;
        private System.Windows.Forms.Panel panelMinVolume;
        private Dalneza.FrontEnd.ClientStation.Controls.NumericSpinControl spinMinVolume;
        private CheckLabel labelMinVolume;
        private System.Windows.Forms.Panel panelLimitPrice;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown limitPriceControl;
        private System.Windows.Forms.Label labelLimitPrice;
        private System.Windows.Forms.Panel panelOrderDuration;
        private System.Windows.Forms.Label labelOrderDuration;
        private Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector orderDurationSelector;
        private System.Windows.Forms.Panel panelMinQuantity;
        private Dalneza.FrontEnd.ClientStation.Controls.AmountSelector spinMinQuantity;
        private CheckLabel labelMinQuantity;
        private System.Windows.Forms.Panel panelVolumeLimit;
        private CheckLabel labelVolumeLimit;
        private Dalneza.FrontEnd.ClientStation.Controls.NumericSpinControl spinVolumeLimit;
        private System.Windows.Forms.Panel panelVolumeRef;
        private CheckLabel labelVolumeRef;
        private System.Windows.Forms.ComboBox cbVolumeRef;
        private System.Windows.Forms.Panel panelIWould;
        private CheckLabel labelIWould;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown spinIWould;
        private System.Windows.Forms.Panel panelDarkPosting;
        private CheckLabel labelDarkPosting;
        private System.Windows.Forms.RadioButton radioBtnPassive;
        private System.Windows.Forms.RadioButton radioBtnIWould;
        private System.Windows.Forms.Panel panelExecutionStyle;
        private System.Windows.Forms.ComboBox comboBoxExecutionStyle;
        private CheckLabel labelExecutionStyle;
        private System.Windows.Forms.Panel panelAlgorithmicOrderControls;
    }
}
