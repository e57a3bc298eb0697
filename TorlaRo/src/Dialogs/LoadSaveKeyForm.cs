/*
 * Lets the user type or browse for a folder, with a header for saving or loading the key chosen by
 * the constructor's flag. OK stays disabled until the text holds a non-blank character, checked on
 * load and on every text change. The caller reads the text back through Directory.
 */
using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// Asks for the folder the security key is saved to or loaded from; OK needs a folder.
    /// </summary>
    internal class LoadSaveKeyForm : Form
    {
        private readonly bool _save;
        private Label lblHeader;
        private TextBox txtDirectory;
        private Button btnBrowse;
        private Button btnOK;
        private Button btnCancel;

        /// <param name="save">True to save the key, false to load it.</param>
        public LoadSaveKeyForm(bool save)
        {
            _save = save;
            InitializeComponent();
        }

        /// <summary>
        /// The folder chosen.
        /// </summary>
        public string Directory
        {
            // Returns the text untrimmed, so any surrounding spaces reach the caller.
            get { return txtDirectory.Text; }
        }

        private void LoadSaveKeyForm_Load(object sender, EventArgs e)
        {
            Text = ClientStation.Resources.GetString(PartnerStrings.ApplicationName);
            lblHeader.Text = _save ? Strings.OptionsKeySaveHeader : Strings.OptionsKeyLoadHeader;
            UpdateOKButton();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Browsing starts from the typed path; the new folder button shows only when saving.
            using (var dialog = new FolderBrowserDialog { SelectedPath = txtDirectory.Text, ShowNewFolderButton = _save })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Setting Text raises TextChanged, which checks OK again.
                    txtDirectory.Text = dialog.SelectedPath;
                }
            }
        }

        private void txtDirectory_TextChanged(object sender, EventArgs e)
        {
            UpdateOKButton();
        }

        private void UpdateOKButton()
        {
            // Example: three spaces trim to an empty string and disable OK, while " a" trims to
            // "a" and enables it.
            btnOK.Enabled = txtDirectory.Text.Trim().Length > 0;
        }

        /// <summary>
        /// btnOK and btnCancel close the dialog with OK and Cancel through their DialogResult
        /// values; Enter is mapped to btnOK and Escape to btnCancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblHeader = new System.Windows.Forms.Label();
            this.txtDirectory = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Location = new System.Drawing.Point(12, 12);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(360, 32);
            this.lblHeader.TabIndex = 0;
            // 
            // txtDirectory
            // 
            this.txtDirectory.Location = new System.Drawing.Point(12, 50);
            this.txtDirectory.Name = "txtDirectory";
            this.txtDirectory.Size = new System.Drawing.Size(279, 20);
            this.txtDirectory.TabIndex = 1;
            this.txtDirectory.TextChanged += new System.EventHandler(this.txtDirectory_TextChanged);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(297, 48);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(216, 84);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 84);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            // 
            // LoadSaveKeyForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 119);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.txtDirectory);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoadSaveKeyForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.LoadSaveKeyForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
