/*
 * Shows a drop-down list of order durations and keeps the committed choice in _duration,
 * _durationPeriod and _date, which are the source of truth; the list items are rebuilt from them,
 * not the other way round. The plain duration types each give one item, while the Custom type
 * expands into period end-date items supplied by the caller, an item for an explicitly chosen
 * date, and an entry that opens a date popup. SetContent, a picked date and ForceDisplayRefresh
 * all run PopulateCombo, UpdateSelection and UpdateTooltips in that order. A user's choice arrives
 * through SelectionChangeCommitted or KeyUp, updates the three fields and raises SelectionChanged,
 * while _initMode is set around UpdateSelection so that FireSelectionChanged skips the event
 * during programmatic reselection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	[DefaultEvent("SelectionChanged")]
	public class OrderDurationSelector : ComboBox
	{
		/// <summary>
		/// Raised by FireSelectionChanged. Every call site in this class passes true for the user
		/// flag in the event arguments.
		/// </summary>
		[Category("Behavior")]
		public event EventHandler<SelectorEventArgs> SelectionChanged;

		/// <summary>
		/// StringData tag of the item that shows the explicitly chosen date. Both it and the entry
		/// that opens the popup carry DurationPeriod.Custom, so this tag is what tells them apart.
		/// </summary>
		private const string ExplicitDateTimeTag = "ExplicitDate";

		/// <summary>
		/// Last date picked in the popup, or taken from a Custom selection in SetContent. It gets
		/// its own list item while ShowExplicitDate returns true.
		/// </summary>
		private DateTime _explicitDateTime;

		/// <summary>
		/// True only while UpdateSelection is running.
		/// </summary>
		private bool _initMode;
		private ToolTip _toolTip;

		#region -- Supported Ranges --

		/// <summary>
		/// Limits handed to the date popup. The defaults take the local calendar date and only
		/// relabel it as UTC, with no conversion.
		/// </summary>
		private DateTime _minDate;
		private DateTime _maxDate;

		#endregion

		#region -- Selection --

		private DurationType _duration;
		private DateTime _date;

		private DurationPeriod _durationPeriod;

		#endregion

		#region Supported Options

		/// <summary>
		/// Order of these types decides the order of the list items.
		/// </summary>
		private DurationType[] _supportedDurationTypes;
		private Dictionary<DurationPeriod, DateTime> _supportedDurationPeriodEndDates;

		#endregion

		public OrderDurationSelector()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Name = "OrderDurationSelector";

			SelectionChangeCommitted += comboBoxOrderDuration_SelectionChangeCommitted;
			DropDown += comboBoxOrderDuration_DropDown;
			LostFocus += comboBoxOrderDuration_LostFocus;
			// Mono's combo box raises no SelectionChangeCommitted for a choice made with the keys (.NET does), so
			// such a choice is committed when its key is released.
			KeyUp += comboBoxOrderDuration_KeyUp;

			_minDate = DateTime.SpecifyKind(DateTime.Today.AddDays(1), DateTimeKind.Utc);
			_maxDate = DateTime.SpecifyKind(DateTime.Today.AddYears(10), DateTimeKind.Utc);

			_duration = DurationType.None;
			_durationPeriod = DurationPeriod.None;

			// Placeholder holding one default value of the enum until SetContent supplies real
			// options.
			_supportedDurationTypes = new DurationType[1];
			_supportedDurationPeriodEndDates = new Dictionary<DurationPeriod, DateTime> {{DurationPeriod.None, DateTime.MinValue}};
		}

		protected override void Dispose(bool disposing)
		{
			// Asks UIHelper to set a null tooltip for this control before the base class disposes
			// it.
			if (disposing)
				UIHelper.SetToolTip(_toolTip, this, null);
			base.Dispose(disposing);
		}

		#region -- Public Properties --

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data"), DefaultValue(DurationType.None)]
		public DurationType Duration
		{
			get { return _duration; }
		}


		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public DateTime MinDate
		{
			get { return _minDate; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public DateTime MaxDate
		{
			get { return _maxDate; }
		}
		
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public DateTime Date
		{
			get { return _date; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data"), DefaultValue(DurationPeriod.None)]
		public DurationPeriod DurationPeriod
		{
			get { return _durationPeriod; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public DurationType[] SupportedDurationTypes
		{
			get { return _supportedDurationTypes; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public bool DurationSetByUser { get; set; }

		#endregion

		/// <summary>
		/// Replaces the options and the selection while painting is suspended. A null selection
		/// keeps the current one, a maxDate of DateTime.MinValue becomes ten years from today, and
		/// minDate is stored as given. The list is rebuilt only if something changed, and
		/// DurationSetByUser is always set last.
		/// </summary>
		public void SetContent(
			DateTime maxDate,
			DateTime minDate,
			DurationType[] supportedDurationTypes,
			IDictionary<DurationPeriod, DateTime> supportedDurationPeriodEndDates,
			bool durationSetByUser,
			OrderDuration selection)
		{
			BeginUpdate();

			_maxDate = maxDate;
			if (_maxDate == DateTime.MinValue)
				_maxDate = DateTime.SpecifyKind((DateTime.Today.AddYears(10)).Date, DateTimeKind.Utc);

			_minDate = minDate;			

			bool supportedDurationsChanged = false;
			bool explicitDateChanged = false;
			bool selectionChanged = false;
			if (!Algorithms.ArrayEquals(_supportedDurationTypes, supportedDurationTypes)
				|| !Algorithms.DictionaryEquals(_supportedDurationPeriodEndDates, supportedDurationPeriodEndDates))
			{
				// A null types array is stored as empty, and the dictionary is copied so later
				// changes by the caller do not reach this control.
				_supportedDurationTypes = supportedDurationTypes ?? new DurationType[0];
				_supportedDurationPeriodEndDates = supportedDurationPeriodEndDates != null
					? new Dictionary<DurationPeriod, DateTime>(supportedDurationPeriodEndDates)
					: new Dictionary<DurationPeriod, DateTime>();	
				supportedDurationsChanged = true;
			}
			if (selection != null)
			{
				// Compared with OrderDuration's != operator, so only a real difference marks the
				// selection as changed.
				var oldSelection = new OrderDuration(_duration, _date, _durationPeriod);
				if (oldSelection != selection)
				{
					_duration = selection.Duration;
					_durationPeriod = selection.DurationPeriod;
					_date = selection.ExpiryDate;
					selectionChanged = true;
				}

				// ShowExplicitDate already sees the new _durationPeriod here. For example, a
				// Custom selection whose day differs from the stored explicit date moves the
				// explicit-date item to that day.
				if (_duration == DurationType.Custom
				    && ShowExplicitDate() && _explicitDateTime.Date != _date.Date)
				{
					_explicitDateTime = _date;
					explicitDateChanged = true;
				}
			}

			// Items must exist before UpdateSelection can pick an index, and the tooltip needs the
			// item that ends up selected.
			if(supportedDurationsChanged||explicitDateChanged||selectionChanged)
			{
				PopulateCombo();
				UpdateSelection();
				UpdateTooltips();
			}

			DurationSetByUser = durationSetByUser;

			EndUpdate();
		}

		private void UpdateSelection()
		{
			if (Items.Count == 0)
				return;

			// Keeps any index change below from counting as a user choice.
			SuspendEventsFiring();
			if (_duration != DurationType.None)
			{
				// Select a correct item
				int i = 0;
				for (; i<Items.Count; i++)
				{
					var item = Items[i] as DurationComboItem;
					// Custom with a Custom period matches only the explicit-date item, never the
					// entry that opens the popup.
					if (_duration == DurationType.Custom
						&& _durationPeriod == DurationPeriod.Custom)
					{
						if (item != null
							&& item.AddedDurationPeriod == DurationPeriod.Custom
							&& item.StringData == ExplicitDateTimeTag)
						{
							break;
						}
						continue;
					}
					// Non-Custom types match on type alone, because their items all carry
					// DurationPeriod.None. Custom types must also match the period.
					if (item != null
						&& item.AddedDurationType == _duration
						&& (_duration != DurationType.Custom || item.AddedDurationPeriod == _durationPeriod))
					{
						break;
					}
				}
				if (i != SelectedIndex)
					SelectedIndex = (i < Items.Count) ? i : -1;
			}
			else
				SelectedIndex = -1;
			
			ResumeEventsFiring();
		}

		#region -- ToolTips --

		[Browsable(true), DefaultValue(null)]
		[Description("Tooltip provider to use")]
		public ToolTip ToolTipProvider
		{
			get { return _toolTip; }
			set
			{
				_toolTip = value;
				UpdateTooltips();
			}
		}

		public void ForceDisplayRefresh()
		{
			PopulateCombo();
			UpdateSelection();
			UpdateTooltips();
		}

		#endregion

		#region Aux methods

		/// <summary>
		/// Opens the popup just under the control's bottom-left corner in screen coordinates,
		/// starting at _date, then moves it back onto the screen if it spills over.
		/// </summary>
		private void OpenDateSelectionPopup()
		{
			Point location = PointToScreen(new Point(ClientRectangle.Left, ClientRectangle.Bottom));
			var popup = new DateSelectionPopup(_date, _minDate, _maxDate) {StartPosition = FormStartPosition.Manual, Location = location, TopMost = true};
			popup.DateSelected += dateSelectionPopup_DateSelected;
			popup.Show();
			UIHelper.ConstrainFormToScreen(popup);
		}

		private void dateSelectionPopup_DateSelected(object sender, DateSelectedEventArgs e)
		{
			// The picked date is relabelled as UTC. Picking the value already committed changes
			// nothing and raises no event.
			var newValue = new OrderDuration(DurationType.Custom, DateTime.SpecifyKind(e.Date, DateTimeKind.Utc), DurationPeriod.Custom);
			var current = new OrderDuration(_duration, _date, _durationPeriod);
			if (newValue != current)
			{
				BeginUpdate();
				_date = DateTime.SpecifyKind(e.Date, DateTimeKind.Utc);
				_duration = DurationType.Custom;
				_durationPeriod = DurationPeriod.Custom;
				// Only the date part is kept, so the explicit-date item shows the picked day.
				_explicitDateTime = _date.Date;
				PopulateCombo();
				UpdateSelection();
				UpdateTooltips();
				EndUpdate();
				FireSelectionChanged(false, true);
			}
		}

		/// <summary>
		/// Date is the expiry date the item stands for. It is today's date for plain types and for
		/// the popup entry.
		/// </summary>
		private class DurationComboItem : SimpleComboItem
		{
			public DateTime Date { get; private set; }

			public DurationType AddedDurationType { get; private set; }

			public DurationPeriod AddedDurationPeriod { get; private set; }

			public DurationComboItem(string display, string data, DurationType durationType, DurationPeriod durationPeriod, DateTime date)
				:base(display, data)
			{
				AddedDurationPeriod = durationPeriod;
				AddedDurationType = durationType;
				Date = date;
			}
		}

		/// <summary>
		/// The first flag true skips the tooltip refresh here. The commit handler uses this and
		/// posts the refresh itself afterwards.
		/// </summary>
		private void FireSelectionChanged(bool deferTollTipUpdate, bool durationSetByUser)
		{
			if (!_initMode)
			{
				DurationSetByUser = durationSetByUser;
				SelectionChanged.SafeInvoke(this, new SelectorEventArgs(durationSetByUser));
			}
			if(!deferTollTipUpdate)
				UpdateTooltips();
		}

		private void SuspendEventsFiring()
		{
			_initMode = true;
		}

		private void ResumeEventsFiring()
		{
			_initMode = false;
		}

		/// <summary>
		/// Builds items in the order of the supported types. For example, types {EndOfDay, Custom}
		/// with end dates for EndOfMonth and Custom, and a non-None period, give four items:
		/// EndOfDay, EndOfMonth with its date, the explicit date, and the popup entry.
		/// </summary>
		private void PopulateCombo()
		{
			var items = new List<object>();
			if (_supportedDurationPeriodEndDates != null)
			{
				DateTime today = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc);
                foreach (var type in _supportedDurationTypes)
                {
                    if (type == DurationType.Custom)
                    {
                        // Fixed display order of the period items. A period gets an item only when
                        // the dictionary has an end date for it.
                        DurationPeriod[] periods = {DurationPeriod.EndOfWeek, DurationPeriod.EndOfMonth, DurationPeriod.EndOfQuarter, DurationPeriod.EndOfHalfYear, DurationPeriod.EndOfYear, DurationPeriod.EndOfSession, };
                        foreach (var period in periods)
                        {
                            if (_supportedDurationPeriodEndDates.ContainsKey(period))
                            {
                                DateTime date = _supportedDurationPeriodEndDates[period];
                                items.Add(new DurationComboItem(period.GetString(date), period.ToString(), type, period, date));
                            }
                        }

                        if (ShowExplicitDate())
                        {
                            items.Add(new DurationComboItem(Formatting.FormatDate(CultureInfo.CurrentCulture, _explicitDateTime, DateTimeFormatFlags.Full), ExplicitDateTimeTag, DurationType.Custom, DurationPeriod.Custom, _explicitDateTime));
                        }
                        if (_supportedDurationPeriodEndDates.ContainsKey(DurationPeriod.Custom))
                        {
                            items.Add(new DurationComboItem(ClientStation.Strings.OrderDurationCustomDate, DurationPeriod.Custom.ToString(), DurationType.Custom, DurationPeriod.Custom, today));
                        }
                    }
                    else
                        items.Add(new DurationComboItem(type.GetString(), type.ToString(), type, DurationPeriod.None, today));
                }
            }

			BeginUpdate();
			Items.Clear();
			Items.AddRange(items.ToArray());
			// MaxDropDownItems only ever grows, so the open list can show every item.
			if (MaxDropDownItems < Items.Count)
				MaxDropDownItems = Items.Count;
			EndUpdate();

			UpdateTooltips();
		}

		/// <summary>
		/// With no selected item, the tooltip is left as it was.
		/// </summary>
		private void UpdateTooltips()
		{
			if (_toolTip != null && !DesignMode)
			{
				var item = SelectedItem as DurationComboItem;
				if (item != null)
				{
					string tooltip;
					// These types get a long text computed from the current time. Every other item
					// shows its own stored date.
					if (item.AddedDurationType == DurationType.EndOfDay
					    || item.AddedDurationType == DurationType.EndOfWeek
					    || item.AddedDurationType == DurationType.EndOfMonth
					    || item.AddedDurationType == DurationType.EndOfQuarter)
						tooltip = StringHelper.GetLongString(item.AddedDurationType, DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc));
					else
						tooltip = UIHelper.FormatDateTimeToolTip(item.Date, DateTimeFormatType.Ertn, DateTimeToolTipType.Long);
					UIHelper.SetToolTip(_toolTip, this, tooltip);
				}
			}
		}

		/// <summary>
		/// Needs the caller to support the Custom period and a committed period other than None.
		/// </summary>
		private bool ShowExplicitDate()
		{
			return _supportedDurationPeriodEndDates != null
				   && _supportedDurationPeriodEndDates.ContainsKey(DurationPeriod.Custom)
					&& _durationPeriod != DurationPeriod.None;
		}

		#endregion

		#region Event handlers

		private void comboBoxOrderDuration_DropDown(object sender, EventArgs e)
		{
			if (!DesignMode)
			{
				var cb = (ComboBox) sender;
				string[] items = new string[Items.Count];
				for (int i = 0; i < Items.Count; i++)
				{
					var item = (SimpleComboItem) Items[i];
					items[i] = item.Display;
				}
				// Widens the open list to fit the longest display text. The loop above expects
				// every item to be a SimpleComboItem.
				UIHelper.AdjustComboBoxDropDownWidth(ref cb, items);
			}
		}

		/// <summary>
		/// Copies the chosen item into the three fields. The popup entry changes nothing by itself;
		/// the fields change only if a date is then picked.
		/// </summary>
		private void comboBoxOrderDuration_SelectionChangeCommitted(object sender, EventArgs e)
		{
			var selectedItem = (DurationComboItem) SelectedItem;
			if (selectedItem == null)
				return;
			var type = selectedItem.AddedDurationType;
			switch (type)
			{
				case DurationType.EndOfDay:
				case DurationType.EndOfWeek:
				case DurationType.EndOfMonth:
				case DurationType.EndOfQuarter:
					_duration = selectedItem.AddedDurationType;
					_durationPeriod = selectedItem.AddedDurationPeriod;
					_date = selectedItem.Date;
					FireSelectionChanged(true, true);
					break;
				case DurationType.Custom:
					DurationPeriod period = selectedItem.AddedDurationPeriod;
					switch (period)
					{
						case DurationPeriod.EndOfWeek:
						case DurationPeriod.EndOfMonth:
						case DurationPeriod.EndOfQuarter:
						case DurationPeriod.EndOfHalfYear:
						case DurationPeriod.EndOfYear:
						case DurationPeriod.EndOfSession:
							_duration = DurationType.Custom;
							_durationPeriod = period;
							_date = selectedItem.Date;
							FireSelectionChanged(true, true);
							break;
						case DurationPeriod.Custom:
							if (selectedItem.StringData == ExplicitDateTimeTag) // Selected explicitly set date time
							{
								_duration = DurationType.Custom;
								_durationPeriod = period;
								_date = ((DurationComboItem) SelectedItem).Date;
								FireSelectionChanged(true, true);
							}
							else
								OpenDateSelectionPopup(); // Open up a custom date selector
							break;
					}
					break;
			}
			// Posted with BeginInvoke so the tooltip update runs after the combo box has finished
			// handling the selection.
			BeginInvoke(new MethodInvoker(UpdateTooltips));
		}

		/// <summary>
		/// If the list still shows an item other than the committed one, for example the popup
		/// entry after the popup closed with no date picked, this puts back the item matching the
		/// stored fields.
		/// </summary>
		private void comboBoxOrderDuration_LostFocus(object sender, EventArgs e)
		{
			if(SelectedIndex!=-1)
			{
				if(ShownItemDiffersFromSelection())
					UpdateSelection();
			}
		}

		/// <summary>
		/// Whether the shown item (SelectedIndex is not -1) disagrees with the stored duration, period and date
		/// </summary>
		private bool ShownItemDiffersFromSelection()
		{
			// Compares the Date as well, so an item with the same type and period but a different
			// date still counts as different.
			var item = (DurationComboItem) Items[SelectedIndex];
			return item.AddedDurationType!=_duration || item.AddedDurationPeriod!=_durationPeriod || item.Date != _date;
		}

		/// <summary>
		/// Commits a choice made with the keys once the list is closed, unless it is the committed duration already
		/// </summary>
		private void comboBoxOrderDuration_KeyUp(object sender, KeyEventArgs e)
		{
			// The DroppedDown check keeps each item from being committed while the user moves
			// through the open list with the keys.
			if (!DroppedDown && SelectedIndex != -1 && ShownItemDiffersFromSelection())
				comboBoxOrderDuration_SelectionChangeCommitted(sender, e);
		}
		#endregion
	}
}
