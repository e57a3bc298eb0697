/*
 * Dialog that asks whether to save the workspace, with Yes, No and Cancel buttons whose
 * DialogResult values close it. Choosing Yes with the check box ticked makes the shell settings
 * save the workspace on exit and stop asking. Setting CanCancel to false before showing disables
 * Cancel and blocks any close that would report Cancel. The form registers with the shell for help
 * when constructed and unregisters when disposed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Application = System.Windows.Forms.Application;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
	/// <summary>
	/// Asks the user whether the workspace should be saved.
	/// </summary>
	public class SaveWorkspaceForm : Form
	{
		private readonly IShell _shell;
        private readonly IShellSettings _shellSettings;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private CheckBox chkWorkspace;
		private Label lblText;
		private Button btnYes;
		private Button btnNo;
		private PictureBox picQuestion;
		private Button btnCancel;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();

			// Undoes the SetHelpRequested registration made in the constructor, whether or not
			// disposing is true.
			if (_shell != null)
			{
				_shell.RemoveHelpRequested(this);
			}

			base.Dispose( disposing );
		}

        /// <summary>
        /// When false, the Load handler disables the Cancel button and the Closing handler vetoes
        /// any close whose DialogResult is Cancel.
        /// </summary>
        public bool CanCancel
        {
            get;
            set;
        } = true;
      
		public SaveWorkspaceForm( IShell shellInstance )
		{
            //
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_shell = shellInstance;
            _shellSettings = (IShellSettings)_shell.Settings;
			// the subscription is required for the help to work.
			if (_shell != null)
			{
				_shell.SetHelpRequested(this);
			}
		}

        private void SaveWorkspaceForm_Load(object sender, EventArgs e)
		{
            this.Text = ClientStation.Resources.GetString("Application_Name");
            this.picQuestion.Image = ClientStation.Resources.GetApplicationIcon().ToBitmap();

            btnCancel.Enabled = CanCancel;
		}

        private void SaveWorkspaceForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !CanCancel && this.DialogResult == DialogResult.Cancel;
        }

        void btnYes_Click(object sender, EventArgs e)
        {
            // Yes always closes the dialog through its DialogResult, but it changes settings only
            // when the box is ticked; an unticked Yes leaves both settings as they were.
            if (this.chkWorkspace.Checked)
            {
                _shellSettings.WorkspaceSaveOnExit = true;
                _shellSettings.WorkspacePromptUser = false;
            }
        }
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveWorkspaceForm));
            this.lblText = new System.Windows.Forms.Label();
            this.chkWorkspace = new System.Windows.Forms.CheckBox();
            this.btnYes = new System.Windows.Forms.Button();
            this.btnNo = new System.Windows.Forms.Button();
            this.picQuestion = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picQuestion)).BeginInit();
            this.SuspendLayout();
            // 
            // lblText
            // 
            resources.ApplyResources(this.lblText, "lblText");
            this.lblText.Name = "lblText";
            // 
            // chkWorkspace
            // 
            resources.ApplyResources(this.chkWorkspace, "chkWorkspace");
            this.chkWorkspace.Name = "chkWorkspace";
            // 
            // btnYes
            // 
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            resources.ApplyResources(this.btnYes, "btnYes");
            this.btnYes.Name = "btnYes";
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            // 
            // btnNo
            // 
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
            resources.ApplyResources(this.btnNo, "btnNo");
            this.btnNo.Name = "btnNo";
            // 
            // picQuestion
            // 
            resources.ApplyResources(this.picQuestion, "picQuestion");
            this.picQuestion.Name = "picQuestion";
            this.picQuestion.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            // 
            // SaveWorkspaceForm
            // 
            this.AcceptButton = this.btnYes;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.picQuestion);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.chkWorkspace);
            this.Controls.Add(this.lblText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveWS";
            this.ShowInTaskbar = false;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SaveWorkspaceForm_Closing);
            this.Load += new System.EventHandler(this.SaveWorkspaceForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picQuestion)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

	} //end of SaveWorkspaceForm Class

} //end of Dalneza.FrontEnd.ClientStation.Dialogs namespace
