/*
 * A user control that lets the user choose between the control's own inherited font and a specific
 * font picked in an embedded FontPicker. Two radio buttons switch the mode and enable or disable
 * the picker. A sample label shows the effective font by name, drawn in that font. User actions in
 * the picker or on the radio buttons refresh the sample and raise SettingChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Controls
{

    [
        // Provide a default event for the control.
        DefaultEvent("SettingChanged"),
        // Provide a default property for the control.
        DefaultProperty("SelectedFont")
    ]
    public class FontSelector : System.Windows.Forms.UserControl
    {
        // Required designer variable.
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Holds the font from the picker or from the SelectedFont setter. It is kept while the
        /// application option is active, so switching back to the specific option shows it again.
        /// </summary>
        private Font _selectedFont = null;

        private System.Windows.Forms.RadioButton rdoApplication;
        private System.Windows.Forms.RadioButton rdoSpecific;
        private System.Windows.Forms.Label lblSampleTitle;
        private System.Windows.Forms.Label lblSample;
        private Dalneza.FrontEnd.ClientStation.Controls.FontPicker fontPicker;

        public FontSelector()
            : base()
        {
            InitializeComponent();
        }

        public event EventHandler SettingChanged;

        public Font SelectedFont
        {
            // A stored font is returned only when the specific option is checked and a font
            // exists; otherwise the result falls back to this control's own Font.
            get
            {
                if (UseSpecificFont && (_selectedFont != null))
                    return _selectedFont;
                else
                    return this.Font;
            }
            set
            {
                // Setting from code refreshes the picker and sample but never raises
                // SettingChanged.
                _selectedFont = value;
                this.SetSelectedFont();
                this.MakeSample();
            }
        }

        public bool UseSpecificFont
        {
            get { return rdoSpecific.Checked; }
            set
            {
                // Both buttons are set explicitly so the pair stays mutually exclusive when
                // changed from code rather than by a click.
                rdoSpecific.Checked = value;
                rdoApplication.Checked = !value;
                this.SetSelectedFont();
                this.MakeSample();
                this.UpdateControls();
            }
        }

        /// <summary>
        /// Applies the current stored font, mode and sample to the child controls once the control
        /// loads.
        /// </summary>
        private void FontSelector_Load(object sender, System.EventArgs e)
        {
            this.SetSelectedFont();
            this.UpdateControls();
            this.MakeSample();
        }

        private void SetSelectedFont()
        {
            if (_selectedFont != null)
            {
                this.fontPicker.SelectedFont = _selectedFont;
            }
        }

        private void MakeSample()
        {
            // Reads SelectedFont, so the sample shows the inherited font whenever the application
            // option is chosen or nothing has been picked yet.
            this.lblSample.Font = this.SelectedFont;
            this.lblSample.Text = this.SelectedFont.Name;
        }

        private void UpdateControls()
        {
            this.fontPicker.Enabled = rdoSpecific.Checked;
        }

        private void OnSettingsChanged()
        {
            EventsHandlerExtensions.SafeInvoke(SettingChanged, this, EventArgs.Empty);
        }

        private void fontPicker_SelectedFontChanged(object sender, EventArgs e)
        {
            this._selectedFont = fontPicker.SelectedFont;
            this.MakeSample();
            this.OnSettingsChanged();
        }

        /// <summary>
        /// Shared by both radio buttons; a radio button checks itself before raising Click, so
        /// UpdateControls already sees the new choice.
        /// </summary>
        private void rdo_Click(object sender, EventArgs e)
        {
            this.UpdateControls();
            this.MakeSample();
            this.OnSettingsChanged();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dalneza.FrontEnd.ClientStation.Controls.FontSelector));
            this.rdoApplication = new System.Windows.Forms.RadioButton();
            this.rdoSpecific = new System.Windows.Forms.RadioButton();
            this.lblSampleTitle = new System.Windows.Forms.Label();
            this.lblSample = new System.Windows.Forms.Label();
            this.fontPicker = new Dalneza.FrontEnd.ClientStation.Controls.FontPicker();
            this.SuspendLayout();
            // 
            // rdoApplication
            // 
            this.rdoApplication.BackColor = System.Drawing.SystemColors.Control;
            this.rdoApplication.Checked = true;
            resources.ApplyResources(this.rdoApplication, "rdoApplication");
            this.rdoApplication.Name = "rdoApplication";
            this.rdoApplication.TabStop = true;
            this.rdoApplication.UseVisualStyleBackColor = false;
            this.rdoApplication.Click += new System.EventHandler(this.rdo_Click);
            // 
            // rdoSpecific
            // 
            this.rdoSpecific.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.rdoSpecific, "rdoSpecific");
            this.rdoSpecific.Name = "rdoSpecific";
            this.rdoSpecific.UseVisualStyleBackColor = false;
            this.rdoSpecific.Click += new System.EventHandler(this.rdo_Click);
            // 
            // lblSampleTitle
            // 
            resources.ApplyResources(this.lblSampleTitle, "lblSampleTitle");
            this.lblSampleTitle.Name = "lblSampleTitle";
            // 
            // lblSample
            // 
            this.lblSample.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblSample, "lblSample");
            this.lblSample.Name = "lblSample";
            // 
            // fontPicker
            // 
            resources.ApplyResources(this.fontPicker, "fontPicker");
            this.fontPicker.Name = "fontPicker";
            this.fontPicker.SelectedFont = null;
            this.fontPicker.SelectedFontChanged += new System.EventHandler(this.fontPicker_SelectedFontChanged);
            // 
            // FontSelector
            // 
            this.Controls.Add(this.fontPicker);
            this.Controls.Add(this.lblSample);
            this.Controls.Add(this.lblSampleTitle);
            this.Controls.Add(this.rdoSpecific);
            this.Controls.Add(this.rdoApplication);
            this.Name = "FontSelector";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.FontSelector_Load);
            this.ResumeLayout(false);

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            
            base.Dispose(disposing);
        }

    }
}
