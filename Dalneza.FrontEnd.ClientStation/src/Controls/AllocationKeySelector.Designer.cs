using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public partial class AllocationKeySelector
    {
        private IContainer components;
        private ComboBox comboBoxAllocationKey;
        private CheckBox checkBoxAuto;
        private ContextMenuStrip contextMenuStrip;
        private MenuButton buttonPreview;
        private ImageList imageList;
        private CheckBox checkBoxPositionBuilding;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllocationKeySelector));
            this.comboBoxAllocationKey = new System.Windows.Forms.ComboBox();
            this.checkBoxAuto = new System.Windows.Forms.CheckBox();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.checkBoxPositionBuilding = new System.Windows.Forms.CheckBox();
            this.buttonPreview = new Dalneza.FrontEnd.ClientStation.Controls.MenuButton();
            this.SuspendLayout();
            // 
            // comboBoxAllocationKey
            // 
            resources.ApplyResources(this.comboBoxAllocationKey, "comboBoxAllocationKey");
            this.comboBoxAllocationKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAllocationKey.FormattingEnabled = true;
            this.comboBoxAllocationKey.MinimumSize = new System.Drawing.Size(50, 0);
            this.comboBoxAllocationKey.Name = "comboBoxAllocationKey";
            this.comboBoxAllocationKey.DropDown += new System.EventHandler(this.comboBoxAllocationKey_DropDown);
            this.comboBoxAllocationKey.SelectedIndexChanged += new System.EventHandler(this.comboBoxAllocationKey_SelectedIndexChanged);
            // 
            // checkBoxAuto
            // 
            resources.ApplyResources(this.checkBoxAuto, "checkBoxAuto");
            this.checkBoxAuto.Name = "checkBoxAuto";
            this.checkBoxAuto.UseVisualStyleBackColor = true;
            this.checkBoxAuto.CheckedChanged += new System.EventHandler(this.checkBoxAuto_CheckedChanged);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "PreviewButton.png");
            // 
            // checkBoxPositionBuilding
            // 
            resources.ApplyResources(this.checkBoxPositionBuilding, "checkBoxPositionBuilding");
            this.checkBoxPositionBuilding.MinimumSize = new System.Drawing.Size(60, 26);
            this.checkBoxPositionBuilding.Name = "checkBoxPositionBuilding";
            this.checkBoxPositionBuilding.UseVisualStyleBackColor = true;
            this.checkBoxPositionBuilding.CheckedChanged += new System.EventHandler(this.checkBoxPositionBuilding_CheckedChanged);
            // 
            // buttonPreview
            // 
            resources.ApplyResources(this.buttonPreview, "buttonPreview");
            this.buttonPreview.BackColor = System.Drawing.Color.Transparent;
            this.buttonPreview.ContextMenuStrip = this.contextMenuStrip;
            this.buttonPreview.ImageList = this.imageList;
            this.buttonPreview.Name = "buttonPreview";
            this.buttonPreview.UseVisualStyleBackColor = false;
            this.buttonPreview.Click += new System.EventHandler(this.buttonPreview_Click);
            // 
            // AllocationKeySelector
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxAllocationKey);
            this.Controls.Add(this.buttonPreview);
            this.Controls.Add(this.checkBoxAuto);
            this.Controls.Add(this.checkBoxPositionBuilding);
            this.Name = "AllocationKeySelector";
            this.ResumeLayout(false);

        }
    }
}
