/*
 * Shows a picker over the application's shared icon list. Load binds that list to the ListView and
 * adds one item per image. Each selection change updates the preview box and ImageIndex.
 * Double-click or the Select button closes the form with OK, and Cancel closes it with Cancel. A
 * caller may preset ImageIndex, shows the form modally, and reads ImageIndex after OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// Lists every image in the shared icon list and returns the last selected index in ImageIndex.
    /// If nothing is selected, ImageIndex keeps its prior value, which is 0 unless the caller set
    /// it.
    /// </summary>
    public class SelectIcon : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ImageList _imageList;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ListView lviIcon;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.PictureBox pictureBox1;
        private Button btnCancel;

        public SelectIcon()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        public int ImageIndex { get; set; }

        private void SelectIcon_Load(object sender, System.EventArgs e)
        {
            // Skips the resource lookups when the form is hosted in the designer.
            if (DesignMode)
                return;

            Icon = ClientStation.Resources.GetApplicationIcon();
            // Clear removes any earlier items and columns, so loading again does not duplicate the
            // list.
            lviIcon.Clear();
            _imageList = ClientStation.Resources.Icons;
            lviIcon.SmallImageList = _imageList;

            // Items are built into one array and added in a single AddRange call rather than one
            // Add per image.
            var itemArray = new ListViewItem[_imageList.Images.Count];
            for (int i = 0; i < _imageList.Images.Count; i++)
            {
                ListViewItem lvi = new ListViewItem();
                lvi.ImageIndex = i;
                // The item shows the icon's id, not its list position; ImageIndex still returns
                // the position.
                lvi.Text = ClientStation.Resources.GetIconId(i).ToString(CultureInfo.InvariantCulture);
                itemArray[i] = lvi;
            }
            lviIcon.Items.AddRange(itemArray);
            // Replaces the designer's Details view with SmallIcon once the items exist.
            lviIcon.View = System.Windows.Forms.View.SmallIcon;
        }

        private void lviIcon_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // This event also fires when the selection is cleared. The count is then 0, so the
            // preview and ImageIndex keep the previous choice.
            if (lviIcon.SelectedItems.Count > 0)
            {
                ListViewItem lvi = lviIcon.SelectedItems[0];
                if (lvi.Selected)
                {
                    // The preview reads from the same image list the item draws from, so it
                    // matches the item's icon.
                    pictureBox1.Image = _imageList.Images[lvi.ImageIndex];
                    ImageIndex = lvi.ImageIndex;
                }
            }
        }

        private void lviIcon_DoubleClick(object sender, System.EventArgs e)
        {
            // A double-click on an item selects it first, so ImageIndex already holds that item's
            // position when the form closes with OK.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectIcon));
            this.btnCancel = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnSelect = new System.Windows.Forms.Button();
            this.lviIcon = new System.Windows.Forms.ListView();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // btnSelect
            // 
            resources.ApplyResources(this.btnSelect, "btnSelect");
            this.btnSelect.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSelect.Name = "btnSelect";
            // 
            // lviIcon
            // 
            resources.ApplyResources(this.lviIcon, "lviIcon");
            this.lviIcon.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lviIcon.HideSelection = false;
            this.lviIcon.MultiSelect = false;
            this.lviIcon.Name = "lviIcon";
            this.lviIcon.UseCompatibleStateImageBehavior = false;
            this.lviIcon.View = System.Windows.Forms.View.Details;
            this.lviIcon.DoubleClick += new System.EventHandler(this.lviIcon_DoubleClick);
            this.lviIcon.SelectedIndexChanged += new System.EventHandler(this.lviIcon_SelectedIndexChanged);
            // 
            // SelectIcon
            // 
            this.AcceptButton = this.btnSelect;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lviIcon);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectIcon";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.SelectIcon_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
