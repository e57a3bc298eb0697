using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// Dialog for choosing a workspace template.
    /// </summary>
    public class AutoTemplateForm : ShellDialogBase
    {
        #region Data members
        
        private ImageList _imageListLarge;
        private ImageList _imageListSmall;
        private IEnumerable<WorkspaceTemplateItem> _templates;

        private List<String> templates = new System.Collections.Generic.List<string>();
        private string _selectedTemplate = string.Empty;
        private bool _blankSelected;
        private bool _showCancel;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblWorkspaces;
        private System.Windows.Forms.ListView list;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.StatusBarPanel statusPanel;
        private System.Windows.Forms.Button btnCancel;

        #endregion Data members

        #region Constructors and Destructor
        
        public AutoTemplateForm()
        {
            // Required designer variable.
            components = null;

            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion Constructors and Destructor

        #region Public Properties

        /// <summary>
        /// Gets or sets image list used by list.
        /// </summary>
        public ImageList ImageListLarge
        {
            get { return _imageListLarge; }
            set { _imageListLarge = value; }
        }

        /// <summary>
        /// Gets or sets image list used by list.
        /// </summary>
        public ImageList ImageListSmall
        {
            get { return _imageListSmall; }
            set { _imageListSmall = value; }
        }

        /// <summary>
        /// Gets or sets at the beginning defined list of workspace templates.
        /// </summary>
        internal IEnumerable<WorkspaceTemplateItem> Templates
        {
            get { return _templates; }
            set { _templates = value; }
        }

        /// <summary>
        /// Gets the name of selected xml template which was chosen by the user.
        /// </summary>
        public string SelectedTemplate
        {
            get { return _selectedTemplate; }
        }

        /// <summary>
        /// Gets value which shows wether the blank template was chosen by the user.
        /// </summary>
        public bool BlankSelected
        {
            get { return _blankSelected; }
        }
        
        /// <summary>
        /// Gets or sets value indicating whether the Cancel button is visible.
        /// </summary>
        public bool ShowCancel
        {
            get { return _showCancel; }
            set { _showCancel = value; }
        }
        
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Shows the <see cref="AutoTemplateForm"/>.
        /// </summary>
        /// <param name="parent">Owner window of this dialog. Cannot be null.</param>
        /// <param name="showCancel">Indicates whether the Cancel button should be visible.</param>
        /// <param name="templates">Predefined list of suitable templates.</param>
        /// <param name="filename">When method returns contains full path to selected template.</param>
        /// <returns><see cref="DialogResult"/> indicating whether user selected a workspace template.</returns>
        internal static DialogResult ShowTemplateDialog(Form parent, bool showCancel, IList<WorkspaceTemplateItem> templates, out String filename)
        {
            DialogResult result = DialogResult.None;

            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            if (templates == null)
            {
                // Passing null means the caller wants the suitable templates looked up here.
                templates = WorkSpace.GetSuitableWorkspaceTemplates();
            }

            filename = "";

            // With an empty template list the dialog is never shown. The method then returns
            // DialogResult.None and an empty filename.
            if (templates.Count > 0)
            {
                using (AutoTemplateForm welcomeForm = new AutoTemplateForm())
                {
                    ImageList imageSmall = new ImageList();
                    imageSmall.ImageSize = new System.Drawing.Size(16, 16);
                    ImageList imageList = new ImageList();
                    imageList.ImageSize = new System.Drawing.Size(32, 32);

                    System.Drawing.Icon icon = ClientStation.Resources.GetApplicationIcon(ApplicationFileIcon.ApplicationTemplate);

                    // Index 0 in both lists must be the template icon, because PopulateList gives
                    // every item image index 0. Keep both lists in the same order, since the view
                    // may use either one.
                    imageSmall.Images.Add(icon);
                    imageList.Images.Add(icon);

                    imageSmall.Images.Add(ClientStation.Resources.GetApplicationIcon(16));
                    imageList.Images.Add(ClientStation.Resources.GetApplicationIcon(32));

                    welcomeForm.ImageListSmall = imageSmall;
                    welcomeForm.ImageListLarge = imageList;

                    welcomeForm.Templates = templates;

                    welcomeForm.ShowCancel = showCancel;

                    result = welcomeForm.ShowDialog(parent);

                    // The filename is only set on OK. Cancel and None leave it empty.
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        filename = welcomeForm.SelectedTemplate;
                    }
                }
            }

            return result;
        }

        #endregion Public Methods

        #region Event Handlers

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runtime setup is skipped in the designer, where resources and template data are not
            // loaded.
            if (!DesignMode)
            {
                this.Icon = ClientStation.Resources.GetApplicationIcon();

                list.SmallImageList = _imageListSmall;
                list.LargeImageList = _imageListLarge;

                btnCancel.Visible = btnCancel.Enabled = _showCancel;

                if (!_showCancel)
                {
                    // The help button moves to the row the hidden Cancel button occupied and keeps
                    // its own X.
                    btnHelp.Location = new System.Drawing.Point(btnHelp.Location.X, btnCancel.Location.Y);
                }

                if (!this.ShowCancel)
                {
                    // Removing the control box takes away the close button. The user then has to
                    // pick a template to leave.
                    this.ControlBox = false;
                }

                // The list is filled before UpdateUI. Nothing is selected yet, so OK starts
                // disabled and the status line starts empty.
                PopulateList();

                UpdateUI();
            }
        }

        /// <summary>
        /// Handles Click event of btnOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance
        /// containing the event data.</param>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            ChooseSelected();

            // btnOK has DialogResult OK, so the form closes after this handler runs.
            this.Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// Handles Click event of btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance
        /// containing the event data.</param>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Cancel clears any earlier choice, so SelectedTemplate reads empty afterwards.
            _selectedTemplate = "";
            _blankSelected = false;
        }

        /// <summary>
        /// Handles <see cref="Control.DoubleClick"/> event of <see cref="ListView"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance
        /// containing the event data.</param>
        private void list_DoubleClick(object sender, System.EventArgs e)
        {
            // A double-click that leaves nothing selected does nothing.
            if (list.SelectedItems.Count == 1)
            {
                ChooseSelected();

                this.Cursor = Cursors.WaitCursor;
                // Setting DialogResult closes the modal dialog with OK.
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Handles SelectedIndexChanged event of ListView.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void list_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Update the status bar with the description of the selected template
            UpdateUI();
        }

        /// <summary>
        /// Determines whether a given keystroke maps to a dialog message (such as when the dialog is shown modally).
        /// </summary>
        /// <param name="keyData">Event arguments.</param>
        /// <returns>true if the key was processed by the control; otherwise false.</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (!_showCancel)
            {
                // When cancelling is not allowed, Escape does not close the dialog. It clears the
                // selection and selects the empty template, which is the item with Width 0 whose
                // name equals Strings.AutoTemplateEmpty. If no item matches, nothing stays
                // selected and OK remains disabled.
                if (keyData == Keys.Escape)
                {
                    list.Focus();
                    list.SelectedItems.Clear();
                    foreach (ListViewItem item in list.Items)
                    {
                        WorkspaceTemplateItem workspace = item.Tag as WorkspaceTemplateItem;
                        if (workspace != null)
                        {
                            // If it is empty workspace - select it
                            if (workspace.Width == 0 && string.Compare(workspace.Name, Strings.AutoTemplateEmpty) == 0)
                            {
                                // Selecting the item raises SelectedIndexChanged, which refreshes
                                // the status line and enables OK.
                                item.Selected = true;
                                break;
                            }
                        }
                    }
                    // The key is consumed, so the base class never passes Escape to CancelButton.
                    // That button is still btnCancel even while it is hidden.
                    return true;
                }
            }

            return base.ProcessDialogKey(keyData);
        }
		
        #endregion Event Handlers
        
        #region Private Methods

        /// <summary>
        /// Populates <see cref="ListView"/> with loaded templates.
        /// </summary>
        private void PopulateList()
        {
            list.Items.Clear();
            if (_templates != null)
            {
                ListViewItem item;
                foreach(WorkspaceTemplateItem template in _templates)
                {
                    // The Tag holds the template itself. UpdateUI, ChooseSelected and the Escape
                    // handler cast it back.
                    item = new ListViewItem(template.Name, 0);
                    item.Tag = template;
                    list.Items.Add(item);
                }
            }
            // The displayed order follows the ListView's Sorting setting, not the order of
            // _templates.
            list.Sort();
        }

        /// <summary>
        /// Updates UI status line according to selected template.
        /// </summary>
        private void UpdateUI()
        {
            WorkspaceTemplateItem template = null;
            // OK is enabled only while exactly one template is selected.
            btnOK.Enabled = false;

            if (list.SelectedItems.Count == 1)
            {
                template = (WorkspaceTemplateItem)list.SelectedItems[0].Tag;
            }

            if (template != null)
            {
                statusPanel.Text = Strings.AutoTemplateLanguage + ": ";
                // An empty LanguageCode shows the default label. A non-empty code that is not a
                // known culture name makes the CultureInfo constructor throw.
                if (template.LanguageCode.Length > 0)
                {
                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(template.LanguageCode);
                    statusPanel.Text += ci.NativeName + ". ";
                }
                else
                {
                    statusPanel.Text += Strings.AutoTemplateDefault + ". ";
                }
                // The resolution is shown only when both sides are positive. For example, code
                // "de" with 1280 and 1024 reads "<language>: Deutsch. <resolution>: 1280 x 1024".
                if (template.Width > 0 && template.Height > 0)
                {
                    statusPanel.Text += Strings.AutoTemplateResolution + ": " + template.Width.ToString() + " x " + template.Height.ToString();
                }

                btnOK.Enabled = true;
            }
            else
            {
                statusPanel.Text = "";
            }
        }

        /// <summary>
        /// Sets member variables according to the state of the class ListView control.
        /// </summary>
        private void ChooseSelected()
        {
            // Without exactly one selected item the previous values are kept.
            if (list.SelectedItems.Count == 1)
            {
                _selectedTemplate = ((WorkspaceTemplateItem)list.SelectedItems[0].Tag).Filename;
                _blankSelected = false;
            }
        }


        /// <summary>
        /// Calls to these methods are dropped, arguments included, when DEBUG is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DebugPrint(string name, object variable)
        {
        }

        [Conditional("DEBUG")]
        private static void DebugPrint(string text)
        {
        }
		
        #endregion Private Methods

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoTemplateForm));
			this.btnOK = new System.Windows.Forms.Button();
			this.lblWorkspaces = new System.Windows.Forms.Label();
			this.list = new System.Windows.Forms.ListView();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statusPanel = new System.Windows.Forms.StatusBarPanel();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.statusPanel)).BeginInit();
			this.SuspendLayout();
			// 
			// btnHelp
			// 
			resources.ApplyResources(this.btnHelp, "btnHelp");
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblWorkspaces
			// 
			resources.ApplyResources(this.lblWorkspaces, "lblWorkspaces");
			this.lblWorkspaces.Name = "lblWorkspaces";
			// 
			// list
			// 
			resources.ApplyResources(this.list, "list");
			this.list.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.list.HideSelection = false;
			this.list.MultiSelect = false;
			this.list.Name = "list";
			this.list.UseCompatibleStateImageBehavior = false;
			this.list.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
			this.list.DoubleClick += new System.EventHandler(this.list_DoubleClick);
			// 
			// statusBar
			// 
			resources.ApplyResources(this.statusBar, "statusBar");
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusPanel});
			this.statusBar.ShowPanels = true;
			// 
			// statusPanel
			// 
			this.statusPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusPanel.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			resources.ApplyResources(this.statusPanel, "statusPanel");
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			// 
			// AutoTemplateForm
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.list);
			this.Controls.Add(this.lblWorkspaces);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Name = "AutoTemplate";
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.lblWorkspaces, 0);
			this.Controls.SetChildIndex(this.list, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnHelp, 0);
			this.Controls.SetChildIndex(this.statusBar, 0);
			((System.ComponentModel.ISupportInitialize)(this.statusPanel)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion
    }
}
