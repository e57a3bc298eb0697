using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	partial class DateRangeSelectionPopup
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateRangeSelectionPopup));
			pnlBottom = new System.Windows.Forms.Panel();
			pnlButtons = new System.Windows.Forms.Panel();
			btnCancel = new System.Windows.Forms.Button();
			btnOK = new System.Windows.Forms.Button();
			pnlFrom = new System.Windows.Forms.Panel();
			lblFrom = new System.Windows.Forms.Label();
			pnlFromTime = new System.Windows.Forms.Panel();
			trbFrom = new System.Windows.Forms.TrackBar();
			pnlFromTimePicker = new System.Windows.Forms.Panel();
			dtpFrom = new System.Windows.Forms.DateTimePicker();
			monthCalendarFrom = new System.Windows.Forms.MonthCalendar();
			pnlTo = new System.Windows.Forms.Panel();
			pnlToTime = new System.Windows.Forms.Panel();
			trbTo = new System.Windows.Forms.TrackBar();
			pnlToTimePicker = new System.Windows.Forms.Panel();
			dtpTo = new System.Windows.Forms.DateTimePicker();
			lblTo = new System.Windows.Forms.Label();
			monthCalendarTo = new System.Windows.Forms.MonthCalendar();
			pnlBottom.SuspendLayout();
			pnlButtons.SuspendLayout();
			pnlFrom.SuspendLayout();
			pnlFromTime.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(trbFrom)).BeginInit();
			pnlFromTimePicker.SuspendLayout();
			pnlTo.SuspendLayout();
			pnlToTime.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(trbTo)).BeginInit();
			pnlToTimePicker.SuspendLayout();
			SuspendLayout();
			// 
			// pnlBottom
			// 
			pnlBottom.Controls.Add(pnlButtons);
			resources.ApplyResources(pnlBottom, "pnlBottom");
			pnlBottom.Name = "pnlBottom";
			// 
			// pnlButtons
			// 
			pnlButtons.Controls.Add(btnCancel);
			pnlButtons.Controls.Add(btnOK);
			resources.ApplyResources(pnlButtons, "pnlButtons");
			pnlButtons.Name = "pnlButtons";
			// 
			// btnCancel
			// 
			btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(btnCancel, "btnCancel");
			btnCancel.Name = "btnCancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new System.EventHandler(btnCancel_Click);
			btnCancel.KeyDown += new System.Windows.Forms.KeyEventHandler(monthCalendar_KeyDown);
			// 
			// btnOK
			// 
			btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(btnOK, "btnOK");
			btnOK.Name = "btnOK";
			btnOK.UseVisualStyleBackColor = true;
			btnOK.Click += new System.EventHandler(btnOK_Click);
			btnOK.KeyDown += new System.Windows.Forms.KeyEventHandler(monthCalendar_KeyDown);
			// 
			// pnlFrom
			// 
			pnlFrom.Controls.Add(lblFrom);
			pnlFrom.Controls.Add(pnlFromTime);
			pnlFrom.Controls.Add(monthCalendarFrom);
			resources.ApplyResources(pnlFrom, "pnlFrom");
			pnlFrom.Name = "pnlFrom";
			// 
			// lblFrom
			// 
			resources.ApplyResources(lblFrom, "lblFrom");
			lblFrom.Name = "lblFrom";
			// 
			// pnlFromTime
			// 
			pnlFromTime.Controls.Add(trbFrom);
			pnlFromTime.Controls.Add(pnlFromTimePicker);
			resources.ApplyResources(pnlFromTime, "pnlFromTime");
			pnlFromTime.Name = "pnlFromTime";
			// 
			// trbFrom
			// 
			resources.ApplyResources(trbFrom, "trbFrom");
			trbFrom.Maximum = 1439;
			trbFrom.Name = "trbFrom";
			trbFrom.TickFrequency = 30;
			trbFrom.TickStyle = System.Windows.Forms.TickStyle.None;
			trbFrom.Scroll += new System.EventHandler(trbFrom_Scroll);
			trbFrom.KeyDown += new System.Windows.Forms.KeyEventHandler(monthCalendar_KeyDown);
			// 
			// pnlFromTimePicker
			// 
			pnlFromTimePicker.Controls.Add(dtpFrom);
			resources.ApplyResources(pnlFromTimePicker, "pnlFromTimePicker");
			pnlFromTimePicker.Name = "pnlFromTimePicker";
			// 
			// dtpFrom
			// 
			resources.ApplyResources(dtpFrom, "dtpFrom");
			dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			dtpFrom.Name = "dtpFrom";
			dtpFrom.ShowUpDown = true;
			dtpFrom.Value = new System.DateTime(2014, 9, 10, 0, 0, 0, 0);
			dtpFrom.ValueChanged += new System.EventHandler(dtpFrom_ValueChanged);
			dtpFrom.KeyDown += new System.Windows.Forms.KeyEventHandler(monthCalendar_KeyDown);
			// 
			// monthCalendarFrom
			// 
			monthCalendarFrom.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(monthCalendarFrom, "monthCalendarFrom");
			monthCalendarFrom.MaxSelectionCount = 1;
			monthCalendarFrom.Name = "monthCalendarFrom";
			monthCalendarFrom.ShowToday = false;
			monthCalendarFrom.ShowTodayCircle = false;
			monthCalendarFrom.DateChanged += new System.Windows.Forms.DateRangeEventHandler(monthCalendarFrom_DateChanged);
			monthCalendarFrom.KeyDown += new System.Windows.Forms.KeyEventHandler(monthCalendar_KeyDown);
			// 
			// pnlTo
			// 
			pnlTo.Controls.Add(pnlToTime);
			pnlTo.Controls.Add(lblTo);
			pnlTo.Controls.Add(monthCalendarTo);
			resources.ApplyResources(pnlTo, "pnlTo");
			pnlTo.Name = "pnlTo";
			// 
			// pnlToTime
			// 
			pnlToTime.Controls.Add(trbTo);
			pnlToTime.Controls.Add(pnlToTimePicker);
			resources.ApplyResources(pnlToTime, "pnlToTime");
			pnlToTime.Name = "pnlToTime";
			// 
			// trbTo
			// 
			resources.ApplyResources(trbTo, "trbTo");
			trbTo.Maximum = 1439;
			trbTo.Name = "trbTo";
			trbTo.TickFrequency = 30;
			trbTo.TickStyle = System.Windows.Forms.TickStyle.None;
			trbTo.Value = 1439;
			trbTo.Scroll += new System.EventHandler(trbTo_Scroll);
			trbTo.KeyDown += new System.Windows.Forms.KeyEventHandler(monthCalendar_KeyDown);
			// 
			// pnlToTimePicker
			// 
			pnlToTimePicker.Controls.Add(dtpTo);
			resources.ApplyResources(pnlToTimePicker, "pnlToTimePicker");
			pnlToTimePicker.Name = "pnlToTimePicker";
			// 
			// dtpTo
			// 
			resources.ApplyResources(dtpTo, "dtpTo");
			dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			dtpTo.Name = "dtpTo";
			dtpTo.ShowUpDown = true;
			dtpTo.Value = new System.DateTime(2014, 9, 10, 23, 59, 0, 0);
			dtpTo.ValueChanged += new System.EventHandler(dtpTo_ValueChanged);
			dtpTo.KeyDown += new System.Windows.Forms.KeyEventHandler(monthCalendar_KeyDown);
			// 
			// lblTo
			// 
			resources.ApplyResources(lblTo, "lblTo");
			lblTo.Name = "lblTo";
			// 
			// monthCalendarTo
			// 
			monthCalendarTo.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(monthCalendarTo, "monthCalendarTo");
			monthCalendarTo.MaxSelectionCount = 1;
			monthCalendarTo.Name = "monthCalendarTo";
			monthCalendarTo.ShowToday = false;
			monthCalendarTo.ShowTodayCircle = false;
			monthCalendarTo.DateChanged += new System.Windows.Forms.DateRangeEventHandler(monthCalendarTo_DateChanged);
			monthCalendarTo.KeyDown += new System.Windows.Forms.KeyEventHandler(monthCalendar_KeyDown);
			// 
			// DateRangeSelectionPopup
			// 
			resources.ApplyResources(this, "$this");
			BackColor = System.Drawing.SystemColors.Window;
			ControlBox = false;
			Controls.Add(pnlTo);
			Controls.Add(pnlFrom);
			Controls.Add(pnlBottom);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "DateRangeSelectionPopup";
			ShowInTaskbar = false;
			Deactivate += new System.EventHandler(DurationSelector_Deactivate);
			pnlBottom.ResumeLayout(false);
			pnlButtons.ResumeLayout(false);
			pnlFrom.ResumeLayout(false);
			pnlFromTime.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(trbFrom)).EndInit();
			pnlFromTimePicker.ResumeLayout(false);
			pnlTo.ResumeLayout(false);
			pnlToTime.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(trbTo)).EndInit();
			pnlToTimePicker.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion

		private Panel pnlBottom;
		private Panel pnlButtons;
		private Button btnCancel;
		private Button btnOK;
		private Panel pnlFrom;
		private MonthCalendar monthCalendarFrom;
		private Label lblFrom;
		private Panel pnlFromTime;
		private TrackBar trbFrom;
		private Panel pnlFromTimePicker;
		private DateTimePicker dtpFrom;
		private Panel pnlTo;
		private Panel pnlToTime;
		private TrackBar trbTo;
		private Panel pnlToTimePicker;
		private DateTimePicker dtpTo;
		private Label lblTo;
		private MonthCalendar monthCalendarTo;
	}
}
