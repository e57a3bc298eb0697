namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    partial class EditCustomEnvironmentsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Label lblEnvironmentsCaption;
        private System.Windows.Forms.CheckedListBox clbEnvironments;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditCustomEnvironmentsForm));
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.lblEnvironmentsCaption = new System.Windows.Forms.Label();
            this.clbEnvironments = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            // 
            // btnEdit
            // 
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // lblEnvironmentsCaption
            // 
            resources.ApplyResources(this.lblEnvironmentsCaption, "lblEnvironmentsCaption");
            this.lblEnvironmentsCaption.Name = "lblEnvironmentsCaption";
            // 
            // clbEnvironments
            // 
            resources.ApplyResources(this.clbEnvironments, "clbEnvironments");
            this.clbEnvironments.CheckOnClick = true;
            this.clbEnvironments.FormattingEnabled = true;
            this.clbEnvironments.Name = "clbEnvironments";
            this.clbEnvironments.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbEnvironments_ItemCheck);
            // 
            // EditCustomEnvironmentsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.lblEnvironmentsCaption);
            this.Controls.Add(this.clbEnvironments);
            this.Name = "EditCustomEnvironmentsForm";
            this.Load += new System.EventHandler(this.EditCustomEnvironmentsForm_Load);
            this.Controls.SetChildIndex(this.btnHelp, 0);
            this.Controls.SetChildIndex(this.clbEnvironments, 0);
            this.Controls.SetChildIndex(this.lblEnvironmentsCaption, 0);
            this.Controls.SetChildIndex(this.btnDelete, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnEdit, 0);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
