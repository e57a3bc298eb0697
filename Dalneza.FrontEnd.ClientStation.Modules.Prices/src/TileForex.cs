/*
 * Shows a forex instrument on a price-list tile by adding a cross selector control on top of the
 * shared forex tile. When the user picks an instrument in the selector, the pick is passed on to
 * the base class's selection handling. When the tile itself pushes an instrument into the selector
 * through SelectedInstrument, that pick is not passed on. On load the selector is bound to the
 * shell's instrument list and edit mode, and the first instrument set can narrow the selector's
 * instrument type. Dragging from the selector carries the tile object itself as the drag data.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary> This class represents a Forex instrument in the Price List. </summary>
    [Serializable]
    [System.ComponentModel.DefaultEvent("InstrumentChanged")]
    public class TileForex : TileForexBase
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use of this field prohibits the protected field to be private")]
        protected ForexCrossSelector instrumentSelector;
        /// <summary>
        /// Makes the selector's instrument type get taken from an incoming instrument at most once
        /// for the life of the tile.
        /// </summary>
        private bool _hasInstrumentTypeBeenSelected;
        private readonly IInstrumentStateProvider _stateProvider;
        /// <summary>
        /// True only while the SelectedInstrument setter runs. InstrumentSelected uses it to ignore
        /// selection events caused by that programmatic write.
        /// </summary>
        private bool _isSettingInstrument;
        private System.ComponentModel.IContainer components;

        #region Construction

        /// <summary>
        /// Passes a null shell, state provider, client information and host to the public
        /// constructor, with all display flags off.
        /// </summary>
        private TileForex()
            : this(null, false, false, false, null, null, null)
        {
        }

        public TileForex(IShellMethods shell, bool showNetPosition, bool showHighLowPrices, bool showSelection,
                         IInstrumentStateProvider stateProvider, IClientInformation clientInformation,
                         IViewModelDisplayHost host)
            : base(shell, showNetPosition, showHighLowPrices, showSelection, clientInformation, host)
        {
            // Must run before the subscription below, because instrumentSelector is only created
            // inside InitializeComponent; subscribing first would throw a NullReferenceException.
            InitializeComponent();
            instrumentSelector.InstrumentSelected += InstrumentSelected;
            _stateProvider = stateProvider;
        }
        #endregion Construction

        #region Debugging Support
        [Conditional("DEBUG")]
        private void DebugPrint(string name, object variable)
        {
        }

        [Conditional("DEBUG")]
        private void DebugPrint(string text)
        {
        }
        #endregion // Debugging Support

        protected override InstrumentData SelectedInstrument
        {
            get { return instrumentSelector.SelectedInstrumentData; }
            set
            {
                // The finally block clears the flag even if the selector throws. Without it the
                // flag would stay set and every later user selection would be ignored.
                try
                {
                    _isSettingInstrument = true;
                    instrumentSelector.SetSelectedInstrumentData(value);
                }
                finally
                {
                    _isSettingInstrument = false;
                }
            }
        }

        protected override void InstrumentSelected(object sender, EventArgs args)
        {
            // Drops events raised while the setter is writing to the selector, so a programmatic
            // set does not loop back into base instrument selection.
            if (!_isSettingInstrument)
            {
                base.InstrumentSelected(sender, args);
            }
        }

        protected override void SetInstrumentInternal(PriceListInstrument newInstrument)
        {
            // All four conditions must hold: this is the first time, the selector's type is still
            // Unknown, and the instrument and its data are present. A null instrument or null data
            // skips this step but still reaches the base call.
            if (!_hasInstrumentTypeBeenSelected &&
                instrumentSelector.InstrumentTypes == InstrumentTypes.Unknown &&
                newInstrument != null && newInstrument.InstrumentData != null)
            {
                instrumentSelector.InstrumentTypes = newInstrument.InstrumentData.Type;
                _hasInstrumentTypeBeenSelected = true;
            }
            base.SetInstrumentInternal(newInstrument);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Skipped in the designer and when the tile was built without a shell, as the
            // parameterless constructor does. The selector is initialized before base.OnLoad runs.
            if (!DesignMode && Shell != null)
            {
                instrumentSelector.Initialize(Shell, _stateProvider, Shell.Instruments,
                    ForexOptionStrategyTypes.Unknown, Shell.EditMode);
            }

            base.OnLoad(e);
        }
        protected virtual void InstrumentSelector_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            OnQueryContinueDrag(e);
        }

        protected virtual void InstrumentSelector_BeforeDragAndDrop(object sender, BeforeDragAndDropEventArgs e)
        {
            // Allows either copy or move, and stores this tile as the drag data, so a drop target
            // receives the TileForex instance.
            e.DragDropEffects = DragDropEffects.Copy | DragDropEffects.Move;
            e.DataObject.SetData(this);
        }

        protected override void UpdateTooltips()
        {
            base.UpdateTooltips();
            // Runs after the base update, so the selector gets the same tooltip provider the base
            // has just prepared.
            if (!DesignMode)
                instrumentSelector.ToolTipProvider = ToolTipProvider;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TileForex));
            this.instrumentSelector = new ForexCrossSelector();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // txtInfo
            // 
            this.colorProvider.SetBackColorType(this.txtInfo, ColorType.TabBackground);
            // 
            // speedAmount
            // 
            this.speedAmount.AmountValueFormat = Dalneza.Mits2.Communication.Clients.AmountInputFormat.WholeAmount;
            this.speedAmount.Increment = 0;
            // 
            // lblAmount
            // 
            resources.ApplyResources(this.lblAmount, "lblAmount");
            // 
            // instrumentSelector
            // 
            this.instrumentSelector.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
            this.instrumentSelector.InstrumentTypes = Dalneza.Mits2.Communication.InstrumentTypes.FxSpot;
            this.instrumentSelector.Name = "instrumentSelector";
            this.instrumentSelector.ShowDialogButton = false;
            this.instrumentSelector.BeforeDragAndDrop += InstrumentSelector_BeforeDragAndDrop;
            this.instrumentSelector.QueryContinueDrag += InstrumentSelector_QueryContinueDrag;
            // 
            // TileForex
            // 
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.instrumentSelector);
            this.Name = "TileForex";
            this.Controls.SetChildIndex(this.maxSlippageSelector, 0);
            this.Controls.SetChildIndex(this.instrumentSelector, 0);
            this.Controls.SetChildIndex(this.btnClose, 0);
            this.Controls.SetChildIndex(this.priceBid, 0);
            this.Controls.SetChildIndex(this.priceAsk, 0);
            this.Controls.SetChildIndex(this.spreadLabel, 0);
            this.Controls.SetChildIndex(this.lblForwardDate, 0);
            this.Controls.SetChildIndex(this.valueDateSelector, 0);
            this.Controls.SetChildIndex(this.lblAmount, 0);
            this.Controls.SetChildIndex(this.speedAmount, 0);
            this.Controls.SetChildIndex(this.txtInfo, 0);
            this.Controls.SetChildIndex(this.txtHighLow, 0);
            this.Controls.SetChildIndex(this.txtForwardSpot, 0);
            this.Controls.SetChildIndex(this.txtForwardSwap, 0);
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
