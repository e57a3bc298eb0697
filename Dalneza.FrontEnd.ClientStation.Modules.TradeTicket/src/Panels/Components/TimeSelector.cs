/*
 * Lets the user pick a time of day with an hour spinner and a minute spinner that steps by STEP
 * minutes, carrying across hour and midnight boundaries. Both spin handlers work out a candidate
 * time and accept it only if it lies strictly between MinTimeSpan and MaxTimeSpan. Otherwise they
 * roll the spinners back to the last accepted time held in _oldHours and _oldMinutes. The
 * _updating flag stops the handlers from reacting to the spinner writes they make themselves. The
 * date part of Value is stored separately and passed through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels.Components
{
  public partial class TimeSelector : UserControl
  {
    public static readonly int STEP = 15;

    private int _oldHours;
    private int _oldMinutes;

    /// <summary>
    /// Set while spinner values are written from code, so the ValueChanged handlers ignore those
    /// writes.
    /// </summary>
    bool _updating;

    private int _day = 25;
    private int _month = 5;
    private int _year = 1977;

    public TimeSelector()
    {
      InitializeComponent();

      SetStyle(ControlStyles.ResizeRedraw, true);
      DoubleBuffered = true;
      foreach (Control o in Controls)
        UIHelper.SetDoubleBufferOnControl(o, true);

      lblSeparator.Text = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;

      // A range from -STEP to 60+STEP lets the spinner step just past either end, so
      // SpinMinute_ValueChanged can see the overflow and carry it into the hour.
      spinMinute.Minimum = 0 - STEP;
      spinMinute.Maximum = 60 + STEP;
      spinMinute.Increment = STEP;
      // With these extremes, every time of day passes the strict range checks.
      MinTimeSpan = TimeSpan.MinValue;
      MaxTimeSpan = TimeSpan.MaxValue;

      _oldHours = (int)spinHour.Value;
      _oldMinutes = (int)spinMinute.Value;
    }

    public DateTime Value
    {
      get 
      {
        int hours = (int)spinHour.Value;
		int minutes = (int)spinMinute.Value;
		// The date parts come from the last Value assignment; the time comes from the spinners.
		return new DateTime(_year, _month, _day, hours, minutes, 0);
      }
	  set
	  {
		this._year = value.Year;
		this._month = value.Month;
		this._day = value.Day;
		// An out-of-range time is ignored silently, but the date is still replaced; no
		// ValueChanged is raised for this assignment.
		if (MinTimeSpan < value.TimeOfDay && value.TimeOfDay < MaxTimeSpan)
		{
		  try
		  {
			_updating = true;
			spinHour.Value = value.Hour;
			spinMinute.Value = value.Minute;

			_oldHours = value.Hour;
			_oldMinutes = value.Minute;
		  }
		  finally
		  {
			_updating = false;
		  }
		}
	  }
    }

    public int Hour
    {
      get
      {
        return (int)spinHour.Value;
      }
      set
      {
        SetTime(value, Minutes);
      }
    }

    public int Minutes
    {
      get
      {
        return (int)spinMinute.Value;
      }
      set
      {
        SetTime(Hour, value);
      }
    }

    public TimeSpan MinTimeSpan { get; set; }

    public TimeSpan MaxTimeSpan { get; set; }

    /// <summary>
    /// Clamps the hour to 0-23 and the minute to 0-59, then writes both spinners without checking
    /// MinTimeSpan or MaxTimeSpan or raising ValueChanged.
    /// </summary>
    private void SetTime(int hour, int minute)
    {         
      (hour) = Math.Min(hour, 23);
      (hour) = Math.Max(hour, 0);

      (minute) = Math.Min(minute, 59);
      (minute) = Math.Max(minute, 0);

      // The previous flag is restored rather than cleared, because the spin handlers call this
      // while _updating is already set and clear it themselves.
      bool wasUpdating = _updating;
      try
      {
        _updating = true;
        spinHour.Value = hour;
        spinMinute.Value = minute;
        _oldHours = hour;
        _oldMinutes = minute;
      }
      finally
      {
        _updating = wasUpdating;
      }
    }

    public event EventHandler ValueChanged;
    protected void OnValueChanged(System.EventArgs e)
    { 
      ValueChanged.SafeInvoke(this, e);
    }

    private void SpinHour_ValueChanged(object sender, EventArgs e)
    {
      if(_updating)
        return;

      try
      {
        _updating = true;
        int hour = (int)spinHour.Value;              
        int minute = (int)spinMinute.Value;

        // The hour wraps at either end: 24 becomes 0 and -1 becomes 23.
        if(hour==24)
          hour = 0;
        if(hour==-1)
          hour = 23;

        TimeSpan timespan = new TimeSpan(hour, minute, 0);
        if (MinTimeSpan < timespan && timespan < MaxTimeSpan)
        {
          SetTime(hour, minute);
          OnValueChanged(new EventArgs());
        }
        else
        {
          // A rejected time puts back the last accepted time; _updating keeps these writes from
          // re-entering the handlers.
          spinHour.Value = _oldHours;
          spinMinute.Value = _oldMinutes;
        }
      }
      finally
      {
        _updating = false;
      }
    }

    private void SpinMinute_ValueChanged(object sender, EventArgs e)
    {
      if (_updating)
        return;

      try
      {
        _updating = true;
        int hour = (int)spinHour.Value;              
        int minute = (int)spinMinute.Value;

        // Minute overflow carries into the hour. Stepping down from 10:00 gives -15, so the time
        // becomes 9:45; from 0:00 it becomes 23:45. Stepping up from 23:45 gives 60, so the time
        // becomes 0:00.
        if(minute<0)
        {
          if(hour!=0)
          {
            hour--;
            minute=60-STEP;
          }
          else
          {
            hour=23;
            minute=60-STEP;
          }
        }

        if(minute>=60)
        {
          if(hour!=23)
          {
            hour++;
            minute=0;
          }
          else
          {
            hour=0;
            minute=0;
          }        
	    }
  	  
  	    TimeSpan timespan = new TimeSpan(hour, minute, 0);
        if (MinTimeSpan < timespan && timespan < MaxTimeSpan)
        {
          SetTime(hour, minute);
          OnValueChanged(new EventArgs());
        }
        else
        {
          spinHour.Value = _oldHours;
          spinMinute.Value = _oldMinutes;
        }
      }
      finally
      {
        _updating = false;
      }      
    }
  }

  /// <summary>
  /// Minute spinner that always shows two digits, so 5 appears as "05".
  /// </summary>
  public class MinuteSelector : NumericSpinControl
  {
	protected override void OnClick(EventArgs e)
	{
	  base.OnClick(e);
	  // Selects all the text on click, so typing replaces the value.
	  Select(0, Text.Length);
	}

	protected override void UpdateEditText()
	{
	  if (UpdatingText)
	    return;

	  Text = Value.ToString("00");
	}

	protected override void OnLostFocus(EventArgs e)
	{
	  base.OnLostFocus(e);
	  // Applies the two-digit format again after editing, because typed text may not be padded.
	  Text = Value.ToString("00");
	}
  }
}
