using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
	partial class OptionTileGridControl
	{
		private IContainer components = null;
		private SimpleScrollingPanel _tilePanel;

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
			this._tilePanel = new SimpleScrollingPanel();
			this.SuspendLayout();
			// 
			// _tilePanel
			// 
			this._tilePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tilePanel.Location = new System.Drawing.Point(0, 0);
			this._tilePanel.Name = "_tilePanel";
			this._tilePanel.Size = new System.Drawing.Size(416, 394);
			this._tilePanel.TabIndex = 0;
			// 
			// OptionTileGridControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._tilePanel);
			this.Name = "OptionTileGridControl";
			this.Size = new System.Drawing.Size(416, 394);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
