/*
 * A dialog that hosts one MultiSelection control and passes every IMultiSelection member straight
 * through to it. Callers follow the control's order, calling Create first and Initialize after it.
 * The OK and Cancel buttons close the dialog by setting DialogResult, and the chosen items are
 * then read with GetSelectedItems.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
	public class MultiSelectionForm : Form, IMultiSelection
	{
		#region Private members

		private IContainer components;
		private Panel panelMultiSelection;
		private MultiSelection multiSelection;
		private Panel panelButtons;
		private Button _buttonCancel;
		private Button _buttonOK;

		#endregion Private members

		#region Constructor

		public MultiSelectionForm()
		{
			InitializeComponent();
		}

		#endregion Constructor

		#region Public methods

		/// <summary>
		/// Passes the call to the control, so it throws in the same way if the panes already exist.
		/// </summary>
		public void Create<TSelector, TSelectee>()
			where TSelector : Control, ISelectable, new()
			where TSelectee : Control, ISelectable, new()
		{
			multiSelection.Create<TSelector, TSelectee>();
		}

		public void Initialize(List<IMultiSelectionItem> selectorItems, List<IMultiSelectionItem> selecteeItems)
		{
			multiSelection.Initialize(selectorItems, selecteeItems);
		}

		public void SetSelectedItems(List<IMultiSelectionItem> items)
		{
			multiSelection.SetSelectedItems(items);
		}

		public List<IMultiSelectionItem> GetSelectedItems()
		{
			return multiSelection.GetSelectedItems();
		}

		public ISelectable Selector
		{
			get { return multiSelection.Selector; }
		}

		public ISelectable Selectee
		{
			get { return multiSelection.Selectee; }
		}

		#endregion Public Methods

		#region Events handlers

		/// <summary>
		/// Focus is moved to the control on Shown rather than in the constructor, because a form
		/// that is not yet visible cannot give focus to its children.
		/// </summary>
		private void MultiSelectionForm_Shown(object sender, System.EventArgs e)
		{
			multiSelection.Focus();
		}

		#endregion Events handlers

		#region Component Designer generated code

		///<summary> 
		/// Clean up any resources being used.
		///</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The Cancel button is set as CancelButton, so pressing Escape closes the dialog with
		/// DialogResult.Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiSelectionForm));
			this.panelMultiSelection = new System.Windows.Forms.Panel();
			this.multiSelection = new Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.MultiSelection();
			this.panelButtons = new System.Windows.Forms.Panel();
			this._buttonCancel = new System.Windows.Forms.Button();
			this._buttonOK = new System.Windows.Forms.Button();
			this.panelMultiSelection.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelMultiSelection
			// 
			this.panelMultiSelection.Controls.Add(this.multiSelection);
			resources.ApplyResources(this.panelMultiSelection, "panelMultiSelection");
			this.panelMultiSelection.Name = "panelMultiSelection";
			// 
			// multiSelection
			// 
			resources.ApplyResources(this.multiSelection, "multiSelection");
			this.multiSelection.Name = "multiSelection";
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this._buttonCancel);
			this.panelButtons.Controls.Add(this._buttonOK);
			resources.ApplyResources(this.panelButtons, "panelButtons");
			this.panelButtons.Name = "panelButtons";
			// 
			// _buttonCancel
			// 
			resources.ApplyResources(this._buttonCancel, "_buttonCancel");
			this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.UseVisualStyleBackColor = true;
			// 
			// _buttonOK
			// 
			resources.ApplyResources(this._buttonOK, "_buttonOK");
			this._buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._buttonOK.Name = "_buttonOK";
			this._buttonOK.UseVisualStyleBackColor = true;
			// 
			// MultiSelectionForm
			// 
			this.CancelButton = this._buttonCancel;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelMultiSelection);
			this.Controls.Add(this.panelButtons);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MultiSelectionForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Shown += new System.EventHandler(this.MultiSelectionForm_Shown);
			this.panelMultiSelection.ResumeLayout(false);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion Component Designer generated code
	}
}
