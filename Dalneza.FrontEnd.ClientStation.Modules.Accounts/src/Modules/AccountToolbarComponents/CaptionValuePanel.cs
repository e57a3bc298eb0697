/*
 * User control that pairs a left-aligned caption label with a right-aligned value label in a
 * one-row, two-column table. Its four properties forward straight to the labels' text and fore
 * color, so every assignment shows immediately. The control, the table and both labels size to
 * their content, with each label at least 50 by 26 pixels, and the background is transparent.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents
{
    public partial class CaptionValuePanel : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Label labelValue;
        private TableLayoutPanel tblLayout;
        private Label labelCaption;

        public CaptionValuePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marked Localizable so the designer stores the caption in each form's resources, which is
        /// how AccountValueInfoForm gets its captions.
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Localizable(true)]
        [System.ComponentModel.DefaultValue("")]
        public string Caption
        {
            get { return labelCaption.Text; }
            set { labelCaption.Text = value; }
        }

        /// <summary>
        /// Holds already formatted text. The panel does no number formatting of its own.
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Localizable(true)]
        [System.ComponentModel.DefaultValue("")]
        public string Value
        {
            get { return labelValue.Text; }
            set { labelValue.Text = value; }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(typeof(Color), "ControlText")]
        public Color CaptionForeColor
        {
            get { return labelCaption.ForeColor; }
            set { labelCaption.ForeColor = value; }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(typeof(Color), "ControlText")]
        public Color ValueForeColor
        {
            get { return labelValue.ForeColor; }
            set { labelValue.ForeColor = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two column styles use the default auto-size type, so each column takes the width of
        /// its label. Zero margins keep adjacent panels flush.
        /// </summary>
        private void InitializeComponent()
        {
            labelValue = new Label();
            tblLayout = new TableLayoutPanel();
            labelCaption = new Label();
            tblLayout.SuspendLayout();
            SuspendLayout();

            labelValue.AutoSize = true;
            labelValue.Dock = DockStyle.Fill;
            labelValue.Location = new Point(50, 0);
            labelValue.Margin = new Padding(0);
            labelValue.MinimumSize = new Size(50, 26);
            labelValue.Name = "labelValue";
            labelValue.Size = new Size(50, 26);
            labelValue.TabIndex = 1;
            labelValue.TextAlign = ContentAlignment.MiddleRight;

            tblLayout.AutoSize = true;
            tblLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tblLayout.ColumnCount = 2;
            tblLayout.ColumnStyles.Add(new ColumnStyle());
            tblLayout.ColumnStyles.Add(new ColumnStyle());
            tblLayout.Controls.Add(labelCaption, 0, 0);
            tblLayout.Controls.Add(labelValue, 1, 0);
            tblLayout.Dock = DockStyle.Fill;
            tblLayout.Location = new Point(0, 0);
            tblLayout.Name = "tblLayout";
            tblLayout.RowCount = 1;
            tblLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tblLayout.Size = new Size(100, 26);
            tblLayout.TabIndex = 2;

            labelCaption.AutoSize = true;
            labelCaption.Dock = DockStyle.Fill;
            labelCaption.Location = new Point(0, 0);
            labelCaption.Margin = new Padding(0);
            labelCaption.MinimumSize = new Size(50, 26);
            labelCaption.Name = "labelCaption";
            labelCaption.Size = new Size(50, 26);
            labelCaption.TabIndex = 0;
            labelCaption.TextAlign = ContentAlignment.MiddleLeft;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = Color.Transparent;
            Controls.Add(tblLayout);
            Margin = new Padding(0);
            Name = "CaptionValuePanel";
            Size = new Size(100, 26);
            tblLayout.ResumeLayout(false);
            tblLayout.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
