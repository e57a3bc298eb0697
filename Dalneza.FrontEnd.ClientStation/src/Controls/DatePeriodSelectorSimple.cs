/*
 * Turns a drop-down list into a picker for preset date periods (today, yesterday, last 2, 7 or 14
 * days) plus an optional custom period chosen in a popup window. A user choice in the list either
 * applies a preset at once or, for the custom item, opens the popup. Both paths end in
 * SetupFromToDates, which stores the range and raises DatesChanged. The list stays empty until
 * Initialize or SetSelectedDateRange fills it, and both switch event firing off so that changes
 * made from code stay silent. The static helpers turn a range into concrete from/to values or a
 * day count, and a day count back into a range.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    [DefaultEvent("SelectionChanged")]
    public class DatePeriodSelectorSimple : ComboBox
    {
        /// <summary>
        /// Each list item carries its member's integer value in IntData, and selection lookups
        /// compare against these numbers; None (0) never gets a list item.
        /// </summary>
        public enum DateRanges
        {
            None,
            Today,
            Yesterday,
            Last2Days,
            Last7Days,
            Last14Days,
            CustomDate
        }

        public const DateRanges DefaultDatesRange = DateRanges.Today;
        /// <summary>
        /// Day depth used for Last14Days; the popup's window from SetupMinMaxDates spans the same
        /// 14 calendar days.
        /// </summary>
        public const int MaxDateRangeDepth = 14;

        /// <summary>
        /// Custom bounds as last stored by SetupFromToDates, kept so that pressing Escape in the
        /// popup can put them back.
        /// </summary>
        private DateTime _lastCustomFromDateSelected;
        private DateTime _lastCustomToDateSelected;

        // control values
        private bool _changeCausesEventFiring = true;
        /// <summary>
        /// When false the list has no custom item, so a CustomDate range finds no item to select,
        /// the selection is cleared and the range becomes None.
        /// </summary>
        private bool _showCustomDateItems = true;
        /// <summary>
        /// Range in effect before the popup opened; while the popup is open the list shows the
        /// custom item, but this still holds the earlier range, which seeds the popup and is
        /// restored on Escape.
        /// </summary>
        private DateRanges _lastSelectedDateRange = DateRanges.Today;

        /// <summary>
        /// Earliest and latest days the popup allows, recomputed each time the control gains focus
        /// so the window follows the current UTC date.
        /// </summary>
        private DateTime _minDate;
        private DateTime _maxDate;

        [Category("Behavior")]
        public event EventHandler DatesChanged;

        public DatePeriodSelectorSimple()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            SelectionChangeCommitted += comboBox_SelectionChangeCommitted;
            DropDown += comboBox_DropDown;
            GotFocus += DatePeriodSelectorSimple_GotFocus;

            Name = "DatePeriodSelectorSimple";
            SetupMinMaxDates();
            // The range becomes Today here, but no items exist yet, so nothing shows until
            // Initialize or SetSelectedDateRange fills the list.
            SelectedDatesRange = _lastSelectedDateRange;
        }

        protected override void OnResize(EventArgs e)
        {
            Width = Width;
            // Height is never reduced below PreferredHeight; a larger height is kept.
            var newHeight = Math.Max(PreferredHeight, Height);
            if (Height != newHeight)
                Height = newHeight;
            base.OnResize(e);
        }

        #region Public properties

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Data")]
        public DateTime CustomFromDate { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Data")]
        public DateTime CustomToDate { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Data")]
        public DateRanges SelectedDatesRange { get; private set; }

        #endregion

        // must be called before adding control to a parent; !!
        public void Initialize(bool showCustomDateItems = true)
        {
            // Events are off while the list is rebuilt, so selecting the initial range does not
            // raise DatesChanged.
            _changeCausesEventFiring = false;
            _showCustomDateItems = showCustomDateItems;

            PopulateComboBox(SelectedDatesRange);
            _changeCausesEventFiring = true;
        }

        public void SetSelectedDateRange(DateRanges selectedDatesRange, DateTime customFromDate, DateTime customToDate)
        {
            _changeCausesEventFiring = false;

            // None is turned into Today; custom bounds are kept only for CustomDate and reset to
            // MinValue for every other range.
            SelectedDatesRange = selectedDatesRange == DateRanges.None ? DateRanges.Today : selectedDatesRange;
            if (SelectedDatesRange == DateRanges.CustomDate)
            {
                CustomFromDate = customFromDate;
                CustomToDate = customToDate;
            }
            else
            {
                CustomFromDate = CustomToDate = DateTime.MinValue;
            }

            PopulateComboBox(SelectedDatesRange);
            _changeCausesEventFiring = true;
        }

        /// <summary>
        /// Gives the start of a range by its day depth: Today 1, Yesterday and Last2Days 2,
        /// Last7Days 7, Last14Days 14; CustomDate passes customFromDate through, and None gives
        /// MinValue.
        /// </summary>
        public static DateTime GetFromDateTimeByDatesRange(DateRanges datesRange, DateTime customFromDate)
        {
            DateTime dateFrom = DateTime.MinValue;

            switch (datesRange)
            {
                case DateRanges.Today:
                    dateFrom = DateTimeHelper.GetDateFromDaysBack(1);
                    break;
                case DateRanges.Yesterday:
                case DateRanges.Last2Days:
                    dateFrom = DateTimeHelper.GetDateFromDaysBack(2);
                    break;
                case DateRanges.Last7Days:
                    dateFrom = DateTimeHelper.GetDateFromDaysBack(7);
                    break;
                case DateRanges.Last14Days:
                    dateFrom = DateTimeHelper.GetDateFromDaysBack(MaxDateRangeDepth);
                    break;
                case DateRanges.CustomDate:
                    dateFrom = customFromDate;
                    break;
            }

            return dateFrom;
        }

        /// <summary>
        /// Gives the end of a range; CustomDate passes customToDate through and None gives
        /// MinValue.
        /// </summary>
        public static DateTime GetToDateTimeByDatesRange(DateRanges datesRange, DateTime customToDate)
        {
            DateTime dateTo = DateTime.MinValue;

            switch (datesRange)
            {
                case DateRanges.Yesterday:
                    DateTime date = DateTimeHelper.GetDateFromDaysBack(2);
                    // Yesterday ends 23 hours 59 minutes after the value for 2 days back, so it
                    // covers a single day, while the other presets end at the value for 0 days
                    // back.
                    dateTo = date.AddHours(23).AddMinutes(59);
                    break;
                case DateRanges.Today:
                case DateRanges.Last2Days:
                case DateRanges.Last7Days:
                case DateRanges.Last14Days:
                    dateTo = DateTimeHelper.GetDateFromDaysBack(0);
                    break;
                case DateRanges.CustomDate:
                    dateTo = customToDate;
                    break;
            }

            return dateTo;
        }

        /// <summary>
        /// Day count to range: 1 gives Today, 2 gives Last2Days, and any other number, including
        /// 14, 0 or a negative value, gives Last7Days.
        /// </summary>
        public static DateRanges GetDateRangesFromDaysBack(int daysBack)
        {
            switch (daysBack)
            {
                case 1:
                    return DateRanges.Today;
                case 2:
                    return DateRanges.Last2Days;
                default:
                    return DateRanges.Last7Days;
            }
        }

        /// <summary>
        /// Range to day count: Today 1, Yesterday and Last2Days 2, and everything else, including
        /// Last14Days, CustomDate and None, 7. Yesterday therefore comes back from
        /// GetDateRangesFromDaysBack as Last2Days.
        /// </summary>
        public static int GetDaysBackFromDateRanges(DateRanges datesRange)
        {
            switch (datesRange)
            {
                case DateRanges.Today:
                    return 1;
                case DateRanges.Yesterday:
                case DateRanges.Last2Days:
                    return 2;
                default:
                    return 7;
            }
        }

        private void SetupMinMaxDates()
        {
            _maxDate = DateTime.SpecifyKind(DateTime.UtcNow.Date, DateTimeKind.Utc);
            // AddDays(-13) gives an inclusive span of 14 days: if the maximum is day 20 of a
            // month, the minimum is day 7.
            _minDate = DateTime.SpecifyKind(_maxDate.AddDays(-13), DateTimeKind.Utc);
        }

        /// <summary>
        /// Shows the custom-range popup just below the control, seeded with the given bounds, and
        /// keeps it on screen; results come back later through the DatesSelected and EscapePressed
        /// handlers.
        /// </summary>
        private void OpenForm(DateTime dateSelectedFrom, DateTime dateSelectedTo)
        {
            // form position
            var loc = PointToScreen(new Point(ClientRectangle.Left, ClientRectangle.Bottom));

            // Bounds derived from a preset are widened to whole days, midnight to 23:59, while
            // earlier custom bounds are passed as they were chosen.
            if (_lastSelectedDateRange != DateRanges.CustomDate)
            {
                dateSelectedFrom = dateSelectedFrom.Date.AddHours(0);
                dateSelectedTo = dateSelectedTo.Date.AddHours(23).AddMinutes(59);
            }

            var dateSelectionPopup = new DateRangeSelectionPopup(dateSelectedFrom, dateSelectedTo, _minDate, _maxDate)
            {
                StartPosition = FormStartPosition.Manual,
                Location = loc,
                TopMost = true
            };

            dateSelectionPopup.DatesSelected += dateSelectionPopup_DatesSelected;
            dateSelectionPopup.EscapePressed += dateSelectionPopup_EscapePressed;

            // If the popup's bottom would pass the height of its screen, it is moved to sit above
            // the control instead.
            if (Screen.GetBounds(dateSelectionPopup).Height < (dateSelectionPopup.Location.Y + dateSelectionPopup.Height))
            {
                loc = PointToScreen(new Point(ClientRectangle.Left, ClientRectangle.Top));
                loc.Y -= dateSelectionPopup.Height;
                dateSelectionPopup.Location = loc;
            }

            // The right-hand limit is the sum of all screen widths. Example: with 3840 pixels in
            // total, a popup at X 3700 that is 300 wide overflows by 160 and moves to X 3540.
            int fullWorkingWidth = 0;
            foreach (var screen in Screen.AllScreens)
            {
                fullWorkingWidth += screen.Bounds.Width;
            }
            
            if (fullWorkingWidth < (dateSelectionPopup.Location.X + dateSelectionPopup.Width))
            {
                int deltaX = (dateSelectionPopup.Location.X + dateSelectionPopup.Width) - fullWorkingWidth;
                loc.X = loc.X - deltaX;
                dateSelectionPopup.Location = loc;
            }

            // Show rather than ShowDialog, so this returns at once and the popup stays open
            // alongside the control.
            dateSelectionPopup.Show();
        }

        /// <summary>
        /// Raises DatesChanged only while the suppression flag allows it.
        /// </summary>
        private void FireSelectionChanged()
        {
            if (_changeCausesEventFiring)
                DatesChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the items in the fixed preset order, adding the custom item only when enabled,
        /// then selects the given range; that runs SetupFromToDates, which raises DatesChanged
        /// unless the caller turned events off.
        /// </summary>
        private void PopulateComboBox(DateRanges selectedDateRange)
        {
            BeginUpdate();
            Items.Clear();
            Items.Add(new SimpleComboItem(ClientStation.Strings.DateRangeToday, (int)DateRanges.Today));
            Items.Add(new SimpleComboItem(ClientStation.Strings.DateRangeYesterday, (int)DateRanges.Yesterday));
            Items.Add(new SimpleComboItem(ClientStation.Strings.DateRangeLast2Days, (int)DateRanges.Last2Days));
            Items.Add(new SimpleComboItem(ClientStation.Strings.DateRangeLast7Days, (int)DateRanges.Last7Days));
            Items.Add(new SimpleComboItem(ClientStation.Strings.DateRangeLast14Days, (int)DateRanges.Last14Days));
            if (_showCustomDateItems)
            {
                Items.Add(new SimpleComboItem(ClientStation.Strings.DateRangeCustomDate, (int)DateRanges.CustomDate));
            }
            EndUpdate();

            SelectComboBoxValueItem(selectedDateRange);
        }

        /// <summary>
        /// Finds the item whose IntData equals the range; a hit stores that range, while a miss
        /// clears the selection and stores None.
        /// </summary>
        private void SelectComboBoxValueItem(DateRanges selectedDateRange)
        {
            bool valueItemFound = false;
            foreach (SimpleComboItem item in Items)
            {
                if (item.IntData == (int)selectedDateRange)
                {
                    SelectedItem = item;
                    valueItemFound = true;
                    break;
                }
            }

            if (valueItemFound)
            {
                SetupFromToDates(selectedDateRange);
            }
            else
            {
                SelectedItem = null;
                SetupFromToDates(DateRanges.None);
            }
        }

        private void SetupFromToDates(DateRanges selectedDateRange)
        {
            // Presets and None reset the custom bounds to MinValue; CustomDate keeps them and
            // snapshots them for a later Escape.
            switch (selectedDateRange)
            {
                case DateRanges.None:
                case DateRanges.Today:
                case DateRanges.Yesterday:
                case DateRanges.Last2Days:
                case DateRanges.Last7Days:
                case DateRanges.Last14Days:
                    CustomFromDate = CustomToDate = DateTime.MinValue;
                    break;
            }

            if (selectedDateRange == DateRanges.CustomDate)
            {
                _lastCustomFromDateSelected = CustomFromDate;
                _lastCustomToDateSelected = CustomToDate;
            }

            // The range becomes both the current and the remembered range before the event is
            // raised.
            _lastSelectedDateRange = SelectedDatesRange = selectedDateRange;
            FireSelectionChanged();
        }

        private void DatePeriodSelectorSimple_GotFocus(object sender, EventArgs e)
        {
            // Refreshes the popup's window so a control left open past midnight UTC still offers
            // the right 14 days.
            SetupMinMaxDates();
        }

        private void dateSelectionPopup_EscapePressed(object sender, EventArgs e)
        {
            // if user pressed escape in ds popup  - restore values from _lastCustomFromDateSelected & _lastCustomToDateSelected
            // and then restore combo values without fireing selection changed event
            if (_lastSelectedDateRange == DateRanges.CustomDate)
            {
                CustomFromDate = _lastCustomFromDateSelected;
                CustomToDate = _lastCustomToDateSelected;
            }

            // While the popup was open the list showed the custom item; reselecting the remembered
            // range puts the earlier item back without raising DatesChanged.
            _changeCausesEventFiring = false;
            SelectComboBoxValueItem(_lastSelectedDateRange);
            _changeCausesEventFiring = true;
        }

        private void dateSelectionPopup_DatesSelected(object sender, DateRangeSelectedEventArgs e)
        {
            // SpecifyKind only labels the chosen values as UTC without converting them, matching
            // the UTC window given to the popup.
            DateTime from = DateTime.SpecifyKind(e.DateFrom, DateTimeKind.Utc);
            DateTime to = DateTime.SpecifyKind(e.DateTo, DateTimeKind.Utc);
            var item = SelectedItem as SimpleComboItem;
            // Chosen dates are applied only if the custom item is still selected; otherwise they
            // are dropped.
            if (item != null && item.IntData == (int)DateRanges.CustomDate)
            {
                CustomFromDate = from;
                CustomToDate = to;

                SetupFromToDates(DateRanges.CustomDate);
            }
        }

        private void comboBox_DropDown(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            if (!DesignMode && combo != null)
            {
                // Collects each item's display text for the width helper; the cast holds because
                // PopulateComboBox adds only SimpleComboItem entries. Skipped in design mode.
                string[] columns = new string[Items.Count];
                for (int i = 0; i < Items.Count; i++)
                {
                    columns[i] = ((SimpleComboItem)Items[i]).Display;
                }

                UIHelper.AdjustComboBoxDropDownWidth(ref combo, columns);
            }
        }

        /// <summary>
        /// SelectionChangeCommitted follows user choices only, not SelectedItem set from code.
        /// Choosing custom opens the popup seeded with the bounds of the range in effect so far,
        /// and nothing is stored until the popup reports dates; any other item is applied at once
        /// and raises DatesChanged.
        /// </summary>
        private void comboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo != null)
            {
                var selItem = combo.SelectedItem as SimpleComboItem;
                if (selItem != null)
                {
                    if (selItem.IntData == (int)DateRanges.CustomDate)
                        OpenForm(GetFromDateTimeByDatesRange(_lastSelectedDateRange, CustomFromDate),
                            GetToDateTimeByDatesRange(_lastSelectedDateRange, CustomToDate));
                    else
                    {
                        SetupFromToDates((DateRanges)selItem.IntData);
                    }
                }
            }
        }
    }
}
