namespace Dalneza.FrontEnd.ClientStation.Controls
{
    #region ... Using ...

    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Date selection popup for duration selctor
    /// </summary>
    public partial class DateSelectionPopup : Form
    {
        /// <summary>
        /// Recuried Disposer object.
        /// </summary>
        private Container components;

        /// <summary>
        /// Default Ctor
        /// </summary>
        internal DateSelectionPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ctor which sets the month calendar appropriately
        /// </summary>
        internal DateSelectionPopup(DateTime dateSelected, DateTime minDate, DateTime maxDate)
        {
            InitializeComponent();

            monthCalendar.MinDate = minDate.Date;
            // MinDate is set first. A maxDate earlier than minDate makes this throw
            // ArgumentOutOfRangeException.
            monthCalendar.MaxDate = maxDate.Date;

            // SetDate throws for dates outside the range, so an out-of-range dateSelected keeps
            // the calendar's own initial selection. Example: selected Jan 5 with min Jan 10 is
            // ignored.
            if (dateSelected.Date >= minDate.Date && dateSelected.Date <= maxDate.Date)
            {
                monthCalendar.SetDate(dateSelected.Date);
            }
        }

        /// <summary>
        /// Disposal Logic
        /// </summary>
        /// <param name="disposing">True, If disposing</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releasing managed resources
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region ... All Event Handlers ...

        #region ... Events And Fucntions ...

        /// <summary>
        /// Raised when a date is selected on this control.
        /// </summary>
        internal event DateSelectedEventHandler DateSelected;

        /// <summary>
        /// Raised when a Escape key is pressed on this control.
        /// </summary>
        internal event EventHandler EscapePressed;

        /// <summary>
        /// For not having any border..
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams result = base.CreateParams;
                // Sets the WS_POPUP window style bit. The value exceeds int.MaxValue, so unchecked
                // is needed for the narrowing cast to compile.
                result.Style |= unchecked((int)0x80000000L);

                return result;
            }
        }

        /// <summary>
        /// Raises DateSelected Event
        /// </summary>
        /// <param name="date">Date selected</param>
        private void OnDateSelected(DateTime date)
        {
            // Copying the handler to a local keeps a listener that unsubscribes after the null
            // check from causing a null call.
            DateSelectedEventHandler del = DateSelected;
            if (del != null)
            {
                del(this, new DateSelectedEventArgs(date));
            }
        }

        /// <summary>
        /// Raises EscapePressed Event
        /// </summary>
        private void OnEscapePressed()
        {
            EscapePressed.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Closes the Duration selector Popup
        /// </summary>
        void ClosePopup()
        {
            // Closing is deferred until the current calendar or focus event handler has returned,
            // so the form is not disposed while that handler is still running.
            this.BeginInvoke((MethodInvoker)this.Close);
        }

        #endregion

        /// <summary>
        /// Invoked when date has been selected
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Event Args</param>
        private void MonthCalendar_DateSelected(object sender, DateRangeEventArgs e)
        {
            // A date before MinDate is not reported and the popup stays open.
            if (e.Start.Date >= monthCalendar.MinDate.Date)
            {
                OnDateSelected(e.Start.Date);
                ClosePopup();
            }
            else
            {
                this.Text = "Selected date is less than minimum date";
            }
        }

        /// <summary>
        /// Invoked when window loses the focus
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Event Args</param>
        private void DurationSelector_Deactivate(object sender, EventArgs e)
        {
            // Losing focus counts as a cancel, just like Escape.
            OnEscapePressed();
            ClosePopup();
        }

        /// <summary>
        /// Invoked when a key had been pressed
        /// </summary>
        /// <param name="sender">Senter of this event</param>
        /// <param name="e">Event Args</param>
        private void MonthCalendar_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                OnEscapePressed();
                ClosePopup();
            }
            else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space)
            {
                // MaxSelectionCount is 1, so SelectionStart is the whole selection.
                OnDateSelected(monthCalendar.SelectionStart);
                ClosePopup();
            }
        }

        /// <summary>
        /// Invoked when Size of monthCalendar has been changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
        private void MonthCalendar_SizeChanged(object sender, EventArgs e)
        {
            // The form follows the calendar's size, so the popup has no extra margin.
            this.Size = monthCalendar.Size;
        }

        #endregion
    }
}
