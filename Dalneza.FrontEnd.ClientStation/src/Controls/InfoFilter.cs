using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.Utils;
using Dalneza.FrontEnd.ClientStation.Properties;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// A status bar for current filtering situation.
    /// </summary>
    public class InfoFilter : UserControl
    {
        /// <summary>
        /// Long is the starting form; only resizing switches between the two.
        /// </summary>
        enum TextForm { Short = 0, Long = 1 };
        readonly string _filterLongText;
        readonly string _filterShortText;

        /// <summary>
        /// Kept so a resize can rebuild the text in the other form. Zero means plain text was set
        /// and nothing is rebuilt.
        /// </summary>
        long _instrumentCount;
        long _instrumentTotalCount;

        string _longText;
        string _shortText;
        /// <summary>
        /// Measured at the last paint; Resize compares against these, so a switch uses widths from
        /// the previous paint.
        /// </summary>
        SizeF _filterLongTextSize;
        SizeF _filterShortTextSize;
        TextForm _textForm = TextForm.Long;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtFilter;
        private ColorProvider colorProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoFilter"/> class.
        /// </summary>
        public InfoFilter()
        {
            InitializeComponent();

            // By default this control is invisible and it's height equals the one of a text
            // box. Actually this height is important only when it becomes visible.
            Visible = false;
            // The height matters only once the control is shown, and it matches the docked text
            // box.
            Height = txtFilter.Height;

            // Set default texts
            _filterLongText = ClientStation.Strings.FilterLongText2;
            _filterShortText = ClientStation.Strings.FilterShortText2;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the info text.
        /// </summary>
        /// <param name="longText">The long text.</param>
        /// <param name="shortText">The short text.</param>
        public void SetInfoText(string longText, string shortText)
        {
            // Form a new text depending on our length
            if (_textForm == TextForm.Long)
                txtFilter.Text = longText;
            else
                txtFilter.Text = shortText;

            // Plain text shows the bar whenever it is non-empty, whatever the width form.
            if (txtFilter.Text.Length > 0)
                Visible = true;
            else
                Visible = false;

            // We don't use counts so set them to zero:
            _instrumentCount = 0;
            _instrumentTotalCount = 0;
        }

        /// <summary>
        /// Sets the info text.
        /// </summary>
        /// <param name="instrumentShown">The instrument count.</param>
        /// <param name="instrumentTotal">The instrument total count.</param>
        /// <param name="sText">The text template (short variant).</param>
        /// <param name="lText">The text template (long variant).</param>
        public void SetInfoText(long instrumentShown, long instrumentTotal, string sText, string lText)
        {
            // The long and short variation of this text
            _longText = string.Format(lText, instrumentShown, instrumentTotal);
            _shortText = string.Format(sText, instrumentShown, instrumentTotal);

            // Form a new text depending on our length
            if (_textForm == TextForm.Long)
                txtFilter.Text = _longText;
            else
                txtFilter.Text = _shortText;

            // Equal counts, for example 40 of 40, mean nothing is filtered out, so the bar hides.
            if (instrumentTotal != instrumentShown)
            {
                // We are to become visible
                Visible = true;
            }
            else
            {
                // We should disappear (we are not filtering anything actually)
                Visible = false;
            }

            _instrumentCount = instrumentShown;
            _instrumentTotalCount = instrumentTotal;
        }

        /// <summary>
        /// Sets the info text.
        /// </summary>
        /// <param name="instrumentShown">The instrument count.</param>
        /// <param name="instrumentTotal">The instrument total count.</param>
        public void SetInfoText(long instrumentShown, long instrumentTotal)
        {
            // Generate new texts
            _longText = string.Format(_filterLongText, instrumentShown, instrumentTotal);
            _shortText = string.Format(_filterShortText, instrumentShown, instrumentTotal);

            // Set text
            SetInfoText(instrumentShown, instrumentTotal, _shortText, _longText);
        }

        private void UpdateInfoText()
        {
            // This works only if we are visible
            if (Visible && _instrumentCount > 0 && _instrumentTotalCount > 0)
                SetInfoText(_instrumentCount, _instrumentTotalCount, _shortText, _longText);
        }

        private void InfoFilter_Resize(object sender, EventArgs e)
        {
            // Check whether we switch between short and long form
            if (_textForm == TextForm.Long && (int)_filterLongTextSize.Width > Width)
            {
                // Switch into short form
                _textForm = TextForm.Short;
                UpdateInfoText();
            }
            else if (_textForm == TextForm.Short && (int)_filterShortTextSize.Width < Width)
            {
                // Switch into long form
                _textForm = TextForm.Long;
                UpdateInfoText();
            }
        }

        private void InfoFilter_Paint(object sender, PaintEventArgs e)
        {
            // Update the text width in order to do a switch
            _filterLongTextSize = e.Graphics.MeasureString(_longText, Font);
            _filterShortTextSize = e.Graphics.MeasureString(_shortText, Font);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.colorProvider = new ColorProvider(this.components);
            this.SuspendLayout();
            // 
            // txtFilter
            // 
            this.txtFilter.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.txtFilter, ColorType.Informational);
            this.txtFilter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFilter.Location = new System.Drawing.Point(0, 0);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.ReadOnly = true;
            this.txtFilter.Size = new System.Drawing.Size(150, 20);
            this.txtFilter.TabIndex = 0;
            // 
            // InfoFilter
            // 
            this.Controls.Add(this.txtFilter);
            this.Name = "InfoFilter";
            this.Size = new System.Drawing.Size(150, 20);
            this.Resize += new System.EventHandler(this.InfoFilter_Resize);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.InfoFilter_Paint);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
