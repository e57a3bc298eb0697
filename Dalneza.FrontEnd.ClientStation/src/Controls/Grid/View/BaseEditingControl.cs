/*
 * Hosts a grid cell editor as a user control, keeping the row index, formatted value and dirty
 * flag that the grid reads and writes through the IDataGridViewEditingControl members. Subclasses
 * call NotifyValueChanged to mark the edit dirty and tell the grid that the current cell changed.
 * The control follows its parent: each time it is re-parented, it moves its BackColorChanged
 * subscription to the new parent. While TransparentHostPanel is on, it resets that parent's
 * background to transparent whenever the colour changes. Escape is left to the grid, and every
 * other key stays with the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable CA1062, CA1303, CA1725  // Loosen up...

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
	{
	public class BaseEditingControl : UserControl, IDataGridViewEditingControl
		{
		#region Private data members...

		/// <summary>
		/// Stored and returned as is, with no parsing or formatting applied here.
		/// </summary>
		private object? _formattedValue;
		private int _rowIndex;
		/// <summary>
		/// Set by NotifyValueChanged, and read or reset by the grid through
		/// EditingControlValueChanged.
		/// </summary>
		private bool _valueChanged;
		private readonly bool _repositionEditingControlOnValueChange;
		private DataGridView? _dataGridView;
		private Control? _currentParent;
		/// <summary>
		/// Raised only while Parent_BackColorChanged writes the parent's colour, so the
		/// BackColorChanged raised by that write returns at once instead of writing again.
		/// </summary>
		private bool _suppressParentEventHandlers;
		private bool _transparentHostPanel;

		#endregion Private data members...

		public BaseEditingControl()
			{
			this.TabStop = false;

			this.ParentChanged += this.EditingControl_ParentChanged;
			}

		private void EditingControl_ParentChanged(
			object? sender,
			EventArgs e)
			{
			// Unhooks the previous parent before hooking the new one, so a control moved between
			// parents reacts to only one of them.
			if (this._currentParent != null)
				this._currentParent.BackColorChanged -= this.Parent_BackColorChanged;

			if (this.Parent != null)
				{
				this.Parent.BackColorChanged += this.Parent_BackColorChanged;
				this._currentParent = this.Parent;
				}
			}

		private void Parent_BackColorChanged(
			object? sender,
			EventArgs e)
			{
			if (!this.TransparentHostPanel)
				return;

			if (this._suppressParentEventHandlers)
				return;

			this._suppressParentEventHandlers = true;
			this._currentParent!.BackColor = Color.Transparent;
			this._suppressParentEventHandlers = false;
			}

		/// <summary>
		/// Returns the bounds unchanged; a subclass overrides this to give its panel different
		/// bounds.
		/// </summary>
		public virtual Rectangle GetEditingPanelBounds(Rectangle panelBounds)
			{
			return panelBounds;
			}

		/// <summary>
		/// Stretches ctrl to the host's width and centres it vertically with integer division: a
		/// host 25 high and a ctrl 20 high give y = (25 - 20) / 2 = 2.
		/// </summary>
		protected void PositionControlVerticalCentre(Control ctrl)
			{
			ctrl.Location = new Point(0, (this.Height - ctrl.Size.Height) / 2);
			ctrl.Size = new Size(this.Width, ctrl.Size.Height);
			}

		/// <summary>
		/// EditingControlDataGridView must be set before this is called, because the grid is
		/// dereferenced without a null check.
		/// </summary>
		protected void NotifyValueChanged()
			{
			this._valueChanged = true;
			this._dataGridView!.NotifyCurrentCellDirty(true);
			}

		public bool TransparentHostPanel
			{
			get
				{
				return this._transparentHostPanel;
				}
			set
				{
				this._transparentHostPanel = value;
				}
			}

		#region IDataGridViewEditingControl Members
		public virtual void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
			{
			}

		public DataGridView? EditingControlDataGridView
			{
			get
				{
				return this._dataGridView;
				}
			set
				{
				this._dataGridView = value;
				}
			}

		public virtual object? EditingControlFormattedValue
			{
			get
				{
				return this._formattedValue;
				}
			set
				{
				this._formattedValue = value;
				}
			}

		public int EditingControlRowIndex
			{
			get
				{
				return this._rowIndex;
				}
			set
				{
				this._rowIndex = value;
				}
			}

		public bool EditingControlValueChanged
			{
			get
				{
				return this._valueChanged;
				}
			set
				{
				this._valueChanged = value;
				}
			}

		public virtual Cursor EditingPanelCursor
			{
			get
				{
				return Cursors.Arrow;
				}
			}

		/// <summary>
		/// Every other key is kept by the control, whatever dataGridViewWantsInputKey says.
		/// </summary>
		public virtual bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
			{
			//used to cancel editing when pressing Escape when activated by new ValueSelectionRequest
			if (keyData == Keys.Escape)
				return false;

			return true;
			}

		public virtual object? GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
			{
			return this.EditingControlFormattedValue;
			}

		public virtual void PrepareEditingControlForEdit(bool selectAll)
			{
			}

		public bool RepositionEditingControlOnValueChange
			{
			get
				{
				return this._repositionEditingControlOnValueChange;
				}
			}

		#endregion IDataGridViewEditingControl Members
		}
	}
