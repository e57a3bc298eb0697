namespace Dalneza.FrontEnd.ClientStation.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using Dalneza.FrontEnd.Utils;
	using Dalneza.Mits2.Communication;
	using Dalneza.Mits2.Communication.Clients;

	/// <summary>Combobox for selecting a forward date.</summary>
	[DefaultEvent("SelectionChanged")]
	public class ValueDateSelectorSimple : ComboBox
	{
		#region ===== UI ATTRIBUTES =====

		/// <summary>
		/// Set while the combo is being filled in bulk; FireSelectionChanged raises no
		/// ValueDateChanged while it is true.
		/// </summary>
		private bool _initMode = false;
		private ToolTip _toolTip; // Provides a tool tip to the entire control
		private DateTime _minDate;
		private DateTime _maxDate;
		private ForwardDate[] _forwardDates;
		private bool _spotValueDateChanged;
		private bool _changeCausesEventFiring = true;
		private DateTime _spotValueDate = DateTime.MinValue;


		/// <summary>
		/// Holds "none" when no custom date item is in the list, else the short-date text of the
		/// custom item added last. AddElement checks it to replace rather than stack custom dates.
		/// </summary>
		private string _addedDate = "none";

		#endregion

		/// <summary>
		/// Creates a new instance of the ValueDateSelectorSimple class.
		/// </summary>
		public ValueDateSelectorSimple()
		{
			this.DropDownStyle = ComboBoxStyle.DropDownList;
			this.SelectionChangeCommitted += this.comboBox_SelectionChangeCommitted;
			this.DropDown += this.comboBox_DropDown;

			this.Name = "ValueDateSelectorSimple";

			// Starts with an empty item and the "pick a date" item, so the list always ends with
			// the item that opens the calendar popup.
			_forwardDates = new ForwardDate[] { ForwardDate.Empty, ForwardDate.SelectedDate };
			// The earliest pickable date is tomorrow, and the latest is ten years out, both from
			// the UTC day.
			_minDate = DateTime.UtcNow.Date.AddDays(1).ToUniversalTime();
			_maxDate = DateTime.UtcNow.Date.AddYears(10).ToUniversalTime();
		}

		/// <summary>Raised when the selected value date changes.</summary>
		[Category("Behavior")]
		public event EventHandler ValueDateChanged;

		#region ===== PROPERTIES =====

		/// <summary>Gets the minimal selectable date.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public DateTime MinDate
		{
			get { return _minDate; }
			set { _minDate = value; }
		}

		/// <summary>Gets the maximal selectable date.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public DateTime MaxDate
		{
			get { return _maxDate; }
			set { _maxDate = value; }
		}

		/// <summary>Gets the selected forward date.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public ForwardDate ForwardDate
		{
			get
			{
				ForwardComboItem item = this.SelectedItem as ForwardComboItem;
				if (item == null)
					return ForwardDate.Empty;

				return item.ForwardDate;
			}
		}

		/// <summary>Gets the forward date.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public DateTime ForwardValueDate => this.ForwardDate.Date;

		/// <summary>Gets or sets the type of the selected forward date.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ForwardDateType ForwardDateType
		{
			get
			{
				return this.ForwardDate.Type;
			}

			set
			{
				// Only reselects when the type differs, so setting the current type raises no
				// selection change.
				if (this.ForwardDate.Type != value)
					this.SelectComboBoxValueItem(value);
			}
		}

		/// <summary>Gets or sets the date that maps to the Spot value.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public DateTime SpotValueDate
		{
			get { return _spotValueDate; }
			set
			{
				if (_spotValueDate != value)
				{
					_spotValueDate = value;
					// Makes the next ForwardDates assignment rebuild the list even if the tenors
					// are unchanged, so the Spot item's text picks up the new date.
					_spotValueDateChanged = true;
				}
			}
		}

		/// <summary>Gets or sets the tool tip provider used by the control.</summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("Tooltip provider to use")]
		public ToolTip ToolTipProvider
		{
			get
			{
				return _toolTip;
			}
			set
			{
				_toolTip = value;
				UpdateTooltips();
			}
		}

		/// <summary>Gets or sets list of forward tenors to choose from.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public ForwardDate[] ForwardDates
		{
			get { return _forwardDates; }
			set
			{
				// Rebuilds only when the spot date moved or the tenor list differs, keeping the
				// current selection stable on repeated identical assignments.
				if (_spotValueDateChanged || !Algorithms.ArrayEquals(_forwardDates, value))
				{
					// Stores a copy, so later edits to the caller's array do not change the combo.
					// A null value throws here.
					_forwardDates = (ForwardDate[])value.Clone();
					this.PopulateComboBox(_forwardDates, this.ForwardDateType);
					_spotValueDateChanged = false;
				}
			}
		}

		/// <summary>Gets the title for the selected forward date.</summary>
		[Browsable(false)]
		[Category("Appearance")]
		public string Title => ValueDateSelectorSimple.GetTitle(this.ForwardDate, false);

		/// <summary>Gets the tooltip for the selected forward date.</summary>
		[Browsable(false)]
		[Category("Appearance")]
		public string Tooltip
		{
			get
			{
				string result;

				// The Spot item's own date may be stale, so the tooltip uses SpotValueDate, the
				// value set by the caller.
				if (this.ForwardDateType == ForwardDateType.Spot)
				{
					result = UIHelper.FormatDateTimeToolTip(this.SpotValueDate, DateTimeFormatType.CurrentCulture, DateTimeToolTipType.CurrentCulture);
				}
				else
					result = UIHelper.FormatDateTimeToolTip(this.ForwardValueDate, DateTimeFormatType.CurrentCulture, DateTimeToolTipType.CurrentCulture);

				return result;
			}
		}

		#endregion

		#region ===== METHODS =====

		/// <summary>Forces a size calculation of the control.</summary>
		public void ForceDisplayRefresh()
		{
			this.PopulateComboBox(_forwardDates, this.ForwardDateType);
		}

		/// <summary>Unhooks events.</summary>
		/// <param name="disposing">
		/// true to release both managed and unmanaged resources; false to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clears this control's tooltip registration so the shared provider keeps no
				// reference to a disposed control.
				UIHelper.SetToolTip(_toolTip, this, null);
			}
			base.Dispose(disposing);
		}

		private void OpenForm()
		{
			Point point = this.PointToClient(new Point(this.ClientRectangle.Left, this.ClientRectangle.Bottom));
			// The popup opens just under the combo's bottom-left corner in screen coordinates.
			point = this.PointToScreen(new Point(this.ClientRectangle.Left, this.ClientRectangle.Bottom));

			DateSelectionPopup dateSelectionPopup = new DateSelectionPopup(this.ForwardValueDate, _minDate, _maxDate)
			{
				StartPosition = FormStartPosition.Manual,
				Location = point,
				TopMost = true
			};

			dateSelectionPopup.DateSelected += this.dateSelectionPopup_DateSelected;
			dateSelectionPopup.EscapePressed += this.dateSelectionPopup_EscapePressed;

			// If the popup would run past the bottom of its screen, it flips to sit just above the
			// combo instead.
			if (Screen.GetBounds(dateSelectionPopup).Height < dateSelectionPopup.Location.Y + dateSelectionPopup.Height)
			{
				point = this.PointToScreen(new Point(this.ClientRectangle.Left, this.ClientRectangle.Top));
				point.Y -= dateSelectionPopup.Height;
				dateSelectionPopup.Location = point;
			}

			// The right-edge check uses the summed width of all monitors, treating them as a
			// single row side by side.
			int screensTotalWidth = 0;
			foreach (Screen screen in Screen.AllScreens)
				screensTotalWidth += screen.Bounds.Width;

			if (screensTotalWidth < dateSelectionPopup.Location.X + dateSelectionPopup.Width)
			{
				// Shifts the popup left by exactly the overflow. For example, with a total width
				// of 3840, X = 3700 and width 250, it moves left by 110.
				int shiftFactor = dateSelectionPopup.Location.X + dateSelectionPopup.Width - screensTotalWidth;
				point.X -= shiftFactor;

				dateSelectionPopup.Location = point;
			}

			dateSelectionPopup.Show();
		}

		private void dateSelectionPopup_DateSelected(object sender, DateSelectedEventArgs e)
		{
			// Marks the picked date as UTC so it compares equal to stored UTC dates.
			DateTime valueDate = DateTime.SpecifyKind(e.Date, DateTimeKind.Utc);

			// Picking the same custom date again is a no-op and raises no event.
			if (this.ForwardDateType != ForwardDateType.Custom || this.ForwardValueDate != valueDate)
			{
				this.AddElement(valueDate, true);
				this.FireSelectionChanged(false);
			}
		}

		private void AddElement(DateTime date, bool customDate)
		{
			// disallow dates over the maximum
			if ((_maxDate.Date != DateTime.MinValue) && (_maxDate.Date < date.Date))
				return;

			// if we already have a custom date in the combo, remove it and add the new
			if (_addedDate != "none")
			{
				// With the custom item placed just before the trailing "pick a date" item,
				// removing Count - 2 takes away the old custom date.
				if (this.Items.Count > 2)
				{
					this.Items.RemoveAt(this.Items.Count - 2);
				}

				// A lone remaining item here is the custom date itself, added when the list was
				// empty.
				if (this.Items.Count == 1) // for empty combo cases (ValueDate.SelectedDate)
				{
					this.Items.RemoveAt(this.Items.Count - 1);
				}

				_addedDate = "none";
			}

			int index;
			if (Items.Count > 0)
			{
				// The custom item is inserted before the last item so "pick a date" stays at the
				// bottom.
				index = Items.Count - 1;
				this.Items.Insert(this.Items.Count - 1, new ForwardComboItem()
				{
					ForwardDate = new ForwardDate(date, ForwardDateType.Custom),
					Description = Formatting.FormatDate(date, DateTimeFormatFlags.ShortDate)
				});
			}
			else
			{
				// for empty combo cases (ValueDate.SelectedDate)
				index = Items.Count;
				this.Items.Insert(this.Items.Count, new ForwardComboItem()
				{
					ForwardDate = new ForwardDate(date, ForwardDateType.Custom),
					Description = Formatting.FormatDate(date, DateTimeFormatFlags.ShortDate)
				});
			}

			// if we want to make the new date, selected
			if (customDate)
			{
				// Writes the new custom date into the tenor array at the same index, replacing an
				// old custom date or inserting before the trailing item, so the array and the items
				// stay aligned.
				List<ForwardDate> dates = new List<ForwardDate>(_forwardDates);
				ForwardDate newDate = ((ForwardComboItem)this.Items[index]).ForwardDate;
				if (index < dates.Count && dates[index].Type == ForwardDateType.Custom)
					dates[index] = newDate;
				else
					dates.Insert(index, newDate);
				_forwardDates = dates.ToArray();
				this.SelectedIndex = index;
			}

			_addedDate = Formatting.FormatDate(date, DateTimeFormatFlags.ShortDate);
		}

		private void FireSelectionChanged(bool deferTollTipUpdate)
		{
			// Suppressed while in init mode or when change events are off. Listeners are checked
			// for null first.
			if (!_initMode && _changeCausesEventFiring && (this.ValueDateChanged != null))
				this.ValueDateChanged(this, EventArgs.Empty);

			if (!deferTollTipUpdate)
				this.UpdateTooltips();
		}

		private void dateSelectionPopup_EscapePressed(object sender, EventArgs e)
		{
			// Escape while "pick a date" is still selected falls back to the empty item, so that
			// item is never left as the committed value.
			if (this.ForwardDate == ForwardDate.SelectedDate)
			{
				this.SelectValueDate(ForwardDate.Empty);
				this.FireSelectionChanged(false);
			}

			this.UpdateTooltips();
		}

		private void PopulateComboBox(IEnumerable<ForwardDate> forwardDates, ForwardDateType type)
		{
			List<ForwardComboItem> inputList = new List<ForwardComboItem>();
			foreach (ForwardDate forwardDate in forwardDates)
			{
				inputList.Add(new ForwardComboItem()
				{
					ForwardDate = forwardDate,
					Description = GetDescription(forwardDate)
				});
			}

			this.BeginUpdate();
			// Items are rebuilt inside BeginUpdate/EndUpdate to avoid redrawing for each item.
			this.Items.Clear();

			if (inputList.Count > 0)
				this.Items.AddRange(inputList.ToArray());

			// The rebuilt list holds a custom date item only if the tenor list itself has one.
			_addedDate = "none";
			foreach (ForwardComboItem listItem in inputList)
			{
				if (listItem.ForwardDate.Type == ForwardDateType.Custom)
					_addedDate = Formatting.FormatDate(listItem.ForwardDate.Date, DateTimeFormatFlags.ShortDate);
			}

			this.DisplayMember = ForwardComboItem.DisplayPropertyName;
			this.ValueMember = ForwardComboItem.ValuePropertyName;
			this.EndUpdate();

			// After a rebuild, the item of the previously selected type is reselected, or the
			// first item if that type is gone.
			this.SelectComboBoxValueItem(type);
			this.UpdateTooltips();
		}

		private void SelectComboBoxValueItem(ForwardDateType type)
		{
			int selectedIndex;
			for (selectedIndex = 0; selectedIndex < this.Items.Count; selectedIndex++)
			{
				ForwardComboItem item = this.Items[selectedIndex] as ForwardComboItem;
				if (item != null)
				{
					if (item.ForwardDate.Type == type)
						break;
				}
			}

			// If no item has the requested type, the first item is chosen. On an empty list,
			// nothing is selected.
			if (selectedIndex >= this.Items.Count && 0 < this.Items.Count)
				selectedIndex = 0;

			// Assigns only on a real change, to avoid a redundant SelectedIndexChanged.
			if (selectedIndex >= 0 && selectedIndex < this.Items.Count && selectedIndex != this.SelectedIndex)
				this.SelectedIndex = selectedIndex;
		}

		private string GetDescription(Dalneza.Mits2.Communication.Clients.ForwardDate forwardDate)
		{
			if (forwardDate.Type == ForwardDateType.Spot)
				return StringHelper.GetString(this.SpotValueDate, forwardDate.Type);

			// The "pick a date" item shows a fixed caption in place of a formatted date.
			if (forwardDate == ForwardDate.SelectedDate)
				return ClientStation.Strings.OrderDurationCustomDate;

			return StringHelper.GetString(forwardDate);
		}

		private string GetDescription(DateTime valueDate, ForwardDateType forwardDateType)
		{
			return StringHelper.GetString(valueDate, forwardDateType);
		}

		private static string GetTitle(Dalneza.Mits2.Communication.Clients.ForwardDate forwardDate, bool extended)
		{
			return StringHelper.GetTitleString(forwardDate, extended);
		}

		private void UpdateTooltips()
		{
			if (this._toolTip != null && !this.DesignMode)
			{
				ForwardComboItem item = this.SelectedItem as ForwardComboItem;
				if (item != null)
				{
					UIHelper.SetToolTip(_toolTip, this, Tooltip);
				}
			}
		}

		private void SelectValueDate(ForwardDate forwardDate)
		{
			if (forwardDate.Type == ForwardDateType.Custom)
				this.AddElement(forwardDate.Date, true);

			foreach (ForwardComboItem item in this.Items)
			{
				if (item.ForwardDate.Type == forwardDate.Type)
				{
					// An item with the same type but an old date is updated in place.
					if (item.ForwardDate.Date != forwardDate.Date)
					{
						item.ForwardDate = forwardDate;
						if (forwardDate.Type == ForwardDateType.Spot)
							item.Description = GetDescription(this.SpotValueDate, ForwardDateType.Spot);
						else
							item.Description = GetDescription(item.ForwardDate);

						int itemIndex = this.Items.IndexOf(item);
						// Removing and reinserting the item makes the combo redraw the new
						// description, which it would not do after a property change alone.
						this.Items.RemoveAt(itemIndex);
						this.Items.Insert(itemIndex, item);
					}

					this.SelectedItem = item;
					break;
				}
			}
		}

		/// <summary>Performes resizing.</summary>
		/// <param name="e">Event arguments other than <i>ComboBox</i> generated.</param>
		protected override void OnResize(EventArgs e)
		{
			// The width is assigned to itself so the combo recomputes its layout.
			this.Width = this.Width;

			int preferredHeight = this.PreferredHeight;
			// The height is never allowed to shrink below the combo's preferred height.
			int height = Math.Max(preferredHeight, this.Height);
			if (this.Height != height)
				this.Height = height;

			base.OnResize(e);
		}

		private void comboBox_DropDown(object sender, EventArgs e)
		{
			if (!this.DesignMode)
			{
				ComboBox comboBox = (ComboBox)sender;
				// The drop-down is widened to fit the longest description, so long tenor names are
				// not clipped.
				string[] items = new string[this.Items.Count];
				for (int index = 0; index < this.Items.Count; index++)
				{
					ForwardComboItem currentItem = (ForwardComboItem)this.Items[index];
					items[index] = currentItem.Description;
				}

				UIHelper.AdjustComboBoxDropDownWidth(ref comboBox, items);
			}
		}

		/// <summary>Represents an item that is held inside the ComboBox.</summary>
		private class ForwardComboItem
		{
			/// <summary>The property name for itemw to be used as display value.</summary>
			public const string DisplayPropertyName = "Description";

			/// <summary>The property name for itemw to be used as the value.</summary>
			public const string ValuePropertyName = "ForwardDate";

			/// <summary>Gets or sets the value of the item.</summary>
			public ForwardDate ForwardDate { get; set; }

			/// <summary>Gets or sets the description of the item.</summary>
			public string Description { get; set; }

			/// <summary>Returns the string representation of the object.</summary>
			/// <returns>Returns the Item string representation of the object.</returns>
			public override string ToString()
			{
				return this.Description;
			}
		}

		private void comboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Committing "pick a date" opens the calendar, and the event fires only once a date is
			// chosen. Every other item fires at once.
			if (this.ForwardDate == ForwardDate.SelectedDate)
				this.OpenForm();
			else
				this.FireSelectionChanged(false);

			// The tooltip update is posted to run after the combo finishes its own selection
			// handling. It is skipped if the popup flow disposed the control.
			if (!this.IsDisposed)
				this.BeginInvoke(new MethodInvoker(this.UpdateTooltips));
		}

		#endregion
	}
}
