namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    partial class FilterAndHighlightControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Dalneza.FrontEnd.ClientStation.Controls.Grid.View.IconButton _resetTextButton;
        private Dalneza.FrontEnd.ClientStation.Controls.Grid.View.IconButton _filterEnabledButton;
        private System.Windows.Forms.TextBox _searchText;
        private System.Windows.Forms.Panel _border;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterAndHighlightControl));
            this._border = new System.Windows.Forms.Panel();
            this._searchText = new System.Windows.Forms.TextBox();
            this._filterEnabledButton = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.IconButton();
            this._resetTextButton = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.IconButton();
            this._border.SuspendLayout();
            this.SuspendLayout();
            // 
            // _border
            // 
            this._border.BackColor = System.Drawing.SystemColors.Window;
            this._border.Controls.Add(this._searchText);
            this._border.Controls.Add(this._filterEnabledButton);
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
            // _filterEnabledButton
            // 
            resources.ApplyResources(this._filterEnabledButton, "_filterEnabledButton");
            this._filterEnabledButton.BackColor = System.Drawing.SystemColors.Window;
            this._filterEnabledButton.CausesValidation = false;
            this._filterEnabledButton.Name = "_filterEnabledButton";
            this._filterEnabledButton.Click += new System.EventHandler(this.Filter_Click);
            this._filterEnabledButton.Leave += new System.EventHandler(this.Filter_Leave);
            this._filterEnabledButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Filter_MouseDown);
            this._filterEnabledButton.MouseEnter += new System.EventHandler(this.Filter_Enter);
            this._filterEnabledButton.MouseLeave += new System.EventHandler(this.Filter_Leave);
            this._filterEnabledButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Filter_MouseUp);
            // 
            // _resetTextButton
            // 
            resources.ApplyResources(this._resetTextButton, "_resetTextButton");
            this._resetTextButton.BackColor = System.Drawing.SystemColors.Window;
            this._resetTextButton.CausesValidation = false;
            this._resetTextButton.Name = "_resetTextButton";
            // 
            // FilterAndHighlightControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this._border);
            resources.ApplyResources(this, "$this");
            this.Name = "FilterAndHighlightControl";
            this._border.ResumeLayout(false);
            this._border.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
