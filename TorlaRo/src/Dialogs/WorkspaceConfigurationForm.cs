/*
 * A dialog for choosing instrument types and one trade region. The caller sets
 * AllowedInstrumentTypes and AllowedTradeRegions before showing it. OnLoad hands the allowed types
 * to the selector and starts it with nothing chosen. It then fills the region combo box, picking a
 * default that matches the current culture, and calls UpdateUI, which enables OK only while some
 * allowed type is selected. When the combo box selection changes, the chosen item is mapped back
 * to a TradeRegion, which the caller reads through SeletedTradeRegion.
 */
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    public class WorkspaceConfigurationForm : Form
    {
        #region Private Data

        /// <summary>
        /// OnLoad copies this to the selector once, so a value set after the form has loaded does
        /// not reach the selector.
        /// </summary>
        private InstrumentTypes _allowedInstrumentTypes;
        /// <summary>
        /// Stays TradeRegion.Unknown unless the combo box handler finds a region whose Id matches
        /// the selected item.
        /// </summary>
        private TradeRegion _selectedTradeRegion;
        private TradeRegionList _tradeRegionList;
        private IContainer components;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Panel panelInformation;
        private Dalneza.FrontEnd.ClientStation.Controls.TradeTypeSelector tradeTypeSelector;
        private System.Windows.Forms.Label lblTradeRegion;
        private System.Windows.Forms.ComboBox comboBoxTradeRegion;
        private System.Windows.Forms.TextBox textBoxTradeRegion;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button buttonSelectAll;
        #endregion

        public WorkspaceConfigurationForm()
        {
            InitializeComponent();
            // Scales the layout by font, against a base character cell of 6 by 13 pixels.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Chooses the default region index in two passes of priority. A full culture match, such
        /// as "de-ch", is tested as a substring of the region's whole CountryCodes string. The
        /// language part alone, "de", must equal one of the semicolon-separated codes. Among
        /// regions of the same kind, the one with the fewest codes wins. With no match at all, the
        /// first region is chosen.
        /// </summary>
        private void PopulateTradeRegions()
        {
            // Assigning SelectedIndex below raises SelectedIndexChanged, and that handler sets the
            // real region.
            _selectedTradeRegion = TradeRegion.Unknown;

            if ( _tradeRegionList != null && _tradeRegionList.Count > 0 )
            {
                string fullLocaleCode = CultureInfo.CurrentCulture
                    .Name.ToLowerInvariant();
                string fallBackLocaleCode = string.Empty;
                // A culture name without a hyphen leaves the fallback code empty.
                int index = fullLocaleCode.IndexOf( "-" );
                if ( index > 0 )
                {
                    fallBackLocaleCode = fullLocaleCode
                        .Substring( 0, index );
                }

                textBoxTradeRegion.Visible = false;
                textBoxTradeRegion.TabStop = false;
                comboBoxTradeRegion.Visible = true;
                comboBoxTradeRegion.BeginUpdate();

                comboBoxTradeRegion.Items.Clear();
                int i = 0;
                int preferIndex = 0;
                int minCountMatch = Int32.MaxValue;
                bool fullMatchFound = false;

                foreach ( TradeRegion region in _tradeRegionList )
                {
                    comboBoxTradeRegion.Items.Add( new SimpleComboItem( region.Name, region.Id ) );

                    // The number of codes is the semicolon count plus one. For example,
                    // "de-de;de-at;de-ch" gives 3.
                    int NumberOfCodesList = region.CountryCodes.Count( c => c == ';' ) + 1;

                    if ( region.CountryCodes.ToLowerInvariant()
                        .Contains( fullLocaleCode ) )
                    {
                        // The check on !fullMatchFound lets the first full match replace an
                        // earlier fallback pick, even one with fewer codes. Take culture "de-ch":
                        // region "de;fr" (2 codes) is picked first as a fallback, then
                        // "de-de;de-at;de-ch" (3 codes) replaces it. A later "de-ch" region (1
                        // code) then replaces that one.
                        if ( ( ( NumberOfCodesList < minCountMatch ) || !fullMatchFound ) )
                        {
                            minCountMatch = NumberOfCodesList;
                            preferIndex = i;
                            fullMatchFound = true;
                        }
                    }
                    else if ( !fullMatchFound )
                    {
                        bool containFallBackCode = region.CountryCodes
                            .ToLowerInvariant().Split(';')
                            .Any( o => o == fallBackLocaleCode );
                        if ( containFallBackCode &&
                            ( NumberOfCodesList < minCountMatch ) )
                        {
                            minCountMatch = NumberOfCodesList;
                            preferIndex = i;
                        }
                    }

                    ++i;
                }

                comboBoxTradeRegion.DisplayMember = "Display";
                comboBoxTradeRegion.ValueMember = "IntData";
                comboBoxTradeRegion.SelectedIndex = preferIndex;
                comboBoxTradeRegion.EndUpdate();
            }
            else
            {
                // With a null or empty list, a read-only text box takes the place of the combo
                // box, and the selection stays TradeRegion.Unknown.
                comboBoxTradeRegion.Visible = false;
                comboBoxTradeRegion.TabStop = false;
                textBoxTradeRegion.Visible = true;

                textBoxTradeRegion.ReadOnly = true;
                textBoxTradeRegion.Text = Strings.TradeRegionSelectionAny;
            }
        }

        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );

            tradeTypeSelector.Related = true;
            tradeTypeSelector.Editable = true;
            tradeTypeSelector.AllowedInstrumentTypes = _allowedInstrumentTypes;
            tradeTypeSelector.SelectedInstrumentTypes = InstrumentTypes.None;
            // Subscribing here keeps the OK and Select All buttons in step with every change to
            // the selection.
            tradeTypeSelector.SelectionChanged += tradeTypeSelector_SelectionChanged;

            // Do not execute this code, when the form is in design mode.
            if ( !DesignMode )
            {
                // Display the application icon.
                this.Icon = global::Dalneza.FrontEnd.ClientStation.ClientStation.Resources.GetApplicationIcon();
            }

            // The selector must be set up before UpdateUI reads its allowed and selected types.
            PopulateTradeRegions();
            UpdateUI();
        }

        private void tradeTypeSelector_SelectionChanged( object sender, EventArgs e )
        {
            UpdateUI();
        }

        /// <summary>
        /// Gets or sets the instrument types that can allowedly
        /// be selected.
        /// </summary>
        public InstrumentTypes AllowedInstrumentTypes
        {
            get
            {
                return _allowedInstrumentTypes;
            }

            set
            {
                _allowedInstrumentTypes = value;
            }
        }

        /// <summary>
        /// Gets or sets the trade regions that are available to be selected.
        /// </summary>
        public TradeRegionList AllowedTradeRegions
        {
            get
            {
                return _tradeRegionList;
            }

            set
            {
                _tradeRegionList = value;
            }
        }

        /// <summary>
        /// Gets the instrument types that were selected.
        /// </summary>
        public InstrumentTypes SelectedInstrumentTypes
        {
            get
            {
                return tradeTypeSelector.SelectedInstrumentTypes;
            }
        }

        /// <summary>
        /// Returns TradeRegion.Unknown when no regions were supplied.
        /// </summary>
        public TradeRegion SeletedTradeRegion
        {
            get
            {
                return _selectedTradeRegion;
            }
        }

        private void UpdateUI()
        {
            // Selected types that lie outside the allowed set do not count. For example, if the
            // allowed set is A|B and only C is selected, the AND is 0 and OK stays disabled.
            buttonOK.Enabled = ( ( tradeTypeSelector.AllowedInstrumentTypes &
                tradeTypeSelector.SelectedInstrumentTypes ) != 0 );
            // Select All is disabled once the selector reports that every item is selected.
            buttonSelectAll.Enabled = !tradeTypeSelector.AreAllSelected();
        }

        private void comboBoxTradeRegion_SelectedIndexChanged( object sender, EventArgs e )
        {
            SimpleComboItem item = (SimpleComboItem)( comboBoxTradeRegion.SelectedItem );
            _selectedTradeRegion = TradeRegion.Unknown;

            // A linear search by Id. If no region matches, the selection stays Unknown.
            foreach ( TradeRegion region in _tradeRegionList )
            {
                if ( region.Id == item.IntData )
                {
                    _selectedTradeRegion = region;
                    return;
                }
            }
        }

        /// <summary>
        /// selects all checkboxes in the tradetypegroup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSelectAll_Click( object sender, EventArgs e )
        {
            this.tradeTypeSelector.CheckAllItems();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( Boolean disposing )
        {
            // Disposes the designer component container only when disposing from managed code.
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Designer-generated layout, whose text and placement come from localized resources. OK
        /// and Cancel set DialogResult and are also the form's Accept and Cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkspaceConfigurationForm));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelHeader = new System.Windows.Forms.Label();
            this.panelInformation = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tradeTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.TradeTypeSelector();
            this.lblTradeRegion = new System.Windows.Forms.Label();
            this.comboBoxTradeRegion = new System.Windows.Forms.ComboBox();
            this.textBoxTradeRegion = new System.Windows.Forms.TextBox();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.panelInformation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelHeader
            // 
            resources.ApplyResources(this.labelHeader, "labelHeader");
            this.labelHeader.BackColor = System.Drawing.Color.Transparent;
            this.labelHeader.Name = "labelHeader";
            // 
            // panelInformation
            // 
            resources.ApplyResources(this.panelInformation, "panelInformation");
            this.panelInformation.BackColor = System.Drawing.SystemColors.Window;
            this.panelInformation.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelInformation.Controls.Add(this.pictureBox1);
            this.panelInformation.Controls.Add(this.labelHeader);
            this.panelInformation.Name = "panelInformation";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // tradeTypeSelector
            // 
            resources.ApplyResources(this.tradeTypeSelector, "tradeTypeSelector");
            this.tradeTypeSelector.Name = "tradeTypeSelector";
            // 
            // lblTradeRegion
            // 
            this.lblTradeRegion.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblTradeRegion, "lblTradeRegion");
            this.lblTradeRegion.Name = "lblTradeRegion";
            // 
            // comboBoxTradeRegion
            // 
            this.comboBoxTradeRegion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTradeRegion.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTradeRegion, "comboBoxTradeRegion");
            this.comboBoxTradeRegion.Name = "comboBoxTradeRegion";
            this.comboBoxTradeRegion.SelectedIndexChanged += new System.EventHandler(this.comboBoxTradeRegion_SelectedIndexChanged);
            // 
            // textBoxTradeRegion
            // 
            this.textBoxTradeRegion.BackColor = System.Drawing.Color.WhiteSmoke;
            this.textBoxTradeRegion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxTradeRegion, "textBoxTradeRegion");
            this.textBoxTradeRegion.Name = "textBoxTradeRegion";
            this.textBoxTradeRegion.ReadOnly = true;
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // WorkspaceConfigurationForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.comboBoxTradeRegion);
            this.Controls.Add(this.lblTradeRegion);
            this.Controls.Add(this.tradeTypeSelector);
            this.Controls.Add(this.panelInformation);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxTradeRegion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WorkspaceConfigurationForm";
            this.ShowInTaskbar = false;
            this.panelInformation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
