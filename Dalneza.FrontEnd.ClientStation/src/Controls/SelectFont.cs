/*
 * A fixed-size dialog that hosts a FontSelector between OK and Cancel buttons, which are wired as
 * the accept and cancel buttons, so showing it as a dialog returns OK or Cancel and the caller
 * reads the chosen font through FontSelection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// Summary description for SelectFont.
	/// </summary>
	public class SelectFont : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private Dalneza.FrontEnd.ClientStation.Controls.FontSelector fontSelector;

		public SelectFont()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Hands out the hosted selector itself, so its SelectedFont can be read once the dialog
		/// has closed; the designer starts it at Tahoma 8.25.
		/// </summary>
		public FontSelector FontSelection
		{
			get { return fontSelector; }
		}

		private void SelectFont_Load(object sender, System.EventArgs e)
		{
			// Resets the cursor when the dialog loads, so a wait cursor set before showing it is
			// not kept.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFont));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.fontSelector = new Dalneza.FrontEnd.ClientStation.Controls.FontSelector();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // fontSelector
            // 
            resources.ApplyResources(this.fontSelector, "fontSelector");
            this.fontSelector.Name = "fontSelector";
            this.fontSelector.SelectedFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.fontSelector.UseSpecificFont = false;
            // 
            // SelectFont
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.fontSelector);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectFont";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SelectFont_Load);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
