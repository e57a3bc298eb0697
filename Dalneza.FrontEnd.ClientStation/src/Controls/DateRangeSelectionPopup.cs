/*
 * A borderless popup for picking a from/to date-time range. Each end combines a month calendar
 * (the day) with a trackbar (minute of day, 0 to 1439) and an up-down time picker, and these two
 * time inputs are kept in sync. The handlers keep the range ordered: when both ends fall on the
 * same day, moving one end past the other drags the other end along. Two flags stop the trackbar
 * and picker handlers from re-entering each other. OK raises DatesSelected, while Escape, Cancel
 * or deactivation raise EscapePressed; the form closes in every case.
 */
using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public partial class DateRangeSelectionPopup : Form
	{
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
		/// <summary>
		/// A fixed day that serves as the date part of the time pickers; only their time of day is
		/// ever read back.
		/// </summary>
		private static readonly DateTime s_baseDate = new DateTime(1971, 8, 28);

		internal event EventHandler<DateRangeSelectedEventArgs> DatesSelected;
		internal event EventHandler EscapePressed;

		/// <summary>
		/// The calendar's day plus the picker's time of day, relabelled as Utc without conversion.
		/// For example, 3 March with the picker at 14:30 gives 3 March 14:30 Utc.
		/// </summary>
		private DateTime SelecetedDateFrom
		{
			get
			{
				DateTime dt;
				dt = monthCalendarFrom.SelectionStart.Date;
				dt = dt.Add(dtpFrom.Value.TimeOfDay);

				dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);

				return dt;
			}
		}

		private DateTime SelecetedDateTo
		{
			get
			{
				DateTime dt;
				dt = monthCalendarTo.SelectionStart.Date;
				dt = dt.Add(dtpTo.Value.TimeOfDay);

				dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);

				return dt;
			}
		}

		/// <summary>
		/// Each trackbar handler clears _datePickerEventsActive while it writes its picker, and
		/// each picker handler does the reverse, so a synced write does not bounce back.
		/// </summary>
		private bool _datePickerEventsActive = true;
		private bool _trackerEventsActive = true;

		/// <summary>
		/// please dont use this. instead use DateRangeSelectionPopup(DateTime dateSelectedFrom, DateTime dateSelectedTo, DateTime minDate, DateTime maxDate)
		/// </summary>
		internal DateRangeSelectionPopup()
		{
			InitializeComponent();
		}

		internal DateRangeSelectionPopup(DateTime dateSelectedFrom, DateTime dateSelectedTo, DateTime minDate, DateTime maxDate)
			: this()
		{
			// Both sync paths are off while the initial values load, so the DateChanged handlers
			// triggered by SetDate do not move any times.
			_datePickerEventsActive = false;
			_trackerEventsActive = false;

			monthCalendarFrom.MinDate = minDate.Date;
			monthCalendarFrom.MaxDate = maxDate.Date;
			// An out-of-range start falls back to minDate and an out-of-range end falls back to
			// maxDate.
			if ((dateSelectedFrom.Date >= minDate.Date) && (dateSelectedFrom.Date <= maxDate.Date))
			{
				monthCalendarFrom.SetDate(dateSelectedFrom.Date);
			}
			else
			{
				monthCalendarFrom.SetDate(minDate.Date);
			}

			monthCalendarTo.MinDate = minDate.Date;
			monthCalendarTo.MaxDate = maxDate.Date;
			if ((dateSelectedTo.Date >= minDate.Date) && (dateSelectedTo.Date <= maxDate.Date))
			{
				monthCalendarTo.SetDate(dateSelectedTo.Date);
			}
			else
			{
				monthCalendarTo.SetDate(maxDate.Date);
			}

			// On a single day, reversed times are ignored and the designer defaults of 00:00 and
			// 23:59 stay in place.
			if (SelecetedDateFrom.Date == SelecetedDateTo.Date)
			{
				if (dateSelectedFrom.TimeOfDay <= dateSelectedTo.TimeOfDay)
				{
					SetInitialValues(dateSelectedFrom, dateSelectedTo);
				}
			}
			else
			{
				SetInitialValues(dateSelectedFrom, dateSelectedTo);
			}

			_datePickerEventsActive = true;
			_trackerEventsActive = true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			PositionControls();
		}

		/// <summary>
		/// Sets the high bit of the window style before the handle is created.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams prms = base.CreateParams;
				prms.Style |= unchecked((int)0x80000000);
				return prms;
			}
		}

		/// <summary>
		/// Runs in OnLoad, once the calendars know their real sizes. Each calendar is raised 5 px
		/// under its label, and the form adds 10 px of width and trims 10 px of height.
		/// </summary>
		private void PositionControls()
		{
			pnlFrom.Width = monthCalendarFrom.Width;
			monthCalendarFrom.Left = 0;
			monthCalendarFrom.Top = lblFrom.Height - 5;
			pnlFromTime.Height = trbFrom.Height;
			pnlFromTimePicker.Width = dtpFrom.Width;
			pnlFrom.Height = lblFrom.Height + monthCalendarFrom.Height + pnlFromTime.Height;

			pnlTo.Width = monthCalendarTo.Width;
			monthCalendarTo.Left = 0;
			monthCalendarTo.Top = lblTo.Height - 5;
			pnlToTime.Height = trbTo.Height;
			pnlToTimePicker.Width = dtpFrom.Width;
			pnlTo.Height = lblTo.Height + monthCalendarTo.Height + pnlToTime.Height;

			this.Size = new System.Drawing.Size(pnlFrom.Width + pnlTo.Width + 10,
				lblFrom.Height + monthCalendarFrom.Height + pnlFromTime.Height - 10 + pnlBottom.Height);
		}

		private void SetInitialValues(DateTime dateSelectedFrom, DateTime dateSelectedTo)
		{
			dtpFrom.Value = s_baseDate.Add(dateSelectedFrom.TimeOfDay);
			// The value is rounded to whole minutes and capped at 1439. For example, 23:59:40 is
			// 1439.67 minutes, which rounds to 1440 and is then capped to 1439.
			trbFrom.Value = Math.Min(Convert.ToInt32(dateSelectedFrom.TimeOfDay.TotalMinutes), trbFrom.Maximum);
			dtpTo.Value = s_baseDate.Add(dateSelectedTo.TimeOfDay);
			trbTo.Value = Math.Min(Convert.ToInt32(dateSelectedTo.TimeOfDay.TotalMinutes), trbTo.Maximum);

			DisplayDateLabel(lblFrom, SelecetedDateFrom, Strings.LabelTextFrom1);
			DisplayDateLabel(lblTo, SelecetedDateTo, Strings.LabelTextTo1);
		}

		private void OnEscapePressed()
		{
			this.EscapePressed.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Midnight and 23:59 show the date only; any other time shows the date and time without
		/// seconds. formatWrapper is a composite format string with a {0} slot.
		/// </summary>
		private static void DisplayDateLabel(Label label, DateTime date, string formatWrapper)
		{
            string labelText;
            if ((date.Hour == 0 && date.Minute == 0) || (date.Hour == 23 && date.Minute == 59))
            {
                labelText = String.Format(formatWrapper, Formatting.FormatDate(date, DateTimeFormatFlags.LocalTime));
            }
		    else
		    {
		        labelText = String.Format(formatWrapper, Formatting.FormatDateTimeWithoutSeconds(date, DateTimeFormatFlags.LocalTime));
		    }
		    label.Text = labelText;
        }

		/// <summary>
		/// Losing activation is treated as cancelling, except while the form is being disposed.
		/// </summary>
		private void DurationSelector_Deactivate(object sender, EventArgs e)
		{
			if (!Disposing)
			{
				OnEscapePressed();
			}
			Close();
		}

		#region [-----------------Controls event handling-----------------]

		/// <summary>
		/// Shared by every input control. Enter confirms from anywhere, while Space confirms only
		/// when a button has focus.
		/// </summary>
		private void monthCalendar_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Escape:
					btnCancel_Click(sender, EventArgs.Empty);
					break;

				case Keys.Return:
					btnOK_Click(sender, EventArgs.Empty);
					break;

				case Keys.Space:
					if (sender is Button)
					{
						btnOK_Click(sender, EventArgs.Empty);
					}
					break;
			}
		}

		/// <summary>
		/// The range passed on is read from the calendars and pickers at the moment the event is
		/// raised.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			Close();
			this.DatesSelected.SafeInvoke(this, new DateRangeSelectedEventArgs(SelecetedDateFrom, SelecetedDateTo));
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			OnEscapePressed();
			Close();
		}

		/// <summary>
		/// If the start now lies after the end, the end calendar moves to the start's day. If both
		/// ends are then on the same day with the start's minute later, replaying the start
		/// trackbar raises the end time to match.
		/// </summary>
		private void monthCalendarFrom_DateChanged(object sender, DateRangeEventArgs e)
		{
			var mc = sender as MonthCalendar;
			if (mc != null)
			{
				if (SelecetedDateFrom > SelecetedDateTo)
				{
					monthCalendarTo.SetDate(SelecetedDateFrom.Date);
				}
				if ((SelecetedDateFrom.Date == SelecetedDateTo.Date) && (trbFrom.Value > trbTo.Value))
				{
					trbFrom_Scroll(trbFrom, EventArgs.Empty);
				}
				DisplayDateLabel(lblFrom, SelecetedDateFrom, Strings.LabelTextFrom1);
			}
		}

		/// <summary>
		/// Mirrors the start handler, but pulls the start day back. The trackbar replay still
		/// raises the end time to the start's minute.
		/// </summary>
		private void monthCalendarTo_DateChanged(object sender, DateRangeEventArgs e)
		{
			var mc = sender as MonthCalendar;
			if (mc != null)
			{
				if (SelecetedDateFrom > SelecetedDateTo)
				{
					monthCalendarFrom.SetDate(SelecetedDateTo.Date);
				}
				if ((SelecetedDateFrom.Date == SelecetedDateTo.Date) && (trbFrom.Value > trbTo.Value))
				{
					trbFrom_Scroll(trbFrom, EventArgs.Empty);
				}
				DisplayDateLabel(lblTo, SelecetedDateTo, Strings.LabelTextTo1);
			}
		}

		/// <summary>
		/// Writes the picker as base day plus minutes. On the same day, a start beyond the end
		/// pushes the end trackbar up: for example, start 720 and end 600 becomes end 720, so dtpTo
		/// shows 12:00. The nested call stops once the two values are equal.
		/// </summary>
		private void trbFrom_Scroll(object sender, EventArgs e)
		{
			if (_trackerEventsActive)
			{
				var tb = sender as TrackBar;
				if (tb != null)
				{
					bool a = _datePickerEventsActive;
					_datePickerEventsActive = false;

					dtpFrom.Value = s_baseDate.AddMinutes(tb.Value);
					if (tb.Value > trbTo.Value)
					{
						if (SelecetedDateFrom.Date == SelecetedDateTo.Date)
						{
							trbTo.Value = tb.Value;
							trbTo_Scroll(trbTo, EventArgs.Empty);
						}
					}

					// The saved value is restored rather than true, so a nested call does not
					// re-enable the picker handlers early.
					_datePickerEventsActive = a;
					DisplayDateLabel(lblFrom, SelecetedDateFrom, Strings.LabelTextFrom1);
				}
			}
		}

		private void trbTo_Scroll(object sender, EventArgs e)
		{
			if (_trackerEventsActive)
			{
				var tb = sender as TrackBar;
				if (tb != null)
				{
					bool a = _datePickerEventsActive;
					_datePickerEventsActive = false;

					dtpTo.Value = s_baseDate.AddMinutes(tb.Value);
					if (trbFrom.Value > tb.Value)
					{
						if (SelecetedDateFrom.Date == SelecetedDateTo.Date)
						{
							trbFrom.Value = tb.Value;
							trbFrom_Scroll(trbFrom, EventArgs.Empty);
						}
					}

					_datePickerEventsActive = a;
					DisplayDateLabel(lblTo, SelecetedDateTo, Strings.LabelTextTo1);
				}
			}
		}

		/// <summary>
		/// Picker edits flow into the trackbar (rounded and capped). On the same day, a later start
		/// copies the whole value into dtpTo and runs its handler.
		/// </summary>
		private void dtpFrom_ValueChanged(object sender, EventArgs e)
		{
			if (_datePickerEventsActive)
			{
				var tb = sender as DateTimePicker;
				if (tb != null)
				{
					bool a = _trackerEventsActive;
					_trackerEventsActive = false;

					trbFrom.Value = Math.Min(Convert.ToInt32(tb.Value.TimeOfDay.TotalMinutes), trbFrom.Maximum);
					if (tb.Value.TimeOfDay > dtpTo.Value.TimeOfDay)
					{
						if (SelecetedDateFrom.Date == SelecetedDateTo.Date)
						{
							dtpTo.Value = tb.Value;
							dtpTo_ValueChanged(dtpTo, EventArgs.Empty);
						}
					}

					_trackerEventsActive = a;
					DisplayDateLabel(lblFrom, SelecetedDateFrom, Strings.LabelTextFrom1);
				}
			}
		}

		/// <summary>
		/// Mirrors the start picker handler, but lowers the start time to the new end time when the
		/// start would otherwise be later.
		/// </summary>
		private void dtpTo_ValueChanged(object sender, EventArgs e)
		{
			if (_datePickerEventsActive)
			{
				var tb = sender as DateTimePicker;
				if (tb != null)
				{
					bool a = _trackerEventsActive;
					_trackerEventsActive = false;

					trbTo.Value = Math.Min(Convert.ToInt32(tb.Value.TimeOfDay.TotalMinutes), trbTo.Maximum);
					if (dtpFrom.Value.TimeOfDay > tb.Value.TimeOfDay)
					{
						if (SelecetedDateFrom.Date == SelecetedDateTo.Date)
						{
							dtpFrom.Value = tb.Value;
							dtpFrom_ValueChanged(dtpFrom, EventArgs.Empty);
						}
					}

					_trackerEventsActive = a;
					DisplayDateLabel(lblTo, SelecetedDateTo, Strings.LabelTextTo1);
				}
			}
		}

		#endregion


	}

	/// <summary>
	/// Carries the chosen range, both ends being Utc-labelled values from the popup.
	/// </summary>
	internal class DateRangeSelectedEventArgs : EventArgs
	{
		public DateTime DateFrom { get; private set; }
		public DateTime DateTo { get; private set; }
		public DateRangeSelectedEventArgs(DateTime dateFrom, DateTime dateTo)
		{
			DateFrom = dateFrom;
			DateTo = dateTo;
		}
	}
}
