namespace Dalneza.FrontEnd.ClientStation.Controls
{
    partial class MultiLanguageTextBox
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.ComboBox comboBoxLanguageCode;
        private System.Windows.Forms.Panel panelTextBox;
        private System.Windows.Forms.Panel panelComboBox;
        private System.Windows.Forms.Panel panelMargin;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.textBox = new System.Windows.Forms.TextBox();
            this.comboBoxLanguageCode = new System.Windows.Forms.ComboBox();
            this.panelTextBox = new System.Windows.Forms.Panel();
            this.panelComboBox = new System.Windows.Forms.Panel();
            this.panelMargin = new System.Windows.Forms.Panel();
            this.panelTextBox.SuspendLayout();
            this.panelComboBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Location = new System.Drawing.Point( 0, 0 );
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.textBox.Size = new System.Drawing.Size( 84, 21 );
            this.textBox.TabIndex = 0;
            this.textBox.TextChanged += new System.EventHandler( this.textBox_TextChanged );
            // 
            // comboBoxLanguageCode
            // 
            this.comboBoxLanguageCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxLanguageCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLanguageCode.FormattingEnabled = true;
            this.comboBoxLanguageCode.Location = new System.Drawing.Point( 6, 0 );
            this.comboBoxLanguageCode.Name = "comboBoxLanguageCode";
            this.comboBoxLanguageCode.Size = new System.Drawing.Size( 45, 21 );
            this.comboBoxLanguageCode.TabIndex = 1;
            this.comboBoxLanguageCode.SelectedIndexChanged += new System.EventHandler( this.comboBoxLanguageCode_SelectedIndexChanged );
            // 
            // panelTextBox
            // 
            this.panelTextBox.Controls.Add( this.textBox );
            this.panelTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTextBox.Location = new System.Drawing.Point( 0, 0 );
            this.panelTextBox.Name = "panelTextBox";
            this.panelTextBox.Size = new System.Drawing.Size( 84, 21 );
            this.panelTextBox.TabIndex = 2;
            // 
            // panelComboBox
            // 
            this.panelComboBox.Controls.Add( this.comboBoxLanguageCode );
            this.panelComboBox.Controls.Add( this.panelMargin );
            this.panelComboBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelComboBox.Location = new System.Drawing.Point( 84, 0 );
            this.panelComboBox.Name = "panelComboBox";
            this.panelComboBox.Size = new System.Drawing.Size( 51, 21 );
            this.panelComboBox.TabIndex = 3;
            // 
            // panelMargin
            // 
            this.panelMargin.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelMargin.Location = new System.Drawing.Point( 0, 0 );
            this.panelMargin.Name = "panelMargin";
            this.panelMargin.Size = new System.Drawing.Size( 6, 21 );
            this.panelMargin.TabIndex = 1;
            // 
            // MultiLanguageTextBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.panelTextBox );
            this.Controls.Add( this.panelComboBox );
            this.Name = "MultiLanguageTextBox";
            this.Size = new System.Drawing.Size( 135, 21 );
            this.panelTextBox.ResumeLayout( false );
            this.panelTextBox.PerformLayout();
            this.panelComboBox.ResumeLayout( false );
            this.ResumeLayout( false );

        }

        #endregion
    }
}
