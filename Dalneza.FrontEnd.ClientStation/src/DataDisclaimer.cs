/*
 * A dialog that shows a data disclaimer. InitializeComponent builds the logo, a read-only legal
 * text box, a label and a close button; that button is both the accept and the cancel button, so
 * Enter, Escape and clicking it all return DialogResult.Cancel. OnLoad then sets the runtime icon
 * and caption.
 */
#define CODE_ANALYSIS

using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// This attribute is kept only because CODE_ANALYSIS is defined at the top of the file.
	/// </summary>
	[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use if this class prohibits the protected fields to be private")]
	public class DataDisclaimer : Form
	{
		/// <summary>
		/// Default constructor, required by forms representation
		/// </summary>
		public DataDisclaimer()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
		}

		/// <summary>
		/// Called OnLoad 
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			// In the designer these lookups are skipped. At runtime the caption and the label both
			// get the same string, replacing the resource values applied in InitializeComponent.
			if (!this.DesignMode)
			{
				//Set icon 
				this.Icon = ClientStation.Resources.GetApplicationIcon();
				//Text
				this.Text = ClientStation.Strings.DataDisclaimerLabel;
				this.dataDisclaimerLabel.Text = ClientStation.Strings.DataDisclaimerLabel;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// InitializeComponent never assigns components, so this null check stops the call
			// below from throwing.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			// This runs on both the disposing and the finalizer paths, so the form's handle and
			// child controls are always released.
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataDisclaimer));
			this.pictureBoxLogo = new Dalneza.FrontEnd.ClientStation.Controls.ImageControl();
			this.textBoxLegal = new System.Windows.Forms.TextBox();
			this.dataDisclaimerLabel = new System.Windows.Forms.Label();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBoxLogo
			// 
			resources.ApplyResources(this.pictureBoxLogo, "pictureBoxLogo");
			this.pictureBoxLogo.BackColor = System.Drawing.Color.Transparent;
			this.pictureBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLogo.Image")));
			this.pictureBoxLogo.ImageAlignment = System.Drawing.ContentAlignment.MiddleRight;
			this.pictureBoxLogo.Name = "pictureBoxLogo";
			this.pictureBoxLogo.TabStop = false;
			// 
			// textBoxLegal
			// 
			resources.ApplyResources(this.textBoxLegal, "textBoxLegal");
			this.textBoxLegal.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxLegal.Name = "textBoxLegal";
			this.textBoxLegal.ReadOnly = true;
			// 
			// dataDisclaimerLabel
			// 
			resources.ApplyResources(this.dataDisclaimerLabel, "dataDisclaimerLabel");
			this.dataDisclaimerLabel.BackColor = System.Drawing.Color.Transparent;
			this.dataDisclaimerLabel.Name = "dataDisclaimerLabel";
			// 
			// buttonClose
			// 
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.CausesValidation = false;
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Name = "buttonClose";
			this.AcceptButton = this.buttonClose;
			// 
			// DataDisclaimer
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonClose;
			this.Controls.Add(this.textBoxLegal);
			this.Controls.Add(this.pictureBoxLogo);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.dataDisclaimerLabel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataDisclaimer";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Member variables
		/// <summary>
		/// Controls
		/// </summary>
		protected Dalneza.FrontEnd.ClientStation.Controls.ImageControl pictureBoxLogo;
		/// <summary>
		/// Controls
		/// </summary>
		protected System.Windows.Forms.TextBox textBoxLegal;

		/// <summary>
		/// Controls
		/// </summary>
		protected System.Windows.Forms.Button buttonClose;
        /// <summary>
        /// Label for the Data dicalimer form.
        /// </summary>
        protected System.Windows.Forms.Label dataDisclaimerLabel;
		#endregion
	}

}
