using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.InformationDetails
{
    /// <summary>
    /// This is one label and value row. The label is painted directly, or drawn by a LinkLabel in
    /// link mode, and the value sits in a read-only borderless TextBox. The row switches between a
    /// side-by-side layout and a stacked two-line layout to fit its width.
    /// </summary>
    public class RowDetailsControl : UserControl
    {
        #region Private Fields

        private string _label;
        private string _value;
        private bool _singleLine = true;
        private bool _linkMode;
        private LinkLabel _linkLabel;
        private bool _forceLayoutRefresh;
        private ToolTip _tooltip;
        private string _tooltipText;

        #endregion

        private readonly IContainer components = null;

        #region Constructor and Dispose

        public RowDetailsControl()
        {
            InitializeComponent();
            // This forces the first SetLayout call to apply a layout even though _singleLine
            // already defaults to true.
            _forceLayoutRefresh = true;
            textBoxValue.DoubleClick += ValueDoubleClicked;
        }

        #endregion

        #region Events

        private void ValueDoubleClicked(object sender, EventArgs e)
        {
            // Double-clicks on the value TextBox are re-raised as this row's DoubleClick, which is
            // what the parent panel listens to.
            OnDoubleClick(e);
        }

        private void LabelLinkClicked(object sender, EventArgs e)
        {
            OnClick(e);
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Sets the value that is shown in the textbox.
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(string value)
        {
            // Unchanged values skip the text reset and relayout. Comparison uses the caller's
            // value, so passing empty again after an empty value still reaches the "-"
            // substitution.
            if (value == _value)
            {
                return;
            }

            if (value != null && value.Equals(String.Empty))
            {
                // Empty text displays "-". A null value is stored as null.
                value = "-";
            }

            _value = value;

            UpdateTextbox(textBoxValue, _value);
        }

        /// <summary>
        ///     Sets the label of the RowDetail control.
        ///     If a long name is added to the label textbox, then re-layout the box for single/multi line view.
        /// </summary>
        /// <param name="label">The string required to be a label</param>
        public void SetLabel(string label)
        {
            if (label == _label)
            {
                return;
            }

            _label = label;

            if (_linkMode)
            {
                _linkLabel.Text = _label;
            }

            // Only a flag is set here; the new label takes effect in the layout at the next
            // SetValue or RefreshLayout.
            _forceLayoutRefresh = true;
        }

        /// <summary>
        ///     Switches from drawing the label as a text box (the default) to drawing it as a link label, and attaching the
        ///     relevant events.
        /// </summary>
        /// <remarks>
        ///     This exists only to mimic the old behaviour of the EstCfd Price link label on the CFD Deal Ticket.
        /// </remarks>
        public void MakeLabelALinkLabel()
        {
            // Link mode is one-way and cannot be undone. Repeat calls are ignored so only one
            // LinkLabel and one handler are ever attached.
            if (_linkMode)
            {
                return;
            }

            _linkMode = true;
            _linkLabel = new LinkLabel { Margin = new Padding(0) };
            _linkLabel.Text = _label;
            // The -3 offset lines the link text up with the painted label position used in
            // OnPaint.
            _linkLabel.Location = new Point(ClientRectangle.X + Padding.Left - 3, ClientRectangle.Y);
            _linkLabel.Size = new Size(ClientRectangle.Width - Padding.Left + 3, ClientRectangle.Height);
            _linkLabel.LinkClicked += LabelLinkClicked;
            Controls.Add(_linkLabel);
        }

        public void SetToolTipProvider(ToolTip value)
        {
            _tooltip = value;
            if (_tooltip != null)
            {
                // Any tooltip text set before the provider arrived is applied now.
                UIHelper.SetToolTip(_tooltip, textBoxValue, _tooltipText);
            }
        }

        public void SetToolTip(string value)
        {
            _tooltipText = value;
            UIHelper.SetToolTip(_tooltip, textBoxValue, value);
        }

        /// <summary>
        ///     Call when the panel is resized.
        ///     Refresh the layout according to the new size.
        /// </summary>
        public void RefreshLayout()
        {
            _forceLayoutRefresh = true;
            SetLayout();
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     Updates a single-line textbox AND retrieves the previous state (selection position).
        /// </summary>
        /// <param name="textBox">The instance of a single-line textbox</param>
        /// <param name="text">The text to refresh in the textbox</param>
        private void UpdateTextbox(TextBox textBox, string text)
        {
            // save current settings
            int start = textBox.SelectionStart;
            // The selection is saved so that replacing the text during a live update does not move
            // a user's selection in the read-only box.
            int length = textBox.SelectionLength;

            // update txt box
            textBox.Text = text;
            SetLayout();

            // restore saved settings
            textBox.Select(start, length);
        }

        /// <summary>
        ///     Adjusts the layout according to the sizes of the text in the label and the value.
        /// </summary>
        /// <remarks>
        ///     Only resets the layout when something has changed.  Checks are done within the method.
        /// </remarks>
        private void SetLayout()
        {
            var lblSize = TextRenderer.MeasureText(_label, Font);
            var txtSize = TextRenderer.MeasureText(_value, textBoxValue.Font);

            const int space = 5;
            // The row fits on one line when the label width plus the value width plus 14 of
            // horizontal padding plus a 5-pixel gap is no more than the row width. For example,
            // 100 + 200 + 14 + 5 = 319 fits in the default 352.
            bool result = lblSize.Width + txtSize.Width + Padding.Horizontal + space <= this.Width;

            // A layout is applied only on a switch between single and stacked modes, or when
            // forced. Width changes within the same mode leave positions as they are.
            if (result && (!_singleLine || _forceLayoutRefresh)) // check if changed layout setting
            {
                textBoxValue.Width = this.Width - lblSize.Width - Padding.Horizontal - space;
                textBoxValue.Location = new Point(Padding.Left + lblSize.Width + space, 0);

                this.Height = Math.Max(lblSize.Height, txtSize.Height) + Padding.Vertical;

                _singleLine = true;
                _forceLayoutRefresh = false;
            }
            else if (!result && _singleLine || _forceLayoutRefresh) // check if changed layout setting
            {
                textBoxValue.Width = this.Width - Padding.Horizontal;
                // In stacked mode the value is placed below the label, offset by the TextBox's
                // current height plus the top padding.
                textBoxValue.Location = new Point(Padding.Left, textBoxValue.Height + Padding.Top);

                this.Height = lblSize.Height + txtSize.Height + Padding.Vertical;

                // If the value alone is wider than the row, the TextBox becomes multiline at two
                // text lines high and the row grows by one line. Multiline is never switched back
                // off.
                if (txtSize.Width + Padding.Horizontal > this.Width)
                {
                    textBoxValue.Multiline = true;
                    textBoxValue.Height = txtSize.Height * 2 + Padding.Top;
                    this.Height += txtSize.Height;
                }

                _singleLine = false;
                _forceLayoutRefresh = false;
            }

            if (_linkMode)
            {
                _linkLabel.Location = new Point(ClientRectangle.X + Padding.Left - 3, ClientRectangle.Y);
                _linkLabel.Size = new Size(ClientRectangle.Width - Padding.Left + 3, ClientRectangle.Height);
            }
        }

        #endregion

        #region Graphics Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                textBoxValue.DoubleClick -= ValueDoubleClicked;
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///     Called by the inherited Paint event
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // In link mode the LinkLabel draws the label, so painting it here as well would draw
            // the text twice.
            if (_linkMode)
            {
                return;
            }

            // Link label does not need following bit, it has it's own painter.
            var clientRect = new Rectangle(ClientRectangle.X + Padding.Left,
                ClientRectangle.Y,
                ClientRectangle.Width - Padding.Left,
                ClientRectangle.Height);

            TextRenderer.DrawText(e.Graphics, _label, Font, clientRect, ForeColor,
                TextFormatFlags.NoPadding);
            base.OnPaint(e);
        }
        #endregion

        private TextBox textBoxValue;

        private void InitializeComponent()
        {
            this.textBoxValue = new System.Windows.Forms.TextBox();
            this.SuspendLayout();

            this.textBoxValue.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxValue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textBoxValue.Location = new System.Drawing.Point(176, 0);
            this.textBoxValue.Margin = new System.Windows.Forms.Padding(0);
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.ReadOnly = true;
            this.textBoxValue.Size = new System.Drawing.Size(176, 13);
            this.textBoxValue.TabIndex = 1;
            this.textBoxValue.Text = "-";
            this.textBoxValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.textBoxValue);
            this.Padding = new System.Windows.Forms.Padding(7, 1, 7, 1);
            this.Name = "RowDetailsControl";
            this.Size = new System.Drawing.Size(352, 13);

            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
