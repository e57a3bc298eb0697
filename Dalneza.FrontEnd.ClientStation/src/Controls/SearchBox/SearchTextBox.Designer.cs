namespace Dalneza.FrontEnd.ClientStation.Controls.SearchBox
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
    [DefaultEvent("TextChanged")]
    public class SearchTextBox : SearchTextBoxBase
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private IconButton _resetTextButton;
        private TextBox _searchText;
        private Panel _border;

        public SearchTextBox()
        {
            this.InitializeComponent();
            this.SetupButtons();
            this.SubscribeEvents();
        }

        protected override TextBox SearchText
        {
            get { return this._searchText; }
        }

        internal override IconButton ResetTextButton
        {
            get { return this._resetTextButton; }
        }

        private void BorderPaint(object sender, PaintEventArgs e)
        {
            var border = sender as Panel;
            if (border == null)
            {
                return;
            }

            if (TextBoxRenderer.IsSupported)
            {
                TextBoxRenderer.DrawTextBox(e.Graphics, border.ClientRectangle, TextBoxState.Normal);
            }
            else
            {
                ControlPaint.DrawBorder3D(e.Graphics, border.ClientRectangle, Border3DStyle.Sunken);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchTextBox));
            this._border = new System.Windows.Forms.Panel();
            this._searchText = new System.Windows.Forms.TextBox();
            this._resetTextButton = new IconButton();
            this._border.SuspendLayout();
            this.SuspendLayout();
            // 
            // _border
            // 
            this._border.BackColor = System.Drawing.SystemColors.Window;
            this._border.Controls.Add(this._searchText);
            this._border.Controls.Add(this._resetTextButton);
            resources.ApplyResources(this._border, "_border");
            this._border.Name = "_border";
            this._border.Paint += new System.Windows.Forms.PaintEventHandler(this.BorderPaint);
            // 
            // _searchText
            // 
            this._searchText.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            resources.ApplyResources(this._searchText, "_searchText");
            this._searchText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._searchText.Name = "_searchText";
            // 
            // _resetTextButton
            // 
            resources.ApplyResources(this._resetTextButton, "_resetTextButton");
            this._resetTextButton.BackColor = System.Drawing.SystemColors.Window;
            this._resetTextButton.CausesValidation = false;
            this._resetTextButton.Name = "_resetTextButton";
            // 
            // SearchTextBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this._border);
            resources.ApplyResources(this, "$this");
            this.Name = "SearchTextBox";
            this._border.ResumeLayout(false);
            this._border.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
