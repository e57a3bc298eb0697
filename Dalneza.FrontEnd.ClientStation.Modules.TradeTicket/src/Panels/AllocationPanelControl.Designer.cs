using System.Windows.Forms;
namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    partial class AllocationPanelControl
    {
        private System.ComponentModel.IContainer components = null;
        private Panel panelAllocationKey;
        private System.Windows.Forms.Label labelAllocationKey;
        private Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector allocationKeySelector;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (_viewModel != null) {
                    _viewModel.PropertyChanged -= this.ViewModelPropertyChanged;
                    _viewModel.AllocationPreviewStateUpdated -= this.ViewModelAllocationPreviewStateUpdated;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                this.allocationKeySelector.PositionBuildUpCheckChanged -= this.AllocationKeySelectorPositionBuildUpCheckChanged;
                this.allocationKeySelector.AutoCheckChanged -= this.AllocationKeySelectorAutoCheckChanged;
                this.allocationKeySelector.AllocationKeySelectionChanged -= this.AllocationKeySelectorAllocationKeySelectionChanged;
                this.allocationKeySelector.PreviewItemClicked -= this.AllocationKeySelectorPreviewItemClicked;

                if (components != null) {
                    components.Dispose();
                }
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllocationPanelControl));
			this.panelAllocationKey = new System.Windows.Forms.Panel();
			this.allocationKeySelector = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
			this.labelAllocationKey = new System.Windows.Forms.Label();
			this.panelAllocationKey.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelAllocationKey
			// 
			resources.ApplyResources(this.panelAllocationKey, "panelAllocationKey");
			this.panelAllocationKey.Controls.Add(this.allocationKeySelector);
			this.panelAllocationKey.Controls.Add(this.labelAllocationKey);
			this.panelAllocationKey.Name = "panelAllocationKey";
			// 
			// allocationKeySelector
			// 
			resources.ApplyResources(this.allocationKeySelector, "allocationKeySelector");
			this.allocationKeySelector.CheckBoxAutoAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			this.allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(120, 20);
			this.allocationKeySelector.CheckboxAutoWithd = 100;
			this.allocationKeySelector.CheckBoxPositionBuildUpAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			this.allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(0, 20);
			this.allocationKeySelector.CheckboxPositionBuildupTooltip = "";
			this.allocationKeySelector.CheckboxPositionBuildupWidth = 120;
			this.allocationKeySelector.ComboBoxAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			this.allocationKeySelector.ComboBoxWidth = 135;
			this.allocationKeySelector.MaximumSize = new System.Drawing.Size(173, 55);
			this.allocationKeySelector.MinimumSize = new System.Drawing.Size(173, 55);
			this.allocationKeySelector.Name = "allocationKeySelector";
			this.allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(144, -1);
			// 
			// labelAllocationKey
			// 
			resources.ApplyResources(this.labelAllocationKey, "labelAllocationKey");
			this.labelAllocationKey.Name = "labelAllocationKey";
			// 
			// AllocationPanelControl
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.panelAllocationKey);
			this.Name = "AllocationPanelControl";
			this.panelAllocationKey.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion
    }
}
