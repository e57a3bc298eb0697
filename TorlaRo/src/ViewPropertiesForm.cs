/*
 * Modal dialog for showing and, in edit mode, changing a view's properties: multi-language title
 * and description, icon, view id, version, instrument types and trade region. The caller passes
 * the lists through the constructor and sets the properties before showing the form. The Load
 * handler reads Shell.EditMode once and switches the controls between editable and read-only. View
 * id and version are parsed on every text change, and Validating keeps focus in the box while the
 * text is invalid. Results go straight into _viewId, _version, SelectedTradeRegionId and
 * ImageIndex, so the caller reads them back from the properties after the dialog closes. btnCancel
 * has CausesValidation off, so the dialog can still be cancelled with invalid input.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Controls;
using TextBox = System.Windows.Forms.TextBox;


namespace Dalneza.FrontEnd.ClientStation
{
	internal class ViewPropertiesForm : Form
	{
		#region Constructors
		public ViewPropertiesForm(
				InstrumentTypes partnerLegalInstruments, 
				InstrumentTypes clientVisibleInstruments, 
				IEnumerable<string> languageCodes,
				TradeRegionList tradeRegionList,
				Shell shell)
		{
			// The shell is checked before anything else is stored. The List constructor below
			// throws if languageCodes is null.
			if (shell == null) throw new ArgumentNullException("shell");
			this._shell = shell;
			this._partnerLegalInstruments = partnerLegalInstruments;
			this._clientVisibleInstruments = clientVisibleInstruments;
			this._tradeRegionList = tradeRegionList;
			this._languageCodes = new List<string>(languageCodes);
			InitializeComponent();
			// Font-based scaling with a 6x13 base unit is applied after the designer layout
			// exists.
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the view icon
		/// </summary>
		public int ImageIndex { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public MultiLanguageString Description { get; set; }

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		public MultiLanguageString Title { get; set; }
		
		/// <summary>
		/// Gets or sets the version.
		/// </summary>
		public int Version {
			// Shares _version with the validators, which write into it by ref as the user types.
			get { return this._version; }
			set {
				this._version = value;
				// Only a positive number is written to the box, so 0 leaves its resource text
				// alone. Writing the text raises TextChanged, which parses it again.
				if (this._version > 0)
					this.textBoxVersion.Text = this._version.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets or sets the view id.
		/// </summary>
		public int ViewId {
			get { return this._viewId; }
			set {
				this._viewId = value;
				// Writing the text raises TextChanged, which runs the uniqueness check against the
				// current workspace's views.
				if (this._viewId > 0)
					this.textBoxViewID.Text = this._viewId.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets or sets the visible for instrument types.
		/// </summary>
		public InstrumentTypes VisibleForInstrumentTypes {
			get {
				// Reads the selector directly, so after the dialog closes it returns whatever the
				// user picked.
				return this.tradeTypeSelector.SelectedInstrumentTypes; 
			}
			set {
				this.tradeTypeSelector.SelectedInstrumentTypes = value;
			} 
		}
		
		/// <summary>
		/// Set Based on Workspace Template
		/// </summary>
		public string BasedOnWorkspaceTemplate {
			set {
				// The tooltip carries the same text so the full value is also available on hover.
				// This property is set-only.
				this.textBoxOrigin.Text = value;
				UIHelper.SetToolTip(this.toolTip, this.textBoxOrigin, value);
			}
		}

		/// <summary>
		/// Gets or sets the selected Trade Region (Mits4) for this Workspace
		/// </summary>
		public int SelectedTradeRegionId { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Uses SelectedTradeRegionId, so the caller must set it before Load. Edit mode shows a
		/// drop-down list, otherwise a read-only text box. With no regions the id is forced to -1.
		/// </summary>
		private void PopulateTradeRegions(bool editMode)
		{
			// A null list and an empty list are treated the same way.
			if (this._tradeRegionList != null && this._tradeRegionList.Count > 0)
			{
				if (editMode)
				{
					// Editing Workspace Properties.  
					// So user should be able to select any available trade region.
					this.textBoxTradeRegion.Visible = false;
					this.textBoxTradeRegion.TabStop = false;
					this.comboBoxTradeRegion.Visible = true;

					this.comboBoxTradeRegion.BeginUpdate();
					this.comboBoxTradeRegion.Items.Clear();
					// Item 0 is always "any" with id -1, so the list is never empty and index 0 is
					// always valid.
					this.comboBoxTradeRegion.Items.Add(new SimpleComboItem(Resources.Shell.Strings.TradeRegionSelectionAny, -1));

					int index = 1;  // we just added "All" first item - so start index at 1
					int selectedIndex = 0;
					foreach (TradeRegion tradeRegion in this._tradeRegionList)
					{
						this.comboBoxTradeRegion.Items.Add(new SimpleComboItem(tradeRegion.Name, tradeRegion.Id));
						// The loop doesn't stop at a match, so with duplicate ids the last one is
						// selected. For example, with regions A(5) and B(9) and id 9, the items
						// are any, A, B and selectedIndex becomes 2.
						if (tradeRegion.Id == SelectedTradeRegionId)
						{
							selectedIndex = index;
						}
						index++;
					}
					this.comboBoxTradeRegion.DisplayMember = "Display";
					this.comboBoxTradeRegion.ValueMember = "IntData";
					// Setting the index raises SelectedIndexChanged, which writes the item's id
					// back. An id not in the list, such as 7, selects index 0 and so becomes -1.
					this.comboBoxTradeRegion.SelectedIndex = selectedIndex; // {All} or "unknown" - Guaranteed to at least have "All"
					this.comboBoxTradeRegion.EndUpdate();
				}
				else
				{
					// we are just displaying this Workspace's Trade Region (it can't be changed here)
					if (SelectedTradeRegionId != -1)
					{
						// Linear search by id. If nothing matches, the box shows the "unknown"
						// text instead of a name.
						TradeRegion foundTradeRegion = null;
						foreach (TradeRegion tradeRegion in this._tradeRegionList)
						{
							if (tradeRegion.Id == SelectedTradeRegionId)
							{
								foundTradeRegion = tradeRegion;
							}
						}
						this.textBoxTradeRegion.Text = (foundTradeRegion != null) ? foundTradeRegion.Name : Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.TradeRegionSelectionUnknown;

					}
					else
					{
						// no trade Region Id passed in, so we will just display "All" (Any)
						this.textBoxTradeRegion.Text = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.TradeRegionSelectionAny;
					}
					// Hides the combo and its tab stop and leaves only the read-only text box
					// visible.
					this.comboBoxTradeRegion.Visible = false;
					this.comboBoxTradeRegion.TabStop = false;
					this.textBoxTradeRegion.Visible = true;
					this.textBoxTradeRegion.ReadOnly = true;
				}
			}
			else
			{
				// we don't know anyting about the trade regions (none at all)
				SelectedTradeRegionId = -1;

				// Same read-only layout as the display branch.
				this.comboBoxTradeRegion.Visible = false;
				this.comboBoxTradeRegion.TabStop = false;
				this.textBoxTradeRegion.Visible = true;
				this.textBoxTradeRegion.ReadOnly = true;
				this.textBoxTradeRegion.Text = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.TradeRegionSelectionAny;
			}
		}

		private void InitializeViewProperties()
		{
			// Read once here, so a later change of edit mode doesn't update an open form.
			bool editMode = this._shell.EditMode;

			// Setup multilanguage strings
			UIHelper.SetMultiLanguageStringControl(
					this.multiLanguageTextBoxTitle, 
					this.Title, 
					this._languageCodes, 
					editMode);
			UIHelper.SetMultiLanguageStringControl(
					this.multiLanguageTextBoxDescription, 
					this.Description, 
					this._languageCodes, 
					editMode);

			// Configure TradeTypeSelector control
			this.tradeTypeSelector.Related = false;

			// Setup control based on edit mode
			if (editMode)
			{
				// Setup as editable with all partner legal instruments
				this.tradeTypeSelector.Editable = true;
				// Editing offers every partner-legal instrument type, while display mode offers
				// only the client-visible set.
				this.tradeTypeSelector.AllowedInstrumentTypes = this._partnerLegalInstruments;
				// These settings undo the read-only look that InitializeComponent gives both
				// boxes.
				this.textBoxViewID.BackColor = SystemColors.Window;
				this.textBoxVersion.BackColor = SystemColors.Window;
				this.textBoxViewID.ReadOnly = false;
				this.textBoxVersion.ReadOnly = false;
				this.textBoxViewID.BorderStyle = BorderStyle.Fixed3D;
				this.textBoxVersion.BorderStyle = BorderStyle.Fixed3D;
				this.textBoxViewID.TabStop = true;
				this.textBoxVersion.TabStop = true;
				this.tradeTypeSelector.TabStop = true;
			}
			else
			{
				// Setup a non-editable with just client visible instruments
				this.tradeTypeSelector.Editable = false;
				this.tradeTypeSelector.AllowedInstrumentTypes = this._clientVisibleInstruments;
				this.textBoxViewID.BackColor = Color.WhiteSmoke;
				this.textBoxVersion.BackColor = Color.WhiteSmoke;
				this.textBoxViewID.ReadOnly = true;
				this.textBoxVersion.ReadOnly = true;
				this.textBoxViewID.BorderStyle = BorderStyle.FixedSingle;
				this.textBoxVersion.BorderStyle = BorderStyle.FixedSingle;
				this.textBoxViewID.TabStop = false;
				this.textBoxVersion.TabStop = false;
				this.tradeTypeSelector.TabStop = false;
			}

			// Runs last so the region controls follow the same editMode.
			PopulateTradeRegions(editMode);
			this._imageList = ClientStation.Resources.Icons;
			// ImageIndex is 0 by default, so the first icon in the list is shown unless the caller
			// set a negative index.
			if(this.ImageIndex >= 0) {
				pictureBox1.Image = _imageList.Images[ImageIndex];
			}

		}

		/// <summary>
		/// Accepts trimmed whole numbers from min to max, so "0" or an empty box fails with min 1.
		/// A parsed number must also not be the id of another view in the current workspace. An
		/// empty string passed to SetError clears the error icon.
		/// </summary>
		private bool ParseAndValidateViewId(TextBox txt, ref int val, int min, int max) {
			bool result = false;
			int input;
			if(int.TryParse(txt.Text.Trim(), out input) && input >= min && input <= max) {
				// The value is stored in the caller's field here, before the uniqueness check
				// runs.
				val = input;
				this.errorProvider.SetError(txt, "");
				result = true;
			}
			if(!result) {
				this.errorProvider.SetError(txt, Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ErrorInputViewIDNumber);
			}
			else {
				// The view being edited is skipped, so keeping its own id is not flagged as a
				// duplicate.
				foreach(View view in _shell.CurrentWorkspace.ViewList) {
					if(view != this._shell.CurrentWorkspace.SelectedView && view.ViewID == val) {
						result = false;
						this.errorProvider.SetError(txt, Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ErrorInputViewIDUnique);
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// An empty or blank box counts as valid and stores 0. Otherwise the trimmed text must
		/// parse within min to max, for example " 12 " becomes 12 and "-3" shows the error. On
		/// failure val keeps its previous value.
		/// </summary>
		private bool ParseAndValidateVersion(TextBox txt, ref int val, int min, int max) {
			bool result = false;
			if(txt.Text.Trim().Length == 0) {
				val = 0;
				this.errorProvider.SetError(txt, "");
				result = true;
			}
			else {
				int input;
				if(int.TryParse(txt.Text.Trim(), out input) && input >= min && input <= max) {
					val = input;
					this.errorProvider.SetError(txt, "");
					result = true;
				}
			}
			if(!result) {
				this.errorProvider.SetError(txt, Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ErrorInputVersionNumber);
			}
			return result;
		}


		#endregion

		#region Events
		private void btnSelect_Click(object sender, EventArgs e) {
			// Only an OK result changes the icon.
			SelectIcon form = new SelectIcon();
			DialogResult rslt = form.ShowDialog();
			if (rslt != DialogResult.OK) return;
			this.ImageIndex = form.ImageIndex;
			if(ImageIndex >= 0) {
				pictureBox1.Image = _imageList.Images[ImageIndex];
			}
			else {
                // Any negative index is normalized to -1 and the picture is cleared.
                ImageIndex = -1;
                pictureBox1.Image = null;
			}
		}

		private void btnReset_Click(object sender, EventArgs e) {
			// -1 is the "no icon" value that InitializeViewProperties and btnSelect_Click skip.
			pictureBox1.Image = null;
			this.ImageIndex = -1;
		}

		private void ViewPropertiesForm_Load(object sender, EventArgs e)
		{
			InitializeViewProperties();
		}

		private void comboBoxTradeRegion_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Copies the chosen item's IntData, which is -1 for "any", into the property callers
			// read.
			SimpleComboItem selected = (SimpleComboItem)this.comboBoxTradeRegion.SelectedItem;
			SelectedTradeRegionId = selected.IntData;
		}

		private void textBoxViewId_TextChanged(object sender, EventArgs e) {
			// Gives feedback while typing and keeps _viewId current. The result is ignored here.
			this.ParseAndValidateViewId(this.textBoxViewID, ref this._viewId, 1, int.MaxValue);
		}

		private void textBoxViewId_Validating(object sender, CancelEventArgs e) {
			// Cancelling keeps focus in the box until the id is valid and unique.
			if(!this.ParseAndValidateViewId(this.textBoxViewID, ref this._viewId, 1, int.MaxValue)) {
				e.Cancel = true;
			}
		}

		private void textBoxVersion_TextChanged(object sender, EventArgs e) {
			// A range minimum of 0 together with the empty-box rule means both blank and 0 store
			// 0.
			this.ParseAndValidateVersion(this.textBoxVersion, ref this._version, 0, int.MaxValue);
		}

		private void textBoxVersion_Validating(object sender, CancelEventArgs e) {
			if(!this.ParseAndValidateVersion(this.textBoxVersion, ref this._version, 0, int.MaxValue)) {
				e.Cancel = true;
			}
		}
		#endregion

		#region Windows Forms Designer
		/// <summary>
		/// Assigned at Load from the shared icon list and used by btnSelect_Click, so selecting an
		/// icon relies on Load having run.
		/// </summary>
		private ImageList _imageList;
		private readonly InstrumentTypes _partnerLegalInstruments;
		private readonly InstrumentTypes _clientVisibleInstruments;
		private readonly IList<string> _languageCodes;
        private readonly TradeRegionList _tradeRegionList;   // mits4 Trade Region list for Workspace server. Can be null.
        private readonly Shell _shell;
		/// <summary>
		/// Backing fields for Version and ViewId. The validators also write to them by ref.
		/// </summary>
		private int _version = 0;
		private int _viewId = 0;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// components owns the color provider, tooltip and error provider that were created with
		/// it, so disposing it releases them.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// Required method for Designer support - 
		// do not modify the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewPropertiesForm));
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tabContainer = new System.Windows.Forms.TabControl();
			this.tabPreference = new System.Windows.Forms.TabPage();
			this.multiLanguageTextBoxDescription = new Dalneza.FrontEnd.ClientStation.Controls.MultiLanguageTextBox();
			this.multiLanguageTextBoxTitle = new Dalneza.FrontEnd.ClientStation.Controls.MultiLanguageTextBox();
			this.btnReset = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnSelect = new System.Windows.Forms.Button();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblIcon = new System.Windows.Forms.Label();
			this.tabTemplate = new System.Windows.Forms.TabPage();
			this.tradeTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.TradeTypeSelector();
			this.textBoxVersion = new System.Windows.Forms.TextBox();
			this.textBoxOrigin = new System.Windows.Forms.TextBox();
			this.textBoxViewID = new System.Windows.Forms.TextBox();
			this.lblOrigin = new System.Windows.Forms.Label();
			this.labelViewID = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.comboBoxTradeRegion = new System.Windows.Forms.ComboBox();
			this.textBoxTradeRegion = new System.Windows.Forms.TextBox();
			this.lblTradeRegion = new System.Windows.Forms.Label();
			this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.tabContainer.SuspendLayout();
			this.tabPreference.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tabTemplate.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.CausesValidation = false;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			// 
			// tabContainer
			// 
			this.tabContainer.Controls.Add(this.tabPreference);
			this.tabContainer.Controls.Add(this.tabTemplate);
			resources.ApplyResources(this.tabContainer, "tabContainer");
			this.tabContainer.Name = "tabContainer";
			this.tabContainer.SelectedIndex = 0;
			// 
			// tabPreference
			// 
			this.tabPreference.Controls.Add(this.multiLanguageTextBoxDescription);
			this.tabPreference.Controls.Add(this.multiLanguageTextBoxTitle);
			this.tabPreference.Controls.Add(this.btnReset);
			this.tabPreference.Controls.Add(this.pictureBox1);
			this.tabPreference.Controls.Add(this.btnSelect);
			this.tabPreference.Controls.Add(this.lblDescription);
			this.tabPreference.Controls.Add(this.lblTitle);
			this.tabPreference.Controls.Add(this.lblIcon);
			resources.ApplyResources(this.tabPreference, "tabPreference");
			this.tabPreference.Name = "tabPreference";
			this.tabPreference.UseVisualStyleBackColor = true;
			// 
			// multiLanguageTextBoxDescription
			// 
			resources.ApplyResources(this.multiLanguageTextBoxDescription, "multiLanguageTextBoxDescription");
			this.multiLanguageTextBoxDescription.Name = "multiLanguageTextBoxDescription";
			// 
			// multiLanguageTextBoxTitle
			// 
			resources.ApplyResources(this.multiLanguageTextBoxTitle, "multiLanguageTextBoxTitle");
			this.multiLanguageTextBoxTitle.MaximumSize = new System.Drawing.Size(400, 21);
			this.multiLanguageTextBoxTitle.Name = "multiLanguageTextBoxTitle";
			// 
			// btnReset
			// 
			resources.ApplyResources(this.btnReset, "btnReset");
			this.btnReset.Name = "btnReset";
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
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
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// lblDescription
			// 
			resources.ApplyResources(this.lblDescription, "lblDescription");
			this.lblDescription.Name = "lblDescription";
			// 
			// lblTitle
			// 
			this.lblTitle.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTitle, "lblTitle");
			this.lblTitle.Name = "lblTitle";
			// 
			// lblIcon
			// 
			resources.ApplyResources(this.lblIcon, "lblIcon");
			this.lblIcon.Name = "lblIcon";
			// 
			// tabTemplate
			// 
			this.tabTemplate.Controls.Add(this.tradeTypeSelector);
			this.tabTemplate.Controls.Add(this.textBoxVersion);
			this.tabTemplate.Controls.Add(this.textBoxOrigin);
			this.tabTemplate.Controls.Add(this.textBoxViewID);
			this.tabTemplate.Controls.Add(this.lblOrigin);
			this.tabTemplate.Controls.Add(this.labelViewID);
			this.tabTemplate.Controls.Add(this.lblVersion);
			this.tabTemplate.Controls.Add(this.comboBoxTradeRegion);
			this.tabTemplate.Controls.Add(this.textBoxTradeRegion);
			this.tabTemplate.Controls.Add(this.lblTradeRegion);
			resources.ApplyResources(this.tabTemplate, "tabTemplate");
			this.tabTemplate.Name = "tabTemplate";
			this.tabTemplate.UseVisualStyleBackColor = true;
			// 
			// tradeTypeSelector
			// 
			resources.ApplyResources(this.tradeTypeSelector, "tradeTypeSelector");
			this.tradeTypeSelector.Name = "tradeTypeSelector";
			// 
			// textBoxVersion
			// 
			this.textBoxVersion.BackColor = System.Drawing.Color.WhiteSmoke;
			this.colorProvider.SetBackColorType(this.textBoxVersion, Dalneza.FrontEnd.ClientStation.ColorType.ActiveReadOnlyField);
			this.textBoxVersion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxVersion, "textBoxVersion");
			this.textBoxVersion.Name = "textBoxVersion";
			this.textBoxVersion.ReadOnly = true;
			this.textBoxVersion.TextChanged += new System.EventHandler(this.textBoxVersion_TextChanged);
			this.textBoxVersion.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxVersion_Validating);
			// 
			// textBoxOrigin
			// 
			this.textBoxOrigin.BackColor = System.Drawing.Color.WhiteSmoke;
			this.colorProvider.SetBackColorType(this.textBoxOrigin, Dalneza.FrontEnd.ClientStation.ColorType.ActiveReadOnlyField);
			this.textBoxOrigin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxOrigin, "textBoxOrigin");
			this.textBoxOrigin.Name = "textBoxOrigin";
			this.textBoxOrigin.ReadOnly = true;
			this.textBoxOrigin.TabStop = false;
			// 
			// textBoxViewID
			// 
			this.textBoxViewID.BackColor = System.Drawing.Color.WhiteSmoke;
			this.colorProvider.SetBackColorType(this.textBoxViewID, Dalneza.FrontEnd.ClientStation.ColorType.ActiveReadOnlyField);
			this.textBoxViewID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxViewID, "textBoxViewID");
			this.textBoxViewID.Name = "textBoxViewID";
			this.textBoxViewID.ReadOnly = true;
			this.textBoxViewID.TabStop = false;
			this.textBoxViewID.TextChanged += new System.EventHandler(this.textBoxViewId_TextChanged);
			this.textBoxViewID.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxViewId_Validating);
			// 
			// lblOrigin
			// 
			this.lblOrigin.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblOrigin, "lblOrigin");
			this.lblOrigin.Name = "lblOrigin";
			//
			// labelViewId
			//
			this.labelViewID.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelViewID, "labelViewID");
			this.labelViewID.Name = "labelViewID";
			//
			// labelVersion
			//
			this.lblVersion.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblVersion, "lblVersion");
			this.lblVersion.Name = "lblVersion";
			// 
			// comboBoxTradeRegion
			// 
			this.comboBoxTradeRegion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTradeRegion.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxTradeRegion, "comboBoxTradeRegion");
			this.comboBoxTradeRegion.Name = "comboBoxTradeRegion";
			this.comboBoxTradeRegion.SelectedIndexChanged += new System.EventHandler(this.comboBoxTradeRegion_SelectedIndexChanged);
			// 
			// textBoxTradeRegion
			// 
			this.textBoxTradeRegion.BackColor = System.Drawing.Color.WhiteSmoke;
			this.textBoxTradeRegion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxTradeRegion, "textBoxTradeRegion");
			this.textBoxTradeRegion.Name = "textBoxTradeRegion";
			this.textBoxTradeRegion.ReadOnly = true;
			// 
			// lblTradeRegion
			// 
			this.lblTradeRegion.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTradeRegion, "lblTradeRegion");
			this.lblTradeRegion.Name = "lblTradeRegion";
			//
			// errorProvider
			//
			this.errorProvider.ContainerControl = this;
			// 
			// $this
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.tabContainer);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ViewPropertiesForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ViewPropertiesForm_Load);
			this.tabContainer.ResumeLayout(false);
			this.tabPreference.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tabTemplate.ResumeLayout(false);
			this.tabTemplate.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TabControl tabContainer;
		private System.Windows.Forms.TabPage tabPreference;
		private System.Windows.Forms.TabPage tabTemplate;
		private System.Windows.Forms.Label lblIcon;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.TextBox textBoxOrigin;
		private System.Windows.Forms.TextBox textBoxViewID;
		private System.Windows.Forms.Label lblOrigin;
		private System.Windows.Forms.Label labelViewID;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnSelect;
		private Dalneza.FrontEnd.ClientStation.Controls.MultiLanguageTextBox multiLanguageTextBoxTitle;
		private System.Windows.Forms.TextBox textBoxVersion;
		private ColorProvider colorProvider;
		private Dalneza.FrontEnd.ClientStation.Controls.MultiLanguageTextBox multiLanguageTextBoxDescription;
		private ToolTip toolTip;
		private TradeTypeSelector tradeTypeSelector;
		private System.Windows.Forms.Label lblTradeRegion;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.ComboBox comboBoxTradeRegion;
		private System.Windows.Forms.TextBox textBoxTradeRegion;
		private System.Windows.Forms.ErrorProvider errorProvider;
		#endregion
	}
}
