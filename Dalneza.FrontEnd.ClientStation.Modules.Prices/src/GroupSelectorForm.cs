/*
 * A fixed dialog that hosts a GroupSelector. It passes configuration to and from a grid view
 * model. OK and Cancel close the dialog through their DialogResult values and the Accept/Cancel
 * button settings. The Default button closes nothing and only raises DefaultButtonClicked. Nothing
 * in the form calls ConfigureToViewModel, so the caller decides whether and when the selection is
 * applied. Control layout and text come from the form's resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class GroupSelectorForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonDefault;
        private GroupSelector groupSelector;

        /// <summary>
        /// Raised by the Default button. Subscribers decide what the default grouping means.
        /// </summary>
        public event EventHandler<EventArgs> DefaultButtonClicked;

        protected void OnDefaultButtonClicked()
        {
            DefaultButtonClicked.SafeInvoke(this, EventArgs.Empty);
        }

        public GroupSelectorForm()
        {
            InitializeComponent();
            Text = Strings.GroupSelectorTitle;
        }

        public GroupSelector GroupSelector
        {
            get { return groupSelector; }
        }

        /// <summary>
        /// Loads the selector's state from the view model and the given column list.
        /// </summary>
        public void ConfigureFromViewModel(IGridViewModel viewModel, List<GroupSelector.ColumnDefinition> columnDefinitions)
        {
            groupSelector.ConfigureFromViewModel(viewModel, columnDefinitions);
        }

        public void ConfigureToViewModel(IGridViewModel viewModel)
        {
            groupSelector.ConfigureToViewModel(viewModel);
        }

        private void ButtonDefault_Click(object sender, EventArgs e)
        {
            OnDefaultButtonClicked();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupSelectorForm));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonDefault = new System.Windows.Forms.Button();
            this.groupSelector = new global::Dalneza.FrontEnd.ClientStation.Controls.Grid.View.GroupSelector();
            this.SuspendLayout();
            // 
            // _buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "_buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "_buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // _buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "_buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "_buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // _buttonDefault
            // 
            resources.ApplyResources(this.buttonDefault, "_buttonDefault");
            this.buttonDefault.Name = "_buttonDefault";
            this.buttonDefault.UseVisualStyleBackColor = true;
            this.buttonDefault.Click += new System.EventHandler(this.ButtonDefault_Click);
            // 
            // _groupSelector
            // 
            resources.ApplyResources(this.groupSelector, "_groupSelector");
            this.groupSelector.Name = "_groupSelector";
            // 
            // GroupSelectorForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupSelector);
            this.Controls.Add(this.buttonDefault);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GroupSelectorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);

        }
    }
}
