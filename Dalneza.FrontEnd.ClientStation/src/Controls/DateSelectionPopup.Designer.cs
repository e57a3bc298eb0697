namespace Dalneza.FrontEnd.ClientStation.Controls
{
    partial class DateSelectionPopup
    {
        /// <summary>
        /// Control for Calendar
        /// </summary>
        System.Windows.Forms.MonthCalendar monthCalendar = null;

        /// <summary>
        /// Initializes this control.
        /// </summary>
        private void InitializeComponent()
        {
            this.monthCalendar = new System.Windows.Forms.MonthCalendar();
            this.SuspendLayout();

            // 
            // monthCalendar
            // 
            this.monthCalendar.Location = new System.Drawing.Point(0, 0);
            this.monthCalendar.MaxSelectionCount = 1;
            this.monthCalendar.Name = "monthCalendar";
            this.monthCalendar.ShowToday = false;
            this.monthCalendar.ShowTodayCircle = false;
            this.monthCalendar.TabIndex = 2;
            this.monthCalendar.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.MonthCalendar_DateSelected);
            this.monthCalendar.SizeChanged += new System.EventHandler(this.MonthCalendar_SizeChanged);
            this.monthCalendar.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MonthCalendar_KeyDown);
            // 
            // DateSelectionPopup
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(176, 153);
            this.ControlBox = false;
            this.Controls.Add(this.monthCalendar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DateSelectionPopup";
            this.ShowInTaskbar = false;
            this.Deactivate += new System.EventHandler(this.DurationSelector_Deactivate);
            this.ResumeLayout(false);
        }
    }
}
