/*
 * Carries the date chosen by the user in a date-selected event.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls {
    using System;

    class DateSelectedEventArgs : EventArgs {
        public DateSelectedEventArgs(DateTime date) {
            Date = date;
        }

        public DateTime Date { get; }
    }
}
