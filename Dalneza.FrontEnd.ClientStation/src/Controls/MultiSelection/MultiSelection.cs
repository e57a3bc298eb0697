/*
 * A Windows Forms control that holds two ISelectable panes, a selector on the left and a selectee
 * on the right, and moves the selected items between them. Create builds and wires both panes, and
 * Initialize, SetSelectedItems and GetSelectedItems call into those panes, so Create must run
 * first. The Add and Remove buttons and each pane's MoveItems event all lead to AddItems or
 * RemoveItems. Those methods take a pane's selected items, remove them from that pane and add them
 * to the other. Each pane's SelectionChanged event enables or disables the matching button, and
 * its focus changes are raised again with this control as sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
	public class MultiSelection : UserControl, IMultiSelection
	{
		/// <summary>
		/// Stays null until Create builds the pane; once it is set, a second Create call throws.
		/// </summary>
		private Control _selector;
		private Control _selectee;

		private IContainer components;
		private Panel pnlAddRemove;
		private Button btnAdd;
		private Button btnRemove;
		private Label lblSelector;
		private Label lblSelectee;
		private TableLayoutPanel pnlGeneral;
		private Panel pnlSelector;
		private Panel pnlSelectee;

		#region Constructor

		public MultiSelection()
		{
			InitializeComponent();

			// Both buttons start disabled, and only the panes' SelectionChanged handlers turn them
			// on.
			btnAdd.Enabled = false;
			btnRemove.Enabled = false;
		}

		#endregion Constructor

		#region Events

		public event EventHandler<FocusChangedEventArgs> SelectorFocusChanged;
		public event EventHandler<FocusChangedEventArgs> SelecteeFocusChanged;

		#endregion Events

		#region Public methods

		/// <summary>
		/// Each pane is built with its parameterless constructor, added to its host panel and
		/// docked to fill it. Its MoveItems, SelectionChanged and FocusChanged events are then
		/// wired to this control, so both panes exist before any of their events can reach the
		/// handlers.
		/// </summary>
		public void Create<TSelector, TSelectee>()
			where TSelector : Control, ISelectable, new()
			where TSelectee : Control, ISelectable, new()
		{
			if (_selector != null)
			{
				throw new InvalidOperationException("Selector already created");
			}

			if (_selectee != null)
			{
				throw new InvalidOperationException("Selectee already created");
			}

			_selector = new TSelector();
			pnlSelector.Controls.Add(_selector);
			_selector.Dock = DockStyle.Fill;

			((ISelectable)_selector).MoveItems += MultiSelectionSelectorMoveItems;
			((ISelectable)_selector).SelectionChanged += MultiSelectionSelectorSelectionChanged;
			((ISelectable)_selector).FocusChanged += MultiSelectionSelectorFocusChanged;

			_selectee = new TSelectee();
			pnlSelectee.Controls.Add(_selectee);
			_selectee.Dock = DockStyle.Fill;

			((ISelectable)_selectee).MoveItems += MultiSelectionSelecteeMoveItems;
			((ISelectable)_selectee).SelectionChanged += MultiSelectionSelecteeSelectionChanged;
			((ISelectable)_selectee).FocusChanged += MultiSelectionSelecteeFocusChanged;
		}

		/// <summary>
		/// The selector receives true and the selectee false as the second argument; what that flag
		/// means is decided by the ISelectable implementation.
		/// </summary>
		public void Initialize(List<IMultiSelectionItem> selectorItems, List<IMultiSelectionItem> selecteeItems)
		{
			((ISelectable)_selector).Initialize(selectorItems, true);
			((ISelectable)_selectee).Initialize(selecteeItems, false);
		}

		/// <summary>
		/// Items are taken out of the selector before they are put in the selectee, so the same
		/// items do not show in both panes.
		/// </summary>
		public void SetSelectedItems(List<IMultiSelectionItem> items)
		{
			((ISelectable)_selector).RemoveItems(items);
			((ISelectable)_selectee).AddItems(items);
		}

		public List<IMultiSelectionItem> GetSelectedItems()
		{
			// The chosen result is whatever the selectee pane holds at the moment of the call.
			return ((ISelectable)_selectee).GetItems();
		}

		public ISelectable Selector
		{
			get { return (ISelectable)_selector; }
		}

		public ISelectable Selectee
		{
			get { return (ISelectable)_selectee; }
		}

		#endregion Public methods

		#region Events handlers

		private void btnAdd_Click(object sender, EventArgs e)
		{
			AddItems();
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			RemoveItems();
		}

		private void MultiSelectionSelectorMoveItems(object o, EventArgs args)
		{
			AddItems();
		}

		private void MultiSelectionSelecteeMoveItems(object o, EventArgs args)
		{
			RemoveItems();
		}

		private void MultiSelectionSelectorSelectionChanged(object o, SelectionChangedEventArgs args)
		{
			// Add is usable exactly while the selector reports a non-empty selection.
			btnAdd.Enabled = args.HasSelectedItems;
		}

		private void MultiSelectionSelecteeSelectionChanged(object o, SelectionChangedEventArgs args)
		{
			btnRemove.Enabled = args.HasSelectedItems;
		}

		private void MultiSelectionSelectorFocusChanged(object o, FocusChangedEventArgs args)
		{
			// The event is raised again with this control as sender, so listeners never see the
			// inner pane.
			SelectorFocusChanged.SafeInvoke(this, args);
		}

		private void MultiSelectionSelecteeFocusChanged(object o, FocusChangedEventArgs args)
		{
			SelecteeFocusChanged.SafeInvoke(this, args);
		}

		#endregion Events handlers

		#region Internal implementation

		/// <summary>
		/// Moves items only when the selector is a TreeSelectionBase; they are added to the
		/// selectee when it is a TreeSelectionBase or a ListSelectionBase.
		/// </summary>
		private void AddItems()
		{
			// The wait cursor is set back to the default in finally, so it is restored even if a
			// pane throws.
			Cursor = Cursors.WaitCursor;
			try
			{
				if (_selector is TreeSelectionBase)
				{
					// Get selected items from Selector
					var items = ((ISelectable)_selector).GetSelectedItems();
					// An empty selection leaves both panes untouched.
					if (items.Count > 0)
					{
						// Remove items from Selector ...
						((ISelectable)_selector).RemoveItems(items);
						// ... and move them to Selectee
						if ((_selectee is TreeSelectionBase) || (_selectee is ListSelectionBase))
						{
							((ISelectable)_selectee).AddItems(items);
						}
					}
				}
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void RemoveItems()
		{
			Cursor = Cursors.WaitCursor;
			try
			{
				// Mirror of AddItems: items leave the selectee first, then go back to the selector
				// when it is a TreeSelectionBase or a ListSelectionBase.
				if ((_selectee is TreeSelectionBase) || (_selectee is ListSelectionBase))
				{
					// Get selected items from Selectee
					var items = ((ISelectable)_selectee).GetSelectedItems();
					if (items.Count > 0)
					{
						// Remove items from Selectee ...
						((ISelectable)_selectee).RemoveItems(items);
						// ... and move them to Selector
						if ((_selector is TreeSelectionBase) || (_selector is ListSelectionBase))
						{
							((ISelectable)_selector).AddItems(items);
						}
					}
				}
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		#endregion Internal implementation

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
		/// The TableLayoutPanel puts the selector in column 0, the buttons in column 1 and the
		/// selectee in column 2, with the labels in row 0 above the panes; texts and sizes come
		/// from the resource file.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiSelection));
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.pnlAddRemove = new System.Windows.Forms.Panel();
			this.lblSelector = new System.Windows.Forms.Label();
			this.lblSelectee = new System.Windows.Forms.Label();
			this.pnlGeneral = new System.Windows.Forms.TableLayoutPanel();
			this.pnlSelector = new System.Windows.Forms.Panel();
			this.pnlSelectee = new System.Windows.Forms.Panel();
			this.pnlAddRemove.SuspendLayout();
			this.pnlGeneral.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// pnlAddRemove
			// 
			this.pnlAddRemove.Controls.Add(this.btnRemove);
			this.pnlAddRemove.Controls.Add(this.btnAdd);
			resources.ApplyResources(this.pnlAddRemove, "pnlAddRemove");
			this.pnlAddRemove.Name = "pnlAddRemove";
			// 
			// lblSelector
			// 
			resources.ApplyResources(this.lblSelector, "lblSelector");
			this.lblSelector.Name = "lblSelector";
			// 
			// lblSelectee
			// 
			resources.ApplyResources(this.lblSelectee, "lblSelectee");
			this.lblSelectee.Name = "lblSelectee";
			// 
			// pnlGeneral
			// 
			resources.ApplyResources(this.pnlGeneral, "pnlGeneral");
			this.pnlGeneral.Controls.Add(this.pnlAddRemove, 1, 1);
			this.pnlGeneral.Controls.Add(this.lblSelector, 0, 0);
			this.pnlGeneral.Controls.Add(this.lblSelectee, 2, 0);
			this.pnlGeneral.Controls.Add(this.pnlSelector, 0, 1);
			this.pnlGeneral.Controls.Add(this.pnlSelectee, 2, 1);
			this.pnlGeneral.Name = "pnlGeneral";
			// 
			// pnlSelector
			// 
			resources.ApplyResources(this.pnlSelector, "pnlSelector");
			this.pnlSelector.Name = "pnlSelector";
			// 
			// pnlSelectee
			// 
			resources.ApplyResources(this.pnlSelectee, "pnlSelectee");
			this.pnlSelectee.Name = "pnlSelectee";
			// 
			// MultiSelection
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlGeneral);
			this.Name = "MultiSelection";
			this.pnlAddRemove.ResumeLayout(false);
			this.pnlGeneral.ResumeLayout(false);
			this.pnlGeneral.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion Component Designer generated code
	}
}
