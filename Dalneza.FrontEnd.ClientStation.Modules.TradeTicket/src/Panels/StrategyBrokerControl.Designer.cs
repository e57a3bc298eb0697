namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    partial class StrategyBrokerControl
    {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (_viewModel != null) {
                    _viewModel.PropertyChanged -= this.ViewModelPropertyChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StrategyBrokerControl));
			this.labelStrategy = new System.Windows.Forms.Label();
			this.cbStrategy = new System.Windows.Forms.ComboBox();
			this.labelProvider = new System.Windows.Forms.Label();
			this.cbBroker = new System.Windows.Forms.ComboBox();
			this.imgInfo = new System.Windows.Forms.PictureBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.imgInfo)).BeginInit();
			this.SuspendLayout();
			// 
			// labelStrategy
			// 
			resources.ApplyResources(this.labelStrategy, "labelStrategy");
			this.labelStrategy.Name = "labelStrategy";
			// 
			// cbStrategy
			// 
			this.cbStrategy.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.cbStrategy.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.cbStrategy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStrategy.FormattingEnabled = true;
			resources.ApplyResources(this.cbStrategy, "cbStrategy");
			this.cbStrategy.Name = "cbStrategy";
			this.cbStrategy.Sorted = true;
			this.cbStrategy.SelectedIndexChanged += new System.EventHandler(this.StrategyComboBox_SelectedIndexChanged);
			// 
			// labelProvider
			// 
			resources.ApplyResources(this.labelProvider, "labelProvider");
			this.labelProvider.Name = "labelProvider";
			// 
			// cbBroker
			// 
			this.cbBroker.DisplayMember = "Name";
			this.cbBroker.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBroker.FormattingEnabled = true;
			resources.ApplyResources(this.cbBroker, "cbBroker");
			this.cbBroker.Name = "cbBroker";
			this.cbBroker.Sorted = true;
			this.cbBroker.SelectedIndexChanged += new System.EventHandler(this.BrokerComboBox_SelectedIndexChanged);
			// 
			// imgInfo
			// 
			resources.ApplyResources(this.imgInfo, "imgInfo");
			this.imgInfo.Name = "imgInfo";
			this.imgInfo.TabStop = false;
			// 
			// StrategyBrokerControl
			// 
			this.Controls.Add(this.cbBroker);
			this.Controls.Add(this.labelProvider);
			this.Controls.Add(this.cbStrategy);
			this.Controls.Add(this.labelStrategy);
			this.Controls.Add(this.imgInfo);
			this.Name = "StrategyBrokerControl";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.imgInfo)).EndInit();
			this.ResumeLayout(false);

        }

		#endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelStrategy;
        private System.Windows.Forms.ComboBox cbStrategy;
        private System.Windows.Forms.Label labelProvider;
        private System.Windows.Forms.ComboBox cbBroker;
        private System.Windows.Forms.PictureBox imgInfo;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
