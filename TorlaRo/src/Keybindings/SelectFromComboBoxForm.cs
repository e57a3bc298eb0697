/*
 * Fills a drop-down list from a key-to-display-text map sorted by text. After the form closes,
 * SelectedValue reports the key of the chosen entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    /// <summary>
    /// Lets the user pick one of the given values by its display text.
    /// </summary>
    internal class SelectFromComboBoxForm : Form
    {
        private ComboBox cboItems;
        private Button btnOK;
        private Button btnCancel;

        public SelectFromComboBoxForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The values offered, each with its display text.
        /// </summary>
        public Dictionary<object, string> Items
        {
            set
            {
                // The list is sorted in the current culture. ToList gives the combo an indexable
                // list of KeyValuePair, whose Key and Value the member names below bind to.
                cboItems.DataSource = value.OrderBy(item => item.Value, StringComparer.CurrentCulture).ToList();
                cboItems.DisplayMember = "Value";
                cboItems.ValueMember = "Key";
                // An empty map leaves OK disabled, so only Cancel can close the form.
                btnOK.Enabled = value.Count > 0;
            }
        }

        /// <summary>
        /// The value picked.
        /// </summary>
        public object SelectedValue
        {
            get { return cboItems.SelectedValue; }
        }

        private void InitializeComponent()
        {
            this.cboItems = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cboItems
            // 
            this.cboItems.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboItems.Location = new System.Drawing.Point(12, 12);
            this.cboItems.Name = "cboItems";
            this.cboItems.Size = new System.Drawing.Size(300, 21);
            this.cboItems.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(156, 45);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(237, 45);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // SelectFromComboBoxForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(324, 80);
            this.Controls.Add(this.cboItems);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectFromComboBoxForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
