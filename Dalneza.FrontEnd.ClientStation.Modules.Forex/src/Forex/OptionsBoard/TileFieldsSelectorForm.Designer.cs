using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
	partial class TileFieldsSelectorForm
	{
		private IContainer components = null;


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
            this._checkedListBox = new Dalneza.FrontEnd.ClientStation.Controls.CheckedListBoxSelectAll();
            System.Windows.Forms.Button buttonCancel;
            System.Windows.Forms.Button buttonOK;
            System.Windows.Forms.Label label1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.TileFieldsSelectorForm));
            buttonCancel = new System.Windows.Forms.Button();
            buttonOK = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // _checkedListBox
            // 
            resources.ApplyResources(this._checkedListBox, "_checkedListBox");
            this._checkedListBox.Name = "_checkedListBox";
            this._checkedListBox.SelectAllOptionText = null;
            // 
            // TileFieldsSelectorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(label1);
            this.Controls.Add(buttonOK);
            this.Controls.Add(buttonCancel);
            this.Controls.Add(this._checkedListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TileFieldsSelectorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

        private CheckedListBoxSelectAll _checkedListBox;
	}
}
