/*
 * Shows one option expiry date in a top row that spans both columns, with the localized sell and
 * buy captions side by side below it, all in bold. Setting ExpiryDate stores the value and
 * reformats the date label at once. The constructor does not format the initial value, so the
 * label keeps its designer placeholder text until the property is first set. OnPaint draws
 * separator lines at both edges and between the captions.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

using Dalneza.FrontEnd.ClientStation.UI;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// Displays information about an Option expiry date.
    /// This control shows the expiry date and has labels 
    /// above the sell and buy Price tiles.
    /// </summary>
    public class ExpiryDateControl : UserControl
    {
        /// <summary>
        /// Starts at the construction time, but it reaches dateLabel only once the ExpiryDate
        /// setter calls UpdateDate.
        /// </summary>
        private DateTime _expiryDate = DateTime.Now;

        public ExpiryDateControl()
        {
            InitializeComponent();

            // Initialize Sell and Buy labels
            sellLabel.Text = ClientStation.Strings.ActionSell;
            buyLabel.Text = ClientStation.Strings.ActionBuy;

            // Apply bold font to everything
            new FontModifier(this, FontStyle.Bold);
        }

        public DateTime ExpiryDate
        {
            get
            {
                return _expiryDate;
            }

            set
            {
                _expiryDate = value;
                // The label is reformatted on every assignment, even when the value has not
                // changed.
                UpdateDate();
            }
        }

        private void UpdateDate()
        {
            dateLabel.Text = Formatting.FormatDate(CultureInfo.CurrentCulture, _expiryDate, 
                DateTimeFormatFlags.ShortMonthName);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // center of control
            int xCenter = Width / 2;
            // The separators between the captions start at this height, so they cover only the
            // lower half; with Height 34 they run from y 17 to y 32.
            int yCenter = Height / 2;
            int margin = 2;

            // dark right line
            using (Pen lightPen = new Pen(SystemColors.ControlDark))
            {
                e.Graphics.DrawLine(lightPen, Width - 1, margin, Width - 1, Height - margin);

                // dark line between sell and buy labels
                e.Graphics.DrawLine(lightPen, xCenter - 1, yCenter, xCenter - 1, Height - margin);
            }

            // white left line
            using (Pen darkPen = new Pen(Color.White))
            {
                e.Graphics.DrawLine(darkPen, 0, margin, 0, Height - margin);

                // white line between sell and buy labels
                e.Graphics.DrawLine(darkPen, xCenter, yCenter, xCenter, Height - margin);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private void InitializeComponent()
        {
            this.dateLabel = new System.Windows.Forms.Label();
            this.sellLabel = new System.Windows.Forms.Label();
            this.buyLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel.Controls.Add(this.dateLabel, 0, 0);
            tableLayoutPanel.Controls.Add(this.sellLabel, 0, 1);
            tableLayoutPanel.Controls.Add(this.buyLabel, 1, 1);
            tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel.Name = "tableLayoutPanel1";
            tableLayoutPanel.RowCount = 2;
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel.Size = new System.Drawing.Size(137, 34);
            tableLayoutPanel.TabIndex = 0;
            // 
            // dateLabel
            // 
            this.dateLabel.BackColor = System.Drawing.Color.Transparent;
            tableLayoutPanel.SetColumnSpan(this.dateLabel, 2);
            this.dateLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dateLabel.Location = new System.Drawing.Point(3, 0);
            this.dateLabel.Name = "dateLabel";
            this.dateLabel.Size = new System.Drawing.Size(131, 17);
            this.dateLabel.TabIndex = 2;
            this.dateLabel.Text = "xx-xxx-xxxx";
            this.dateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sellLabel
            // 
            this.sellLabel.BackColor = System.Drawing.Color.Transparent;
            this.sellLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sellLabel.Location = new System.Drawing.Point(3, 17);
            this.sellLabel.Margin = new System.Windows.Forms.Padding(0);
            this.sellLabel.Name = "sellLabel";
            this.sellLabel.Size = new System.Drawing.Size(62, 17);
            this.sellLabel.TabIndex = 0;
            this.sellLabel.Text = "Sxxx";
            this.sellLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buyLabel
            // 
            this.buyLabel.BackColor = System.Drawing.Color.Transparent;
            this.buyLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buyLabel.Location = new System.Drawing.Point(71, 17);
            this.buyLabel.Margin = new System.Windows.Forms.Padding(0);
            this.buyLabel.Name = "buyLabel";
            this.buyLabel.Size = new System.Drawing.Size(63, 17);
            this.buyLabel.TabIndex = 1;
            this.buyLabel.Text = "Bxx";
            this.buyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ExpiryDateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(tableLayoutPanel);
            this.Name = "ExpiryDateControl";
            this.Size = new System.Drawing.Size(137, 34);
            tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label dateLabel;
        private System.Windows.Forms.Label sellLabel;
        private System.Windows.Forms.Label buyLabel;
    }
}
